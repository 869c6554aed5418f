/*
 * Wraps three UFX functions for intention financing as async methods on IntentionApi. Each method
 * builds a UfxFunction over the shared dataHandler, with a packer callback that writes the request
 * row and an unpacker callback that reads the answer into a Reply. The code-info and rate queries
 * fetch results page by page. They keep the position_str of the last row read, send it with the
 * next request, and stop when a page comes back short or an error is recorded. The contract
 * confirm call runs once and copies error_no and error_info into reply.Response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {

        /// <summary>
        /// 取意向融资信息
        /// </summary>
        public async Task<Reply<IntentionCodeInfoGetResponse>> IntentionCodeInfoGetAsync(IntentionCodeInfoGetRequest request)
        {
            // Collects rows from every page. The unpacker and exception callbacks close over it
            // and fill it during each Call.
            var reply = new Reply<IntentionCodeInfoGetResponse>();

            // Paging cursor, empty for the first request. After each page it holds the
            // position_str of the last row read, so if page one ends on a row whose position_str
            // is P, the second request sends P.
            var positionStr = "";

            // Seeded with the page-size threshold so the while condition holds on entry. With
            // QueryRequestNum 0, Math.Max gives 1, count starts at 1 and the first pass runs.
            var count = Math.Max(1, request.QueryRequestNum);
            // Paging loop: the first pass always runs because count starts at QueryRequestNum.
            // Another pass follows only while the last page came back full. If 10 are requested
            // and 10 arrive, another call is made; if 7 arrive, the loop stops. A full final page
            // therefore costs one more call that returns no rows. If QueryRequestNum is zero or
            // negative, any page with rows counts as full and an empty page ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the loop test counts only the rows of the page just
                // fetched, not the running total held in reply.Result.
                count = 0;
                // Awaited, so the positionStr and count values written by the unpacker are in
                // place before the loop condition is checked and the next request is packed.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363110,
                    PackerHandler = packer =>
                    {
                        // These declarations set the layout of the single request row. The numeric
                        // arguments are the same for every field.
                        packer.AddField("op_entrust_way", T2PackerFieldType.T2_CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.T2_INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.T2_CHAR, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.T2_INT, 16000000, 4);

                        // Values are added in the same order as the fields declared above and
                        // match them by position, so adding or moving a field means moving its
                        // value as well.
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
                        // Sends the cursor: empty on the first pass, then the last row's
                        // position_str from the previous page.
                        packer.AddValue(positionStr);
                        // The same page size goes out on every pass, and the loop compares the
                        // rows received against it.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of the answer. An empty answer leaves count at 0, which
                        // ends the paging loop.
                        while (!unpacker.IsEOF)
                        {
                            var r = new IntentionCodeInfoGetResponse
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                StockKind = unpacker.GetChar("stock_kind"),
                                MarkerRefflag = unpacker.GetChar("marker_refflag"),
                                StockStatus = unpacker.GetChar("stock_status"),
                                ReportUnit = unpacker.GetInt("report_unit"),
                                HighAmount = unpacker.GetInt("high_amount"),
                                LowAmount = unpacker.GetInt("low_amount"),
                                BorrowRate = unpacker.GetDouble("borrow_rate"),
                                LendRate = unpacker.GetDouble("lend_rate"),
                                PositionStr = unpacker.GetStr("position_str")
                            };
                            // Overwritten on each row, so once the loop ends it holds the last
                            // row's value. That value becomes the start position for the next
                            // request.
                            positionStr = r.PositionStr;

                            reply.Result.Add(r);

                            unpacker.Next();
                            // One per row. With QueryRequestNum 10, rows one through ten bring
                            // count to 10 and another page is requested; seven rows bring it to 7
                            // and paging stops.
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only the exception message is kept. The while condition reads
                        // reply.HasError before each further page, and rows already added to
                        // Result are left in place.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            // Holds the rows from all pages fetched, plus any error message recorded on the way.
            return reply;

        }

        /// <summary>
        /// 取意向融资费率信息
        /// </summary>
        public async Task<Reply<IntentionCodeRateGetResponse>> IntentionCodeRateGetAsync(IntentionCodeRateGetRequest request)
        {
            var reply = new Reply<IntentionCodeRateGetResponse>();
            // Result starts as a new empty list, so rows from all pages are appended to it.
            reply.Result = new List<IntentionCodeRateGetResponse>();

            var positionStr = "";

            // Same full-page rule as the code-info query: paging continues while the last page
            // returned at least Math.Max(1, QueryRequestNum) rows.
            var count = Math.Max(1, request.QueryRequestNum);
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                // The request row matches the code-info query field for field. Only the function
                // number and the columns read back differ.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363111,
                    PackerHandler = packer =>
                    {
                        packer.AddField("op_entrust_way", T2PackerFieldType.T2_CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.T2_INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.T2_CHAR, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.T2_STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.T2_INT, 16000000, 4);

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
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Rate rows add borrow_ratio, lend_ratio and margin_rate and do not
                            // read stock_kind, high_amount or low_amount.
                            var r = new IntentionCodeRateGetResponse
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockCode = unpacker.GetStr("stock_code"),
                                StockName = unpacker.GetStr("stock_name"),
                                MarkerRefflag = unpacker.GetChar("marker_refflag"),
                                StockStatus = unpacker.GetChar("stock_status"),
                                ReportUnit = unpacker.GetInt("report_unit"),
                                BorrowRatio = unpacker.GetDouble("borrow_ratio"),
                                LendRatio = unpacker.GetDouble("lend_ratio"),
                                BorrowRate = unpacker.GetDouble("borrow_rate"),
                                LendRate = unpacker.GetDouble("lend_rate"),
                                MarginRate = unpacker.GetDouble("margin_rate"),
                                PositionStr = unpacker.GetStr("position_str")
                            };
                            // Carries the last row's position_str into the next request, exactly
                            // as in the code-info query.
                            positionStr = r.PositionStr;

                            reply.Result.Add(r);

                            unpacker.Next();
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }

            return reply;
        }

        /// <summary>
        /// 意向融资合约确认
        /// </summary>
        public async Task<Reply<IntentionContractConfirmResponse>> IntentionContractConfirmAsync(IntentionContractConfirmRequest request)
        {
            // No paging here: a single round trip whose outcome is read into reply.Response.
            var reply = new Reply<IntentionContractConfirmResponse>();

            // Awaited so the unpacker has filled reply.Response, or the exception handler has
            // recorded an error, before the reply is returned.
            await new UfxFunction(dataHandler)
            {
                FunctionNo = 363105,
                PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.T2_CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.T2_INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.T2_CHAR, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.T2_STRING, 16000000, 4);
                    // The two contract fields and pt_entrust_src replace the paging fields used by
                    // the queries. The leading client and session fields are the same.
                    packer.AddField("contract_nos", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("contract_no", T2PackerFieldType.T2_STRING, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.T2_INT, 16000000, 4);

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
                    packer.AddValue(request.ContractNoS);
                    packer.AddValue(request.ContractNo);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads only the current row of the answer, with no IsEOF loop or Next call,
                    // and writes into reply.Response rather than adding to Result.
                    var r = reply.Response;
                    r.ErrorNo = unpacker.GetInt("error_no");
                    r.ErrorInfo = unpacker.GetStr("error_info");
                },
                ExceptionHandler = ex =>
                {
                    // Records the exception message on the reply, just as the two queries do.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Carries either the error_no and error_info from the answer or the exception message
            // set above.
            return reply;
        }

    }
}
