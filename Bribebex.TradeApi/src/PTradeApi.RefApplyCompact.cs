/*
 * Wraps four UFX service calls on the PTradeApi partial class. Each builds its request in
 * PackerHandler, reads response rows in UnPackerHandler, and turns any exception into an error on
 * the returned Reply through ExceptionHandler. RefapplyCompactQry and RefLendCompactQry page
 * through results by sending the last row's position_str back as the cursor of the next request.
 * They repeat until a short page, a page_flag other than '1', an empty cursor or an error ends the
 * loop. RefapplyAmountQry and InputConfirm make one call each and fill the single Response object
 * of their Reply. Within this file the methods share nothing but SysNodeId, and each paging cursor
 * lives in locals captured by the handler lambdas.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Collects every matching row from function 362978 into one Reply by calling it
        /// repeatedly, one page at a time, and appending each page's rows to reply.Result.
        /// </summary>
        public async Task<Reply<RefApplyCompactQryResponse>> RefapplyCompactQry(RefApplyCompactQryRequest request)
        {
            // The paging cursor sent as position_str. It is empty for the first page; after each
            // page it holds the last row's position_str, so the next call continues after that
            // row.
            string positionStr = "";
            // Starts as '1' and is overwritten by every row read. The loop condition therefore
            // sees the last row's flag, and a row without page_flag also counts as '1'.
            char pageFlag = '1';
            Reply<RefApplyCompactQryResponse> reply = new Reply<RefApplyCompactQryResponse>();
            var count = request.QueryRequestNum;
            // Example with QueryRequestNum 50: the first call returns 50 rows ending at position
            // "P50" with page_flag '1', so 50 >= 50 and a second call is sent with "P50". If that
            // call returns 12 rows, 12 < 50 stops the loop with 62 rows in Result. With
            // QueryRequestNum 0 or below, Math.Max raises the threshold to 1, so paging goes on
            // while each page returns at least one row.
            do
            {
                // Reset for every page so count holds only this call's rows, which the loop
                // condition compares with the requested page size. An empty page leaves it at 0
                // and ends the loop.
                count = 0;
                // The loop condition reads pageFlag, positionStr and count after this await, so it
                // relies on the unpacker handler having updated them during the call.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362978,
                    PackerHandler = packer =>
                    {
                        // Fields are declared here in a fixed order, and the AddValue calls below
                        // supply values in that same order. Adding, removing or moving a field
                        // needs the matching change at the same position in the value list.
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("refcompact_status", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("date_flag", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("query_direction", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        // Each value lines up with the field declared at the same position above,
                        // so OpEntrustWay fills op_entrust_way, and so on down to ClientMAC
                        // filling client_mac.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.RefcompactStatus);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.DateFlag);
                        packer.AddValue(request.QueryDirection);
                        // The requested page size is sent unchanged on every call; the loop
                        // compares each page's row count against this same number.
                        packer.AddValue(request.QueryRequestNum);
                        // The local cursor is sent rather than anything from the request, so the
                        // first call always starts from an empty position and later calls resume
                        // after the previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this page, advancing with Next until IsEOF. A reply
                        // with no rows adds nothing and leaves count at 0.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("page_flag", '1');
                            // Missing fields fall back to empty strings, zeros or '\0'. The
                            // exception is fund_account, which falls back to the account given in
                            // the request.
                            RefApplyCompactQryResponse price = new RefApplyCompactQryResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                FundAccount = unpacker.GetStr("fund_account", request.FundAccount),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                StockType = unpacker.GetStr("stock_type", ""),
                                RefTerm = unpacker.GetInt("ref_term", 0),
                                RefType = unpacker.GetChar("ref_type", '\0'),
                                RefusedRate = unpacker.GetDouble("refused_rate", 0),
                                CashcompactId = unpacker.GetStr("cashcompact_id", ""),
                                CashgroupProp = unpacker.GetChar("cashgroup_prop", '\0'),
                                CompactAmount = unpacker.GetInt("compact_amount", 0),
                                CompactBalance = unpacker.GetDouble("compact_balance", 0),
                                CompactInterest = unpacker.GetDouble("compact_interest", 0),
                                CreateDate = unpacker.GetInt("create_date", 0),
                                OrigCashcompactId = unpacker.GetStr("orig_cashcompact_id", ""),
                                PostponeTimes = unpacker.GetInt("postpone_times", 0),
                                RefcompactStatus = unpacker.GetChar("refcompact_status", '\0'),
                                RefcompactType = unpacker.GetChar("refcompact_type", '\0'),
                                ReturnAmount = unpacker.GetInt("return_amount", 0),
                                ReturnBalance = unpacker.GetDouble("return_balance", 0),
                                UsedAmount = unpacker.GetInt("used_amount", 0),
                                UsedBalance = unpacker.GetDouble("used_balance", 0),
                                RefpreapplyId = unpacker.GetStr("refpreapply_id", ""),
                                Remark = unpacker.GetStr("remark", "")
                            };
                            // After the loop this holds the last row's position_str, which becomes
                            // the next page's cursor. If that row lacks position_str, the empty
                            // string ends the paging.
                            positionStr = price.PositionStr;
                            // Rows from all pages accumulate in the same Reply, in the order the
                            // service returned them.
                            reply.Result.Add(price);
                            ++count;
                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            } while (!reply.HasError && (pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum)) &&
                     !string.IsNullOrEmpty(positionStr));

            // When a later page fails, HasError stops the loop, but rows already added from
            // earlier pages stay in Result alongside the error.
            return reply;
        }

        /// <summary>
        /// Makes a single call to function 362979 and copies the high_amount and low_amount it
        /// returns into reply.Response, without any paging.
        /// </summary>
        public async Task<Reply<RefApplyAmountQryResponse>> RefapplyAmountQry(
            RefApplyAmountQryRequest request)
        {
            // Only reply.Response is filled here; reply.Result is not touched by this method.
            Reply<RefApplyAmountQryResponse> reply = new Reply<RefApplyAmountQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362979,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("refpreapply_mode", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.RefpreapplyMode);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Every row overwrites the same two Response properties, so with several rows
                    // the last one wins. With no rows, Response keeps whatever values it was
                    // constructed with.
                    while (!unpacker.IsEOF)
                    {
                        // A missing high_amount or low_amount reads as 0, which cannot be told
                        // apart from a real zero in the reply.
                        reply.Response.HighAmount = unpacker.GetInt("high_amount", 0);
                        reply.Response.LowAmount = unpacker.GetInt("low_amount", 0);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => reply.SetError(ex.Message),
            }.Call();
            return reply;
        }

        /// <summary>
        /// Takes a RefcodeCheckRequest, sends the account and security identifiers to function
        /// 362980, and copies the returned security details into reply.Response.
        /// </summary>
        public async Task<Reply<InputConfirmResponse>> InputConfirm(RefcodeCheckRequest request)
        {
            // The caller inspects HasError on this Reply to tell a failed call from a reply with
            // empty details.
            Reply<InputConfirmResponse> reply = new Reply<InputConfirmResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362980,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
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
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads the current row once, with no IsEOF check and no Next, so only the
                    // first row of the reply is used.
                    var curr = reply.Response;
                    // stock_name, stock_type, stock_code and exchange_type are read without a
                    // default, unlike stkcode_status below, which falls back to an empty string.
                    curr.StockName = unpacker.GetStr("stock_name");
                    curr.StockType = unpacker.GetStr("stock_type");
                    curr.StockCode = unpacker.GetStr("stock_code");
                    curr.ExchangeType = unpacker.GetStr("exchange_type");
                    curr.StkcodeStatus = unpacker.GetStr("stkcode_status", "");
                },
                ExceptionHandler = ex => reply.SetError(ex.Message),
            }.Call();
            return reply;
        }

        /// <summary>
        /// Pages through function 362981 exactly as RefapplyCompactQry does, using the same cursor,
        /// page flag and row-count rules. The difference is in the row fields: compact_id and
        /// orig_compact_id are read instead of the cashcompact fields, and there is no
        /// cashgroup_prop.
        /// </summary>
        public async Task<Reply<RefLendCompactQryResponse>> RefLendCompactQry(RefLendCompactQryRequest request)
        {
            // Empty on the first call; afterwards holds the last row's position_str, which is sent
            // as the cursor for the next page.
            string positionStr = "";
            string stockAccount = "";
            // Overwritten by every row, so the loop sees the last row's page_flag. A missing flag
            // reads as '1' and allows another page.
            char pageFlag = '1';
            Reply<RefLendCompactQryResponse> reply = new Reply<RefLendCompactQryResponse>();
            var count = request.QueryRequestNum;
            do
            {
                // Counts only the current page's rows. It must be reset before each call, or rows
                // from earlier pages would make a short page look full and keep the loop going.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362981,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("refcompact_status", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("date_flag", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("query_direction", T2PackerFieldType.String, 16000000, 4);
                        // The page size is sent on every call, and the loop condition also uses
                        // it, clamped to at least 1, as the threshold for asking for another page.
                        packer.AddField("query_request_num", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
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
                        packer.AddValue(request.RefcompactStatus);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.DateFlag);
                        packer.AddValue(request.QueryDirection);
                        packer.AddValue(request.QueryRequestNum);
                        // Sends the local cursor, not a value from the request, so the query
                        // always starts from the beginning and resumes after the previous page's
                        // last row.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads all rows of this page. Each pass updates pageFlag, positionStr and
                        // count, which the loop condition then reads.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("page_flag", '1');
                            // Missing numeric fields become 0 and missing char fields '\0'.
                            // fund_account falls back to the request's account rather than an
                            // empty string.
                            RefLendCompactQryResponse price = new RefLendCompactQryResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                FundAccount = unpacker.GetStr("fund_account", request.FundAccount),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                StockType = unpacker.GetStr("stock_type", ""),
                                RefTerm = unpacker.GetInt("ref_term", 0),
                                RefType = unpacker.GetChar("ref_type", '\0'),
                                RefusedRate = unpacker.GetDouble("refused_rate", 0),
                                CompactId = unpacker.GetStr("compact_id", ""),
                                CompactAmount = unpacker.GetInt("compact_amount", 0),
                                CompactBalance = unpacker.GetDouble("compact_balance", 0),
                                CompactInterest = unpacker.GetDouble("compact_interest", 0),
                                CreateDate = unpacker.GetInt("create_date", 0),
                                OrigCompactId = unpacker.GetStr("orig_compact_id", ""),
                                PostponeTimes = unpacker.GetInt("postpone_times", 0),
                                RefcompactStatus = unpacker.GetChar("refcompact_status", '\0'),
                                RefcompactType = unpacker.GetChar("refcompact_type", '\0'),
                                ReturnAmount = unpacker.GetInt("return_amount", 0),
                                ReturnBalance = unpacker.GetDouble("return_balance", 0),
                                UsedAmount = unpacker.GetInt("used_amount", 0),
                                UsedBalance = unpacker.GetDouble("used_balance", 0),
                                RefpreapplyId = unpacker.GetStr("refpreapply_id", ""),
                                Remark = unpacker.GetStr("remark", "")
                            };
                            // The last row's position_str becomes the cursor for the next call. An
                            // empty value stops paging even when the page was full.
                            positionStr = price.PositionStr;
                            stockAccount = price.StockAccount;
                            // All pages append to the same Result list, so the returned Reply
                            // holds every row fetched before the loop ended.
                            reply.Result.Add(price);
                            ++count;
                            unpacker.Next();
                        }
                    },
                    ExceptionHandler = ex => reply.SetError(ex.Message),
                }.Call();
            } while (!reply.HasError && (pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum)) &&
                     !string.IsNullOrEmpty(positionStr));

            // Result may be partial when HasError is set, because an error on a later page leaves
            // the rows from earlier pages in place.
            return reply;
        }
    }
}
