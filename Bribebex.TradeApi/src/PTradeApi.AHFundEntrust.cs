/*
 * Queries a remote trading service through UfxFunction calls: one query for LOF merge and split
 * amounts, and two queries for batch entrusts of separated bonds (current and history), both sent
 * under function number 362815. Each method creates a Reply first and then builds a UfxFunction
 * whose PackerHandler writes the request, whose UnPackerHandler fills the reply and whose
 * ExceptionHandler records the message. The current-entrust query repeats the call page by page,
 * feeding the last row's position string into the next request and collecting every page into one
 * Result list. The two entrust queries also share the ReloginRequired and DetectReloginRequired
 * handling with the rest of the class.
 */
using System;
using System.Collections.Concurrent;
using TORREBEX.Communication;
using System.Threading.Tasks;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System.Text;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 表示PTradeApi类
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// (异步) 合并分拆额度获取
        /// </summary>
        public async Task<Reply<LOFMergeSplitAmountQryResponse>> LOFMergeSplitAmountQryAsync(LOFMergeSplitAmountQryRequest request)
        {
            // The reply exists before the function is built, so the unpacker and exception
            // handlers can write into it through their closures; it is returned after Call whether
            // it holds data or an error message.
            Reply<LOFMergeSplitAmountQryResponse> reply = new Reply<LOFMergeSplitAmountQryResponse>();

            string stockAccount = GetStockAccount(request.ExchangeType);
            // Unlike the two entrust queries below, this method does not check ReloginRequired
            // before sending and does not pass errors to DetectReloginRequired.
            UfxFunction function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362814,
                PackerHandler = (packer) =>
                {
                    //基础领域
                    packer.AddField("op_third_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("func_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stockholder_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("identity_type", T2PackerFieldType.String, 16000000, 4);

                   //定制
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // The market and security code fields come last; the AddValue calls below
                    // supply only these two request properties.
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);//市场代码
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);//证券代码

                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Reads a single row into reply.Response: there is no IsEOF loop and no Next
                    // call here, unlike the row loops in the entrust queries.
                    LOFMergeSplitAmountQryResponse t = reply.Response;
                    t.MergeAmount = unpacker.GetInt("merge_amount");
                    t.SplitAmount = unpacker.GetInt("split_amount");
                    t.EnableAmount = unpacker.GetInt("enable_amount");
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message text is kept; the exception object itself is not stored on
                    // the reply.
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 获取批单(分离债券)
        /// </summary>
        public async Task<Reply<AHFundEntrustQryResponse>> QueryAHFundEntrust(AHFundEntrustQryRequest request)
        {
            // Starts at '1' so the first pass enters the loop; each returned row then overwrites
            // it with that row's page_flag.
            char pageFlag = '1';
            Reply<AHFundEntrustQryResponse> reply = new Reply<AHFundEntrustQryResponse>();
            // When a relogin is pending, no request is sent and the reply comes back carrying only
            // the error set by ReplyWithError.
            if (ReloginRequired)
            {
                this.ReplyWithError(reply);
                return reply;
            }

            // Seeded with the requested page size so the first pass can run; if QueryRequestNum is
            // zero or negative, the loop never runs and an empty reply is returned.
            int count = request.QueryRequestNum;
            // Empty for the first page; after each page it holds the last row's position string,
            // which the next request sends as its starting point.
            string positionStr = "";


            // Paging continues only while the last row's flag is '1', the last page had at least
            // one row and no error has been recorded. Example: with QueryRequestNum 50, a first
            // page of 50 rows whose last row has page_flag '1' and position "P" triggers a second
            // call that starts from "P"; if that call returns no rows, count stays 0 and the loop
            // ends.
            while (pageFlag == '1' && count >= 1 && !reply.HasError)
            {
                // Reset so that count measures only the rows of the page about to be fetched; a
                // page with no rows leaves it at 0 and stops the loop.
                count = 0;

                // A new function is built for each page. The lambdas capture pageFlag, count and
                // positionStr as variables rather than copies, so updates made in the unpacker are
                // seen by the loop condition and the break test.
                UfxFunction function = new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362815,
                    PackerHandler = (packer) =>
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
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        // The field name comes from FieldNameTable entry 6116; by position it
                        // receives request.QueryRequestNum, added further down.
                        packer.AddField(FieldNameTable.FieldNames.GetString(6116), T2PackerFieldType.Int, 16000000, 4);

                        //定制
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                        // RequestPacker runs after every field is declared and before any value is
                        // added. The AddValue calls below follow the same order as the fields
                        // above, from op_entrust_way through client_mac, so reordering one list
                        // without the other would misalign the values.
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The loop variable is sent instead of request.PositionStr, so each page
                        // continues after the last row of the previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);

                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (unpacker.IsEOF == false)
                        {
                            // The flag is read on every row with '1' as the second argument, so
                            // only the final row's value decides whether another page is
                            // requested.
                            pageFlag = unpacker.GetChar("page_flag", '1');
                            AHFundEntrustQryResponse t = new AHFundEntrustQryResponse();

                            t.EntrustNo = unpacker.GetStr("entrust_no");//委托编号，
                            t.AllotNo = unpacker.GetStr("allot_no", "");//申请编号
                            t.BranchNo = unpacker.GetInt("branch_no", 0);//营业部代码
                            t.BusinessAmount = unpacker.GetInt("business_amount");//成交数量
                            // The filled amount is read from business_balance, separate from the
                            // column used for EntrustBalance below.
                            t.BusinessBalance = unpacker.GetDouble("business_balance");//成交金额
                            t.BusinessFlag = unpacker.GetInt("business_flag", 0);//成交标志
                            t.BusinessName = unpacker.GetStr("business_name", "");//业务名称
                            t.ClientId = unpacker.GetStr("client_id");//客户代码

                            t.CurrDate = unpacker.GetInt("curr_date");//当前日期
                            t.CurrTime = unpacker.GetInt("curr_time");//当前时间
                            t.Discount = unpacker.GetDouble("discount");//折扣率
                            t.EntrustAmount = unpacker.GetInt("entrust_amount");//委托数量
                            t.EntrustBalance = unpacker.GetDouble("entrust_balance", 0);//委托金额
                            t.EntrustStatus = unpacker.GetChar("entrust_status");//委托状态
                            t.ExchangeType = unpacker.GetStr("exchange_type");//市场代码

                            t.Fare = unpacker.GetDouble("fare");//佣金
                            t.FundAccount = unpacker.GetStr("fund_account");//资金账号
                            t.ReportTime = unpacker.GetInt("report_time", 0);//申报时间
                            t.ReturnCode = unpacker.GetStr("return_code");//返回码
                            t.ReturnInfo = unpacker.GetStr("return_info");//返回信息
                            t.StockAccount = unpacker.GetStr("stock_account");//股东账号

                            t.StockCode = unpacker.GetStr("stock_code");//证券代码
                            t.StockName = unpacker.GetStr("stock_name", "");//证券名称
                            t.TransCode = unpacker.GetStr("trans_code");//发生代码
                            t.PositionStr = unpacker.GetStr("position_str");//定位串

                            // Overwritten on every row, so after the page only the last row's
                            // position string remains for the next request.
                            positionStr = t.PositionStr;
                            // Rows from all pages accumulate in the same Result list, in the order
                            // the pages and rows arrive.
                            reply.Result.Add(t);

                            unpacker.Next();//移到下一行
                            // Counts the rows of this page for the loop's count >= 1 test.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Rows gathered from earlier pages stay in Result; the message is also
                        // passed to DetectReloginRequired, and the loop checks reply.HasError
                        // before it fetches another page.
                        reply.SetError(ex.Message);
                        this.DetectReloginRequired(ex.Message);
                    }
                };

                await function.Call();

                // An empty position string after a call ends paging even when the last page_flag
                // was '1', because there is no starting point for the next request.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Every collected row from all pages is returned in one reply, along with any error
            // that was recorded.
            return reply;
        }

        /// <summary>
        /// 分离债券批单委托历史查询
        /// </summary>
        public async Task<Reply<AHFundHisEntrustQryResponse>> AHFundHisEntrustQryAsync(AHFundHisEntrustQryRequest request)
        {
            // Makes a single request with no paging loop and no ReloginRequired check before
            // sending.
            Reply<AHFundHisEntrustQryResponse> reply = new Reply<AHFundHisEntrustQryResponse>();

            UfxFunction function = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362815,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    // Entries 8856 and 6472 of FieldNameTable receive request.StartDate and
                    // request.EndDate by position, and entry 6116 receives
                    // request.QueryRequestNum.
                    packer.AddField(FieldNameTable.FieldNames.GetString(8856), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetString(6472), T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.GetString(6116), T2PackerFieldType.Int, 16000000, 4);

                    //定制
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // As in the current query, RequestPacker sits between the field declarations
                    // and the values. The values follow the order of the fields: fund_account and
                    // password come before user_token here, unlike the current query.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    // The caller supplies the starting position. To get the next page, a caller
                    // calls again with the PositionStr of the last row returned.
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.QueryRequestNum);

                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Reads every row of the single response. No fallback arguments are passed to
                    // the getters and page_flag is not read, unlike the paged query above.
                    while (unpacker.IsEOF == false)
                    {
                        AHFundHisEntrustQryResponse t = new AHFundHisEntrustQryResponse();

                        t.EntrustNo = unpacker.GetStr("entrust_no");//委托编号，
                        t.AllotNo = unpacker.GetStr("allot_no");//申请编号
                        t.BranchNo = unpacker.GetInt("branch_no");//营业部代码
                        t.BusinessAmount = unpacker.GetInt("business_amount");//成交数量
                        t.BusinessBalance = unpacker.GetDouble("business_balance");//成交金额
                        t.BusinessFlag = unpacker.GetInt("business_flag");//成交标志
                        t.BusinessName = unpacker.GetStr("business_name");//业务名称
                        t.ClientId = unpacker.GetStr("client_id");//客户代码

                        t.CurrDate = unpacker.GetInt("curr_date");//当前日期
                        t.CurrTime = unpacker.GetInt("curr_time");//当前时间
                        t.Discount = unpacker.GetDouble("discount");//折扣率
                        t.EntrustAmount = unpacker.GetInt("entrust_amount");//委托数量
                        t.EntrustBalance = unpacker.GetDouble("entrust_balance");//委托金额
                        t.EntrustStatus = unpacker.GetChar("entrust_status");//委托状态
                        t.ExchangeType = unpacker.GetStr("exchange_type");//市场代码

                        t.Fare = unpacker.GetDouble("fare");//佣金
                        t.FundAccount = unpacker.GetStr("fund_account");//资金账号
                        t.ReportTime = unpacker.GetInt("report_time");//申报时间
                        t.ReturnCode = unpacker.GetStr("return_code");//返回码
                        t.ReturnInfo = unpacker.GetStr("return_info");//返回信息
                        t.StockAccount = unpacker.GetStr("stock_account");//股东账号

                        t.StockCode = unpacker.GetStr("stock_code");//证券代码
                        t.StockName = unpacker.GetStr("stock_name");//证券名称
                        t.TransCode = unpacker.GetStr("trans_code");//发生代码
                        t.PositionStr = unpacker.GetStr("position_str");//定位串

                        // Rows are kept in response order, and the last one carries the position
                        // string a caller needs for the next page.
                        reply.Result.Add(t);

                        unpacker.Next();//移到下一行
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // The error is recorded on the reply and passed to DetectReloginRequired so
                    // the class can flag a needed relogin for later calls.
                    reply.SetError(ex.Message);
                    this.DetectReloginRequired(ex.Message);
                }
            };

            await function.Call();

            return reply;
        }
    }
}
