/*
 * Runs two paged intention queries over the UfxFunction channel, one for order summaries (function
 * 363114) and one for intention orders (function 363115). Each method keeps a single Reply whose
 * Result gathers the rows of every page. After each page, the POSITION_STR of the last row read
 * becomes the cursor sent with the next call. Paging ends when a page returns fewer rows than the
 * threshold or when the exception handler has set an error on the reply. ReadIntentionEntrust maps
 * one order row, so its field mapping lives in one place.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.WPF.Core;
using TORREBEX.Log;
using Bribebex.Debug;
using Bribebex.TradeApi;
namespace Bribebex.TradeApi
{
    public partial class IntentionApi : IIntentionApi, ITradeApi
    {
        /// <summary>
        /// 意向摘要下单查询 
        /// </summary>
        public async Task<Reply<IntentionTargetSummaryQryResponse>> IntentionTargetSummaryQry(IntentionTargetSummaryQryRequest request)
        {
            // One reply is shared by every page, so rows pile up in Result across calls, and an
            // error on any page stops the loop with earlier rows still in it.
            var reply = new Reply<IntentionTargetSummaryQryResponse>();

            // Starting count at the loop threshold makes the first pass always run. With
            // QueryRequestNum 50 the count is 50 and 50 >= 50 holds. With QueryRequestNum 0 the
            // count is 1 and 1 >= 1 holds.
            var count = Math.Max(1, request.QueryRequestNum);
            // This is the paging cursor. It is empty for the first call, and the unpacker
            // overwrites it with the last row's POSITION_STR, so each later call resumes after
            // that row.
            string positionStr = "";
            // The loop keeps going while the last page came back full. With QueryRequestNum 50 and
            // pages of 50, 50 and 12 rows, three calls are made, and the loop stops after the
            // 12-row page. At a QueryRequestNum of zero or below, paging goes on while pages
            // return rows, so an empty page ends the loop.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // The count is reset per page, so only the rows of the latest page decide whether
                // another call is made.
                count = 0;

                // The call is awaited before the loop condition is checked again, so count,
                // positionStr and HasError already reflect this page when the next round is
                // decided.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363114,

                    PackerHandler = packer =>
                    {
                        // Each field declared here is matched by the value at the same position in
                        // the AddValue list below. Adding, removing or reordering a field needs
                        // the same change there.
                        packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("CLIENT_ID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ASSET_PROP", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("POSITION_STR", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("QUERY_REQUEST_NUM", T2PackerFieldType.INT, 16000000, 4);
                        // Values follow the field declarations above one for one, in the same
                        // order.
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
                        // This sends the cursor taken from the previous page rather than anything
                        // from the request, so the caller cannot choose a starting position.
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum is sent as the page size, even when it is zero
                        // or negative, though the loop itself compares against at least 1.
                        packer.AddValue(request.QueryRequestNum);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // This reads every row of the returned page; an empty page leaves count at
                        // 0 and ends the paging loop.
                        while (!unpacker.IsEOF)
                        {
                            // Result is fetched on each row, and new rows are appended after those
                            // from earlier pages.
                            var r = reply.Result;
                            var item = new IntentionTargetSummaryQryResponse
                            {
                                StockCode = unpacker.GetStr("STOCK_CODE", ""),
                                OrderSide = unpacker.GetInt("ORDER_SIDE", 0),
                                EntrustTerm = unpacker.GetInt("ENTRUST_TERM", 0),
                                EntrustRate = unpacker.GetDouble("ENTRUST_RATE", 0),
                                EnableAmount = unpacker.GetInt("ENABLE_AMOUNT", 0),
                                TradeType = unpacker.GetChar("TRADE_TYPE", '\0'),
                                PositionStr = unpacker.GetStr("POSITION_STR", ""),
                            };
                            // Because this runs for every row, the cursor ends up holding the last
                            // row's value. If that row lacks POSITION_STR, the empty default is
                            // sent on the next call.
                            positionStr = item.PositionStr;
                            r.Add(item);

                            unpacker.Next();
                            // count counts the rows read from this page, and the loop compares it
                            // with the threshold.
                            ++count;
                        }
                    },

                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            }

            // The reply holds all rows gathered so far, plus the error if a call failed.
            return reply;
        }



        /// <summary>
        /// 意向委托查询 
        /// </summary>
        public async Task<Reply<IntentionEntrustQryResponse>> IntentionEntrustQry(IntentionEntrustQryRequest request)
        {
            // As in the summary query, this one reply gathers the rows of all pages and carries
            // the error that ends paging.
            var reply = new Reply<IntentionEntrustQryResponse>();

            // This sets the count to the loop threshold so the first call always happens.
            var count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            // Paging continues while the last page was full. With QueryRequestNum 20, a page of 20
            // rows leads to a further call, and a following page of 0 rows gives 0 < 20 and stops.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Resetting per page keeps the full-page test about the latest page only.
                count = 0;

                // This works like the summary query, but with function 363115 and two extra filter
                // fields.
                await new UfxFunction(dataHandler)
                {
                    FunctionNo = 363115,

                    PackerHandler = packer =>
                    {
                        packer.AddField("OP_ENTRUST_WAY", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("OP_STATION", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("BRANCH_NO", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("CLIENT_ID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("FUND_ACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PASSWORD", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("USER_TOKEN", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ASSET_PROP", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("CLIENT_GUID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_INFO", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_IP", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("CLIENT_MAC", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("STOCKACCOUNT", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ORDERID", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("POSITION_STR", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("QUERY_REQUEST_NUM", T2PackerFieldType.INT, 16000000, 4);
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
                        // STOCKACCOUNT and ORDERID are passed through from the request unchanged,
                        // in the position of their field declarations above.
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.OrderId);
                        // This is the cursor from the last row of the previous page; it is empty
                        // on the first call.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },

                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var r = reply.Result;
                            // The row mapping is shared through ReadIntentionEntrust, so a new
                            // reply field is added there once.
                            var item = ReadIntentionEntrust(unpacker);
                            // The last row's position becomes the starting point of the next page
                            // request.
                            positionStr = item.PositionStr;
                            r.Add(item);

                            unpacker.Next();
                            // This counts rows for the full-page test in the loop condition.
                            ++count;
                        }
                    },

                    ExceptionHandler = ex => reply.SetError(ex.Message)
                }.Call();
            }

            // Rows from every page read before an error or a short page are returned together in
            // one reply.
            return reply;
        }

        /// <summary>An intention order of a reply's current row (IntentionEntrustQry and QueryIntentionEntrust read them so).</summary>
        private static IntentionEntrustQryResponse ReadIntentionEntrust(IT2UnPacker unpacker) => new IntentionEntrustQryResponse
            {
                StockAccount = unpacker.GetStr("STOCKACCOUNT", ""),
                OrderId = unpacker.GetStr("ORDERID", ""),
                OrderSide = unpacker.GetInt("ORDER_SIDE", 0),
                OrderStatus = unpacker.GetChar("ORDER_STATUS", '\0'),
                StockCode = unpacker.GetStr("STOCK_CODE", ""),
                ExchangeType = unpacker.GetStr("EXCHANGE_TYPE", ""),
                EntrustTerm = unpacker.GetInt("ENTRUST_TERM", 0),
                EntrustRate = unpacker.GetDouble("ENTRUST_RATE", 0),
                EntrustAmount = unpacker.GetInt("ENTRUST_AMOUNT", 0),
                WithdrawAmount = unpacker.GetInt("WITHDRAW_AMOUNT", 0),
                BusinessAmount = unpacker.GetInt("BUSINESS_AMOUNT", 0),
                CancelInfo = unpacker.GetStr("CANCEL_INFO", ""),
                PositionStr = unpacker.GetStr("POSITION_STR", ""),
                EntrustDate = unpacker.GetInt("ENTRUST_DATE", 0),
                ArpEntrType = unpacker.GetInt("ARP_ENTR_TYPE", 0),
                TradeType = unpacker.GetStr("TRADE_TYPE", ""),
                EntrustBalance= unpacker.GetDouble("ENTRUST_BALANCE", 0),
                StartDate = unpacker.GetInt("START_DATE", 0),
                ArpMatchStatus = unpacker.GetInt("ARP_MATCH_STATUS", 0),
                MinConfirmAmount = unpacker.GetDouble("MIN_CONFIRM_AMOUNT", 0),
                MinConfirmBalance = unpacker.GetDouble("MIN_CONFIRM_BALANCE", 0),
                Remark = unpacker.GetStr("REMARK", ""),
                StockName = unpacker.GetStr("STOCK_NAME", ""),
                FcstMatchAmount = unpacker.GetDouble("FCST_MATCH_AMOUNT", 0),
                IntentionalQuoteType = unpacker.GetInt("INTENTIONAL_QUOTE_TYPE", 0),
                ExtSystemMemo = unpacker.GetStr("EXT_SYSTEM_MEMO", ""),
                ExtRequestNo = unpacker.GetStr("EXT_REQUEST_NO", ""),
            };

    }
}
