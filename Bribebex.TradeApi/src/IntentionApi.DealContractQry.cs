/*
 * Runs paged queries for intention entrusts and intention deals, plus a contract query, by sending
 * T2-packed requests through UfxFunction with the shared dataHandler. Each method runs a do-while
 * loop: it packs the caller's account and session fields with a position_str cursor and the page
 * size, awaits the call, and lets the handlers add rows to one Reply and record errors. In the
 * entrust and deal methods, the unpacker copies the last row's position_str into the cursor and
 * counts the rows. The loop asks for another page only while no error is set and the page came
 * back full. The returned Reply holds every row gathered across pages.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    #region Entrust
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// Queries extended intention entrusts with function 363116, one page per call. Rows from
        /// every page are added to the same reply.Result list, so the caller gets one combined
        /// list.
        /// </summary>
        public async Task<Reply<IntentionExtendEntrustQryResponse>> IntentionExtendEntrustQry(IntentionExtendEntrustQryRequest request)
        {
            Reply<IntentionExtendEntrustQryResponse> reply = new Reply<IntentionExtendEntrustQryResponse>();

            // This starting value is never read, because the loop sets nCount to 0 before each
            // call.
            int nCount = request.QueryRequestNum;

            // The cursor starts empty for the first page. After that it holds the position_str of
            // the last row received, so each request continues after the previous page.
            string positionStr = "";
            // The loop repeats while no error is set, the page had rows, and the page size was
            // reached. For example, with QueryRequestNum 50, a first page of 50 rows sends a
            // second request using the 50th row's position_str. If that page has 12 rows, the loop
            // stops. With QueryRequestNum 0 or below, any non-empty page meets the size test, so
            // paging runs until a page comes back empty.
            do
            {
                // The count is reset per page so the loop condition judges only the rows of the
                // latest call.
                nCount = 0;
                // The handlers below write into reply, positionStr and nCount. The loop condition
                // reads those values after this awaited call.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363116,
                    PackerHandler = (packer) =>
                    {
                        // These declare the request columns; the AddValue calls further down fill
                        // them in the same order.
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
                        packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("order_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);

                        // One value per declared field, in the declared order, so inserting a
                        // field means adding a value at the matching position.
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
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.OrderId);
                        // This is the loop's cursor, not a field of request. It is empty on the
                        // first page and the last row's position_str afterwards.
                        packer.AddValue(positionStr);
                        // This sends the requested page size. The loop's full-page test compares
                        // the returned row count with this same number.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of the answer, advancing with Next until IsEOF.
                        while (unpacker.IsEOF == false)
                        {
                            // Rows are added to the reply's own list, so rows from earlier pages
                            // stay in place.
                            List<IntentionExtendEntrustQryResponse> list = reply.Result;
                            IntentionExtendEntrustQryResponse response = new IntentionExtendEntrustQryResponse();
                            response.StockAccount = unpacker.GetStr(@"stock_account", "");
                            response.OrderId = unpacker.GetStr(@"order_id", "");
                            response.IntentionType = unpacker.GetChar(@"intention_type", '\0');
                            response.OrderStatus = unpacker.GetChar(@"order_status", '\0');
                            response.StockCode = unpacker.GetStr(@"stock_code", "");
                            response.EntrustTerm = unpacker.GetInt(@"entrust_term", 0);
                            response.EntrustRate = unpacker.GetDouble(@"entrust_rate", 0);
                            response.EntrustAmount = unpacker.GetInt(@"entrust_amount", 0);
                            response.WithdrawAmount = unpacker.GetInt(@"withdraw_amount", 0);
                            response.BusinessAmount = unpacker.GetInt(@"business_amount", 0);
                            response.RecoverDate = unpacker.GetInt(@"recover_date", 0);
                            response.PositionStr = unpacker.GetStr(@"position_str", "");
                            // Each row overwrites the cursor, so after the loop it holds the last
                            // row's position, which the next request sends.
                            positionStr = response.PositionStr;
                            list.Add(response);

                            unpacker.Next();
                            // This count is what the loop's full-page test uses.
                            nCount++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes HasError true, which ends the loop. Rows already
                        // added from earlier pages stay in reply.Result.
                        reply.SetError(ex.Message);
                    },
                }.Call();
            }
            while ((reply.HasError == false) && (nCount > 0) && (nCount >= request.QueryRequestNum));

            // This holds every row from all pages, or an error along with any rows gathered before
            // the failure.
            return reply;
        }
    }
    #endregion

    #region Deal
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// Queries intention deals with function 363117, using the same request fields and cursor
        /// paging as the entrust query but unpacking a longer deal row.
        /// </summary>
        public async Task<Reply<IntentionDealQryResponse>> IntentionDealQry(IntentionDealQryRequest request)
        {
            Reply<IntentionDealQryResponse> reply = new Reply<IntentionDealQryResponse>();

            int nCount = request.QueryRequestNum;
            // This is the paging cursor: empty for the first page, then the position_str of the
            // last deal row received.
            string positionStr = "";
            do
            {
                // The count is reset so the loop condition judges only this page's deal rows.
                nCount = 0;
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363117,
                    PackerHandler = (packer) =>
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
                        packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("order_id", T2PackerFieldType.STRING, 16000000, 4);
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
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.OrderId);
                        // This sends the cursor from the previous page in place of a
                        // caller-supplied position.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (unpacker.IsEOF == false)
                        {
                            // Every page appends to the same reply list, so deals come back as one
                            // combined sequence in arrival order.
                            List<IntentionDealQryResponse> list = reply.Result;
                            IntentionDealQryResponse response = new IntentionDealQryResponse();
                            response.StockAccount = unpacker.GetStr(@"stock_account", "");
                            response.StockCode = unpacker.GetStr(@"stock_code", "");
                            response.OrderId = unpacker.GetStr(@"order_id", "");
                            response.BusinessId = unpacker.GetStr(@"business_id", "");
                            // A missing column falls back to the default given here (empty string,
                            // '\0' or 0), so a row is still built and counted.
                            response.BusinessTime = unpacker.GetInt(@"business_time", 0);
                            response.ConfirmStatus = unpacker.GetChar(@"confirm_status", '\0');
                            response.RealStatus = unpacker.GetChar(@"real_status", '\0');
                            response.BusinessTerm = unpacker.GetInt(@"business_term", 0);
                            response.BusinessRate = unpacker.GetDouble(@"business_rate", 0);
                            response.BusinessAmount = unpacker.GetInt(@"business_amount", 0);
                            response.RecoverDate = unpacker.GetInt(@"recover_date", 0);
                            response.PositionStr = unpacker.GetStr(@"position_str", "");
                            response.InquireResultId = unpacker.GetInt(@"inquire_result_id", 0);
                            response.BusinessDate = unpacker.GetInt(@"business_date", 0);
                            response.CompactId = unpacker.GetStr(@"compact_id", "");
                            response.ExchangeType = unpacker.GetStr(@"exchange_type", "");
                            response.RivalOrgName = unpacker.GetStr(@"rival_org_name", "");
                            response.InqyRsltAmount = unpacker.GetDouble(@"inqy_rslt_amount", 0);
                            response.InqyRsltTerm = unpacker.GetInt(@"inqy_rslt_term", 0);
                            response.InqyRsltRate = unpacker.GetDouble(@"inqy_rslt_rate", 0);
                            response.DsgnTradeDate = unpacker.GetInt(@"dsgn_trade_date", 0);
                            response.BusinessOperateClass = unpacker.GetInt(@"business_operate_class", 0);
                            response.ExtSystemMemo = unpacker.GetStr(@"ext_system_memo", "");
                            response.RivalContact = unpacker.GetStr(@"rival_contact", "");
                            response.StockName = unpacker.GetStr(@"stock_name", "");
                            response.RivalPhone = unpacker.GetStr(@"rival_phone", "");
                            response.ExtRequestNo = unpacker.GetStr(@"ext_request_no", "");
                            // The last row read sets the cursor for the next request.
                            positionStr = response.PositionStr;
                            list.Add(response);

                            unpacker.Next();
                            // The row count decides whether another page is requested.
                            nCount++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // A failed call records its message and stops paging after this pass.
                        reply.SetError(ex.Message);
                    },
                }.Call();
            }
            while ((reply.HasError == false) && (nCount > 0) && (nCount >= request.QueryRequestNum));

            // The reply combines the deal rows from every page, plus any error message.
            return reply;
        }

        #endregion

        #region Contract
        /// <summary>
        /// Builds the same sixteen-field request as the other two queries, with function 363117 and
        /// the same cursor and page-size values, inside the same do-while loop and exit condition.
        /// </summary>
        public async Task<Reply<IntentionContractQryResponse>> IntentionContractQry(IntentionContractQryRequest request)
        {
            Reply<IntentionContractQryResponse> reply = new Reply<IntentionContractQryResponse>();

            int nCount = request.QueryRequestNum;
            // The cursor starts empty; nothing in this method assigns it afterwards.
            string positionStr = "";

            do
            {
                // The count is reset before each call, and the loop condition reads it as in the
                // other queries.
                nCount = 0;
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363117,
                    PackerHandler = (packer) =>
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
                        packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("order_id", T2PackerFieldType.STRING, 16000000, 4);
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
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.OrderId);
                        // This sends the position cursor, which is still empty here.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                }.Call();
            }
            while ((reply.HasError == false) && (nCount > 0) && (nCount >= request.QueryRequestNum));

            // This returns the reply, which holds whatever the call's handlers recorded.
            return reply;
        }
        #endregion
    }
}
