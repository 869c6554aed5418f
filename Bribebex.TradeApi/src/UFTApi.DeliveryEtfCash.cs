/*
 * Sends two requests to the UFX trading service and wraps each outcome in a Reply: a
 * delivery-record query that reads back rows, and an ETF subscription or redemption that only
 * sends data. Each method builds a UfxFunction with a function number, a packer callback that
 * writes the request and an exception callback, then awaits Call. The callbacks capture the local
 * reply, so whatever they record is what the method returns. In the packer, every field is
 * declared with AddField first, and then AddValue supplies the values in that same order.
 */
using TORREBEX.Communication;
using System;
using System.Dynamic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// UF交易对象
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 交割单查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<DeliveryOrderQryResponse>> DeliveryOrderQry(DeliveryOrderQryRequest request)
        {
            // The reply is created before the call because the unpacker and exception callbacks
            // below write into it through the closure.
            var reply = new Reply<DeliveryOrderQryResponse>();
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_HIS_DELIVER_QRY,
                PackerHandler = packer =>
                {
                    // Eleven fields are declared here and eleven values are added below, all with
                    // the same two trailing size arguments; adding or removing a field means
                    // editing both lists at the same position.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("init_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("deliver_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                    // AddValue takes no field name, so each value lands in whichever field holds
                    // its position; here the first value goes to op_entrust_way, the second to
                    // op_station, and so on.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The request's StartDate fills the seventh declared field, init_date, and
                    // EndDate fills end_date.
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.DeliverType);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                },
                UnPackerHandler = unpacker =>
                            {
                                // Each pass turns the unpacker's current record into one response
                                // object, so a result with zero records adds nothing and leaves
                                // Result as it was.
                                while (!unpacker.IsEOF)
                                {
                                    // The result collection is read from the reply on every pass,
                                    // so each row is appended to the same collection the caller
                                    // later reads.
                                    var rsps = reply.Result;
                                    var rsp = new DeliveryOrderQryResponse()
                                    {
                                        InitDate = unpacker.GetInt("init_date"),
                                        BusinessName = unpacker.GetStr("business_name"),
                                        BusinessType = unpacker.GetChar("business_type"),
                                        StockCode = unpacker.GetStr("stock_code"),
                                        StockName = unpacker.GetStr("stock_name"),
                                        EntrustBS = unpacker.GetChar("entrust_bs"),
                                        BusinessPrice = unpacker.GetDouble("business_price"),
                                        OccurAmount = unpacker.GetInt("occur_amount"),
                                        PostAmount = unpacker.GetInt("post_amount"),
                                        PostBalance = unpacker.GetDouble("post_balance"),
                                        EntrustNo = unpacker.GetStr("entrust_no"),
                                        BusinessNo = unpacker.GetInt("business_no"),
                                        ReportTime = unpacker.GetInt("report_time"),
                                        BusinessTime = unpacker.GetInt("business_time"),
                                        Fare0 = unpacker.GetDouble("fare0"),
                                        Fare1 = unpacker.GetDouble("fare1"),
                                        Fare2 = unpacker.GetDouble("fare2"),
                                        Fare3 = unpacker.GetDouble("fare3"),
                                        FareX = unpacker.GetDouble("fare_x"),
                                        Remark = unpacker.GetStr("remark"),
                                        BusinessBalance = unpacker.GetDouble("business_balance"),
                                        OccurBalance = unpacker.GetDouble("occur_balance"),
                                        PositionStr = unpacker.GetStr("position_str"),
                                    };

                                    // Rows are appended in the order the unpacker returns them, so
                                    // the last row's PositionStr is the final value in the
                                    // collection.
                                    rsps.Add(rsp);

                                    // Advancing after the add moves to the next record; without
                                    // this call IsEOF would never change and the loop would not
                                    // end.
                                    unpacker.Next();
                                }
                            },
                ExceptionHandler = ex =>
                             {
                                 // Only the exception's message is kept on the reply, not the
                                 // exception object itself.
                                 reply.SetError(ex.Message);
                             }
            }.Call();

            // The reply is returned only after the awaited Call, so it holds the rows the unpacker
            // added, any error the exception handler set, or both.
            return reply;
        }

        /// <summary>
        /// etf申赎
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFCashSubcribeResponse>> ETFCashSubcribe(ETFCashSubcribeRequest request)
        {
            // As in the delivery query, the callbacks below write into this reply through the
            // closure.
            var reply = new Reply<ETFCashSubcribeResponse>();
            await new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_ETFFUND_SUB,
                PackerHandler = packer =>
                {
                    // This request starts with branch_no and then op_entrust_way, an order that
                    // differs from the delivery query; the AddValue list below follows the same
                    // order.
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_amount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("entrust_price", T2PackerFieldType.Double, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);



                    // Thirteen values match the thirteen fields above by position, so BranchNo
                    // fills branch_no, and EntrustPrice, added as the eleventh value, fills the
                    // Double field entrust_price.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                },
                ExceptionHandler = ex =>
                {
                    // The exception message is the only response data this method records, because
                    // no unpacker handler is set.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // After the awaited call, the reply carries an error only if the exception handler
            // ran; otherwise nothing from the service has been copied into it.
            return reply;
        }
    }
}
