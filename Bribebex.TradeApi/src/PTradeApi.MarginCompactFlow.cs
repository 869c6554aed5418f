/*
 * Queries margin-trading contract records and their flow records through paged UFX calls, and
 * submits a collateral freeze request as one call. Each method first returns an error reply
 * without calling when ReloginRequired is set. Otherwise it builds a UfxFunction with three
 * handlers: the packer declares fields and then supplies values in the same order, the unpacker
 * maps returned rows onto response objects, and the exception handler records the failure on the
 * reply. Both queries page the same way. The last row's position_str is sent back to fetch the
 * next page. Paging stops when a page comes back short, an error is recorded, the page flag is not
 * '1', or no position string is left.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Bribebex.Core;
using TORREBEX.Communication;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 融资融券

        /// <summary>
        /// Gathers every contract row across all pages into reply.Result through function 362829,
        /// issuing one call per page until a stop condition in the loop or the empty-position check
        /// ends it.
        /// </summary>
        public async Task<Reply<MarginCompactQryResponse>> QueryMarginCompact(MarginCompactQryRequest request)
        {
            var reply = new Reply<MarginCompactQryResponse>();
            // A pending relogin short-circuits the method: no call is made and the reply carries
            // only the error set by ReplyWithError.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Seeding count with the page size makes the loop condition true for the first pass;
            // each pass then resets it and counts the rows actually received.
            var count = request.QueryRequestNum;
            // An empty position string asks for the first page; later passes send the position_str
            // of the previous page's last row to continue after it.
            var positionStr = "";
            // Starts at '1' so the first pass runs; the server can end paging by returning any
            // other value in the pageFlag field.
            var pageFlag = '1';

            // Example with QueryRequestNum 50: a first page of 50 rows with a non-empty last
            // position_str and pageFlag '1' triggers a second call; a second page of 20 rows
            // leaves count at 20, which differs from 50, so the loop ends.
            while (count == request.QueryRequestNum && reply.HasError == false && pageFlag == '1')
            {
                // Reset before the call so only this page's rows are compared against the
                // requested page size.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362829,
                    PackerHandler = packer =>
                    {
                        // Header fields are declared ahead of the function's own fields, so
                        // RequestPacker's values must come ahead of the function's values for the
                        // two lists to line up.
                        HeaderPacker(packer);

                        packer.AddField("opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.STRING, 16000000, 4);

                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);

                        // These two fields carry the paging state: where to resume and how many
                        // rows to return per page.
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);


                        // Runs after every AddField and before every AddValue below; those
                        // AddValue calls must keep the exact order of the AddField declarations
                        // above.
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
                        // positionStr is captured by the lambda, so each pass sends whatever value
                        // the previous page's rows left in it.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);

                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Rows from every page are appended to the same reply.Result, so rows
                        // already fetched stay in the reply even if a later page fails.
                        var origin = reply.Result;

                        while (!unpacker.IsEOF)
                        {
                            // Read on every row and overwritten each time, so the last row of the
                            // page decides whether the loop continues; a row without the field
                            // counts as '1'.
                            pageFlag = unpacker.GetChar("pageFlag"/*原样返回*/, '1');

                            // Missing fields fall back to the defaults given: null for strings,
                            // '\0' for chars and zero for numbers; cashgroup_no and serial_no use
                            // the GetStr overload without a default.
                            var item = new MarginCompactQryResponse
                            {
                                InitDate = unpacker.GetInt("init_date"/*合同生成日期*/, default(int)),
                                CompactId = unpacker.GetStr("compact_id"/*合同编号*/, default(string)),
                                ClientId = unpacker.GetStr("client_id"/*客户代码*/, default(string)),
                                MoneyType = unpacker.GetStr("money_type"/*币种*/, default(string)),
                                ExchangeType = unpacker.GetStr("exchange_type"/*交易市场*/, default(string)),
                                StockAccount = unpacker.GetStr("stock_account"/*股东账号*/, default(string)),
                                StockCode = unpacker.GetStr("stock_code"/*证券代码*/, default(string)),
                                StockName = unpacker.GetStr("stock_name"/*证券名称*/, default(string)),
                                EntrustNo = unpacker.GetStr("entrust_no"/*委托号*/, default(string)),
                                CompactType = unpacker.GetChar("compact_type"/*合同类别*/, default(char)),
                                FundAccount = unpacker.GetStr("fund_account"/*资金账户*/, default(string)),
                                BusinessAmount = unpacker.GetInt("business_amount"/*成交数量*/, default(int)),
                                BusinessBalance = unpacker.GetDouble("business_balance"/*成交金额*/, default(double)),
                                RealCompactBalance = unpacker.GetDouble("real_compact_balance"/*未还合约金额*/, default(double)),
                                RealCompactAmount = unpacker.GetInt("real_compact_amount"/*未还合约数量*/, default(int)),
                                TotalDebit = unpacker.GetDouble("total_debit"/*负债总额*/, default(double)),
                                RetEndDate = unpacker.GetInt("ret_end_date"/*合约到期日*/, default(int)),
                                CompactPostponeStatus = unpacker.GetChar("compact_postpone_status"/*展期状态*/, default(char)),
                                BusinessFlag = unpacker.GetInt("business_flag"/*业务标志*/, default(int)),
                                OccurBalance = unpacker.GetDouble("occur_balance"/*发生金额*/, default(double)),
                                PostBalance = unpacker.GetDouble("post_balance"/*发生后金额*/, default(double)),
                                OccurAmount = unpacker.GetInt("occur_amount"/*发生数量*/, default(int)),
                                PostAmount = unpacker.GetInt("post_amount"/*发生后数量*/, default(int)),
                                OccurFare = unpacker.GetDouble("occur_fare"/*发生费用*/, default(double)),
                                PostFare = unpacker.GetDouble("post_fare"/*发生后费用*/, default(double)),
                                OccurInterest = unpacker.GetDouble("occur_interest"/*发生的利息*/, default(double)),
                                PostInterest = unpacker.GetDouble("post_interest"/*发生后的利息*/, default(double)),
                                PositionStr = unpacker.GetStr("position_str"/*定位串*/, default(string)),
                                Remark = unpacker.GetStr("remark"/*备注*/, default(string)),
                                OpenDate = unpacker.GetInt("open_date"/*开仓日期*/, default(int)),
                                CompactStatus = unpacker.GetChar("compact_status"/*合同状态*/, default(char)),
                                CrdtRatio = unpacker.GetDouble("crdt_ratio"/*担保物折算比*/, default(double)),
                                EntrustBalance = unpacker.GetDouble("entrust_balance"/*委托金额*/, default(double)),
                                EntrustPrice = unpacker.GetDouble("entrust_price"/*委托价格*/, default(double)),
                                EntrustAmount = unpacker.GetInt("entrust_amount"/*委托数量*/, default(int)),
                                EntrustFrozenBalance = unpacker.GetDouble("entrust_frozen_balance"/*委托冻结金额*/, default(double)),
                                WithdrawAmount = unpacker.GetInt("withdraw_amount"/*撤消数量*/, default(int)),
                                PostponeEndDate = unpacker.GetInt("postpone_end_date"/*展期截止日*/, default(int)),
                                CashgroupNo = unpacker.GetStr("cashgroup_no"/*参考费组编号*/),
                                RepaidInterest = unpacker.GetDouble("repaid_interest"/*已还息费*/, default(double)),
                                RepaidAmount = unpacker.GetInt("repaid_amount"/*已还数量*/, default(int)),
                                RepaidBalance = unpacker.GetDouble("repaid_balance"/*已还金额*/, default(double)),
                                CompactInterest = unpacker.GetDouble("compact_interest"/*合同利息*/, default(double)),
                                TodayRepaidBalance = unpacker.GetDouble("today_repaid_balance"/*今日已还金额*/, default(double)),
                                TodayRepaidAmount = unpacker.GetInt("today_repaid_amount"/*今日已还数量*/, default(int)),
                                SerialNo = unpacker.GetStr("serial_no"/*返回记录号*/),
                                BusinessName = unpacker.GetStr("business_name"/*业务类型名称*/, default(string)),
                                CurrDate = unpacker.GetInt("curr_date"/*当前日期*/, default(int)),
                                CurrTime = unpacker.GetInt("curr_time"/*当前时间*/, default(int)),
                                EntrustType = unpacker.GetChar("entrust_type"/*委托方式*/, default(char)),
                                OccurDefaultInterest = unpacker.GetDouble("occur_default_interest"/*发生罚息金额*/, default(double)),

                                PostDefaultInterest = unpacker.GetDouble("post_default_interest"/*发生后罚息金额*/, default(double)),
                            };

                            // After the page, this holds the last row's position string, which
                            // becomes the resume point for the next call; it can be null here when
                            // the field is absent.
                            positionStr = item.PositionStr;

                            origin.Add(item);
                            unpacker.Next();
                            // The total for this page is what the loop compares with
                            // QueryRequestNum to detect a short, final page.
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes HasError true, which stops the loop after this
                        // pass; DetectReloginRequired checks the message so later calls can
                        // short-circuit on ReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // IsNullOrEmpty covers both a null and an empty position string. A page with no
                // rows leaves positionStr unchanged, but then count is 0 and the loop condition
                // ends paging unless the page size itself is 0.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            // Returns every row gathered so far, together with any error recorded by the exception
            // handler.
            return reply;

        }

        /// <summary>
        /// Gathers flow rows for margin contracts across all pages into reply.Result through
        /// function 362830. It uses the same request fields and paging loop as QueryMarginCompact.
        /// </summary>
        public async Task<Reply<MarginCompactFlowQryResponse>> QueryMarginCompactFlow(MarginCompactFlowQryRequest request)
        {
            var reply = new Reply<MarginCompactFlowQryResponse>();
            // As in the contract query, a pending relogin returns the error reply at once without
            // contacting the server.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Starting count at the page size guarantees the first pass; each pass replaces it
            // with the number of rows received.
            var count = request.QueryRequestNum;
            // Empty on the first call to request the start of the list; afterwards it holds the
            // last received row's position string.
            var positionStr = "";
            // Stays '1' unless a returned row carries another value, which then stops further
            // pages.
            var pageFlag = '1';

            // Paging continues only while the last page was full, no error has been recorded and
            // the server's page flag is still '1'.
            while (count == request.QueryRequestNum && reply.HasError == false && pageFlag == '1')
            {
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362830,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker's fields come first here, matching RequestPacker's values
                        // coming first further down.
                        HeaderPacker(packer);

                        packer.AddField("opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.STRING, 16000000, 4);

                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);

                        // position_str tells the server where to resume; query_request_num sets
                        // the page size that the loop compares against.
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);



                        // Placed between the declarations and the values; the AddValue order below
                        // must mirror the AddField order above field for field.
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
                        // Sends the resume point left by the previous page, or an empty string on
                        // the first pass.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each page's rows are appended to the same result, so earlier pages
                        // remain if a later call fails.
                        var origin = reply.Result;

                        while (!unpacker.IsEOF)
                        {
                            // The last row on the page determines whether another page is
                            // requested; absent values count as '1'.
                            pageFlag = unpacker.GetChar("pageFlag"/*原样返回*/, '1');

                            // Unlike the contract query, missing strings default to "" and missing
                            // chars to '0', so PositionStr cannot be null from an absent field.
                            // Here cashgroup_no and serial_no are read as integers.
                            var item = new MarginCompactFlowQryResponse
                            {
                                InitDate = unpacker.GetInt("init_date"/*合同生成日期*/, default(int)),
                                CompactId = unpacker.GetStr("compact_id"/*合同编号*/, ""),
                                ClientId = unpacker.GetStr("client_id"/*客户代码*/, ""),
                                MoneyType = unpacker.GetStr("money_type"/*币种*/, ""),
                                ExchangeType = unpacker.GetStr("exchange_type"/*交易市场*/, ""),
                                StockAccount = unpacker.GetStr("stock_account"/*股东账号*/, ""),
                                StockCode = unpacker.GetStr("stock_code"/*证券代码*/, ""),
                                StockName = unpacker.GetStr("stock_name"/*证券名称*/, ""),
                                EntrustNo = unpacker.GetStr("entrust_no"/*委托号*/, ""),
                                CompactType = unpacker.GetChar("compact_type"/*合同类别*/, '0'),
                                BusinessFlag = unpacker.GetInt("business_flag"/*业务标志*/, default(int)),
                                OccurBalance = unpacker.GetDouble("occur_balance"/*发生金额*/, default(double)),
                                PostBalance = unpacker.GetDouble("post_balance"/*发生后金额*/, default(double)),
                                OccurAmount = unpacker.GetInt("occur_amount"/*发生数量*/, default(int)),
                                PostAmount = unpacker.GetInt("post_amount"/*发生后数量*/, default(int)),
                                OccurFare = unpacker.GetDouble("occur_fare"/*发生费用*/, default(double)),
                                PostFare = unpacker.GetDouble("post_fare"/*发生后费用*/, default(double)),
                                OccurInterest = unpacker.GetDouble("occur_interest"/*发生的利息*/, default(double)),
                                PostInterest = unpacker.GetDouble("post_interest"/*发生后的利息*/, default(double)),
                                PositionStr = unpacker.GetStr("position_str"/*定位串*/, ""),
                                Remark = unpacker.GetStr("remark"/*备注*/, ""),
                                OpenDate = unpacker.GetInt("open_date"/*开仓日期*/, default(int)),
                                CompactStatus = unpacker.GetChar("compact_status"/*合同状态*/, '0'),
                                CrdtRatio = unpacker.GetDouble("crdt_ratio"/*担保物折算比*/, default(double)),
                                EntrustBalance = unpacker.GetDouble("entrust_balance"/*委托金额*/, default(double)),
                                EntrustPrice = unpacker.GetDouble("entrust_price"/*委托价格*/, default(double)),
                                EntrustAmount = unpacker.GetInt("entrust_amount"/*委托数量*/, default(int)),
                                EntrustFrozenBalance = unpacker.GetDouble("entrust_frozen_balance"/*委托冻结金额*/, default(double)),
                                WithdrawAmount = unpacker.GetInt("withdraw_amount"/*撤消数量*/, default(int)),
                                PostponeEndDate = unpacker.GetInt("postpone_end_date"/*展期截止日*/, default(int)),
                                CashgroupNo = unpacker.GetInt("cashgroup_no"/*参考费组编号*/, default(int)),
                                RepaidInterest = unpacker.GetDouble("repaid_interest"/*已还息费*/, default(double)),
                                RepaidAmount = unpacker.GetInt("repaid_amount"/*已还数量*/, default(int)),
                                RepaidBalance = unpacker.GetDouble("repaid_balance"/*已还金额*/, default(double)),
                                CompactInterest = unpacker.GetDouble("compact_interest"/*合同利息*/, default(double)),
                                TodayRepaidBalance = unpacker.GetDouble("today_repaid_balance"/*今日已还金额*/, default(double)),
                                TodayRepaidAmount = unpacker.GetInt("today_repaid_amount"/*今日已还数量*/, default(int)),
                                SerialNo = unpacker.GetInt("serial_no"/*返回记录号*/, default(int)),
                                BusinessName = unpacker.GetStr("business_name"/*业务类型名称*/, ""),
                                CurrDate = unpacker.GetInt("curr_date"/*当前日期*/, default(int)),
                                CurrTime = unpacker.GetInt("curr_time"/*当前时间*/, default(int)),
                                EntrustType = unpacker.GetChar("entrust_type"/*委托方式*/, '0'),
                                OccurDefaultInterest = unpacker.GetDouble("occur_default_interest"/*发生罚息金额*/, default(double)),
                                PostDefaultInterest = unpacker.GetDouble("post_default_interest"/*发生后罚息金额*/, default(double)),
                            };

                            // Keeps overwriting so that, when the page ends, the value is the last
                            // row's resume point.
                            positionStr = item.PositionStr;

                            origin.Add(item);
                            unpacker.Next();
                            // Counts rows on this page only, since count was zeroed before the
                            // call.
                            ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The recorded error ends the loop through HasError, and the message is
                        // checked for a relogin condition.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty resume point means no further page can be addressed, so the loop stops
                // even if the page was full.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            // Result holds all pages fetched, plus any error recorded along the way.
            return reply;
        }

        /// <summary>
        /// Sends one collateral freeze request through function 362831 and returns the serial
        /// number the server assigns.
        /// </summary>
        public async Task<Reply<MarginCollateralFrozeResponse>> MarginCollateralFroze(MarginCollateralFrozeRequest request)
        {
            var reply = new Reply<MarginCollateralFrozeResponse>();
            // No call is attempted while a relogin is pending; the reply holds only the error.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // A single call with no paging: the response is one row whose serial number is copied
            // onto the reply.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362831,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);

                    // Eighteen fields are declared after the header fields, and the eighteen
                    // AddValue calls below must follow the same order.
                    packer.AddField("opentrustway", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("occur_amount", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("valid_date", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.INT, 16000000, 4);


                    // Header values go in after all declarations and before the request's own
                    // values, matching HeaderPacker's placement before the declarations.
                    RequestPacker(packer, request);

                    // Each value pairs positionally with the field declared in the same place
                    // above.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.OccurAmount);
                    packer.AddValue(request.ValidDate);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.PtEntrustSrc);

                },
                UnPackerHandler = unpacker =>
                {
                    // Reads serial_no from the current row only; any further rows in the response
                    // are not visited.
                    reply.Response.SerialNo = unpacker.GetInt("serial_no"/*退库唯一编号*/);
                },
                ExceptionHandler = ex =>
                {
                    // The message is stored on the reply, so callers detect failure through the
                    // reply rather than an exception.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Returns either the response with its serial number or the reply carrying the
            // recorded error.
            return reply;
        }
        #endregion
    }
}
