/*
 * Each of the four methods pages through one remote query by repeatedly awaiting a UfxFunction
 * call built on the shared dataHandler, with its own function number and result row type. All four
 * gather every returned row into a single Reply. Each request packs the same fourteen columns:
 * identity and session fields copied unchanged from the request, a position string, and the page
 * size. The unpacker handler appends rows, remembers the last row's position string and counts the
 * rows in the page. The loop sends that position with the next request and stops when a page comes
 * back short or an error is recorded. The methods share no state with one another except
 * dataHandler.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// Returns the lend-code rows from every page fetched with function 363121, accumulated in
        /// one Reply. If a call fails, the Reply carries the exception message together with any
        /// rows gathered from earlier pages.
        /// </summary>
        public async Task<Reply<IntentionLendCodeQryResponse>> LendCodeQryAsync(IntentionLendCodeQryRequest request)
        {
            // A single Reply lives across all iterations, so its Result keeps growing page by page
            // and its error flag ends the loop.
            var reply = new Reply<IntentionLendCodeQryResponse>();
            // Seeding count with the loop threshold makes the while condition true the first time,
            // so at least one request is always sent.
            var count = Math.Max(1, request.QueryRequestNum);
            // The first page is requested with an empty position string; each later request
            // carries the PositionStr of the last row already received.
            string positionStr = "";
            // A page counts as full when it holds at least max(1, QueryRequestNum) rows, and only
            // a full page triggers another request. For example, with QueryRequestNum 50, a first
            // page of 50 rows continues and a second page of 20 stops, leaving 70 rows in total.
            // With QueryRequestNum 0 or negative the threshold is 1, so paging goes on while any
            // page returns at least one row.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Resetting count before each call means the check after the await measures only
                // this page's rows, which the unpacker handler adds up.
                count = 0;
                // The call is awaited, so the loop condition is evaluated only after this page's
                // handlers have had their chance to update count, positionStr and the reply.
                await new UfxFunction(dataHandler){FunctionNo = 363121,PackerHandler = packer =>
                {
                    // The fourteen AddField declarations fix the column layout, and the AddValue
                    // calls below fill them strictly by position. Both lists must stay in the same
                    // order and have the same length, or values land in the wrong columns.
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    // position_str and query_request_num are the paging columns; the other twelve
                    // columns are identical on every request of the loop.
                    packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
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
                    // Sends the closure variable that the unpacker handler overwrote on the
                    // previous page, so each request continues after the last row received.
                    packer.AddValue(positionStr);
                    // The raw QueryRequestNum is sent even when it is zero or negative, although
                    // the loop compares against max(1, QueryRequestNum).
                    packer.AddValue(request.QueryRequestNum);
                }, UnPackerHandler = unpacker =>
                {
                    // Reads every row in the page until the unpacker reaches EOF. An empty page
                    // adds nothing, leaves count at 0 and so ends the loop.
                    while (!unpacker.IsEOF)
                    {
                        // Rows from every page are appended to the same Result collection of the
                        // outer reply.
                        var data = reply.Result;
                        // The lend rows are read without a second getter argument, and
                        // UnMatchAmount is read with GetInt here, whereas the borrow query reads
                        // it with GetDouble.
                        var item = new IntentionLendCodeQryResponse
                        {
                            PositionStr = unpacker.GetStr("position_str"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            StockCode = unpacker.GetStr("stock_code"),
                            BusinessDate = unpacker.GetInt("business_date"),
                            TotalAmount = unpacker.GetDouble("total_amount"),
                            FcstMatchAmount = unpacker.GetDouble("fcst_match_amount"),
                            EntrustRate = unpacker.GetDouble("entrust_rate"),
                            RefcArpMode = unpacker.GetInt("refc_arp_mode"),
                            DealProb = unpacker.GetDouble("deal_prob"),
                            EntrustTerm = unpacker.GetInt("entrust_term"),
                            ListFlag = unpacker.GetStr("list_flag"),
                            StockName = unpacker.GetStr("stock_name"),
                            ExpectedListDate = unpacker.GetInt("expected_list_date"),
                            RefcQuotDtlId = unpacker.GetInt("refc_quot_dtl_id"),
                            PublishOrgName = unpacker.GetStr("publish_org_name"),
                            UnMatchAmount = unpacker.GetInt("un_match_amount"),
                            ValidFlag = unpacker.GetStr("valid_flag"),
                            IptsQuoteType = unpacker.GetInt("ipts_quote_type"),

                        };
                        // Only the last row's position survives the page, and that value becomes
                        // the position_str of the next request.
                        positionStr = item.PositionStr;
                        data.Add(item);
                        unpacker.Next();
                        // count drives the loop condition: a page with fewer rows than the
                        // threshold is treated as the last one.
                        count++;
                    }
                },
                ExceptionHandler = exception =>
                {
                    // Recording the message sets the reply's error state, which the while
                    // condition checks, so no further page is requested after a failure.
                    reply.SetError(exception.Message);
                }}.Call();
            }
            // On success, Result holds the rows of all pages in arrival order; on failure, it
            // holds the rows fetched before the error.
            return reply;
        }
        /// <summary>
        /// Pages through borrow-code rows with function 363123, following the same loop, packing
        /// and stopping rules as LendCodeQryAsync.
        /// </summary>
        public async Task<Reply<IntentionBorrowCodeQryResponse>> BorrowCodeQryAsync(IntentionBorrowCodeQryRequest request)
        {
            var reply = new Reply<IntentionBorrowCodeQryResponse>();
            // As in the lend query, seeding count with the threshold forces the first request.
            var count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            // Another page is requested only while no error is recorded and the previous page held
            // at least max(1, QueryRequestNum) rows.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                // Uses the same fourteen request columns in the same order as the lend query; only
                // the function number differs.
                await new UfxFunction(dataHandler){FunctionNo = 363123,PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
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
                }, UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var data = reply.Result;
                        // Most getters here receive a second argument ("", 0 or 0d), but
                        // FcstMatchAmount and EntrustRate are read without one. UnMatchAmount is
                        // read as a double rather than an int.
                        var item = new IntentionBorrowCodeQryResponse
                        {
                            PositionStr = unpacker.GetStr("position_str", ""),
                            ExchangeType = unpacker.GetStr("exchange_type", ""),
                            StockCode = unpacker.GetStr("stock_code", ""),
                            BusinessDate = unpacker.GetInt("business_date", 0),
                            TotalAmount = unpacker.GetDouble("total_amount", 0d),
                            FcstMatchAmount = unpacker.GetDouble("fcst_match_amount"),
                            EntrustRate = unpacker.GetDouble("entrust_rate"),
                            RefcArpMode = unpacker.GetInt("refc_arp_mode", 0),
                            DealProb = unpacker.GetDouble("deal_prob", 0d),
                            EntrustTerm = unpacker.GetInt("entrust_term", 0),
                            ListFlag = unpacker.GetStr("list_flag", ""),
                            StockName = unpacker.GetStr("stock_name", ""),
                            ExpectedListDate = unpacker.GetInt("expected_list_date", 0),
                            RefcQuotDtlId = unpacker.GetInt("refc_quot_dtl_id", 0),
                            PublishOrgName = unpacker.GetStr("publish_org_name", ""),
                            UnMatchAmount = unpacker.GetDouble("un_match_amount", 0d),
                            ValidFlag = unpacker.GetStr("valid_flag", ""),
                            IptsQuoteType = unpacker.GetInt("ipts_quote_type", 0),

                        };
                        // Keeps the last row's position for the next request, exactly as in the
                        // lend query.
                        positionStr = item.PositionStr;
                        data.Add(item);
                        unpacker.Next();
                        count++;
                    }
                },
                ExceptionHandler = exception =>
                {
                    // The stored error message stops the paging loop after this call, and the rows
                    // already collected stay in the reply.
                    reply.SetError(exception.Message);
                }}.Call();
            }
            return reply;
        }
        /// <summary>
        /// Pages through confer rows with function 363122, using the same request columns and loop
        /// as the other queries. The rows describe inquiry results rather than stock codes.
        /// </summary>
        public async Task<Reply<IntentionConferQryResponse>> ConferQryAsync(IntentionConferQryRequest request)
        {
            var reply = new Reply<IntentionConferQryResponse>();
            var count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                // The request layout matches the other three queries field for field; only
                // FunctionNo selects which rows come back.
                await new UfxFunction(dataHandler){FunctionNo = 363122,PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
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
                }, UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var data = reply.Result;
                        // Every getter in this row mapping receives a second argument ("", 0 or
                        // 0d), and the row shape has no InqyBusinessType, unlike the offer-confirm
                        // rows.
                        var item = new IntentionConferQryResponse
                        {
                            PositionStr = unpacker.GetStr("position_str", ""),
                            InquireResultId = unpacker.GetInt("inquire_result_id", 0),
                            BusinessDate = unpacker.GetInt("business_date", 0),
                            CompactId = unpacker.GetStr("compact_id", ""),
                            StockCode = unpacker.GetStr("stock_code", ""),
                            StockName = unpacker.GetStr("stock_name", ""),
                            ExchangeType = unpacker.GetStr("exchange_type", ""),
                            RivalOrgName = unpacker.GetStr("rival_org_name", ""),
                            InqyRsltAmount = unpacker.GetDouble("inqy_rslt_amount", 0d),
                            InqyRsltTerm = unpacker.GetInt("inqy_rslt_term", 0),
                            InqyRsltRate = unpacker.GetDouble("inqy_rslt_rate", 0d),
                            DsgnTradeDate = unpacker.GetInt("dsgn_trade_date", 0),
                            AhedFinsDate = unpacker.GetInt("ahed_fins_date", 0),
                            CbpconferId = unpacker.GetStr("cbpconfer_id", ""),
                            BusinessOperateClass = unpacker.GetInt("business_operate_class", 0),
                            OrderId = unpacker.GetStr("order_id", ""),
                            Remark = unpacker.GetStr("remark", ""),
                            ExtSystemMemo = unpacker.GetStr("ext_system_memo", ""),
                            RivalContact = unpacker.GetStr("rival_contact", ""),
                            RivalPhone = unpacker.GetStr("rival_phone", ""),
                            InqyRsltDate = unpacker.GetInt("inqy_rslt_date", 0),
                            InqyRsltTime = unpacker.GetInt("inqy_rslt_time", 0),
                            ApptNoCrtDate = unpacker.GetInt("appt_no_crt_date", 0),
                            ApptNoCrtTime = unpacker.GetInt("appt_no_crt_time", 0),

                        };
                        // Advances the paging position to this row and counts it toward the
                        // full-page check.
                        positionStr = item.PositionStr;
                        data.Add(item);
                        unpacker.Next();
                        count++;
                    }
                },
                ExceptionHandler = exception =>
                {
                    // As elsewhere, a failed call records its message and ends the loop on the
                    // next condition check.
                    reply.SetError(exception.Message);
                }}.Call();
            }
            return reply;
        }
        /// <summary>
        /// Pages through offer-confirm rows with function 363132, using the confer row fields plus
        /// InqyBusinessType. The loop and request packing match the other three methods.
        /// </summary>
        public async Task<Reply<IntentionOfferConfirmQryResponse>> OfferConfirmQryAsync(IntentionOfferConfirmQryRequest request)
        {
            var reply = new Reply<IntentionOfferConfirmQryResponse>();
            var count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                count = 0;
                // The request columns and their order are the same as in the confer query; only
                // the function number differs.
                await new UfxFunction(dataHandler){FunctionNo = 363132,PackerHandler = packer =>
                {
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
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
                }, UnPackerHandler = unpacker =>
                {
                    while (!unpacker.IsEOF)
                    {
                        var data = reply.Result;
                        // All getters here are called without a second argument, unlike the confer
                        // query, whose otherwise identical fields each receive one.
                        var item = new IntentionOfferConfirmQryResponse
                        {
                            PositionStr = unpacker.GetStr("position_str"),
                            InquireResultId = unpacker.GetInt("inquire_result_id"),
                            BusinessDate = unpacker.GetInt("business_date"),
                            CompactId = unpacker.GetStr("compact_id"),
                            StockCode = unpacker.GetStr("stock_code"),
                            StockName = unpacker.GetStr("stock_name"),
                            ExchangeType = unpacker.GetStr("exchange_type"),
                            RivalOrgName = unpacker.GetStr("rival_org_name"),
                            InqyRsltAmount = unpacker.GetDouble("inqy_rslt_amount"),
                            InqyRsltTerm = unpacker.GetInt("inqy_rslt_term"),
                            InqyRsltRate = unpacker.GetDouble("inqy_rslt_rate"),
                            DsgnTradeDate = unpacker.GetInt("dsgn_trade_date"),
                            AhedFinsDate = unpacker.GetInt("ahed_fins_date"),
                            CbpconferId = unpacker.GetStr("cbpconfer_id"),
                            BusinessOperateClass = unpacker.GetInt("business_operate_class"),
                            OrderId = unpacker.GetStr("order_id"),
                            Remark = unpacker.GetStr("remark"),
                            ExtSystemMemo = unpacker.GetStr("ext_system_memo"),
                            RivalContact = unpacker.GetStr("rival_contact"),
                            RivalPhone = unpacker.GetStr("rival_phone"),
                            InqyRsltDate = unpacker.GetInt("inqy_rslt_date"),
                            InqyRsltTime = unpacker.GetInt("inqy_rslt_time"),
                            ApptNoCrtDate = unpacker.GetInt("appt_no_crt_date"),
                            ApptNoCrtTime = unpacker.GetInt("appt_no_crt_time"),
                            InqyBusinessType = unpacker.GetInt("inqy_business_type"),

                        };
                        // The last row of each page supplies the position string sent with the
                        // next request, and count decides whether that request is made.
                        positionStr = item.PositionStr;
                        data.Add(item);
                        unpacker.Next();
                        count++;
                    }
                },
                ExceptionHandler = exception =>
                {
                    // Any exception from the call ends paging with its message set on the reply.
                    // Earlier pages' rows remain in the result.
                    reply.SetError(exception.Message);
                }}.Call();
            }
            // Returns the accumulated reply whether the loop stopped on a short page or on an
            // error.
            return reply;
        }
    }
}
