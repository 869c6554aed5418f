/*
 * Runs four paged queries against the trading back end: historical stock holdings, cash flow
 * records, the off-exchange fund code table and asset quotes. Each method returns early with an
 * error when a relogin is pending, and otherwise sends one UfxFunction call per page. The packer
 * callback declares the request's field layout and then adds values in the same order. The
 * unpacker callback turns each returned row into a response item and records that row's page_flag
 * and position_str. The next call sends that position_str back as its paging cursor, and the loop
 * runs until a stop condition is met. Rows from every page collect in one Reply, and an error from
 * any call is recorded on it and ends the paging.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi

{

    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary> 
        /// 证券账户持仓信息查询
        /// </summary>
        public async Task<Reply<HisDataStockQryResponse>> QueryHisDataStock(HisDataStockQryRequest request)
        {
            // One reply collects the rows from every page, so a caller gets a single list even
            // when the server needs several calls to return all rows.
            var reply = new Reply<HisDataStockQryResponse>();

            // When the session is flagged as needing a relogin, no call is made: the reply carries
            // an error and an empty result.
            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            // pageFlag starts at '1' and positionStr starts empty, so the loop is entered and the
            // first call asks for the first page with no cursor.
            char pageFlag = '1';
            string positionStr = "";

            // count is first loaded with the page size so that the loop test passes. A
            // QueryRequestNum of zero or less means no request is sent, and the reply comes back
            // empty with no error.
            int count = request.QueryRequestNum;
            while (!reply.HasError
                    && pageFlag == '1'
                    && count >= 1)
            {
                // count is reset for each page and counts only the rows this call returns, so an
                // empty page ends the loop on the next test.
                count = 0;

                // Call runs the request and calls the packer, unpacker or exception handler. The
                // awaited call finishes before positionStr and pageFlag are checked, so those
                // captured locals hold this page's values.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362990,
                    PackerHandler = (packer) =>
                    {
                        #region 公共请求
                        HeaderPacker.Invoke(packer);
                        // These three field names come from the shared FieldNameTable lookup
                        // instead of literals. Their values are the first three AddValue calls
                        // after RequestPacker, so the order of fields and values must stay the
                        // same.
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);
                        // RequestPacker runs between the field declarations and the values. Any
                        // field added here must get its value in the matching position below.
                        RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.RequestDate);
                        // positionStr is empty on the first call and then holds the last row's
                        // position_str from the previous page, so each call continues after the
                        // previous page.
                        packer.AddValue(positionStr);
                        // The page size is sent on every call. It is not compared with the number
                        // of returned rows, so a short page that is not empty does not stop the
                        // loop by itself.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        #endregion
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Each row overwrites pageFlag and positionStr, so the values from the
                        // page's last row decide whether another page is requested and where it
                        // starts.
                        while (!unpacker.IsEOF)
                        {
                            // A missing page_flag reads as '1', which means "more pages". In that
                            // case only an empty page, an empty position_str or an error ends the
                            // loop.
                            pageFlag = unpacker.GetChar("page_flag", '1');

                            var item = new HisDataStockQryResponse
                            {
                                #region 响应
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                MarketValue = unpacker.GetDouble("market_value", 0d),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                #endregion
                            };

                            // The cursor for the next call is the position_str of the most
                            // recently read row.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);

                            // Next moves to the following row, and count tracks how many rows this
                            // page returned.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The error is set on the reply, which ends the loop at its next test.
                        // Rows gathered from earlier pages stay in reply.Result. The message is
                        // also checked to see whether the session now needs a relogin.
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // A page whose last row has an empty position_str leaves no cursor to continue
                // from, so paging stops even if page_flag was '1'.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            // Example: with QueryRequestNum 50, page one returns 50 rows ending with cursor "A"
            // and page_flag '1'. Page two is sent with "A" and returns 20 rows with a flag other
            // than '1', so the reply holds 70 items.
            return reply;
        }

        /// <summary> 
        /// 帐户现金流水查询
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> CapitalFlowQry(CapitalFlowQryRequest request)
        {
            // Same paging pattern as the holdings query, with function 362928 and a date range in
            // place of stock filters.
            var reply = new Reply<CapitalFlowQryResponse>();

            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            char pageFlag = '1';
            string positionStr = "";

            // As above, a QueryRequestNum below 1 skips the loop and returns an empty reply
            // without error.
            int count = request.QueryRequestNum;
            while (!reply.HasError
                    && pageFlag == '1'
                    && count >= 1)
            {
                count = 0;

                // Every page repeats the same FundAccount, Password and date range. Only
                // position_str changes between calls.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362928,
                    PackerHandler = (packer) =>
                    {
                        #region 公共请求
                        HeaderPacker.Invoke(packer);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("start_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.Str, 16000000, 4);
                        // This request declares its own fields right after HeaderPacker with no
                        // lookup-table entries. The values below must follow the same order,
                        // starting with FundAccount.
                        RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        // The paging cursor is the fifth value, matching the position_str field
                        // declared fifth above.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        #endregion
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("page_flag", '1');

                            // position_str is read without a default here, unlike the other
                            // fields. The stop test uses string.IsNullOrEmpty, so a null or empty
                            // value both end paging. FundAccount is copied from the request and is
                            // not read from the row.
                            var item = new CapitalFlowQryResponse
                            {
                                #region 响应
                                SerialNo = unpacker.GetStr("serial_no", ""),
                                BusinessName = unpacker.GetStr("business_name", ""),
                                MoneyType = unpacker.GetStr("money_type", ""),
                                BusinessDate = unpacker.GetInt("business_date", 0),
                                BusinessTime = unpacker.GetInt("business_time", 0),
                                BusinessFlag = unpacker.GetStr("business_flag", ""),
                                OccurBalance = unpacker.GetDouble("occur_balance", 0d),
                                PostBalance = unpacker.GetDouble("post_balance", 0d),
                                Remark = unpacker.GetStr("remark", ""),
                                PositionStr = unpacker.GetStr("position_str"),
                                FundAccount = request.FundAccount,
                                #endregion
                            };

                            // The last row's cursor is kept for the next call, as in the holdings
                            // query.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // As in the other methods, an error ends paging and keeps rows from
                        // earlier pages.
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty or null cursor ends paging here too.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            return reply;
        }

        /// <summary> 
        /// 场外基金代码表查询
        /// </summary>
        public async Task<Reply<OFCodeTableQryResponse>> QueryOFCodeTable(OFCodeTableQryRequest request)
        {
            // Same paging pattern, using function 362700 to list fund codes, with optional
            // exchange and stock code filters.
            var reply = new Reply<OFCodeTableQryResponse>();

            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            char pageFlag = '1';
            string positionStr = "";

            // The page size starts the loop, so a value below 1 means no request is sent.
            int count = request.QueryRequestNum;
            while (!reply.HasError
                    && pageFlag == '1'
                    && count >= 1)
            {
                count = 0;

                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362700,
                    PackerHandler = (packer) =>
                    {
                        #region 公共请求
                        HeaderPacker.Invoke(packer);
                        // The same three lookup-table fields as in the holdings query come first.
                        // They are followed by their own values in the same positions after
                        // RequestPacker.
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("exchange_type", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.Str, 16000000, 4);
                        RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockCode);
                        // The cursor goes in the tenth value position, after StockCode, matching
                        // the position_str field declared after stock_code.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        #endregion
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("page_flag", '1');

                            // A missing of_code_status becomes '\0', and missing numeric fields
                            // become zero. Callers cannot tell a missing value from a real zero.
                            var item = new OFCodeTableQryResponse
                            {
                                #region 响应
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                OfCodeStatus = unpacker.GetChar("of_code_status", '\0'),
                                AppUnit = unpacker.GetDouble("app_unit", 0d),
                                SubUnit = unpacker.GetInt("sub_unit", 0),
                                RedemptionUnit = unpacker.GetDouble("redemption_unit", 0d),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                #endregion
                            };

                            positionStr = item.PositionStr;
                            reply.Result.Add(item);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty cursor ends paging, and any rows already read stay in the result.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            return reply;
        }

        /// <summary> 
        /// 资产行情查询
        /// </summary>
        public async Task<Reply<ExtcbpAssetQuoteQryResponse>> ExtcbpAssetQuoteQry(ExtcbpAssetQuoteQryRequest request)
        {
            // Asset quotes use function 377538 and a do-while loop. The first request is sent even
            // when QueryRequestNum is zero or less.
            var reply = new Reply<ExtcbpAssetQuoteQryResponse>();

            if (this.ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            char pageFlag = '1';
            string positionStr = "";

            int count = request.QueryRequestNum;
            // All four stop conditions are checked only after each call: an error, a page_flag
            // other than '1', an empty page, or an empty cursor.
            do
            {
                // count only records how many rows this page returned. The initial QueryRequestNum
                // value is never read by the loop test.
                count = 0;

                // Only FundAccount, Password, the client fields, AccountCode, AssetNo and
                // AccountType are packed. The request declares no position_str or request_num
                // fields.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 377538,
                    PackerHandler = (packer) =>
                    {
                        #region 公共请求
                        HeaderPacker.Invoke(packer);
                        packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("account_type", T2PackerFieldType.Char, 16000000, 4);
                        // As elsewhere, RequestPacker runs between the field list and the values.
                        // The values must keep the order of the nine fields above, ending with
                        // AccountType.
                        RequestPacker.Invoke(packer, request);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.AccountType);
                        #endregion
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("page_flag", '1');

                            // These fields are read without defaults, and FundAccount is copied
                            // from the request.
                            var item = new ExtcbpAssetQuoteQryResponse
                            {
                                #region 响应
                                SpecialUserFlag = unpacker.GetStr("special_user_flag"),
                                ResVersion = unpacker.GetStr("res_version"),
                                PositionStr = unpacker.GetStr("position_str"),
                                FundAccount = request.FundAccount,
                                #endregion
                            };

                            // positionStr is set from the last row and takes part in the do-while
                            // test below.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Setting the error makes reply.HasError true, which ends the do-while
                        // after this call.
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                }.Call();

            } while (!reply.HasError
                    && pageFlag == '1'
                    && count >= 1
                    && !string.IsNullOrEmpty(positionStr));

            // The reply holds every row from each completed call, plus an error message if a call
            // failed.
            return reply;
        }

    }
}
