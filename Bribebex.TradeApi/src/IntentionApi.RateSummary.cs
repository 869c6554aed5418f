/*
 * Queries four rate and summary lists, each by sending one numbered UFX function request per page
 * and collecting the returned rows into a single Reply. Every method follows the same path: a
 * UfxFunction built over the shared dataHandler field packs the request's account and client
 * fields plus a paging cursor. Its unpacker handler turns each returned row into a response object
 * appended to reply.Result, and its exception handler records the error on the reply. The cursor
 * is the position_str of the last row read, carried between pages in a local variable that the
 * packer lambda reads on the next call. Paging goes on while a page comes back full and no error
 * is set, and a QueryRequestNum of zero or less limits a method to a single call.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// Collects the pages of rows returned by function 363111 into one Reply. The returned
        /// reply holds the rows gathered across all pages and, if a call failed, the error message
        /// recorded by the exception handler.
        /// </summary>
        public async Task<Reply<IntentionCodeRateGetResponse>> OnIntentionCodeRateGetRequest(IntentionCodeRateGetRequest request)
        {
            Reply<IntentionCodeRateGetResponse> reply = new Reply<IntentionCodeRateGetResponse>();
            // Seeding count with QueryRequestNum makes the count test pass on the first pass, so
            // the first page is requested without any special case.
            int count = request.QueryRequestNum;
            // Starts empty for the first call, then holds the position_str of the last row read so
            // the next page continues from there.
            string positionStr = "";
            // The loop fetches another page only while the last page came back full, so a page
            // with fewer rows than QueryRequestNum ends the query. If QueryRequestNum is zero or
            // less, only one page is requested.
            while (reply.HasError == false && count >= request.QueryRequestNum)
            {
                // Reset before each call so the loop test compares QueryRequestNum with the rows
                // of the latest page only, not a running total.
                count = 0;
                // Each page's call is awaited before the loop condition is checked again, so pages
                // are requested one after another and never overlap.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363111,
                    PackerHandler = packer =>
                    {
                        // The field declarations come first and the values below follow them in
                        // the same order. A new field needs both an AddField here and an AddValue
                        // at the matching position.
                        packer.AddField("op_entrust_way", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.I, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.I, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // The lambda captures the local positionStr itself rather than a copy of
                        // its value, so each page sends the cursor left by the previous page's
                        // last row.
                        packer.AddValue(positionStr);
                        // The same page size is sent on every page, which keeps it equal to the
                        // threshold that the loop test uses.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads rows until the unpacker reports end of data. An empty page leaves
                        // count at zero, which ends the loop when QueryRequestNum is positive.
                        while (unpacker.IsEOF == false)
                        {
                            // All pages append to the same reply.Result list, so the final list is
                            // the pages joined in the order they were received.
                            List<IntentionCodeRateGetResponse> responses = reply.Result;
                            IntentionCodeRateGetResponse response = new IntentionCodeRateGetResponse()
                            {
                                StockCode = unpacker.GetStr("stock_code", ""),
                                OrderSide = unpacker.GetInt("order_side", 0),
                                EntrustTerm = unpacker.GetInt("entrust_term", 0),
                                EntrustRate = unpacker.GetDouble("entrust_rate", 0),
                                PositionStr = unpacker.GetStr("position_str", "")
                            };
                            // Overwritten on each row, so once the page is read only the last
                            // row's position_str remains as the cursor.
                            positionStr = response.PositionStr;
                            responses.Add(response);
                            unpacker.Next();
                            // Example: with QueryRequestNum 50, a first page of 50 rows leaves
                            // count at 50, so the loop runs again using row 50's cursor. A second
                            // page of 12 rows leaves count at 12, which is less than 50, so the
                            // loop ends with 62 rows in the list.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The while test checks reply.HasError, so once the reply reports an error
                        // no further page is requested.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Without this break, a QueryRequestNum of zero or less would keep the loop
                // running, since any row count is at least that large. The break limits such
                // requests to one call, whatever the page holds.
                if (request.QueryRequestNum <= 0)
                {
                    break;
                }
            }
            // Returned the same way whether paging ended on a short page, an error or the
            // single-call break.
            return reply;
        }

        /// <summary>
        /// Pages through function 363112 exactly as the code-rate query does, with a request of the
        /// same shape. Only the row fields read back differ.
        /// </summary>
        public async Task<Reply<IntentionExchangeRateGetResponse>> OnIntentionExchangeRateGetRequest(IntentionExchangeRateGetRequest request)
        {
            Reply<IntentionExchangeRateGetResponse> reply = new Reply<IntentionExchangeRateGetResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";
            // Stops on a recorded error or on a page shorter than QueryRequestNum. When
            // QueryRequestNum is not positive, the break below stops it instead.
            while (reply.HasError == false && count >= request.QueryRequestNum)
            {
                count = 0;
                // Awaited, so the handlers for this page have run their course before the loop
                // decides whether to ask for another page.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363112,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.I, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.I, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // Cursor from the previous page's last row, or empty on the first call.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (unpacker.IsEOF == false)
                        {
                            List<IntentionExchangeRateGetResponse> responses = reply.Result;
                            // Dates and terms are read as integers and rates as doubles, with zero
                            // or an empty string passed as the second argument of each getter.
                            IntentionExchangeRateGetResponse response = new IntentionExchangeRateGetResponse()
                            {
                                InitDate = unpacker.GetInt("init_date", 0),
                                StockType = unpacker.GetStr("stock_type", ""),
                                UpTerm = unpacker.GetInt("up_term", 0),
                                DownTerm = unpacker.GetInt("down_term", 0),
                                UpRate = unpacker.GetDouble("up_rate", 0),
                                DownRate = unpacker.GetDouble("down_rate", 0),
                                RateDiff = unpacker.GetDouble("rate_diff", 0),
                                ModifyDate = unpacker.GetInt("modify_date", 0),
                                PositionStr = unpacker.GetStr("position_str", "")
                            };
                            // Only the last row's position_str survives the page, and it becomes
                            // the cursor for the next call.
                            positionStr = response.PositionStr;
                            responses.Add(response);
                            unpacker.Next();
                            // Counts the rows of this page alone. The loop compares this count
                            // with QueryRequestNum to decide whether to fetch again.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // An error here ends the paging after the current page.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Keeps a non-positive page size from looping forever, because count would always
                // be at least that value.
                if (request.QueryRequestNum <= 0)
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Adds the request's StockCode as a filter field ahead of the cursor. Apart from that, it
        /// pages through function 363113 exactly like the methods above.
        /// </summary>
        public async Task<Reply<IntentionCodeSummaryQryResponse>> OnIntentionCodeSummaryQryRequest(IntentionCodeSummaryQryRequest request)
        {
            Reply<IntentionCodeSummaryQryResponse> reply = new Reply<IntentionCodeSummaryQryResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";
            while (reply.HasError == false && count >= request.QueryRequestNum)
            {
                count = 0;
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363113,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.I, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.S, 16000000, 4);
                        // stock_code sits between ClientMAC and position_str here, and its value
                        // sits at the same place below, so the two orders stay aligned.
                        packer.AddField("stock_code", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.I, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // StockCode is packed at the position matching its field declaration, just
                        // before the cursor.
                        packer.AddValue(request.StockCode);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (unpacker.IsEOF == false)
                        {
                            List<IntentionCodeSummaryQryResponse> responses = reply.Result;
                            // The borrow and lend amounts are read with GetInt. Each row adds one
                            // entry to the shared result list.
                            IntentionCodeSummaryQryResponse response = new IntentionCodeSummaryQryResponse()
                            {
                                StockCode = unpacker.GetStr("stock_code", ""),
                                BorrowEnableAmount = unpacker.GetInt("borrow_enable_amount", 0),
                                LendEnableAmount = unpacker.GetInt("lend_enable_amount", 0),
                                PositionStr = unpacker.GetStr("position_str", "")
                            };
                            // Carries this row's position into the next page request.
                            positionStr = response.PositionStr;
                            responses.Add(response);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // Single call when the page size is zero or negative, because the row-count test
                // alone would never end the loop.
                if (request.QueryRequestNum <= 0)
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Filters by stock number, market and order side, then pages through function 363114 in
        /// the same way as the other three queries.
        /// </summary>
        public async Task<Reply<IntentionTargetSummaryQryResponse>> OnIntentionTargetSummaryQryRequest(IntentionTargetSummaryQryRequest request)
        {
            Reply<IntentionTargetSummaryQryResponse> reply = new Reply<IntentionTargetSummaryQryResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";
            while (reply.HasError == false && count >= request.QueryRequestNum)
            {
                count = 0;
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363114,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.I, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.C, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.S, 16000000, 4);
                        // These three filter fields come just before position_str, and their
                        // values must keep the same order further down.
                        packer.AddField("stock_no", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("stock_market", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("order_side", T2PackerFieldType.I, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.S, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.I, 16000000, 4);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.StockNo);
                        packer.AddValue(request.StockMarket);
                        packer.AddValue(request.OrderSide);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (unpacker.IsEOF == false)
                        {
                            List<IntentionTargetSummaryQryResponse> responses = reply.Result;
                            // Unlike the code summary, each row here also reads fund_account,
                            // asset_prop and order_side alongside the two amounts.
                            IntentionTargetSummaryQryResponse response = new IntentionTargetSummaryQryResponse()
                            {
                                StockCode = unpacker.GetStr("stock_code", ""),
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                AssetProp = unpacker.GetStr("asset_prop", ""),
                                OrderSide = unpacker.GetInt("order_side", 0),
                                BorrowEnableAmount = unpacker.GetInt("borrow_enable_amount", 0),
                                LendEnableAmount = unpacker.GetInt("lend_enable_amount", 0),
                                PositionStr = unpacker.GetStr("position_str", "")
                            };
                            // Last row wins, so the cursor sent next is the final row of this
                            // page.
                            positionStr = response.PositionStr;
                            responses.Add(response);
                            unpacker.Next();
                            // A page with fewer rows than QueryRequestNum ends the loop after this
                            // handler finishes.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error is kept on the reply, and the while test then stops further
                        // calls.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                if (request.QueryRequestNum <= 0)
                {
                    break;
                }
            }
            // Holds every row collected before paging stopped.
            return reply;
        }
    }
}
