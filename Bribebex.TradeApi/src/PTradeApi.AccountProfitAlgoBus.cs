/*
 * Wraps five UFX service calls: a paged history of scheme orders, per-strategy account profit, a
 * password sync, a front ID lookup, and withdrawal of an entrusted order. Every method has the
 * same shape. It creates a Reply and builds a UfxFunction bound to SysNodeId with a function
 * number and a PackerHandler that declares request fields and then appends values. An optional
 * UnPackerHandler copies result rows into the reply, and an ExceptionHandler records failures on
 * the reply rather than rethrowing them. The method then awaits Call and returns the reply. Only
 * the history query calls the service more than once, paging with a position string.
 */
using TORREBEX.Communication;

using TORREBEX.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Bribebex.WPF.Core;

using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 查询策略历史委托信息
        /// </summary>
        public async Task<Reply<QueryHisSchemeDetailInfoResponse>> QueryHisSchemeDetailInfoAsync(
            QueryHisSchemeDetailInfoRequest request)
        {
            // One reply gathers rows from every page, so Result holds all pages concatenated in
            // the order they arrive.
            var reply = new Reply<QueryHisSchemeDetailInfoResponse>();
            // count is the loop guard. It is seeded with the requested page size so the first call
            // happens, then reset and recounted on each page. If QueryRequestNum is zero or
            // negative, the body never runs and an empty, error-free reply is returned.
            int count = request.QueryRequestNum;
            // Paging cursor: empty on the first request, then the position_str of the last row
            // received, which is sent back as position_str on the next call.
            var positionStr = "";
            // The loop repeats only while no error is set and the previous page returned rows.
            // With QueryRequestNum 100, page one returns 100 rows ending with cursor "X", so a
            // second call is sent with "X". If that call returns 0 rows, count stays 0 and the
            // loop ends.
            while (!reply.HasError && count >= 1)
            {
                // Reset before the call so count reflects only this page; UnPackerHandler
                // increments it once per row.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 5180026,
                    PackerHandler = packer =>
                    {
                        // All fields are declared before any value is added. The 15 values below
                        // are appended in the same order as these 15 declarations, so adding or
                        // moving a field needs the matching AddValue moved with it.
                        packer.AddField("operator_no", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("opstation", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("fund_id", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("fund_account", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("asset_prop", T2PackerFieldType.C, 16000000u, 4u);
                        packer.AddField("scheme_code", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("scheme_ins_code", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("query_mode", T2PackerFieldType.Under, 16000000u, 4u);
                        packer.AddField("query_num", T2PackerFieldType.Under, 16000000u, 4u);
                        packer.AddField("exchange_type", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("report_code", T2PackerFieldType.S, 16000000u, 4u);
                        packer.AddField("begin_date", T2PackerFieldType.Under, 16000000u, 4u);
                        packer.AddField("end_date", T2PackerFieldType.Under, 16000000u, 4u);
                        packer.AddField("begin_entrust_no", T2PackerFieldType.Under, 16000000u, 4u);
                        packer.AddField("position_str", T2PackerFieldType.S, 16000000u, 4u);

                        packer.AddValue(request.OperatorNo);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.FundCode);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.SchemeCode);
                        packer.AddValue(request.SchemeInsCode);
                        packer.AddValue(request.QueryMode);
                        // query_num repeats the requested page size on every page; the loop itself
                        // places no cap on the total number of rows.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ReportCode);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.BeginEntrustNo);
                        // Empty on the first call; later calls carry the cursor captured from the
                        // previous page's last row.
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this page; each row becomes one response appended to
                        // the shared reply.
                        while (!unpacker.IsEOF)
                        {
                            var response = new QueryHisSchemeDetailInfoResponse();
                            // fund_account and asset_prop fall back to the request's own values
                            // when the row does not carry them.
                            response.FundAccount = unpacker.GetStr("fund_account", request.FundAccount);
                            response.AssetProp = unpacker.GetChar("asset_prop", request.AssetProp);
                            response.StrategyId = unpacker.GetInt("strategy_id");
                            response.SchemeInsCode = unpacker.GetStr("scheme_ins_code");
                            response.AlgoStatus = unpacker.GetChar("algo_status");
                            response.MarketNo = unpacker.GetStr("market_no");
                            response.ReportCode = unpacker.GetStr("report_code");
                            response.StockName = unpacker.GetStr("stock_name", "");
                            response.EntrustDirection = unpacker.GetStr("entrust_direction");
                            response.InsAmount = unpacker.GetDouble("ins_amount");
                            response.EntrustAmount = unpacker.GetDouble("entrust_amount");
                            response.DealAmount = unpacker.GetDouble("deal_amount");
                            response.DealBalance = unpacker.GetDouble("deal_balance");
                            response.DealAvgPrice = unpacker.GetDouble("deal_avg_price");
                            response.EntrustTimes = unpacker.GetInt("entrust_times");
                            response.CanceledTimes = unpacker.GetInt("canceled_times");
                            response.SchemeCode = unpacker.GetStr("scheme_code");
                            response.CreateDate = unpacker.GetInt("create_date");
                            response.ProfitBalance = unpacker.GetDouble("profit_balance", 0);
                            response.Fee = unpacker.GetDouble("entrust_fee", 0);
                            // Computed as profit minus fee, with both defaulting to 0 when absent;
                            // for example, profit_balance 120.5 and entrust_fee 3.5 give 117.
                            response.ProfitBalanceContainFee = response.ProfitBalance - response.Fee;

                            //补充字段
                            response.CreateDate = unpacker.GetInt("create_date", 0);
                            // Like the create_date read just above, this defaulted read overwrites
                            // the strategy_id value taken earlier in the row, so 0 is stored when
                            // the field is missing.
                            response.StrategyId = unpacker.GetInt("strategy_id", 0);
                            response.StrategyName = unpacker.GetStr("strategy_name", "");
                            // business_date and strategy_name also default (0 and empty) when the
                            // row lacks them.
                            response.BusinessDate = unpacker.GetInt("business_date", 0);



                            // Overwritten on every row, so after the page it holds the last row's
                            // cursor. A page with no rows leaves the previous value unchanged, but
                            // count then stops the loop.
                            positionStr = unpacker.GetStr("position_str");

                            // Result is shared by all iterations of the outer paging loop.
                            reply.Result.Add(response);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // UFX exceptions keep their numeric code, while any other exception
                        // contributes only its message. HasError then prevents further pages.
                        if (ex is UfxException _ex)
                            reply.SetError(_ex.ExceptionCode, _ex.Message);
                        else
                            reply.SetError(ex.Message);
                    }
                }.Call();
                // An empty cursor after a page means no more data. This also ends the loop when
                // the first call fails, because positionStr is still empty.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // If paging fails partway, the reply carries both the rows gathered so far and the
            // error.
            return reply;
        }

        /// <summary>
        /// 查询策略账户盈亏
        /// </summary>
        public async Task<Reply<QueryAccountProfitResponse>> QueryAccountProfitAsync(
            QueryAccountProfitRequest request)
        {
            // Single call with no paging; all rows come from one nested result packet.
            var reply = new Reply<QueryAccountProfitResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 402034,
                PackerHandler = packer =>
                {
                    // Steps run in a fixed order: the header first, then the field declarations,
                    // then RequestPacker, then the values. Moving any step changes the sequence
                    // the packer receives.
                    HeaderPacker.Invoke(packer);
                    packer.AddField("operator_no", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("opstation", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("asset_prop", T2PackerFieldType.C, 16000000u, 4u);
                    packer.AddField("begin_date", T2PackerFieldType.I, 16000000u, 4u);
                    packer.AddField("end_date", T2PackerFieldType.I, 16000000u, 4u);
                    packer.AddField("param_list", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("password", T2PackerFieldType.S, 16000000u, 4u);
                    RequestPacker.Invoke(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.ParamList);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    // The rows are not in the outer result. content is a raw nested packet that is
                    // reopened with its own unpacker.
                    var content = unpacker.GetRaw("content");
                    // The brace-less using scopes the nested unpacker to the while loop below, so
                    // it is disposed once all nested rows have been read.
                    using (var rawUnpacker = UcfContext.T2.GetT2UnPacker(content))
                    while (!rawUnpacker.IsEOF)
                    {
                        var response = new QueryAccountProfitResponse();
                        response.StrategyId = rawUnpacker.GetInt("strategy_id", 0);
                        response.StrategyName = rawUnpacker.GetStr("strategy_name", "");
                        // Account and asset property are copied from the request rather than read
                        // from the row, so every row carries the caller's values.
                        response.FundAccount = request.FundAccount;
                        response.AssetProp = request.AssetProp;
                        response.OperatorNo = rawUnpacker.GetStr("operator_no", "");
                        response.ActualProfit = rawUnpacker.GetDouble("actual_profit", 0);
                        response.Profit = rawUnpacker.GetDouble("profit", 0);
                        response.BusinessDate = rawUnpacker.GetInt("business_date", 0);
                        // Numeric fields here default to 0 when absent, while market_no and
                        // report_code are read without a default.
                        response.Fee = rawUnpacker.GetDouble("entrust_fee", 0);
                        response.MarketNo = rawUnpacker.GetStr("market_no");
                        response.StockCode = rawUnpacker.GetStr("report_code");
                        // One response per nested row; a nested packet with no rows leaves Result
                        // empty and the reply error-free.
                        reply.Result.Add(response);
                        rawUnpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    if (ex is UfxException _ex)
                        reply.SetError(_ex.ExceptionCode, _ex.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            // Callers distinguish an empty result from a failure only through the reply's error
            // state.
            return reply;
        }

        /// <summary>
        /// 进度条密码同步
        /// </summary>
        public async Task<Reply<AlgoBusSyncPasswordResponse>> AlgoBusSyncPasswordAsync(
            AlgoBusSyncPasswordRequest request)
        {
            // Nothing is read back, because no UnPackerHandler is set; success shows only as the
            // reply having no error.
            var reply = new Reply<AlgoBusSyncPasswordResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 402754,
                PackerHandler = packer =>
                {
                    // Same order as the profit query: header, then declarations, then
                    // RequestPacker, then values.
                    HeaderPacker.Invoke(packer);
                    packer.AddField("operator_no", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("asset_prop", T2PackerFieldType.C, 16000000u, 4u);
                    packer.AddField("password", T2PackerFieldType.S, 16000000u, 4u);
                    RequestPacker.Invoke(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                },
                ExceptionHandler = ex =>
                {
                    if (ex is UfxException _ex)
                        reply.SetError(_ex.ExceptionCode, _ex.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询算法前置ID
        /// </summary>
        public async Task<Reply<QueryAlgobusFrontIdResponse>> QueryAlgobusFrontIdAsync(QueryAlgobusFrontIdRequest request)
        {
            // A single value is expected back, stored on reply.Response rather than added to a
            // result list.
            var reply = new Reply<QueryAlgobusFrontIdResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180366,
                PackerHandler = packer =>
                {
                    HeaderPacker.Invoke(packer);
                    packer.AddField("operator_no", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("asset_prop", T2PackerFieldType.C, 16000000u, 4u);
                    packer.AddField("password", T2PackerFieldType.S, 16000000u, 4u);
                    RequestPacker.Invoke(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads only the current record without advancing, so any further rows are
                    // ignored; algobus_front_id is read without a default.
                    reply.Response.AlgobusFrontId = unpacker.GetStr("algobus_front_id");
                },
                ExceptionHandler = ex =>
                {
                    if (ex is UfxException _ex)
                        reply.SetError(_ex.ExceptionCode, _ex.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        /// <summary>
        /// 强平订单委托撤单
        /// </summary>
        public async Task<Reply<AlgoEntrustWithdrawResponse>> AlgoEntrustWithdrawAsync(AlgoEntrustWithdrawRequest request)
        {
            // Success here means no error was set, either by the exception handler or by the
            // corporationinfo check below.
            var reply = new Reply<AlgoEntrustWithdrawResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180034,
                PackerHandler = packer =>
                {
                    // Unlike the three calls above, no HeaderPacker or RequestPacker runs here.
                    // All 12 fields are declared here, and the 12 values below follow the same
                    // order.
                    packer.AddField("operator_no", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("opstation", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("fund_id", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("fund_account", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("asset_prop", T2PackerFieldType.C, 16000000u, 4u);
                    packer.AddField("subject_code", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("strategy_id", T2PackerFieldType.Under, 16000000u, 4u);
                    packer.AddField("log_id", T2PackerFieldType.Under, 16000000u, 4u);
                    packer.AddField("business_date", T2PackerFieldType.Under, 16000000u, 4u);
                    packer.AddField("exchange_type", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("market_no", T2PackerFieldType.S, 16000000u, 4u);
                    packer.AddField("entrust_no", T2PackerFieldType.Under, 16000000u, 4u);

                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundCode);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.SubjectCode);
                    packer.AddValue(request.StrategyId);
                    packer.AddValue(request.LogId);
                    packer.AddValue(request.BusinessDate);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.MarketNo);
                    packer.AddValue(request.EntrustNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // Business failure is reported inside a normal result: corporationinfo is a
                    // raw nested packet carrying an errorno.
                    var errorInfo = unpacker.GetRaw("corporationinfo");
                    // A null or empty corporationinfo is treated as success and leaves the reply
                    // without an error.
                    if (errorInfo != null && errorInfo.Length > 0)
                    {
                        using (var innerUnpacker = UcfContext.T2.GetT2UnPacker(errorInfo))
                        {
                            // A missing errorno defaults to -1 and so counts as failure; only an
                            // explicit 0 passes.
                            var errorNo = innerUnpacker.GetInt("errorno", -1);
                            if (errorNo != 0)
                            {
                                // The error code comes from the nested packet, while the message
                                // is read from the outer result's errorinfo field.
                                var errorInfoStr = unpacker.GetStr("errorinfo");
                                reply.SetError(errorNo, errorInfoStr);
                                // Returning from inside the using block still disposes the nested
                                // unpacker.
                                return;
                            }
                        }
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Call failures land here instead; the corporationinfo check above only covers
                    // results that actually arrived.
                    if (ex is UfxException _ex)
                        reply.SetError(_ex.ExceptionCode, _ex.Message);
                    else
                        reply.SetError(ex.Message);
                }
            }.Call();
            // The reply's error state is the only outcome this method reports.
            return reply;
        }
    }
}
