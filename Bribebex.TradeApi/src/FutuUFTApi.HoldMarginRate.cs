/*
 * Queries futures positions, margin rates and historical trades over UFX, paging through each
 * server-side result set until it is exhausted. Each method builds a UfxFunction with a function
 * number, a packer that declares fields and then writes values in the same order, an unpacker that
 * turns rows into responses, and an exception handler that marks the reply as failed. The lambdas
 * share the method's reply, count and positionStr with the surrounding loop. The loop depends on
 * the unpacker having updated count and positionStr by the time the awaited Call returns.
 */
using TORREBEX.Communication;
using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class FutuUFTApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// 查询持仓
        /// </summary>
        public async Task<Reply<FutuQryHoldResponse>> QryHold(FutuQryHoldRequest request)
        {
            var reply = new Reply<FutuQryHoldResponse>();
            // The threshold is clamped to at least 1 so the first request is always sent. With
            // QueryRequestNum 50, a page of 50 rows triggers another request and a page of 37 ends
            // the loop. With QueryRequestNum 0 the threshold is 1, so paging continues only while
            // a page returns at least one row.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";//如果count不为0,传入之前请求返回的PositionStr
            // Stops on the first error, or once a page returns fewer rows than the threshold. A
            // final page of exactly the threshold size leads to one more request before the loop
            // ends.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each request so the condition checks only this page's rows. Without
                // the reset, count would stay at or above the threshold after the first full page.
                count = 0;
                await new UfxFunction(DataHandler)
                {
                    FunctionNo = FutuFunctionKey.FUNC_INVESTORPOSITION_QRY,
                    PackerHandler = packer =>
                    {
                        // The ten field declarations pair by position with the ten AddValue calls
                        // below, so both lists must change together.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.String);
                        packer.AddField("branch_no", T2PackerFieldType.Int);
                        packer.AddField("client_id", T2PackerFieldType.String);
                        packer.AddField("fund_account", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("user_token", T2PackerFieldType.String);
                        packer.AddField("asset_prop", T2PackerFieldType.Char);
                        packer.AddField("request_num", T2PackerFieldType.Int);
                        packer.AddField("position_str", T2PackerFieldType.String);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // The unclamped QueryRequestNum is sent, so a value of 0 goes to the
                        // server as 0 even though the loop threshold is 1.
                        packer.AddValue(request.QueryRequestNum);
                        // Empty on the first request; after that it carries the position_str of
                        // the last row of the previous page.
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each row becomes a separate response appended to reply.Result, so rows
                        // accumulate across pages.
                        while (!unpacker.IsEOF)
                        {
                            var res = reply.Result;
                            var response = new FutuQryHoldResponse();
                            // Every position row built here gets HSFlag set to true.
                            response.HSFlag = true;
                            response.ExchangeType = unpacker.GetStr("exchange_type");
                            response.ContractCode = unpacker.GetStr("futu_code");
                            response.EntrustBS = unpacker.GetChar("entrust_bs");
                            response.EnableAmount = unpacker.GetInt("enable_amount");
                            response.TodayHoldAmount = unpacker.GetInt("prize_enable_amount");
                            response.TodayEnableAmount = unpacker.GetInt("today_enable_amount");
                            response.OldHoldAmount = unpacker.GetInt("bid_enable_amount");
                            // Derived from two row fields: enable_amount 10 and
                            // today_enable_amount 4 give OldEnableAmount 6.
                            response.OldEnableAmount = response.EnableAmount - response.TodayEnableAmount;
                            // Today's and earlier holdings are read from prize_enable_amount and
                            // bid_enable_amount. For example, 3 and 5 give HoldAmount 8.
                            response.HoldAmount = response.TodayHoldAmount + response.OldHoldAmount;
                            response.HedgeType = unpacker.GetChar("hedge_type");
                            response.OpenPrice = unpacker.GetDouble("basic_price");//持仓均价
                            response.PositionPrice = unpacker.GetDouble("hedge_profit_ratio1");//市价
                            response.Margin = unpacker.GetDouble("xyy1");//保证金
                            response.HoldProfit = unpacker.GetDouble("hiss_assure_income");//浮动盈亏
                            res.Add(response);

                            // Overwritten on every row, so after the page ends it holds the last
                            // row's cursor for the next request.
                            positionStr = unpacker.GetStr("position_str");
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error ends the while loop through HasError, so no further
                        // page is requested.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The reply is returned whether or not an error was recorded, so callers must check
            // HasError.
            return reply;
        }
        /// <summary>
        /// 保证金查询
        /// </summary>
        public async Task<Reply<FutuQryMarginRateResponse>> QryMarginRate(FutuQryMarginRateRequest request)
        {
            var reply = new Reply<FutuQryMarginRateResponse>();
            // Same paging scheme as QryHold: the threshold is at least 1 and the loop repeats
            // while a page fills it.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";//如果count不为0,传入之前请求返回的PositionStr
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                await new UfxFunction(DataHandler)
                {
                    FunctionNo = FutuFunctionKey.FUNC_INSTRUMENTMARGINRATE_QRY,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.String);
                        packer.AddField("branch_no", T2PackerFieldType.Int);
                        packer.AddField("client_id", T2PackerFieldType.String);
                        packer.AddField("fund_account", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("user_token", T2PackerFieldType.String);
                        packer.AddField("asset_prop", T2PackerFieldType.Char);
                        packer.AddField("request_num", T2PackerFieldType.Int);
                        // The field list and value order are the same as for the position query,
                        // sent under the margin-rate function number.
                        packer.AddField("position_str", T2PackerFieldType.String);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The server sends long and short rates as separate rows, which are
                            // folded into one response per contract code and hedge type.
                            var contractCode = unpacker.GetStr("futu_code");
                            var hedgeType = unpacker.GetChar("hedge_type");
                            var entrustBS = unpacker.GetChar("entrust_bs");
                            // The search runs over every result gathered so far, including earlier
                            // pages, so a long and short pair split across pages still merges into
                            // one entry.
                            var response = reply.Result.FirstOrDefault(r => r.ContractCode == contractCode && r.HedgeFlag == hedgeType);
                            if (response == null)
                            {
                                response = new FutuQryMarginRateResponse();
                                response.ContractCode = contractCode;
                                response.HedgeFlag = hedgeType;
                                // Only '1' fills the long side; every other entrust_bs value fills
                                // the short side. For example, rows for one contract and hedge
                                // type with '1' and then '2' yield a single response carrying both
                                // the Long and Short fare and ratio.
                                if (entrustBS == '1')
                                {
                                    response.LongMarginFare = unpacker.GetDouble("device_type");
                                    response.LongMarginRatio = unpacker.GetDouble("warranty_quota");
                                }
                                else
                                {
                                    response.ShortMarginFare = unpacker.GetDouble("device_type");
                                    response.ShortMarginRatio = unpacker.GetDouble("warranty_quota");
                                }
                                reply.Result.Add(response);
                            }
                            else
                            {
                                // On a match, only the side named by this row is written, leaving
                                // the other side as the earlier row set it.
                                if (entrustBS == '1')
                                {
                                    response.LongMarginFare = unpacker.GetDouble("device_type");
                                    response.LongMarginRatio = unpacker.GetDouble("warranty_quota");
                                }
                                else
                                {
                                    response.ShortMarginFare = unpacker.GetDouble("device_type");
                                    response.ShortMarginRatio = unpacker.GetDouble("warranty_quota");
                                }
                            }
                            // The cursor advances per raw row, and count below also counts raw
                            // rows rather than merged entries. The paging check therefore compares
                            // against rows received, even though Result may hold fewer entries.
                            positionStr = unpacker.GetStr("position_str");
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error stops paging exactly as in QryHold.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The returned reply holds at most one entry per contract code and hedge type pair.
            return reply;
        }
        /// <summary>
        /// Pages through historical trades using the same cursor loop, adding BeginDate and EndDate
        /// to the request. Unlike the margin query, every row becomes its own response with no
        /// merging.
        /// </summary>
        public async Task<Reply<FutuQryHisDealResponse>> QryHisDeal(FutuQryHisDealRequest request)
        {
            var reply = new Reply<FutuQryHisDealResponse>();
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";
            // Loop ends on error or on a page shorter than max(1, QueryRequestNum), as in the
            // other two queries.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                await new UfxFunction(DataHandler)
                {
                    FunctionNo = FutuFunctionKey.FUNC_HISTRADE_QRY,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char);
                        packer.AddField("op_station", T2PackerFieldType.String);
                        packer.AddField("branch_no", T2PackerFieldType.Int);
                        packer.AddField("client_id", T2PackerFieldType.String);
                        packer.AddField("fund_account", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("user_token", T2PackerFieldType.String);
                        packer.AddField("asset_prop", T2PackerFieldType.Char);
                        // Twelve fields here, with begin_date and end_date inserted before
                        // request_num. The AddValue calls below must follow this same order.
                        packer.AddField("begin_date", T2PackerFieldType.Int);
                        packer.AddField("end_date", T2PackerFieldType.Int);
                        packer.AddField("request_num", T2PackerFieldType.Int);
                        packer.AddField("position_str", T2PackerFieldType.String);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Dates are sent as integers taken directly from the request, without
                        // conversion here.
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var res = reply.Result;
                            var response = new FutuQryHisDealResponse();
                            response.InitDate = unpacker.GetInt("init_date");
                            response.SerialNo = unpacker.GetInt("business_no");
                            response.EntrustNo = unpacker.GetStr("entrust_no");
                            response.ExchangeType = unpacker.GetStr("exchange_type");
                            response.FuturesAccount = unpacker.GetStr("fund_account");
                            response.FutuCode = unpacker.GetStr("futu_code");
                            response.MoneyType = unpacker.GetStr("money_type");
                            response.FuturesDirection = unpacker.GetChar("futures_direction");
                            response.EntrustBS = unpacker.GetChar("entrust_bs");
                            response.BusinessPrice = unpacker.GetDouble("business_price");
                            response.AmountPerHand = unpacker.GetInt("contract_unit");
                            response.BusinessTime = unpacker.GetInt("business_time");
                            response.BusinessAmount = unpacker.GetInt("business_amount");
                            response.BusinessFare = unpacker.GetDouble("business_fare");
                            response.DropIncome = unpacker.GetDouble("clear_income");
                            response.DropIncomeFloat = unpacker.GetDouble("clear_income_float");
                            response.BusinessId = unpacker.GetStr("business_id");
                            // The cursor is read before Next moves to the following row, so it
                            // belongs to the row just converted.
                            positionStr = unpacker.GetStr("position_str");
                            res.Add(response);
                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error marks the reply and stops further page requests.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Returns all collected trade rows in the order the server sent them, page after page.
            return reply;
        }
    }

}
