/*
 * Runs three margin-trading queries of ISecuApi by sending numbered UFX function calls through
 * UfxFunction and turning the answer rows into Reply objects. Each call builds its request in a
 * packer callback, reads the answer in an unpacker callback, and records a failure's message on
 * the reply in an exception handler. The amount query reads a single row into reply.Response. The
 * two list queries page through results by sending the last row's locate_entrust_no back as the
 * next cursor, and they append every row to reply.Result. Their callbacks write to local variables
 * (pageFlag, positionStr, count) that the surrounding loop reads after each awaited call, and both
 * first check the shared ReloginRequired state, which DetectReloginRequired can set on an error.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi
    {
        #region Interface Impletemation

        /// <summary>
        /// 融资融券/融资融券直还金额
        /// </summary>
        public async Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(
            MarginEntransAmountQryRequest request)
        {
            // The reply exists before the call so the unpacker and exception handler closures can
            // fill it; the same object is returned whether the call succeeded or failed.
            var reply = new Reply<MarginEntransAmountQryResponse>();
            // The stock account sent is looked up from the request's exchange type with
            // GetStockAccount and goes into the stock_account field below; this method has no
            // ReloginRequired check and does not call DetectReloginRequired.
            var stockAccount = GetStockAccount(request.ExchangeType);
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362827,
                PackerHandler = packer =>
                {
                    // HeaderPacker runs before the field declarations and RequestPacker before the
                    // values; every request in this file keeps that order.
                    HeaderPacker(packer);
                    // Each declared field is matched by one AddValue further down, in the same
                    // order: 21 fields and 21 values here, so adding, removing or moving a field
                    // means doing the same to its value.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_type", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_prop", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cash_group_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);

                    // Values start here and must follow the field list above position by position.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    // The looked-up stockAccount, not a request property, fills the stock_account
                    // slot.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustType);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.CashGroupProp);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
                    // Fields are read only from the unpacker's current row; the unpacker is never
                    // advanced, so any later rows are not read.
                    var response = reply.Response;
                    response.EnableAmount = unpacker.GetInt("enable_amount", 0);
                    // A missing value reads as 0; EnableReturnAmount is taken from the column
                    // named CN13.
                    response.EnableReturnAmount = unpacker.GetInt("CN13", 0);
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept, on the reply the caller receives.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Callers tell success from failure by the reply's error state, not by an exception
            // from this method.
            return reply;
        }

        /// <summary>
        /// 融资标的证券查询
        /// </summary>
        public async Task<Reply<MarginTargetStockInfoQryResponse>> QueryMarginTargetStockInfo(
            MarginTargetStockInfoQryRequest request)
        {
            // Starts at '1' so the first pass of the loop can run; after each call it holds the f1
            // value of the last row read.
            var pageFlag = '1';
            var reply = new Reply<MarginTargetStockInfoQryResponse>();
            // Once an earlier failure has marked a relogin as needed, ReplyWithError fills the
            // reply and the service is not called.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // count gates the loop: seeded with QueryRequestNum, so a value below 1 returns the
            // reply with no call made; after each call it holds the number of rows that page
            // returned.
            var count = request.QueryRequestNum;
            // The paging cursor, empty for the first page.
            var positionStr = "";

            // Paging goes on while there is no error, the last row's f1 is '1' and the last page
            // had rows. Example: QueryRequestNum 50, page one returns 50 rows ending with cursor A
            // and f1 '1', so a second call sends A; if it returns 0 rows, count is 0 and the loop
            // ends with 50 results.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // Reset so count reflects only the rows of the page about to be read.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362833,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("locate_entrust_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);

                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.StockCode);

                        // The cursor is the last row's locate_entrust_no from the previous page,
                        // or empty on the first call.
                        packer.AddValue(positionStr);

                        // The page size sent is always the original QueryRequestNum, not the
                        // running count.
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
                        // Each row overwrites pageFlag and positionStr, so after this loop both
                        // hold the last row's values.
                        while (!unpacker.IsEOF)
                        {
                            // A missing f1 reads as '1', which keeps paging going.
                            pageFlag = unpacker.GetChar("f1", '1');
                            var stock = new MarginTargetStockInfoQryResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockType = unpacker.GetStr("stock_type", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                FinRatio = unpacker.GetDouble("fin_ratio", 0d),
                                FinFloatRatio = unpacker.GetDouble("fin_floatratio", 0d),
                                FinStatus = unpacker.GetChar("fin_status", '0'),
                                SloRatio = unpacker.GetDouble("slo_ratio", 0d),
                                SloFloatRatio = unpacker.GetDouble("slo_floatratio", 0d),
                                SloStatus = unpacker.GetChar("slo_status", '0'),
                                AssetPrice = unpacker.GetDouble("asset_price", 0d),
                                PositionStr = unpacker.GetStr("locate_entrust_no", ""),
                                MoneyType = unpacker.GetStr("money_type", ""),
                                EnableAmount = unpacker.GetInt("enable_amount", 0),
                                MarginBuyEndDate = unpacker.GetInt("margin_buy_end_date", 0),
                                ShortSellEndDate = unpacker.GetInt("short_sell_end_date", 0),
                            };
                            // The last row's cursor becomes the locate_entrust_no of the next
                            // request.
                            positionStr = stock.PositionStr;
                            reply.Result.Add(stock);
                            unpacker.Next();
                            // Counts rows on this page for the loop condition.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // A set error stops the while loop at its next check.
                        reply.SetError(ex.Message);
                        // The error text is checked for a relogin condition. Once that is set,
                        // later queries return at the ReloginRequired check without calling the
                        // service.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // A first page with no rows, or a last row without locate_entrust_no, leaves no
                // cursor to send, so paging stops here.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            // reply.Result holds the rows of every page in the order received.
            return reply;
        }

        /// <summary>
        /// 查询负债
        /// </summary>
        public async Task<Reply<MarginCompactQryResponse>> QueryMarginCompactAsync(
            MarginCompactQryRequest request)
        {
            // Same paging scheme as the stock query, with a different loop test and exit check.
            var reply = new Reply<MarginCompactQryResponse>();
            // Once an earlier failure has marked a relogin as needed, ReplyWithError fills the
            // reply and the service is not called.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // As the cursor is empty at the start, a QueryRequestNum below 1 makes the loop
            // condition false and no call is made.
            var count = request.QueryRequestNum;
            var positionStr = "";
            var pageFlag = '1';
            // The condition holds while the cursor is non-empty, even if the page flag would stop
            // it; the check after each call ends paging on an empty page or an empty cursor. An
            // error alone does not appear in this condition.
            while (!string.IsNullOrEmpty(positionStr) || (pageFlag == '1' && count >= 1))
            {
                // Reset so the check after the call sees only this page's row count.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362834,
                    PackerHandler = packer =>
                    {
                        // 21 fields are declared here and 21 values follow in the same order.
                        HeaderPacker(packer);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("compact_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("query_type", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("locate_entrust_no", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);

                        // Values start here and must follow the field list above position by
                        // position.
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ExchangeType);
                        // Here the stock account comes from the request itself, unlike the amount
                        // query.
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.CompactType);
                        packer.AddValue(request.QueryType);

                        // The cursor sent here is empty on the first call and afterwards taken
                        // from the last row received.
                        packer.AddValue(positionStr);

                        // The page size sent is always the original QueryRequestNum.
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
                            // As in the stock query, the last row's f1 is read, defaulting to '1';
                            // past the first call it no longer decides: an empty page or an empty
                            // cursor ends paging.
                            pageFlag = unpacker.GetChar("f1", '1');
                            // These reads pass no fallback value, unlike the stock query, so a
                            // missing column yields whatever the unpacker's overload returns by
                            // itself.
                            var compact = new MarginCompactQryResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                StockAccount = unpacker.GetStr("stock_account"),
                                StockCode = unpacker.GetStr("stock_code"),
                                CompactId = unpacker.GetStr("compact_id"),
                                CompactType = unpacker.GetChar("compact_type"),
                                CompactStatus = unpacker.GetChar("compact_status"),
                                CompactDirection = unpacker.GetChar("compact_direction"),
                                InitDate = unpacker.GetInt("init_date"),
                                OpenDate = unpacker.GetInt("open_date"),
                                CompactBusiness = unpacker.GetDouble("compact_business"),
                                CompactBusinessAmount = unpacker.GetDouble("compact_business_amount"),
                                CompactBusinessBalance = unpacker.GetDouble("compact_business_balance"),
                                CompactBusinessFare = unpacker.GetDouble("compact_business_fare"),
                                CompactAmount = unpacker.GetDouble("compact_amount"),
                                CompactCompensate = unpacker.GetDouble("compact_compensate"),
                                CompactInterest = unpacker.GetDouble("compact_interest"),
                                RealCompactInterest = unpacker.GetDouble("real_compact_interest"),
                                CompactInterstRate = unpacker.GetDouble("compact_interest_rate"),
                                CompactCharge = unpacker.GetDouble("compact_charge"),
                                Date = unpacker.GetInt("date"),
                                PositionStr = unpacker.GetStr("locate_entrust_no"),
                                CompactDayPremium = unpacker.GetDouble("compact_daypremium"),
                                CompactRealPremium = unpacker.GetDouble("compact_realpremium"),
                                CompactSellBail = unpacker.GetDouble("compact_sell_bail"),
                                CompactFlag = unpacker.GetChar("compact_flag"),
                                ErrorMessage = unpacker.GetStr("error_message"),
                            };
                            // Overwritten per row, so after the page positionStr holds the last
                            // row's cursor.
                            positionStr = compact.PositionStr;
                            reply.Result.Add(compact);
                            unpacker.Next();
                            // Counts rows on this page for the exit check below.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                        // A relogin condition detected here makes later queries return early at
                        // the ReloginRequired check.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // The next cursor comes from the last row just added. An empty page or an empty
                // cursor ends paging.
                if (count < 1 || string.IsNullOrEmpty(positionStr))
                {
                    // Example: page one returns 20 rows and the last has cursor B, so the loop
                    // repeats with B; page two returns 0 rows, count is 0, and the loop leaves
                    // here with 20 results.
                    break;
                }
            }

            // reply.Result holds the rows of every page in the order received.
            return reply;
        }

        #endregion
    }
}
