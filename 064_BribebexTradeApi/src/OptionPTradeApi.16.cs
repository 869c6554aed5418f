using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// API期权业务
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 期权资金划转
        /// </summary>
        /// <param name="request">资金划转请求</param>
        /// <returns></returns>
        public async Task<Reply<CapitalTransferResponse>> CapitalTransfer(CapitalTransferRequest request)
        {
            // The reply is returned even on failure, so callers must check its error state rather
            // than expect an exception.
            var reply = new Reply<CapitalTransferResponse>();
            // A new UfxFunction is built per call, and the handlers close over this request and
            // reply.
            var function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362818,
                PackerHandler = packer =>
                {
                    this.packSender(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("occur_balance", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("trans_direction", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);
                    // The values below are matched to the fields above by position. Adding,
                    // removing or reordering a field needs the same change in the value list.
                    this.packRequestSender(packer, request);

                    //添加上账务子系统参数
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.OccurBalance);
                    packer.AddValue(request.TransDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.PtEntrustSrc);
                },
                ExceptionHandler = ex =>
                {
                    // A failure is recorded on the reply and not rethrown, so the await below
                    // completes normally.
                    reply.SetError(ex.Message);
                }
            };

            // No unpacker is set, so the transfer reply carries no result rows, only a possible
            // error.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 客户可转资金查询
        /// </summary>
        /// <param name="request">客户可转资金查询请求</param>
        /// <returns></returns>
        public async Task<Reply<ClientCapitalQryResponse>> ClientCapitalQry(ClientCapitalQryRequest request)
        {
            var reply = new Reply<ClientCapitalQryResponse>();
            var function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362917,
                PackerHandler = packer =>
                {
                    this.packSender(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    // The values below must follow the same order as the fields declared above.
                    this.packRequestSender(packer, request);

                    //添加上账务子系统参数
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Rows are appended to the reply's own result list. An empty answer leaves the
                    // list empty with no error set.
                    var list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        var info = new ClientCapitalQryResponse();
                        // Missing numeric columns read as 0 and a missing currency as an empty
                        // string, so absent data is indistinguishable from a zero balance.
                        info.CurrentBalance = unpacker.GetDouble("current_balance", 0);//账户余额
                        info.EnableBalance = unpacker.GetDouble("enable_balance", 0);//可用余额
                        info.FetchBalance = unpacker.GetDouble("fetch_balance", 0);//可取余额
                        info.MoneyType = unpacker.GetStr("money_type", "");//币种
                        list.Add(info);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            };

            await function.Call();

            return reply;
        }

        /// <summary>
        /// 期权组合行权业务
        /// 组合行权查询
        /// </summary>
        /// <param name="request">委托请求</param>
        /// <returns></returns>
        public async Task<Reply<OptionQryCombExerciseFlowResponse>> OptionQryCombExerciseFlow(OptionQryCombExerciseFlowRequest request)
        {
            var reply = new Reply<OptionQryCombExerciseFlowResponse>();
            // The stock account is resolved once, so every page of the query is sent with the same
            // account.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);
            int count = request.QueryRequestNum;
            // An empty position string requests the first page. After each call it holds the
            // cursor taken from the last row received.
            string positionStr = "";
            do
            {
                // The counter is reset before each call so the loop condition sees only the rows
                // of the latest page.
                count = 0;
                // Each page needs its own function object. The packer reads positionStr when the
                // request is packed, so it picks up the cursor left by the previous page.
                var function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362877,
                    PackerHandler = packer =>
                    {
                        this.packSender(packer);
                        packer.AddField("mobile_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);

                        // The values below are matched to the fields above by position, so their
                        // order must follow the declarations, including the repeated branch
                        // number.
                        this.packRequestSender(packer, request);

                        //往账务扩展参数列表添加自定义参数
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // This sends a fixed password type, not one taken from the request.
                        packer.AddValue('2'); //password_type
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(stockAccount);
                        packer.AddValue(positionStr);
                        // Page size is sent unchanged on every call. The loop below compares each
                        // page's row count against it.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var info = new OptionQryCombExerciseFlowResponse();

                            // These reads pass no default, unlike the capital query.
                            info.InitDate = unpacker.GetInt("init_date");           // 委托日期
                            info.EntrustNo = unpacker.GetStr("entrust_no");         // 合同编号
                            info.EntrustTime = unpacker.GetInt("entrust_time");     // 委托时间
                            info.EntrustStatus = unpacker.GetChar("entrust_status");// 委托状态
                            info.EntrustProp = unpacker.GetStr("entrust_prop");// 操作类型
                            
                            info.FirstOptionCode = unpacker.GetStr("first_option_code");    //第一腿期权合约代码
                            info.FirstOptionName = unpacker.GetStr("first_option_name");    //第一腿期权合约名称
                            info.FirstOptionType = unpacker.GetChar("first_option_type");    //第一腿认购认沽标识
                            info.FirstOptAmount = unpacker.GetInt("first_opt_amount");    //第一腿行权数量
                            info.SecondOptionCode = unpacker.GetStr("second_option_code");    //第二腿期权合约代码
                            info.SecondOptionName = unpacker.GetStr("second_option_name");    //第二腿期权合约名称
                            info.SecondOptionType = unpacker.GetChar("second_option_type");    //第二腿认购认沽标识
                            info.SecondOptAmount = unpacker.GetInt("second_opt_amount");    //第二腿行权数量
                            info.EntrustAmount = unpacker.GetInt("entrust_amount");   // 委托数量
                            info.BusinessAmount = unpacker.GetInt("business_amount"); // 成交数量
                            info.ExchangeType = unpacker.GetStr("exchange_type");    // 交易市场
                            info.CancelInfo = unpacker.GetStr("cancel_info");    // 委托废单原因
                            // This is overwritten on every row, so only the last row's position
                            // string survives as the cursor for the next page.
                            positionStr = unpacker.GetStr("position_str"); // 定位串

                            // Rows from all pages accumulate in one result list, in the order
                            // received.
                            reply.Result.Add(info);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                };

                // If a call fails, its error is set on the reply and ends the loop. Rows from
                // earlier pages stay in the result.
                await function.Call();
            } while (!reply.HasError && count > 0 && count >= request.QueryRequestNum);
            return reply;
        }
    }
}
