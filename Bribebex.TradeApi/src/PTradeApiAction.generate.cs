/*
 * Wraps four gateway functions as async methods on the partial PTradeApi class: one builds a
 * strategy scheme detail, and three query day-trade historical floating income, scheme orders and
 * scheme deals. Each method creates a UfxFunction for SysNodeId with a function number and three
 * handlers. The packer handler runs HeaderPacker, declares fields, runs RequestPacker and then
 * adds values by position. The unpacker handler turns reply rows into response objects stored in a
 * Reply, and the exception handler records the message through SetError. The three queries page
 * through results with a PositionStr cursor and QueryRequestNum, and the handler lambdas update
 * the captured reply, count and cursor locals that the paging loop reads after each awaited call.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Sends one build request with function 362553 and returns a Reply holding whatever rows
        /// the unpacker handler added. Errors are not thrown to the caller; they are recorded on
        /// the reply through the exception handler.
        /// </summary>
        public async Task<Reply<StrategySchemeDetailBuildResponse>> StrategySchemeDetailBuild(StrategySchemeDetailBuildRequest request)
        {
            // The reply is created before the call so the unpacker and exception handler lambdas
            // can capture it and fill it while Call runs.
            var reply = new Reply<StrategySchemeDetailBuildResponse>();
            // Call is awaited before the method returns, so by the time the reply is returned, the
            // handlers have already filled it or set an error on it.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362553,
                PackerHandler = packer =>
                {
                    // Header fields go first. Every AddField below must be matched by exactly one
                    // AddValue in the same order, because values are bound to fields by position.
                    HeaderPacker(packer);
                    // The field list and the value list below follow the same 23-name order,
                    // starting with OpStation and ending with CashOrderCount. Adding, removing or
                    // moving a field means making the same change in the AddValue block.
                    packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("UserToken", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("AssetProp", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("StrategyNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("SchemeNo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("TurnoverCheck", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("SchemeDetailNo", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("CashValue", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("BegELTime", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("EndELTime", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("StockCode", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("NeedAuth", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("StockOrderCount", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("CashOrderCount", T2PackerFieldType.Int, 16000000, 4);

                    // RequestPacker runs between the field declarations and the values, so
                    // anything it adds comes before the request values.
                    RequestPacker(packer, request);

                    // Values are taken straight from the request without defaults or checks, so
                    // each value is sent exactly as the caller set it, in the order the fields
                    // were declared above.
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.StrategyNo);
                    packer.AddValue(request.SchemeNo);
                    packer.AddValue(request.TurnoverCheck);
                    packer.AddValue(request.SchemeDetailNo);
                    packer.AddValue(request.CashValue);
                    packer.AddValue(request.BegELTime);
                    packer.AddValue(request.EndELTime);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.NeedAuth);
                    packer.AddValue(request.StockOrderCount);
                    packer.AddValue(request.CashOrderCount);
                },
                UnPackerHandler = unpacker =>
                {
                    // This call takes only the current row of the reply, with no loop. ErrorInfo
                    // defaults to an empty string when the field is absent.
                    reply.Result.Add(new StrategySchemeDetailBuildResponse
                    {
                        FundAccount = unpacker.GetStr("FundAccount"),
                        ErrorInfo = unpacker.GetStr("ErrorInfo", "")
                    });
                },
                ExceptionHandler = ex => reply.SetError(ex.Message)
            }.Call();

            // For this single-call method the reply holds at most the one row read by the unpacker
            // handler, or an error message set by the exception handler.
            return reply;
        }

        /// <summary>
        /// Pages through function 362540 and collects every row of every page into one reply. Each
        /// row is enriched locally with a progress string, settings parsed from StrategyParam and a
        /// net buy balance.
        /// </summary>
        public async Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> QueryDayTradeStrategyHisFloatIncome(DayTradeStrategyHisFloatIncomeQryRequest request)
        {
            var reply = new Reply<DayTradeStrategyHisFloatIncomeQryResponse>();
            // Starting count at the effective page size makes the loop condition true on entry.
            // The Math.Max keeps the threshold at least 1, so a page size of 0 still needs one row
            // per page to continue.
            var count = Math.Max(1, request.QueryRequestNum);
            // An empty cursor is sent on the first request. After each page it holds the
            // PositionStr of the last row read.
            var positionStr = "";
            // Pagination loop: count starts at QueryRequestNum so the first page is always
            // requested. A page returning fewer rows than QueryRequestNum ends the loop, as does
            // any error set by the exception handler. If QueryRequestNum is zero or negative, the
            // loop keeps running while pages return rows, so an empty page ends it.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the condition reflects only the rows of the page just
                // fetched. For example, with QueryRequestNum 50 a page of 50 rows requests another
                // page, and a page of 37 rows stops.
                count = 0;
                // A new UfxFunction is built for every page. Its handlers capture positionStr and
                // count, so the cursor that gets packed is the value left by the previous page's
                // unpacker.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362540,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker goes first here too, so the header fields come before this
                        // function's own fields, just as in the build call.
                        HeaderPacker(packer);
                        packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("UserToken", T2PackerFieldType.String, 16000000, 4);
                        // AssetProp is declared as Char here, while the build call declares it as
                        // String. The declared type travels with the value to the gateway.
                        packer.AddField("AssetProp", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("BeginDate", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("EndDate", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("StrategyNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("SchemeNo", T2PackerFieldType.String, 16000000, 4);
                        // The cursor and the page size are the last two fields. Their values are
                        // the last two AddValue calls, so the two lists stay aligned at the end.
                        packer.AddField("PositionStr", T2PackerFieldType.String, 16000000, 4);
                        // The raw QueryRequestNum is declared and sent to the gateway, while the
                        // loop condition compares count against Math.Max(1, QueryRequestNum).
                        packer.AddField("QueryRequestNum", T2PackerFieldType.Int, 16000000, 4);

                        RequestPacker(packer, request);

                        // The value order mirrors the field order above, from OpEntrustWay through
                        // SchemeNo. BeginDate and EndDate are passed through unchanged from the
                        // request.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.StrategyNo);
                        packer.AddValue(request.SchemeNo);
                        // The cursor comes from the last row of the previous page. It is empty on
                        // the first call, so the first page starts from the beginning.
                        packer.AddValue(positionStr);
                        // The page size is sent unclamped, so a value of 0 or less reaches the
                        // gateway as given.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Read every row of this page. count tracks how many rows arrived, and the
                        // paging loop uses it to decide whether to ask for another page.
                        while(!unpacker.IsEOF)
                        {
                            // Most fields are read by name with no fallback. StrategyParam,
                            // ReportAmount and DealAmount are given explicit defaults of "" and 0.
                            var response = new DayTradeStrategyHisFloatIncomeQryResponse
                            {
                                FundAccount = unpacker.GetStr("FundAccount"),
                                InitDate = unpacker.GetInt("InitDate"),
                                SchemeNo = unpacker.GetStr("SchemeNo"),
                                SchemeName = unpacker.GetStr("SchemeName"),
                                SchemeStatus = unpacker.GetChar("SchemeStatus"),
                                StrategyName = unpacker.GetStr("StrategyName"),
                                TrimTime = unpacker.GetInt("TrimTime"),
                                ValidDate = unpacker.GetInt("ValidDate"),
                                TodayFare = unpacker.GetDouble("TodayFare"),
                                TodayIncome = unpacker.GetDouble("TodayIncome"),
                                BuyBalance = unpacker.GetDouble("BuyBalance"),
                                SellBalance = unpacker.GetDouble("SellBalance"),
                                TotalBuyBalance = unpacker.GetDouble("TotalBuyBalance"),
                                TotalSellBalance = unpacker.GetDouble("TotalSellBalance"),
                                TotalIncomeBalance = unpacker.GetDouble("TotalIncomeBalance"),
                                TotalFare = unpacker.GetDouble("TotalFare"),
                                PositionStr = unpacker.GetStr("PositionStr"),
                                StrategyParam = unpacker.GetStr("StrategyParam", ""),
                                ReportAmount = unpacker.GetDouble("ReportAmount", 0),
                                DealAmount = unpacker.GetDouble("DealAmount", 0),
                            };
                            // Displayed as "(dealt/reported)". For example, 300 dealt of 1000
                            // reported gives "(300/1000)". Both default to 0 when the fields are
                            // absent, giving "(0/0)".
                            response.Progress = $"({response.DealAmount}/{response.ReportAmount})";
                            // When StrategyParam is empty, or the default "", parsing is skipped
                            // and StartTime, EndTime and the two overflow settings keep their
                            // initial values.
                            if(!string.IsNullOrEmpty(response.StrategyParam))
                            {
                                // StrategyParam is a '|'-separated list of key=value pairs, for
                                // example "StartTime=0930|EndTime=1130". Only the four keys in the
                                // switch are kept, and any other key is ignored.
                                var sArray = response.StrategyParam.Split('|');
                                // Pairs are handled in order, so when a key appears more than
                                // once, the last occurrence wins. For example,
                                // "StartTime=0930|StartTime=1000" leaves StartTime as "1000".
                                foreach(var s in sArray)
                                {
                                    // Only pArray[1] is used, so a value that itself contains '='
                                    // is cut at that sign. For example, "EndTime=11=30" stores
                                    // "11".
                                    var pArray = s.Split('=');
                                    // A segment with no '=' has no pArray[1]. Reading it in one of
                                    // the cases below would throw. An unrecognised key without '='
                                    // is never indexed past [0].
                                    switch(pArray[0])
                                    {
                                        // Key matching is exact and case-sensitive, and the values
                                        // are stored as the raw strings, without any time or flag
                                        // conversion.
                                        case "StartTime":
                                            response.StartTime = pArray[1];
                                            break;
                                        case "EndTime":
                                            response.EndTime = pArray[1];
                                            break;
                                        case "StopSellingWhileBuyOverflow":
                                            response.StopSellingWhileBuyOverflow = pArray[1];
                                            break;
                                        case "CancelOverflowOrderAfterClearTime":
                                            response.CancelOverflowOrderAfterClearTime = pArray[1];
                                            break;
                                    }
                                }
                                
                            }
                            // Net buy is buy balance minus sell balance. For example, 12000 bought
                            // and 8000 sold gives 4000, and the result is negative when selling
                            // exceeds buying.
                            response.NetBuyBalance = response.BuyBalance - response.SellBalance;
                            // Remember this row's PositionStr as the cursor. After the loop it
                            // holds the last row's value, which the next page request sends.
                            positionStr = response.PositionStr;
                            // Rows build up in reply.Result across all pages, so the returned list
                            // holds every page in the order it was received.
                            reply.Result.Add(response);

                            // Next moves to the following row before count is increased, so IsEOF
                            // is checked against the new position on the next pass. Here count
                            // equals the number of rows added from this page.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            }

            // The loop exits after a page with fewer rows than the effective page size, or once
            // HasError becomes true.
            return reply;
        }

        /// <summary>
        /// Pages through the scheme order query, function 362542, with the same cursor and
        /// page-size loop as QueryDayTradeStrategyHisFloatIncome, and maps each row to a
        /// StrategySchemeEntrustQryResponse.
        /// </summary>
        public async Task<Reply<StrategySchemeEntrustQryResponse>> QueryStrategySchemeEntrust(StrategySchemeEntrustQryRequest request)
        {
            // As in the other queries, the reply is captured by the handlers and holds all rows
            // from all pages, or the error message.
            var reply = new Reply<StrategySchemeEntrustQryResponse>();
            // Same paging scheme as the day-trade income query: pages are requested until one
            // returns fewer than QueryRequestNum rows or an error is set.
            var count = Math.Max(1, request.QueryRequestNum);
            // The cursor starts empty for the first page and then carries the last row's
            // PositionStr into the next request.
            var positionStr = "";
            // The loop condition is the same as in the income query. For example, with
            // QueryRequestNum 20, pages of 20 and 20 rows lead to a third request, and a third
            // page of 5 rows ends the loop with 45 rows.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                // A fresh function object is used per page, so every request packs the current
                // positionStr.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362542,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("UserToken", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("AssetProp", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                        // In this call SchemeNo is declared before StrategyNo, the reverse of the
                        // income query. The values at SchemeNo and StrategyNo below follow this
                        // same order.
                        packer.AddField("SchemeNo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("StrategyNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("PositionStr", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("QueryRequestNum", T2PackerFieldType.Int, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.SchemeNo);
                        packer.AddValue(request.StrategyNo);
                        // The cursor goes into the PositionStr slot declared just before
                        // QueryRequestNum.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every row of the current page is read until IsEOF, and count is raised
                        // once per row for the paging decision.
                        while(!unpacker.IsEOF)
                        {
                            // Every field except PositionStr is read with a fallback: 0 for the
                            // integers and "" for the strings, so a row without ExchangeType gets
                            // "".
                            var response = new StrategySchemeEntrustQryResponse
                            {
                                InitDate = unpacker.GetInt("InitDate", 0),
                                SchemeNo = unpacker.GetStr("SchemeNo", ""),
                                SchemeDetailNo = unpacker.GetStr("SchemeDetailNo", ""),
                                StrategyNo = unpacker.GetInt("StrategyNo", 0),
                                StockCode = unpacker.GetStr("StockCode", ""),
                                PositionStr = unpacker.GetStr("PositionStr"),
                                ExchangeType = unpacker.GetStr("ExchangeType", "")
                            };
                            {
                                // EntrustNo is read through ExtractEntrustNo rather than directly
                                // from a field. It is reformatted with the exchange type only when
                                // an exchange type is present. Otherwise the extracted value is
                                // kept as is.
                                response.EntrustNo = ExtractEntrustNo(unpacker);
                                // An ExchangeType that is empty or absent (the "" fallback) leaves
                                // EntrustNo exactly as returned by ExtractEntrustNo.
                                if (!string.IsNullOrEmpty(response.ExchangeType))
                                {
                                    response.EntrustNo = FormatMessage(response.EntrustNo, response.ExchangeType);
                                }
                            }
                            // The cursor for the next page is the PositionStr of the last row on
                            // this page.
                            positionStr = response.PositionStr;
                            // The row is added only after EntrustNo is settled, so the stored
                            // object already holds the final formatted value.
                            reply.Result.Add(response);

                            // Advance and count happen together, once per row read, so count
                            // matches the rows added from this page.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            }

            // The returned reply combines the rows of every page fetched before the loop stopped.
            return reply;
        }

        /// <summary>
        /// Pages through the scheme deal query, function 362546. The request fields, paging and row
        /// mapping match QueryStrategySchemeEntrust, with StrategySchemeDealQryResponse as the row
        /// type.
        /// </summary>
        public async Task<Reply<StrategySchemeDealQryResponse>> StrategySchemeDealQry(StrategySchemeDealQryRequest request)
        {
            // The reply collects the rows across pages and is filled by the captured handlers
            // during each awaited Call.
            var reply = new Reply<StrategySchemeDealQryResponse>();
            // Same paging scheme as the other queries, with PositionStr as the cursor and
            // QueryRequestNum as the page size.
            var count = Math.Max(1, request.QueryRequestNum);
            var positionStr = "";
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                // One call per page. The handlers update count and positionStr, which the while
                // condition reads again once the await finishes.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362546,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("UserToken", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("AssetProp", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.String, 16000000, 4);
                        // The field order here matches the scheme order query, with SchemeNo
                        // before StrategyNo, then the cursor, then the page size.
                        packer.AddField("SchemeNo", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("StrategyNo", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("PositionStr", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("QueryRequestNum", T2PackerFieldType.Int, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The values follow the declared order exactly, so SchemeNo comes before
                        // StrategyNo here.
                        packer.AddValue(request.SchemeNo);
                        packer.AddValue(request.StrategyNo);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads the rows of this page until IsEOF. An empty page leaves count at
                        // 0, which ends the paging loop.
                        while (!unpacker.IsEOF)
                        {
                            // Each field except PositionStr has an explicit fallback, so missing
                            // integer columns become 0 and missing string columns become "".
                            var response = new StrategySchemeDealQryResponse
                            {
                                InitDate = unpacker.GetInt("InitDate", 0),
                                SchemeNo = unpacker.GetStr("SchemeNo", ""),
                                SchemeDetailNo = unpacker.GetStr("SchemeDetailNo", ""),
                                StrategyNo = unpacker.GetInt("StrategyNo", 0),
                                StockCode = unpacker.GetStr("StockCode", ""),
                                PositionStr = unpacker.GetStr("PositionStr"),
                                ExchangeType = unpacker.GetStr("ExchangeType", "")
                            };
                            {
                                // The same EntrustNo handling as the scheme order query: the value
                                // is formatted with the exchange type only when ExchangeType is
                                // non-empty.
                                response.EntrustNo = ExtractEntrustNo(unpacker);
                                // An empty ExchangeType skips FormatMessage and keeps the value
                                // from ExtractEntrustNo, the same rule as in the order query.
                                if (!string.IsNullOrEmpty(response.ExchangeType))
                                {
                                    response.EntrustNo = FormatMessage(response.EntrustNo, response.ExchangeType);
                                }
                            }
                            // The last row's PositionStr becomes the cursor for the next page
                            // request, if there is one.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);

                            // Next and count++ run once per row, so count ends equal to the number
                            // of deal rows on this page.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            }

            // The result holds the deal rows from all pages fetched, in the order they were
            // received.
            return reply;
        }

    }
}
