/*
 * Implements three exchanges on the partial UFTApi class: a confirmation call and a buying-power
 * query under Hong Kong names, and a margin flow query. Each method creates a Reply, then awaits
 * Call on a UfxFunction set up with a function number and three callbacks. The packer callback
 * declares the wire fields and then pushes request values in the same order. The unpacker callback
 * copies the returned fields onto the reply, and the exception callback stores the exception
 * message with SetError. The callbacks close over the local reply, so whatever they write is on
 * that object when the await finishes and the method returns it.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 恒生UFT API
    /// 
    /// 编译此工程需引用：
    /// TORREBEX.Communication.dll
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        #region IEntrustApi

        /// <summary>
        /// 入金确认
        /// </summary>
        /// <param name="request">入金确认请求</param>
        /// <returns>入金确认结果</returns>
        public async Task<Reply<InputConfirmResponse>> HKInputConfirm(InputConfirmRequest request)
        {
            // The reply is created before the call because the unpacker and exception callbacks
            // below write into it, and this same object is returned after the await.
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>();
            // 332710 入金确认 
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_HKCODE_ENTER,
                PackerHandler = (packer) =>
                {
                    // Every field is declared with the same two trailing arguments, 16000000 and
                    // 4; only the name and T2 type vary. All AddField calls come before any
                    // AddValue call.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // Values are positional: the nth AddValue fills the nth declared field.
                    // Adding, removing or reordering a field means changing both lists at the same
                    // index. For example, BranchNo is third here to match branch_no, which is
                    // declared as Int.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Reads a single record into the Response the reply already holds instead of
                    // creating a new object. IsEOF and Next are not used, so any further rows are
                    // not read.
                    InputConfirmResponse response = reply.Response;
                    response.ExchangeType = unpacker.GetStr("exchange_type");
                    response.StockCode = unpacker.GetStr("stock_code");
                    response.StockName = unpacker.GetStr("stock_name");
                    response.StockType = unpacker.GetStr("stock_type");
                    response.MoneyType = unpacker.GetStr("money_type");
                    // Prices, amounts and dates pass an explicit default of zero to the getter.
                    // buy_unit, sell_unit and the string and char fields use the overload without
                    // a default.
                    response.LastPrice = unpacker.GetDouble("last_price", 0d);
                    response.UpPrice = unpacker.GetDouble("up_price", 0d);
                    response.DownPrice = unpacker.GetDouble("down_price", 0d);
                    response.BuyUnit = unpacker.GetInt("buy_unit");
                    response.SellUnit = unpacker.GetInt("sell_unit");
                    response.HighAmount = unpacker.GetInt("high_amount", 0);
                    response.LowAmount = unpacker.GetInt("low_amount", 0);
                    response.EnableAmount = unpacker.GetInt("enable_amount", 0);
                    response.DelistFlag = unpacker.GetChar("delist_flag");
                    response.DelistDate = unpacker.GetInt("delist_date", 0);
                    response.ParValue = unpacker.GetDouble("par_value", 0d);
                    response.UnderlyFlag = unpacker.GetChar("underly_flag");
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message text is kept; the exception type and stack trace are not
                    // stored on the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Callers should check the reply for the error set above before relying on its
            // response fields.
            return reply;
        }

        /// <summary>
        /// 购买力查询
        /// </summary>
        /// <param name="request">购买力查询请求</param>
        /// <returns>购买力查询结果</returns>
        public async Task<Reply<EnableBuyQryResponse>> QueryHKEnableBuy(EnableBuyQryRequest request)
        {
            // Follows the same pattern as the confirmation call, with entrust_price added to the
            // input and a single integer read back.
            Reply<EnableBuyQryResponse> reply = new Reply<EnableBuyQryResponse>();
            // 332711 购买力查询
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_HKTRADE_EN_BUY,
                PackerHandler = (packer) =>
                {
                    // Field order differs from the confirmation call. Here entrust_prop follows
                    // exchange_type, stock_code and entrust_price instead of preceding them, so
                    // the two packers cannot be swapped without also reordering the values.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    // entrust_price is the only Float field. It sits between stock_code and
                    // entrust_prop, and EntrustPrice must keep that same position in the value
                    // list below.
                    packer.AddField("entrust_price", T2PackerFieldType.Float, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // The single enable_amount value is assigned to both EnableAmount and
                    // EnableBuyAmount through a chained assignment, so after a read the two
                    // properties hold the same number. GetInt is called here without a default,
                    // unlike the zero-defaulted enable_amount read in the confirmation call.
                    reply.Response.EnableBuyAmount = reply.Response.EnableAmount = unpacker.GetInt("enable_amount");
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        #endregion

        #region IQueryApi

        /// <summary>
        /// 两融账户资金账户流水查询
        /// </summary>
        /// <param name="request">两融账户资金账户流水查询请求</param>
        /// <returns>两融账户资金账户流水查询结果</returns>
        public async Task<Reply<MarginCompactFlowQryResponse>> MarginCompactFlowQryAsync(MarginCompactFlowQryRequest request)
        {
            // Returns a list of rows rather than a single response, so data goes into reply.Result
            // and not reply.Response.
            Reply<MarginCompactFlowQryResponse> reply = new Reply<MarginCompactFlowQryResponse>();
            // 335506 两融账户资金账户流水查询
            await new UfxFunction()
            {
                FunctionNo = 335506,
                PackerHandler = (packer) =>
                {
                    // op_entrust_way is declared as String here, while the two calls above declare
                    // it as Char.
                    packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    // position_str and request_num are sent with the query. Each returned row also
                    // carries a position_str, which is read into PositionStr below.
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended to the list the reply already exposes; nothing in it is
                    // replaced.
                    List<MarginCompactFlowQryResponse> list = reply.Result;
                    // Walks each returned record until IsEOF. When the result set is empty the
                    // body never runs, the list stays as it was and no error is set.
                    while (!unpacker.IsEOF)
                    {
                        // The numeric getters here take no default argument, unlike most reads in
                        // the confirmation call.
                        MarginCompactFlowQryResponse resp = new MarginCompactFlowQryResponse()
                        {
                            InitDate = unpacker.GetInt("init_date"),
                            CompactId = unpacker.GetStr("compact_id"),
                            ClientId = unpacker.GetStr("client_id"),
                            MoneyType = unpacker.GetStr("money_type"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            StockAccount = unpacker.GetStr("stock_account"),
                            StockCode = unpacker.GetStr("stock_code"),
                            StockName = unpacker.GetStr("stock_name"),
                            EntrustNo = unpacker.GetStr("entrust_no"),
                            CompactType = unpacker.GetChar("compact_type"),
                            BusinessFlag = unpacker.GetInt("business_flag"),
                            OccurBalance = unpacker.GetDouble("occur_balance"),
                            PostBalance = unpacker.GetDouble("post_balance"),
                            OccurAmount = unpacker.GetInt("occur_amount"),
                            PostAmount = unpacker.GetInt("post_amount"),
                            OccurFare = unpacker.GetDouble("occur_fare"),
                            PostFare = unpacker.GetDouble("post_fare"),
                            OccurInterest = unpacker.GetDouble("occur_interest"),
                            PostInterest = unpacker.GetDouble("post_interest"),
                            PositionStr = unpacker.GetStr("position_str"),
                            Remark = unpacker.GetStr("remark"),
                        };
                        list.Add(resp);
                        // The row is added before advancing, so the current record is kept. Next
                        // is what moves the unpacker forward toward IsEOF and ends the loop.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Sets the error on the same reply whose Result list the loop fills.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }


        #endregion
    }

}
