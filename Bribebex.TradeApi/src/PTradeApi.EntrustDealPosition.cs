/*
 * Runs three paged queries for orders, fills and holdings against the trading back end and gathers
 * every page into one Reply. Each method follows the same cycle: it returns at once with an error
 * if ReloginRequired is set, then builds a UfxFunction per page whose PackerHandler writes the
 * request and the current cursor, and whose UnPackerHandler turns each returned row into a
 * response object. The last row's POSITION_STR becomes the cursor for the next page, and LAST_FLAG
 * together with the row count decide whether another page is fetched. The ExceptionHandler records
 * the error on the reply, which ends the loop, and passes the message to DetectReloginRequired.
 */
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi , ITradeApi
    {
        /// <summary>
        /// Pages through the order query until the server stops returning full pages, collecting
        /// rows into reply.Result. Order rows whose RealType or RealStatus is '2' are skipped, and
        /// a zero BusinessBalance is filled in from amount and price.
        /// </summary>
        public async Task<Reply<EntrustQryResponse>> QueryEntrust(EntrustQryRequest request)
        {
	        // Starts as '1' so the loop makes its first call; after that it holds the LAST_FLAG of
	        // the most recent row, defaulting to '1' when the row lacks the field.
	        var pageFlag = '1';
            var reply = new Reply<EntrustQryResponse>();
            // No request is sent while a relogin is pending; ReplyWithError fills the reply and
            // the caller receives no rows.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // Seeded with the page size so the first pass runs; a QueryRequestNum of 0 or less
            // skips the loop and returns an empty, error-free reply.
            var count = request.QueryRequestNum;
            // Cursor sent to the server; empty on the first page, then the POSITION_STR of the
            // last row read.
            var positionStr = "";
            // Another page is fetched only when there was no error, the last row's flag is still
            // '1' and the previous page returned at least one row.
            while (!reply.HasError && pageFlag == '1' && count>=1)
            {
                // Reset so the count reflects only the rows of the page about to be read; an empty
                // page leaves it at 0 and ends the loop.
                count = 0;
                // A new function object is built each pass, and its lambdas read positionStr when
                // they run, so every call sends the cursor left by the page before.
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362837,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker runs first and RequestPacker runs after all AddField calls,
                        // so whatever they add comes before and between the field list and the
                        // values below.
                        HeaderPacker(packer);
                        packer.AddField(UfxFields.OP_ENTRUST_WAY, T2PackerFieldType.Char);
                        packer.AddField(UfxFields.OP_STATION, T2PackerFieldType.String);
                        packer.AddField(UfxFields.BRANCH_NO, T2PackerFieldType.Int);
                        packer.AddField(UfxFields.CLIENT_ID, T2PackerFieldType.String);
                        packer.AddField(UfxFields.FUND_ACCOUNT, T2PackerFieldType.String);
                        packer.AddField(UfxFields.PASSWORD, T2PackerFieldType.String);
                        packer.AddField(UfxFields.USER_TOKEN, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ASSET_PROP, T2PackerFieldType.Char);
                        packer.AddField(UfxFields.POSITION_STR, T2PackerFieldType.String);
                        packer.AddField(UfxFields.REQUEST_NUM, T2PackerFieldType.Int);
                        packer.AddField(UfxFields.EXCHANGE_TYPE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_GUID, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_INFO, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_IP, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_MAC, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ACCOUNT_CODE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ASSETNO, T2PackerFieldType.String);
                        RequestPacker(packer, request);
                        // The AddValue calls match the AddField order above one for one; adding or
                        // moving a field without its value would shift every later value into the
                        // wrong field.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(positionStr); //上一个响应的最后一行，第一次传空
                        // The same page size is requested on every pass, not the number of rows
                        // still wanted.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this page; values set here (pageFlag, positionStr,
                        // count) are what the loop condition and the break test see after Call
                        // returns.
                        while (!unpacker.IsEOF)
                        {
                            // Read per row, so only the flag on the final row of the page decides
                            // the next loop test.
                            pageFlag = unpacker.GetChar(UfxFields.LAST_FLAG, '1');
                            // WithdrawAmount is read by a literal field name, and EntrustReference
                            // has trailing white space removed.
                            var response = new EntrustQryResponse
                                           {
                                               InitDate = unpacker.GetInt(UfxFields.INIT_DATE),
                                               EntrustNo = unpacker.GetStr(UfxFields.ENTRUST_NO),
                                               FundAccount = unpacker.GetStr(UfxFields.FUND_ACCOUNT),
                                               ExchangeType = unpacker.GetStr(UfxFields.EXCHANGE_TYPE),
                                               StockAccount = unpacker.GetStr(UfxFields.STK_ACCOUNT),
                                               StockName = unpacker.GetStr(UfxFields.STOCK_NAME),
                                               StockCode = unpacker.GetStr(UfxFields.STOCK_CODE),
                                               EntrustBS = unpacker.GetChar(UfxFields.ENTRUST_BS),
                                               EntrustProp = unpacker.GetStr(UfxFields.ENTRUST_PROP),
                                               EntrustAmount = unpacker.GetInt(UfxFields.ENTRUST_AMOUNT),
                                               EntrustPrice = unpacker.GetDouble(UfxFields.ENTRUST_PRICE),
                                               EntrustStatus = unpacker.GetChar(UfxFields.ENTRUST_STATUS),
                                               WithdrawAmount = unpacker.GetInt("withdraw_amount"),
                                               BusinessPrice = unpacker.GetDouble(UfxFields.BUSINESS_PRICE),
                                               BusinessAmount = unpacker.GetInt(UfxFields.BUSINESS_AMOUNT),
                                               BusinessBalance = unpacker.GetDouble(UfxFields.BUSINESS_BALANCE),
                                               BusinessId = unpacker.GetStr(UfxFields.BUSINESS_ID),
                                               RealType = unpacker.GetChar(UfxFields.REAL_TYPE),
                                               RealStatus = unpacker.GetChar(UfxFields.REAL_STATUS),
                                               BusinessTime = unpacker.GetInt(UfxFields.BUSINESS_TIME),
                                               PositionStr = unpacker.GetStr(UfxFields.POSITION_STR),
                                               EntrustType = unpacker.GetChar(UfxFields.ENTRUST_TYPE),
                                               AccountCode = unpacker.GetStr(UfxFields.ACCOUNT_CODE),
                                               EntrustReference = unpacker.GetStr(UfxFields.ENTRUST_REFERENCE).TrimEnd(),
                                           };
                            // Taken from the raw row before any later change, so the next page
                            // starts after this row even if it is filtered out below.
                            positionStr = response.PositionStr;
	                        // EntrustNo is replaced by what FormatMessage returns for the raw
	                        // number and its exchange type.
	                        response.EntrustNo = FormatMessage(response.EntrustNo, response.ExchangeType);
                            // Rows with RealType '2' or RealStatus '2' are dropped, but they still
                            // advance the cursor and count toward the page size.
                            if (response.RealType != '2' && response.RealStatus != '2')
                            {
                                // The nested if/else runs only when the server sent a zero
                                // balance; a nonzero balance is kept as sent.
                                if(response.BusinessBalance==0)
                                if (response.EntrustProp == UfxFields.PRICE_PROP_BOND)
                                {
                                    // For the bond price property the balance is 100 per unit,
                                    // e.g. BusinessAmount 30 gives 3000.
                                    response.BusinessBalance = response.BusinessAmount * 100;
                                }
                                else
                                {
                                    // Otherwise amount times price, e.g. 300 at 12.5 gives 3750.
                                    response.BusinessBalance = response.BusinessAmount * response.BusinessPrice;
                                }
                                reply.Result.Add(response);
                            }
                            // Moves to the next row; without it IsEOF never becomes true and the
                            // loop would reread one row.
                            unpacker.Next();
                            // Counted whether or not the row was added, so a page of only filtered
                            // rows still lets paging continue.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Marking the reply as failed stops further pages; rows collected on
                        // earlier pages stay in reply.Result.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    },
                };
                // The packer, unpacker or exception handler run as part of this call, so pageFlag,
                // positionStr and count are current once it completes.
                await function.Call();
	            // An empty cursor after a page means there is nothing to continue from, so paging
	            // stops even if the flag is still '1'.
	            if (string.IsNullOrEmpty(positionStr))
	            {
		            break;
	            }
            }
	        // Holds all rows kept across pages, plus an error if any call failed.
	        return reply;
        }

        /// <summary>
        /// Pages through fills the same way as QueryEntrust, with its own function number and a
        /// DealQryResponse that has no order amount, order price, status or withdraw fields.
        /// </summary>
        public async Task<Reply<DealQryResponse>> QueryDeal(DealQryRequest request)
        {
	        var pageFlag = '1';
            var reply = new Reply<DealQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // As in QueryEntrust, a page size of 0 or less returns an empty reply without any
            // call.
            var count = request.QueryRequestNum;
            var positionStr = "";
            // The loop stops after an error, a last-row flag other than '1', or a page with no
            // rows.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                count = 0;
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362838,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(UfxFields.OP_ENTRUST_WAY, T2PackerFieldType.Char);
                        packer.AddField(UfxFields.OP_STATION, T2PackerFieldType.String);
                        packer.AddField(UfxFields.BRANCH_NO, T2PackerFieldType.Int);
                        packer.AddField(UfxFields.CLIENT_ID, T2PackerFieldType.String);
                        packer.AddField(UfxFields.FUND_ACCOUNT, T2PackerFieldType.String);
                        packer.AddField(UfxFields.PASSWORD, T2PackerFieldType.String);
                        packer.AddField(UfxFields.USER_TOKEN, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ASSET_PROP, T2PackerFieldType.Char);
                        packer.AddField(UfxFields.POSITION_STR, T2PackerFieldType.String);
                        packer.AddField(UfxFields.REQUEST_NUM, T2PackerFieldType.Int);
                        packer.AddField(UfxFields.EXCHANGE_TYPE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_GUID, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_INFO, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_IP, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_MAC, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ACCOUNT_CODE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ASSETNO, T2PackerFieldType.String);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Carries the POSITION_STR of the previous page's last row, including a
                        // row that was filtered out.
                        packer.AddValue(positionStr);//上一个响应的最后一行，第一次传空
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Only the value from the final row read affects whether another page
                            // is requested.
                            pageFlag = unpacker.GetChar(UfxFields.LAST_FLAG, '1');
                            var response = new DealQryResponse
                                           {
                                               InitDate = unpacker.GetInt(UfxFields.INIT_DATE),
                                               EntrustNo = unpacker.GetStr(UfxFields.ENTRUST_NO),
                                               FundAccount = unpacker.GetStr(UfxFields.FUND_ACCOUNT),
                                               ExchangeType = unpacker.GetStr(UfxFields.EXCHANGE_TYPE),
                                               StockAccount = unpacker.GetStr(UfxFields.STK_ACCOUNT),
                                               StockName = unpacker.GetStr(UfxFields.STOCK_NAME),
                                               StockCode = unpacker.GetStr(UfxFields.STOCK_CODE),
                                               EntrustBS = unpacker.GetChar(UfxFields.ENTRUST_BS),
                                               EntrustProp = unpacker.GetStr(UfxFields.ENTRUST_PROP),
                                               BusinessPrice = unpacker.GetDouble(UfxFields.BUSINESS_PRICE),
                                               BusinessAmount = unpacker.GetInt(UfxFields.BUSINESS_AMOUNT),
                                               BusinessBalance = unpacker.GetDouble(UfxFields.BUSINESS_BALANCE),
                                               BusinessId = unpacker.GetStr(UfxFields.BUSINESS_ID),
                                               RealType = unpacker.GetChar(UfxFields.REAL_TYPE),
                                               RealStatus = unpacker.GetChar(UfxFields.REAL_STATUS),
                                               BusinessTime = unpacker.GetInt(UfxFields.BUSINESS_TIME),
                                               PositionStr = unpacker.GetStr(UfxFields.POSITION_STR),
                                               EntrustType = unpacker.GetChar(UfxFields.ENTRUST_TYPE),
                                               AccountCode = unpacker.GetStr(UfxFields.ACCOUNT_CODE),
                                               EntrustReference = unpacker.GetStr(UfxFields.ENTRUST_REFERENCE).TrimEnd(),
                                           };
                            // The cursor is copied before EntrustNo is rewritten and before the
                            // row is filtered.
                            positionStr = response.PositionStr;
	                        response.EntrustNo = FormatMessage(response.EntrustNo, response.ExchangeType);
                            // Fill rows with RealType or RealStatus '2' are skipped but still
                            // counted.
                            if (response.RealType != '2' && response.RealStatus != '2')
                            {
                                // Same fallback as for orders: a zero balance becomes amount times
                                // 100 for the bond price property, or amount times price
                                // otherwise, e.g. 200 at 8.5 gives 1700.
                                if (response.BusinessBalance == 0)
                                    if (response.EntrustProp == UfxFields.PRICE_PROP_BOND)
                                    {
                                        response.BusinessBalance = response.BusinessAmount * 100;
                                    }
                                    else
                                    {
                                        response.BusinessBalance = response.BusinessAmount * response.BusinessPrice;
                                    }
                                // Added only after the balance fallback, so stored rows never keep
                                // a zero balance that could be derived.
                                reply.Result.Add(response);
                            }
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Stops paging and hands the message to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    },
                };
                // After this returns, the handlers have updated the cursor, flag and row count for
                // this page.
                await function.Call();
                // Ends paging when the server gave no cursor to resume from.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// Pages through holdings, with no row filtering and no balance fallback; every row
        /// returned is kept.
        /// </summary>
        public async Task<Reply<PositionQryResponse>> QueryPosition(PositionQryRequest request)
        {
	        var pageFlag = '1';
            var reply = new Reply<PositionQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // The loop below uses count > 0, which for an int is the same test as count >= 1 in
            // the other two queries.
            var count = request.QueryRequestNum;
            var positionStr = "";
            while (!reply.HasError && pageFlag == '1' && count > 0)
            {
                count = 0;
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362839,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(UfxFields.OP_ENTRUST_WAY, T2PackerFieldType.Char);
                        packer.AddField(UfxFields.OP_STATION, T2PackerFieldType.String);
                        packer.AddField(UfxFields.BRANCH_NO, T2PackerFieldType.Int);
                        packer.AddField(UfxFields.CLIENT_ID, T2PackerFieldType.String);
                        packer.AddField(UfxFields.FUND_ACCOUNT, T2PackerFieldType.String);
                        packer.AddField(UfxFields.PASSWORD, T2PackerFieldType.String);
                        packer.AddField(UfxFields.USER_TOKEN, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ASSET_PROP, T2PackerFieldType.Char);
                        // Holdings take STOCK_CODE and EXCHANGE_TYPE ahead of the cursor, so the
                        // field order differs from the order and fill queries; the values below
                        // follow this order.
                        packer.AddField(UfxFields.STOCK_CODE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.EXCHANGE_TYPE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.POSITION_STR, T2PackerFieldType.String);
                        packer.AddField(UfxFields.REQUEST_NUM, T2PackerFieldType.Int);
                        packer.AddField(UfxFields.CLIENT_GUID, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_INFO, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_IP, T2PackerFieldType.String);
                        packer.AddField(UfxFields.CLIENT_MAC, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ACCOUNT_CODE, T2PackerFieldType.String);
                        packer.AddField(UfxFields.ASSETNO, T2PackerFieldType.String);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.ExchangeType);
                        // Here the cursor comes after StockCode and ExchangeType, matching the
                        // field list above.
                        packer.AddValue(positionStr);//上一个响应的最后一行，第一次传空
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Defaults to '1' when absent, so a missing flag never stops paging by
                            // itself.
                            pageFlag = unpacker.GetChar(UfxFields.LAST_FLAG, '1');
                            // StockType and HoldAmount are read by literal names with defaults of
                            // "" and 0 when the row lacks those fields.
                            var response = new PositionQryResponse
                                           {
                                               FundAccount = unpacker.GetStr(UfxFields.FUND_ACCOUNT),
                                               ExchangeType = unpacker.GetStr(UfxFields.EXCHANGE_TYPE),
                                               StockAccount = unpacker.GetStr(UfxFields.STK_ACCOUNT),
                                               StockName = unpacker.GetStr(UfxFields.STOCK_NAME),
                                               StockCode = unpacker.GetStr(UfxFields.STOCK_CODE),
                                               StockType = unpacker.GetStr("stock_type", ""),
                                               HoldAmount = unpacker.GetInt("hold_amount", 0),
                                               CurrentAmount = unpacker.GetInt(UfxFields.CURRENT_AMOUNT),
                                               BusinessPrice = unpacker.GetDouble(UfxFields.BUSINESS_PRICE),
                                               MarketValue = unpacker.GetDouble(UfxFields.MARKET_VALUE),
                                               EnableAmount = unpacker.GetInt(UfxFields.ENABLE_AMOUNT),
                                               PositionStr = unpacker.GetStr(UfxFields.POSITION_STR),
                                               AccountCode = unpacker.GetStr(UfxFields.ACCOUNT_CODE),
                                           };
                            // Each row overwrites the cursor, so after the page it holds the last
                            // row's POSITION_STR.
                            positionStr = response.PositionStr;
                            // Unlike the other two queries, every holding row is added as it
                            // comes.
                            reply.Result.Add(response);
                            unpacker.Next();
                            // A full page keeps the loop going; a page with no rows ends it.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Sets the error that ends the loop and lets DetectReloginRequired see the
                        // message.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    },
                };
                await function.Call();
                // Stops when the last row gave an empty POSITION_STR.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Returns every holding row gathered, with the error set if any page failed.
            return reply;
        }
    }
}
