/*
 * Queries an OTC trading counter for shareholder accounts, product share holdings and same-day
 * entrusts. Each method sends one paged remote call at a time through a UfxFunction. Its packer
 * handler writes the request identity fields, then the position string and page size. In the
 * account and share queries, an unpacker handler turns each returned row into a response object
 * and appends it to reply.Result, and an exception handler stores the error message on the reply.
 * The handlers are closures over the locals reply, count and positionStr, so the while test reads
 * whatever the last call left in them.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC柜台接口
    /// </summary>
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// 查询股东账户信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumAcctQryResponse>> SecumAcctQuery(SecumAcctQryRequest request)
        {
            // One reply object serves every page: rows from all calls collect in its Result, and
            // an error set during any call stops further paging.
            Reply<SecumAcctQryResponse> reply = new Reply<SecumAcctQryResponse>();
            int count = request.QueryRequestNum;
            // Holds the position string that is sent with the next request; the unpacker replaces
            // it with the last row's PositionStr after each page.
            string positionStr = "";

            // Paging example: with QueryRequestNum 50, a page of 50 rows passes count >= 50 and
            // triggers another call carrying the 50th row's position string. A following page of
            // 12 rows fails the test, so the loop ends. Because of Math.Max(1, ...), a page size
            // of 0 or less still needs at least one row to continue, so an empty page always ends
            // paging.
            do
            {
                // Reset before each call so the loop test compares only this page's row count, not
                // a running total over all pages.
                count = 0;
                // The call is awaited before the while test because that test reads count and
                // HasError, and only the handlers change them.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362947,
                    PackerHandler = (packer) =>
                    {
                        // Field descriptors are declared first and the values are added afterwards
                        // with AddValue, so the packer receives a header row followed by a data
                        // row.
                        packer.AddField(TtpConstDefine.ENTRUST_WAY, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(TtpConstDefine.BRANCH_NO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.OP_STATION, T2PackerFieldType.INT, 16000000, 4);

                        packer.AddField(TtpConstDefine.CLIENT_ID, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.FUND_ACCOUNT, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.PASSWORD, T2PackerFieldType.STR, 16000000, 4);

                        packer.AddField(TtpConstDefine.USER_TOKEN, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_GUID, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_INFO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_IP, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_MAC, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.ACCOUNT_CODE, T2PackerFieldType.STR, 16000000, 4);


                        packer.AddField(TtpConstDefine.ASSET_NO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.PRODTA_NO, T2PackerFieldType.STR, 16000000, 4);

                        // The paging pair goes last: the position string tells the counter where
                        // to continue, and QUERY_REQUEST_NUM is the page size that the loop test
                        // compares against.
                        packer.AddField(TtpConstDefine.POSITION_STR, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.QUERY_REQUEST_NUM, T2PackerFieldType.INT, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);

                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);

                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);

                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.ProdtaNo);

                        // positionStr is read when this handler runs, not when the lambda is
                        // created, so a later call sends the value stored from the previous page's
                        // rows.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Rows from this page are added to the same Result that earlier pages
                        // filled, so the list grows across calls.
                        var ret = reply.Result;

                        SecumAcctQryResponse obj;
                        // Reads rows until the unpacker reports end of data. A page with no rows
                        // leaves count at 0, and that fails the loop test.
                        while (!unpacker.IsEOF)
                        {
                            obj = new SecumAcctQryResponse()
                            {
                                ProdtaNo = unpacker.GetStr(TtpConstDefine.PRODTA_NO),
                                SecumAccount = unpacker.GetStr(TtpConstDefine.SECUM_ACCOUNT),
                                FundAccount = unpacker.GetStr(TtpConstDefine.FUND_ACCOUNT),

                                ClientId = unpacker.GetStr(TtpConstDefine.CLIENT_ID),
                                ProdholderStatus = unpacker.GetChar(TtpConstDefine.PRODHOLDER_STATUS),
                                OpenDate = unpacker.GetInt(TtpConstDefine.OPEN_DATE),

                                TransAccount = unpacker.GetStr(TtpConstDefine.TRANS_ACCOUNT),
                                ClientName = unpacker.GetStr(TtpConstDefine.CLIENT_NAME),

                                PositionStr = unpacker.GetStr(TtpConstDefine.POSITION_STR),

                                ProdholderKind = unpacker.GetChar(TtpConstDefine.PRODHOLDER_KIND)
                            };

                            // This is overwritten on every row, so after the page it holds the
                            // last row's position string, and the next request continues from
                            // there.
                            positionStr = obj.PositionStr;
                            ret.Add(obj);
                            // Next must follow each read, or IsEOF would never change and this
                            // loop would not finish.
                            unpacker.Next();

                            // Counts rows in this page only; the full-page test in the loop
                            // condition depends on it.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Only the exception message is kept. With the error set, the loop
                        // condition ends paging after this call.
                        reply.SetError(ex.Message);
                    }

                }.Call();
            }
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum)); //返回满页则获取下一页数据

            // Returns the reply once a short page or an error has ended the loop.
            return reply;
        }

        /// <summary>
        /// 	查询股东产品份额信息
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<SecumShareQryResponse>> QuerySecumShare(SecumShareQryRequest request)
        {
            // Follows the same paging scheme as SecumAcctQuery: one reply accumulates the rows of
            // every page.
            Reply<SecumShareQryResponse> reply = new Reply<SecumShareQryResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";

            // Loop ends on an error or on a page with fewer rows than Math.Max(1,
            // QueryRequestNum). For example, a page size of 20 with a second page of 7 rows gives
            // 27 rows and two calls.
            do
            {
                // Reset so each page is judged on its own row count.
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362948,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField(TtpConstDefine.ENTRUST_WAY, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(TtpConstDefine.BRANCH_NO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.OP_STATION, T2PackerFieldType.INT, 16000000, 4);

                        packer.AddField(TtpConstDefine.CLIENT_ID, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.FUND_ACCOUNT, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.PASSWORD, T2PackerFieldType.STR, 16000000, 4);

                        packer.AddField(TtpConstDefine.USER_TOKEN, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_GUID, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_INFO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_IP, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_MAC, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.ACCOUNT_CODE, T2PackerFieldType.STR, 16000000, 4);


                        packer.AddField(TtpConstDefine.ASSET_NO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.PRODTA_NO, T2PackerFieldType.STR, 16000000, 4);

                        // On top of the account query's fields, this request adds a product code
                        // and a query mode ahead of the paging pair.
                        packer.AddField(TtpConstDefine.PROD_CODE, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.QUERY_MODE, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(TtpConstDefine.POSITION_STR, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.QUERY_REQUEST_NUM, T2PackerFieldType.INT, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);

                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);

                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);

                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.ProdtaNo);
                        // The values continue in the same sequence, with ProdCode and QueryMode
                        // filling the two added slots before the paging pair.
                        packer.AddValue(request.ProdCode);
                        packer.AddValue(request.QueryMode);
                        // On the second and later calls this carries the position string of the
                        // previous page's last row.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        var ret = reply.Result;

                        SecumShareQryResponse obj;
                        // Each row becomes one SecumShareQryResponse. Share amounts are read as
                        // integers, and prices, values and ratios as doubles.
                        while (!unpacker.IsEOF)
                        {
                            obj = new SecumShareQryResponse()
                            {
                                ProdtaNo = unpacker.GetStr(TtpConstDefine.PRODTA_NO),
                                SecumAccount = unpacker.GetStr(TtpConstDefine.SECUM_ACCOUNT),

                                TransAccount = unpacker.GetStr(TtpConstDefine.TRANS_ACCOUNT),
                                ProdName = unpacker.GetStr(TtpConstDefine.PROD_NAME),
                                ProdCode = unpacker.GetStr(TtpConstDefine.PROD_CODE),
                                AllotNo = unpacker.GetStr(TtpConstDefine.ALLOT_NO),
                                CurrentAmount = unpacker.GetInt(TtpConstDefine.CURRENT_AMOUNT),

                                EnableAmount = unpacker.GetInt(TtpConstDefine.ENABLE_AMOUNT),
                                CostPrice = unpacker.GetDouble(TtpConstDefine.COST_PRICE),
                                PositionStr = unpacker.GetStr(TtpConstDefine.POSITION_STR),

                                MarketValue = unpacker.GetDouble(TtpConstDefine.MARKET_VALUE),
                                Nav = unpacker.GetDouble(TtpConstDefine.NAV),
                                LastPrice = unpacker.GetDouble(TtpConstDefine.LAST_PRICE),
                                ClosePrice = unpacker.GetDouble(TtpConstDefine.CLOSE_PRICE),


                                AssetPrice = unpacker.GetDouble(TtpConstDefine.ASSET_PRICE),
                                IncomeBalance = unpacker.GetDouble(TtpConstDefine.INCOME_BALANCE),

                                DividendWay = unpacker.GetChar(TtpConstDefine.DIVIDEND_WAY),
                                IncomeRatio = unpacker.GetDouble(TtpConstDefine.INCOME_RATIO),

                            };
                            // Keeps the last row's position string as the starting point for the
                            // next page request.
                            positionStr = obj.PositionStr;
                            ret.Add(obj);
                            unpacker.Next();

                            // Page-only row count used by the full-page test.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Records the message, and the loop condition then stops requesting pages.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum)); //返回满页则获取下一页数据

            // Returns the share rows gathered over all pages, or the reply with its error set.
            return reply;
        }

        /// <summary>
        /// 查询当日委托信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecumEntrustQryResponse>> SecumEntrustQuery(SecumEntrustQryRequest request)
        {
            // Uses the same reply, count and position-string locals as the two queries above.
            Reply<SecumEntrustQryResponse> reply = new Reply<SecumEntrustQryResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";

            // Same do-while paging shape, sending function 362949.
            do
            {
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362949,
                    PackerHandler = (packer) =>
                    {
                        packer.AddField(TtpConstDefine.ENTRUST_WAY, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(TtpConstDefine.BRANCH_NO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.OP_STATION, T2PackerFieldType.INT, 16000000, 4);

                        packer.AddField(TtpConstDefine.CLIENT_ID, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.FUND_ACCOUNT, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.PASSWORD, T2PackerFieldType.STR, 16000000, 4);

                        packer.AddField(TtpConstDefine.USER_TOKEN, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_GUID, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_INFO, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_IP, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.CLIENT_MAC, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.ACCOUNT_CODE, T2PackerFieldType.STR, 16000000, 4);


                        // Compared with the account query, this request sends an asset number but
                        // no PRODTA_NO, before the paging pair.
                        packer.AddField(TtpConstDefine.ASSET_NO, T2PackerFieldType.STR, 16000000, 4);

                        packer.AddField(TtpConstDefine.POSITION_STR, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(TtpConstDefine.QUERY_REQUEST_NUM, T2PackerFieldType.INT, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);

                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);

                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);

                        packer.AddValue(request.AssetNo);

                        // The paging pair goes last again: a position string followed by the page
                        // size.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                    },
                }.Call();
            }
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum)); //返回满页则获取下一页数据

            // Returns the reply once the loop condition is no longer met.
            return reply;
        }
    }
}
