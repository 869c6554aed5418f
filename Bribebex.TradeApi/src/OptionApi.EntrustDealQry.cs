/*
 * Fetches option order records and option trade records from the back end, page by page, and
 * gathers them into one Reply for each query. QueryEntrust and QueryDeal share one pattern: for
 * each page they build a new UfxFunction, with a packer lambda that writes 19 request fields and
 * an unpacker lambda that turns each returned row into a response object and adds it to the Reply.
 * An exception lambda records the error on the Reply. The locals positionStr and queryedCount are
 * captured by those lambdas, so they carry the resume position and the page's row count from one
 * page to the next. QueryDeal also leaves out rows whose RealType or RealStatus is '2'.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <seealso cref="Bribebex.TradeApi.IOptionApi" />
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 委托查询
        /// </summary>
        /// <param name="request">查询请求</param>
        /// <returns>查询结果</returns>
        public async Task<Reply<OptionQryEntrustResponse>> QueryEntrust(OptionQryEntrustRequest request)
        {
            var reply = new Reply<OptionQryEntrustResponse>();
            // Starts at the page size so the loop test passes on the first pass. Clamping to at
            // least 1 makes a QueryRequestNum of 0 or less behave as 1 in the test. For example,
            // with 50 the test needs a page of 50 rows to continue, and a page of 23 ends paging.
            int queryedCount = Math.Max(1, request.QueryRequestNum);
            // Empty for the first request, then set from the last row read, so each later page is
            // requested from where the previous one ended.
            string positionStr = "";
            // Paging loop. queryedCount starts at QueryRequestNum so the first pass always runs.
            // Each later pass runs only if the previous page came back full, so a short page ends
            // the loop. If the last full page is also the final one, one more call is made and
            // returns no rows. With a QueryRequestNum of zero or less, paging goes on while pages
            // return rows, so an empty page ends it.
            while (!reply.HasError && queryedCount >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before every page so the test counts only this page's rows. Without the
                // reset the count would keep growing, and an empty page would never end the loop.
                queryedCount = 0;
                // A new function object per page gets fresh handlers, and those handlers still
                // share the captured locals of this method.
                UfxFunction fun = new UfxFunction(dataHandler, SysNodeId);
                fun.FunctionNo = OptionFunctionKey.FUNC_OPT_ENTRUST_QRY;
                fun.PackerHandler = packer =>
                {
                    // Declares the request layout. The 19 AddField calls must stay in the same
                    // order and number as the 19 AddValue calls below, because values are matched
                    // to fields by position.
                    packer.AddField(TSysFieldId.SF_OP_BRANCH_NO, T2PackerFieldType.hspftInt, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OP_ENTRUST_WAY, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OP_STATION, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_BRANCH_NO, T2PackerFieldType.hspftInt, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_CLIENT_ID, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_FUND_ACCOUNT, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_PASSWORD, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_PASSWORD_TYPE, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_USER_TOKEN, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_ASSET_PROP, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_EXCHANGE_TYPE, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OPTION_ACCOUNT, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OPTION_CODE, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_STOCK_CODE, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_SORT_DIRECTION, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_QUERY_MODE, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_POSITION_STR, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_QUERY_REQUEST_NUM, T2PackerFieldType.hspftInt, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_QUERY_TYPE, T2PackerFieldType.hspftChar, 16000000, 4);

                    // The same request.BranchNo is written both to the operator-branch slot and to
                    // the branch slot declared above.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');//密码类型：交易密码
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionAccount);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.SortDirection);
                    // Fills the SF_QUERY_MODE slot from request.QueryKind.
                    packer.AddValue(request.QueryKind);
                    // The lambda captures positionStr by reference, so each page sends the value
                    // left by the previous page's last row, not the empty starting value.
                    packer.AddValue(positionStr);
                    // Sends the raw QueryRequestNum, not the clamped value, so a zero or negative
                    // page size goes to the server unchanged.
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.QueryType);
                };
                fun.UnPackerHandler = unpacker =>
                {
                    // Reads every row of the page. Next at the bottom of the loop moves the
                    // cursor, and without it IsEOF would never become true.
                    while (!unpacker.IsEOF)
                    {
                        OptionQryEntrustResponse response = new OptionQryEntrustResponse();
                        response.InitDate = unpacker.GetInt(TSysFieldId.SF_INIT_DATE);
                        response.BatchNo = unpacker.GetInt(TSysFieldId.SF_BATCH_NO);
                        response.EntrustNo = unpacker.GetStr(TSysFieldId.SF_ENTRUST_NO);
                        response.ExchangeType = unpacker.GetStr(TSysFieldId.SF_EXCHANGE_TYPE);
                        response.FundAccount = unpacker.GetStr(TSysFieldId.SF_FUND_ACCOUNT);
                        response.OptionAccount = unpacker.GetStr(TSysFieldId.SF_OPTION_ACCOUNT);
                        response.OptionCode = unpacker.GetStr(TSysFieldId.SF_OPTION_CODE);
                        response.ContractCode = unpacker.GetStr(TSysFieldId.SF_CONTRACT_ID);
                        response.StockCode = unpacker.GetStr(TSysFieldId.SF_STOCK_CODE);
                        response.EntrustBS = unpacker.GetChar(TSysFieldId.SF_ENTRUST_BS);
                        response.EntrustOC = unpacker.GetChar(TSysFieldId.SF_ENTRUST_OC);
                        response.CoveredFlag = unpacker.GetChar(TSysFieldId.SF_COVERED_FLAG);
                        response.OptionName = unpacker.GetStr(TSysFieldId.SF_OPTION_NAME);
                        response.EntrustAmount = unpacker.GetInt(TSysFieldId.SF_ENTRUST_AMOUNT);
                        response.EntrustPrice = unpacker.GetDouble(TSysFieldId.SF_ENTRUST_PRICE);
                        response.BusinessAmount = unpacker.GetInt(TSysFieldId.SF_BUSINESS_AMOUNT);
                        response.BusinessPrice = unpacker.GetDouble(TSysFieldId.SF_BUSINESS_PRICE);
                        response.BusinessBalance = unpacker.GetDouble(TSysFieldId.SF_BUSINESS_BALANCE, 0);
                        response.WithdrawAmount = unpacker.GetInt(TSysFieldId.SF_WITHDRAW_AMOUNT);
                        response.EntrustType = unpacker.GetChar(TSysFieldId.SF_ENTRUST_TYPE);
                        response.EntrustStatus = unpacker.GetChar(TSysFieldId.SF_ENTRUST_STATUS);
                        response.CancelInfo = unpacker.GetStr(TSysFieldId.SF_CANCEL_INFO);
                        response.ReportNo = unpacker.GetInt(TSysFieldId.SF_REPORT_NO);
                        response.ReportTime = unpacker.GetInt(TSysFieldId.SF_REPORT_TIME);
                        response.EntrustDate = unpacker.GetInt(TSysFieldId.SF_ENTRUST_DATE);
                        response.EntrustTime = unpacker.GetInt(TSysFieldId.SF_ENTRUST_TIME);
                        response.EntrustProp = unpacker.GetStr(TSysFieldId.SF_ENTRUST_PROP);//委托属性
                        // Replaces the raw order number with a key built from it and the exchange
                        // type. ExchangeType must already be read, which is why this line comes
                        // after the field reads.
                        response.EntrustNo = FormatKey(response.EntrustNo, response.ExchangeType);
                        // Overwritten on every row, so after the page only the last row's position
                        // remains. That value is the one the next request sends.
                        positionStr = unpacker.GetStr(TSysFieldId.SF_POSITION_STR);
                        reply.Result.Add(response);
                        unpacker.Next();
                        // Counts rows read from the page. The loop test compares this count with
                        // the page size.
                        queryedCount++;
                    }
                };
                // Setting an error makes HasError true, so the while test stops paging after this
                // call.
                fun.ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                };
                // The next loop test reads queryedCount and HasError, which the unpacker and
                // exception handlers update.
                await fun.Call();
            }

            return reply;
        }

        /// <summary>
        /// 成交查询
        /// </summary>
        /// <param name="request">查询请求</param>
        /// <returns>查询结果</returns>
        public async Task<Reply<OptionQryDealResponse>> QueryDeal(OptionQryDealRequest request)
        {
            var reply = new Reply<OptionQryDealResponse>();
            // Same starting value as in QueryEntrust: the clamped page size, so the first pass
            // runs.
            int queryedCount = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            // Same paging rule as QueryEntrust. Continue while no error is set and the last
            // page held at least QueryRequestNum rows.
            while (!reply.HasError && queryedCount >= Math.Max(1, request.QueryRequestNum))
            {
                // Counts only the current page. A running total would let an empty page keep the
                // loop going.
                queryedCount = 0;
                UfxFunction fun = new UfxFunction(dataHandler, SysNodeId);
                // Uses the function number FUNC_OPT_REALTIME_QRY, where QueryEntrust uses
                // FUNC_OPT_ENTRUST_QRY. The field layout is the same.
                fun.FunctionNo = OptionFunctionKey.FUNC_OPT_REALTIME_QRY;
                fun.PackerHandler = packer =>
                {
                    packer.AddField(TSysFieldId.SF_OP_BRANCH_NO, T2PackerFieldType.hspftInt, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OP_ENTRUST_WAY, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OP_STATION, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_BRANCH_NO, T2PackerFieldType.hspftInt, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_CLIENT_ID, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_FUND_ACCOUNT, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_PASSWORD, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_PASSWORD_TYPE, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_USER_TOKEN, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_ASSET_PROP, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_EXCHANGE_TYPE, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OPTION_ACCOUNT, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_OPTION_CODE, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_STOCK_CODE, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_SORT_DIRECTION, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_QUERY_MODE, T2PackerFieldType.hspftChar, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_POSITION_STR, T2PackerFieldType.hspftString, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_QUERY_REQUEST_NUM, T2PackerFieldType.hspftInt, 16000000, 4);
                    packer.AddField(TSysFieldId.SF_QUERY_TYPE, T2PackerFieldType.hspftChar, 16000000, 4);

                    // As in QueryEntrust, request.BranchNo fills both branch slots, and the value
                    // order must match the field order above.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');//密码类型：交易密码
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionAccount);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.SortDirection);
                    // Here the SF_QUERY_MODE slot is filled from request.QueryMode.
                    packer.AddValue(request.QueryMode);
                    // The captured positionStr carries the last row's position from the previous
                    // page into this request.
                    packer.AddValue(positionStr);
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.QueryType);
                };
                fun.UnPackerHandler = unpacker =>
                {
                    // Walks all rows of the page, and Next at the bottom moves the cursor forward.
                    while (!unpacker.IsEOF)
                    {
                        OptionQryDealResponse response = new OptionQryDealResponse();
                        response.InitDate = unpacker.GetInt(TSysFieldId.SF_INIT_DATE);
                        response.ExchangeType = unpacker.GetStr(TSysFieldId.SF_EXCHANGE_TYPE);
                        response.FundAccount = unpacker.GetStr(TSysFieldId.SF_FUND_ACCOUNT);
                        response.OptionAccount = unpacker.GetStr(TSysFieldId.SF_OPTION_ACCOUNT);
                        response.OptionCode = unpacker.GetStr(TSysFieldId.SF_OPTION_CODE);
                        response.ContractCode = unpacker.GetStr(TSysFieldId.SF_CONTRACT_ID);
                        response.StockCode = unpacker.GetStr(TSysFieldId.SF_STOCK_CODE);
                        response.EntrustBS = unpacker.GetChar(TSysFieldId.SF_ENTRUST_BS);
                        response.EntrustOC = unpacker.GetChar(TSysFieldId.SF_ENTRUST_OC);
                        // GetChar takes '0' as a second argument here and for EntrustType below,
                        // while the other char fields are read with one argument.
                        response.CoveredFlag = unpacker.GetChar(TSysFieldId.SF_COVERED_FLAG, '0');
                        response.ReportNo = unpacker.GetInt(TSysFieldId.SF_REPORT_NO);
                        response.EntrustNo = unpacker.GetStr(TSysFieldId.SF_ENTRUST_NO);
                        response.BusinessId = unpacker.GetStr(TSysFieldId.SF_BUSINESS_ID);
                        response.RealType = unpacker.GetChar(TSysFieldId.SF_REAL_TYPE);
                        response.RealStatus = unpacker.GetChar(TSysFieldId.SF_REAL_STATUS);
                        response.EntrustProp = unpacker.GetStr(TSysFieldId.SF_ENTRUST_PROP);
                        response.OptionName = unpacker.GetStr(TSysFieldId.SF_OPTION_NAME);
                        response.BusinessAmount = unpacker.GetInt(TSysFieldId.SF_BUSINESS_AMOUNT);
                        response.BusinessPrice = unpacker.GetDouble(TSysFieldId.SF_BUSINESS_PRICE);
                        response.BusinessBalance = unpacker.GetDouble(TSysFieldId.SF_BUSINESS_BALANCE);
                        response.BusinessTime = unpacker.GetInt(TSysFieldId.SF_BUSINESS_TIME);
                        response.EntrustType = unpacker.GetChar(TSysFieldId.SF_ENTRUST_TYPE, '0');
                        // Rebuilds EntrustNo from the raw number and ExchangeType, in the same way
                        // as QueryEntrust, so the two results share the same key form.
                        response.EntrustNo = FormatKey(response.EntrustNo, response.ExchangeType);
                        // Taken from every row, including rows the next check leaves out, so
                        // filtering never changes where the next page starts.
                        positionStr = unpacker.GetStr(TSysFieldId.SF_POSITION_STR);
                        // Adds the row only when neither RealType nor RealStatus is '2'. For
                        // example, a row with RealType '0' and RealStatus '2' is left out.
                        if (response.RealType != '2' && response.RealStatus != '2')
                            reply.Result.Add(response);
                        unpacker.Next();
                        // Counts rows read, not rows kept. A full page whose rows are all filtered
                        // out still counts as full, so paging goes on.
                        queryedCount++;
                    }
                };
                fun.ExceptionHandler = ex =>
                {
                    // Stores the exception message on the reply, which ends the while loop at its
                    // next test.
                    reply.SetError(ex.Message);
                };
                await fun.Call();
            }

            return reply;
        }

    }
}
