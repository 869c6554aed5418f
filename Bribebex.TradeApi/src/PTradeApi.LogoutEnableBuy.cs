/*
 * Wraps three trading-gateway calls on PTradeApi: single sign-out, a query of the quantity an
 * account can buy, and a pre-order confirmation query. Each method follows the same steps. It
 * creates a Reply, builds a UfxFunction for SysNodeId and sets its function number. It then
 * assigns handlers that fill the outgoing request and read the returned rows, and awaits ufx.Call.
 * Every handler closes over the same reply and request objects, so the reply is filled in place
 * and then returned. Errors are recorded on the reply rather than rethrown, so callers must check
 * the reply instead of catching exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using TORREBEX.Communication;
using System.Text;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 核心交易接口实现
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 登录

        /// <summary>
        /// 单点登出
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<LogoutResponse>> Logout(LogoutRequest request)
        {
            // The reply is created before any handler so the lambdas below can capture it; the
            // same instance is returned after the call completes.
            var reply = new Reply<LogoutResponse>();
            var ufx = new UfxFunction(SysNodeId);
            // Function number for the logout request on this UfxFunction.
            ufx.FunctionNo = 362614;

            // The transport model decides the encoding: under T3 the request goes out as a JSON
            // body on an ESB message, and under any other model it is built field by field with
            // the T2 packer.
            if (UfxCallback.MSApiModel == MSApiModel.T3)
            {
                ufx.ESBHandler = esbmsg =>
                {
                    // The JSON is written by hand into a StringBuilder, so properties appear
                    // exactly in the order written here; disposing the writers at the end of the
                    // using blocks ensures all text is in the builder before it is read.
                    var builder = new StringBuilder();
                    using (var textWriter = new StringWriter(builder))
                    using (JsonWriter writer = new JsonTextWriter(textWriter))
                    {
                        // Only request fields go into this object; user token, GUID and client
                        // info, which the packer branch sends, are not part of the JSON body.
                        writer.WriteStartObject();
                        writer.WritePropertyName(@"fund_account");
                        writer.WriteValue(request.FundAccount);
                        writer.WritePropertyName(@"asset_prop");
                        writer.WriteValue(request.AssetProp);
                        writer.WritePropertyName(@"op_station");
                        writer.WriteValue(request.OpStation);
                        writer.WritePropertyName(@"client_ip");
                        writer.WriteValue(request.ClientIP);
                        writer.WritePropertyName(@"client_mac");
                        writer.WriteValue(request.ClientMAC);
                        writer.WritePropertyName(@"terminal_version");
                        writer.WriteValue(request.TerminalVersion);
                        writer.WritePropertyName(@"branch_no");
                        writer.WriteValue(request.OpStation);
                        writer.WritePropertyName(@"client_ip");
                        writer.WriteValue(request.ClientIP);
                        writer.WritePropertyName(@"client_mac");
                        writer.WriteValue(request.ClientMAC);
                        writer.WriteEndObject();
                    }
                    // The body is the UTF-8 bytes of the finished JSON text, which is why this
                    // runs after both using blocks have closed.
                    esbmsg.MsgBody = Encoding.UTF8.GetBytes(builder.ToString());

                    // After the body is set, three string entries are placed at indexes 0, 1 and 2
                    // of item 23 on the same message.
                    esbmsg.GetItem(23).SetString("mac_addr", 0);
                    esbmsg.GetItem(23).SetString("ip_addr", 1);
                    esbmsg.GetItem(23).SetString("prog_rights", 2);
                };
            }
            else
            {
                // In the packer branch every field is declared before any value is added, and
                // AddValue takes no name, so values bind to fields purely by position; reordering
                // either list without the other shifts every later value into the wrong field.
                ufx.PackerHandler = packer =>
                {
                    // 通用参数
                    HeaderPacker.Invoke(packer);

                    #region 区分字段类型

                    // 字符串类型
                    packer.AddField(@"op_station", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"fund_account", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"user_token", T2PackerFieldType.S, 16000000, 4);
                    // 字符类型
                    packer.AddField(@"asset_prop", T2PackerFieldType.C, 16000000, 4);
                    // 字符串类型
                    packer.AddField(@"client_guid", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"client_info", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"client_ip", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"client_mac", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"terminal_version", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"branch_no", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"client_ip", T2PackerFieldType.S, 16000000, 4);
                    packer.AddField(@"client_mac", T2PackerFieldType.S, 16000000, 4);
                    #endregion

                    // 参数赋值
                    RequestPacker.Invoke(packer, request);
                    // Twelve values are added for the twelve fields declared above, in the same
                    // order, so each value lands in the slot whose declaration matches its
                    // position.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.TerminalVersion);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                };
            }
            // Any exception raised by the call becomes an error message on the reply instead of
            // propagating, so the method still returns normally.
            ufx.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            // All handlers are assigned before this await, and the reply they fill is returned
            // only after it completes.
            await ufx.Call();
            return reply;
        }



        #endregion

        #region 买入类查询

        #region 1.3.1 账户可申购、买入基金查询


        #endregion

        #region 1.3.6 可买入量查询

        /// <summary>
        /// 1.3.6 可买入量查询 - 异步表示接口。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(EnableBuyQryRequest request)
        {
            var reply = new Reply<EnableBuyQryResponse>();
            // The empty initial value is replaced right away by the account lookup below.
            var stockAccount = "";
            var ufx = new UfxFunction(SysNodeId);
            // The stock account is the user's account for the exchange type; only when the user
            // holds none there is request.StockAccount used.
            stockAccount = GetStockAccount(request.ExchangeType);
            if (string.IsNullOrEmpty(stockAccount))
            {
                stockAccount = request.StockAccount;
            }
            // Function number for the enable-buy quantity query.
            ufx.FunctionNo = 362638;
            // Fourteen fields are declared and fourteen values follow in the same order;
            // reordering one list without the other misaligns every later value.
            ufx.PackerHandler = packer =>
            {
                // The common header fields are packed first, ahead of the fields specific to this
                // query.
                HeaderPacker(packer);
                #region 区分字段类型

                // 浮点类型
                packer.AddField(@"user_token", T2PackerFieldType.D);
                packer.AddField(@"fund_account", T2PackerFieldType.D);
                packer.AddField(@"stock_account", T2PackerFieldType.D);
                packer.AddField(@"request_num", T2PackerFieldType.D);
                packer.AddField(@"asset_prop", T2PackerFieldType.C);
                packer.AddField(@"ptrade_flag", T2PackerFieldType.C);
                packer.AddField(@"stock_code", T2PackerFieldType.D);
                packer.AddField(@"position_str", T2PackerFieldType.D);
                packer.AddField(@"fund_price", T2PackerFieldType.D);
                packer.AddField(@"bank_no", T2PackerFieldType.D);
                packer.AddField(@"bank_account", T2PackerFieldType.D);
                // 字符串类型
                packer.AddField(@"op_branch_no", T2PackerFieldType.D);
                packer.AddField(@"op_station", T2PackerFieldType.D);
                packer.AddField(@"branch_no", T2PackerFieldType.D);
                #endregion

                // 参数赋值
                RequestPacker.Invoke(packer, request);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.FundAccount);
                // The resolved stockAccount is sent here, not request.StockAccount, so the
                // exchange-type lookup takes priority over the caller's value.
                packer.AddValue(stockAccount);
                packer.AddValue(request.RequestNum);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.PtradeFlag);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.PositionStr);
                // The ninth declared field, fund_price, is filled from request.EntrustPrice.
                packer.AddValue(request.EntrustPrice);
                packer.AddValue(request.BankNo);
                packer.AddValue(request.BankAccount);
                packer.AddValue(request.OpBranchNo);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
            };
            // With no rows the handler returns early and reply.Response is left exactly as it was
            // before the call.
            ufx.UnPackerHandler = unpacker =>
            {
                var response = reply.Response;
                if (unpacker.RowCount <= 0)
                    return;

                // Response赋值
                response.Funcid = unpacker.GetStr(@"funcid", request.Funcid);
                response.FundAccount = unpacker.GetStr(@"fund_account", request.FundAccount);
                // This read passes request.StockAccount, not the stockAccount resolved above.
                response.StockAccount = unpacker.GetStr(@"stock_account", request.StockAccount);
                response.OfundCode = unpacker.GetStr(@"ofund_code", request.OfundCode);
                response.SharesType = unpacker.GetStr(@"shares_type", request.SharesType);
                response.HighAmount = unpacker.GetInt(@"high_amount", request.HighAmount);
                response.EligRiskFlag = unpacker.GetChar(@"elig_risk_flag", request.EligRiskFlag);
                response.EligInvestkindFlag = unpacker.GetChar(@"elig_investkind_flag", request.EligInvestkindFlag);
                // enable_amount is stored in two properties at once; for example, a returned 500
                // sets both EnableBuyAmount and EnableAmount to 500.
                response.EnableBuyAmount = response.EnableAmount = unpacker.GetInt(@"enable_amount", request.EnableAmount);
                response.PtradePromptType = unpacker.GetInt(@"ptrade_prompt_type", request.PtradePromptType);


                // The local response taken from reply.Response is assigned back to it.
                reply.Response = response;
            };
            ufx.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            await ufx.Call();
            return reply;
        }
        #endregion

        #region 1.2.1 委托确认查询

        /// <summary>
        /// Confirms an order before it is placed by sending account, security and client details,
        /// then copying limit prices, amounts and eligibility flags from the first result into the
        /// reply.
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> InputConfirm(InputConfirmRequest request)
        {
            // The caller's request object is changed in place; its own StockAccount wins, and the
            // exchange-type lookup is used only when it is null or empty, the reverse priority of
            // QueryEnableBuy.
            if (string.IsNullOrEmpty(request.StockAccount))
            {
                request.StockAccount = GetStockAccount(request.ExchangeType);
            }

            // Only the value "o" is passed through; anything else, including null, is sent as "0".
            // For example, "o" is sent as "o", and "1" is sent as "0".
            string entrustProp = @"0";
            if (request.EntrustProp == @"o")
                entrustProp = request.EntrustProp;

            var ufx = new UfxFunction(SysNodeId);
            // Function number for the order confirmation query.
            ufx.FunctionNo = 362805;
            var reply = new Reply<InputConfirmResponse>();
            // Eighteen fields are declared and eighteen values follow in the same order; branch_no
            // is the only field declared with the integer type.
            ufx.PackerHandler = packer =>
            {
                HeaderPacker.Invoke(packer);

                #region 区分字段类型

                // 字符类型
                packer.AddField(@"op_entrust_way", T2PackerFieldType.C, 16000000, 4);
                // 字符串类型
                packer.AddField(@"op_station", T2PackerFieldType.S, 16000000, 4);
                // 整数类型
                packer.AddField(@"branch_no", T2PackerFieldType.I, 16000000, 4);
                // 字符串类型
                packer.AddField(@"client_id", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"fund_account", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"password", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"user_token", T2PackerFieldType.S, 16000000, 4);
                // 字符类型
                packer.AddField(@"asset_prop", T2PackerFieldType.C, 16000000, 4);
                // 字符串类型
                packer.AddField(@"entrust_prop", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"exchange_type", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"stock_code", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"client_guid", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"client_info", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"client_ip", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"client_mac", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"account_code", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"asset_no", T2PackerFieldType.S, 16000000, 4);
                packer.AddField(@"stock_account", T2PackerFieldType.S, 16000000, 4);
                #endregion

                // 参数赋值
                RequestPacker.Invoke(packer, request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                // The normalized entrustProp is sent here, not request.EntrustProp.
                packer.AddValue(entrustProp);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                // This value may come from the lookup at the start of the method, when the request
                // had none.
                packer.AddValue(request.StockAccount);
            };
            ufx.UnPackerHandler = unpacker =>
            {
                // An empty result counts as a failure here, unlike in QueryEnableBuy: the message
                // says the security code has no permission at this operating station, and the
                // response fields are not set.
                if (unpacker.RowCount <= 0)
                {
                    reply.SetError(@"该证券代码在该操作站点无权限");
                    return;
                }

                var response = reply.Response;

                // Response赋值
                response.StockName = unpacker.GetStr(@"secu_name", "");
                response.StockType = unpacker.GetStr(@"stock_type", "");
                response.UpPrice = unpacker.GetDouble(@"rise_limit_price", 0);
                response.DownPrice = unpacker.GetDouble(@"fall_limit_price", 0);
                response.LastPrice = unpacker.GetDouble(@"pre_close_price", 0);
                response.HighAmount = unpacker.GetInt(@"high_amount", 0);
                response.StockCode = unpacker.GetStr(@"stock_code", request.StockCode);
                response.ExchangeType = unpacker.GetStr(@"exchange_type", request.ExchangeType);
                response.EnableAmount = unpacker.GetInt(@"enable_amount", 0);
                response.BondTerm = unpacker.GetInt(@"bond_term", 0);
                response.FundUsedDays = unpacker.GetInt(@"fund_used_days", 0);
                response.TransmitAmount = unpacker.GetInt(@"transmit_amount", 0);
                response.EligRiskFlag = unpacker.GetChar(@"elig_risk_flag", '1');
                response.EligInvestkindFlag = unpacker.GetChar(@"elig_investkind_flag", '1');
                response.EligTermFlag = unpacker.GetChar(@"elig_term_flag", '1');
                response.EnableFlag = unpacker.GetChar(@"enable_flag", '1');
                response.NeedVideoFlag = unpacker.GetChar(@"need_video_flag", '0');
                response.BusiRiskLevel = unpacker.GetChar(@"busi_risk_level", '0');
                response.StkcodeCtrlStr = unpacker.GetStr(@"stkcode_ctrl_str", "");
                response.DelistFlag = unpacker.GetChar(@"delist_flag", '0');
                response.DelistDate = unpacker.GetInt(@"delist_date", 0);
                response.NeedRegisteFlag = unpacker.GetChar(@"need_registe_flag", '0');
                response.ConstractctrlStr = unpacker.GetStr(@"constractctrl_str", "");
                response.ConstractFlag = unpacker.GetChar(@"constract_flag", '0');
                response.StbtransType = unpacker.GetStr(@"stbtrans_type", "");
                response.NoticeNo = unpacker.GetInt(@"notice_no", 0);
                // Leading whitespace is trimmed from the notice text; trailing whitespace is kept.
                response.NoticeInfo = unpacker.GetStr(@"notice_info", "").TrimStart();
                response.EnTradeType = unpacker.GetStr(@"en_trade_type", "");
                response.SubStockType = unpacker.GetStr(@"sub_stock_type", "");
                response.PtradePromptType = unpacker.GetInt(@"ptrade_prompt_type", 0);
                response.RiskSignFlag = unpacker.GetChar(@"risk_sign_flag", '0');
                response.FundSignFlag = unpacker.GetChar(@"fund_sign_flag", '0');
                response.FundSignBusiness = unpacker.GetStr(@"fund_sign_business", "");
                response.ReitsExpandType = unpacker.GetStr(@"reits_expand_type", "");
            };
            // Exceptions are recorded as reply errors in the same way as in the other two calls.
            ufx.ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };
            // The reply returned after this await carries either the unpacked fields or an error
            // set by a handler.
            await ufx.Call();
            return reply;
        }

        #endregion

        #endregion
    }
}
