/*
 * Wraps securities functions of a UFX T2 service as async calls: entry confirmation (333000),
 * buy-capacity query (333001), order (333002), cancel (333017) and order query (333011). Each
 * method creates a Reply and builds a UfxFunction around it. The function's packer handler first
 * declares the request columns and then appends the request values in the same order. Where
 * present, the unpacker handler copies named result fields into reply.Response, and the exception
 * handler records the message with SetError. The handlers close over that reply, so whatever they
 * write into it is what the method returns once Call has completed.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 证券代码输入确认
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> InputConfirmAsync(InputConfirmRequest request)
        {
            // The reply exists before the call so the unpacker and exception lambdas can write
            // into it. The caller then reads data or an error from this one object instead of
            // catching an exception.
            var reply = new Reply<InputConfirmResponse>();
            await new UfxFunction
            {
                FunctionNo = 333000,
                PackerHandler = packer =>
                {
                    // Columns are declared first and values appended afterwards. Each AddValue
                    // fills the next declared column, so the eleven AddValue calls below must stay
                    // in the same order as these eleven AddField calls. Otherwise a value lands in
                    // the wrong column or type.
                    packer.AddField("opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("opstation", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.LONG, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // Fields are read by name, so the order of these reads does not matter and new
                    // ones can go anywhere. Prices come back through GetDouble and amounts and day
                    // counts through GetInt.
                    var response = reply.Response;
                    response.StockName = unpacker.GetStr("stock_name");
                    response.StockType = unpacker.GetStr("stock_type");
                    response.UpPrice = unpacker.GetDouble("up_price");
                    response.DownPrice = unpacker.GetDouble("down_price");
                    response.LastPrice = unpacker.GetDouble("last_price");
                    response.HighAmount = unpacker.GetInt("high_amount");
                    // stock_code and exchange_type are taken from the answer rather than copied
                    // from the request, so the response shows what the service returned.
                    response.StockCode = unpacker.GetStr("stock_code");
                    response.ExchangeType = unpacker.GetStr("exchange_type");
                    response.EnableAmount = unpacker.GetInt("enable_amount");
                    response.BondTerm = unpacker.GetInt("bond_term");
                    response.FundUsedDays = unpacker.GetInt("fund_used_days");
                    response.TransmitAmount = unpacker.GetInt("transmit_amount");
                },
                ExceptionHandler = ex =>
                {
                    // Only the message text of the exception is recorded on the reply; the
                    // exception object itself is not stored.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned in both cases: filled by the unpacker, or marked with the error from the
            // exception handler.
            return reply;
        }

        /// <summary>
        /// 查询可买参数查询
        /// </summary>
        public async Task<Reply<EnableBuyQryResponse>> EnableBuyQryAsync(EnableBuyQryRequest request)
        {
            var reply = new Reply<EnableBuyQryResponse>();
            await new UfxFunction
            {
                FunctionNo = 333001,
                PackerHandler = packer =>
                {
                    // Same layout as the confirmation request, with entrust_price added as a
                    // DOUBLE column between stock_code and entrust_bs. That makes twelve columns
                    // here, matched by twelve values below in the same order.
                    packer.AddField("opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("opstation", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("entrust_price", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    // EntrustPrice is the tenth value, lining up with the tenth column,
                    // entrust_price.
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                },
                UnPackerHandler = unpacker =>
                {
                    // Only two integers come back from this query, enable_buy_amount and
                    // enable_amount.
                    var response = reply.Response;
                    response.EnableBuyAmount = unpacker.GetInt("enable_buy_amount");
                    response.EnableAmount = unpacker.GetInt("enable_amount");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 证券委托
        /// </summary>
        public async Task<Reply<EntrustResponse>> EntrustAsync(EntrustRequest request)
        {
            var reply = new Reply<EntrustResponse>();
            // Packing is handed to PackEntrust, so the order's sixteen-column layout is written in
            // one place. Only entrust_no and entrust_time are read back.
            await new UfxFunction
            {
                FunctionNo = 333002,
                PackerHandler = packer => PackEntrust(packer, request),
                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    // entrust_no is kept as a string here. The cancel request sends it in an INT
                    // column, after PackWithdraw strips any suffix.
                    response.EntrustNo = unpacker.GetStr("entrust_no");
                    response.EntrustTime = unpacker.GetInt("entrust_time");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Packs the order (333002), for the awaited order and the request-numbered one.
        /// </summary>
        private static void PackEntrust(IT2Packer packer, EntrustRequest request)
        {
            // Sixteen columns followed by sixteen values in matching order. batch_no and
            // meeting_seq come last, so a new column added at the end needs its value appended at
            // the end as well.
            packer.AddField("opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
            packer.AddField("opstation", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
            packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("stock_name", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("entrust_amount", T2PackerFieldType.INT, 16000000, 4);
            packer.AddField("entrust_price", T2PackerFieldType.DOUBLE, 16000000, 4);
            packer.AddField("entrust_bs", T2PackerFieldType.CHAR, 16000000, 4);
            packer.AddField("entrust_prop", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("batch_no", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("meeting_seq", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.StockCode);
            packer.AddValue(request.StockName);
            // EntrustAmount fills the INT column entrust_amount and EntrustPrice the DOUBLE column
            // entrust_price, in the same positions as their declarations.
            packer.AddValue(request.EntrustAmount);
            packer.AddValue(request.EntrustPrice);
            packer.AddValue(request.EntrustBs);
            packer.AddValue(request.EntrustProp);
            packer.AddValue(request.BatchNo);
            packer.AddValue(request.MeetingSeq);
        }

        /// <summary>
        /// 证券撤单
        /// </summary>
        public async Task<Reply<WithdrawResponse>> WithdrawAsync(WithdrawRequest request)
        {
            // No unpacker handler is set for the cancel, so nothing from the result set is copied
            // into reply.Response. Only an error message can be added to this reply.
            var reply = new Reply<WithdrawResponse>();
            await new UfxFunction
            {
                FunctionNo = 333017,
                PackerHandler = packer => PackWithdraw(packer, request),
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// Packs the cancel (333017), for the awaited cancel and the request-numbered one.
        /// </summary>
        private static void PackWithdraw(IT2Packer packer, WithdrawRequest request)
        {
            // Nine columns and nine values in the same order. entrust_no is the eighth of each,
            // and entrust_prop is the ninth.
            packer.AddField("opentrustway", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("opstation", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
            packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddField("entrust_no", T2PackerFieldType.INT, 16000000, 4);
            packer.AddField("entrust_prop", T2PackerFieldType.STRING, 16000000, 4);
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            // A key may carry the exchange after the number ("1024:1" of PTrade's request-numbered
            // query, "1024&1" of its order list); the integer field takes the number alone.
            packer.AddValue(request.EntrustNo?.Split(':', '&')[0]);
            packer.AddValue(request.EntrustProp);
        }

        /// <summary>
        /// 证券委托查询
        /// </summary>
        public async Task<Reply<EntrustQryResponse>> WithdrawBatchAsync(EntrustQryRequest request)
        {
            // The query fields are packed here, but no unpacker handler is set. Nothing from the
            // result set is copied into reply.Response before it is returned.
            var reply = new Reply<EntrustQryResponse>();
            await new UfxFunction
            {
                FunctionNo = 333011,
                PackerHandler = packer => {
                    // Thirteen columns and thirteen values in matching order. locate_entrust_no
                    // and request_num are INT columns, with position_str as a STRING column
                    // between them.
                    packer.AddField("opentrustway", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("opstation", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("action_in", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("locate_entrust_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("enable_entrust_prop", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ActionIn);
                    // LocateEntrustNo, PositionStr and RequestNum line up with the tenth, eleventh
                    // and twelfth columns declared above.
                    packer.AddValue(request.LocateEntrustNo);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    // EnEntrustProp fills enable_entrust_prop, the last column declared. Its
                    // property name differs from the column name, so the pairing rests only on
                    // position.
                    packer.AddValue(request.EnEntrustProp);
                }
            }.Call();
            return reply;
        }
    }
}
