/*
 * Runs two paged history queries against the trading back end, one for fund flow records (function
 * 362905) and one for historical orders (function 362906), and merges every returned row into a
 * single reply. Both methods follow the same pattern. If a re-login is pending, they return an
 * error reply at once. Otherwise they loop, each time building a UfxFunction whose packer writes
 * field definitions and then values in matching order, whose unpacker copies each row into a
 * response object, and whose exception handler marks the reply as failed. The position string of
 * the last row received is sent back as the cursor for the next page.
 */
using TORREBEX.WPF.Core;
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 普通业务通道交易接口
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 查询资金流水,可以获取出入金交易明细，账户余额的变化明细数据
        /// Function：362905
        /// 逻辑：循环【分页（8）】调用反回结果合并
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisCapitalFlowQryResponse>> QueryHisCapitalFlow(HisCapitalFlowQryRequest request)
        {
            //***请使用(YjReal)实盘交易接口****
            var reply = new Reply<HisCapitalFlowQryResponse>();
            // When a re-login is pending, ReplyWithError fills the reply and the method returns it
            // without making any remote call.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Seeding count with QueryRequestNum lets the loop run once when the value is at least
            // 1. A zero or negative QueryRequestNum skips the loop entirely and returns an empty
            // reply.
            int count = request.QueryRequestNum;
            // The first call sends an empty position string. Later calls send the POSITION_STR of
            // the previous page's last row.
            string positionStr = "";
            // Starts at '1' so the first loop test passes. Each row then overwrites it with
            // URL_PAGE_FLAG, which defaults to '1' when absent.
            char pageFlag = '1';

            // Paging continues while no error is recorded, the last row's page flag is '1', and
            // the previous page returned at least one row. For example, with QueryRequestNum 50, a
            // page of 50 rows gives count 50 and the loop goes on. A following page of 0 rows
            // leaves count at 0 and ends the loop.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // From here count tracks rows received in this page only. It is never compared
                // with QueryRequestNum, so a short page that is not empty still allows another
                // round.
                count = 0;
                // The code after this await reads positionStr, pageFlag and count, which the
                // unpacker handler writes. It therefore depends on the handlers having run by the
                // time Call completes.
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362905,
                    PackerHandler = packer =>
                    {
                        // Each AddField below must be matched by an AddValue at the same position
                        // in the value list. Adding, removing or reordering a field means doing
                        // the same to its value.
                        HeaderPacker(packer); //公共访问参数
                        packer.AddField("OP_ENTRUST_WAY", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4); //委托方式
                        packer.AddField("OP_STATION", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //站点地址
                        packer.AddField("BRANCH_NO", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //营业部号
                        packer.AddField("CLIENT_ID", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //客户编号
                        packer.AddField("FUND_ACCOUNT", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //资金账户
                        packer.AddField("PASSWORD", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //密码
                        packer.AddField("USER_TOKEN", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //用户令牌
                        packer.AddField("ASSET_PROP", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4); //资产属性
                        packer.AddField("MONEY_TYPE", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //币种
                        packer.AddField("BEGIN_DATE", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //开始日期
                        packer.AddField("END_DATE", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //结束日期
                        // This field carries the local cursor variable rather than a request
                        // property.
                        packer.AddField("POSITION_STR", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //定位串
                        packer.AddField("REQUEST_NUM", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //请求行数
                        packer.AddField("CLIENT_GUID", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("CLIENT_INFO", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("CLIENT_IP", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("CLIENT_MAC", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        // Called after the last field definition and before the first value.
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.MoneyType);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        // Sends the cursor taken from the previous page so the back end can
                        // continue after it.
                        packer.AddValue(positionStr);
                        // Acts as the per-page row count and is resent unchanged on every round.
                        // It does not cap the total number of rows merged into the reply.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every row overwrites pageFlag and positionStr, so only the final row of
                        // a page decides whether and where the next page starts.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("URL_PAGE_FLAG", '1');

                            // OpAccount is copied from the request, not from the row. PositionStr
                            // is read without an explicit default, unlike the other fields.
                            var dataItem = new HisCapitalFlowQryResponse
                            {
                                OpAccount = request.FundAccount,
                                BusinessFlag = unpacker.GetInt("BUSINESS_FLAG", 0),
                                BusinessName = unpacker.GetStr("BUSINESS_NAME", ""),
                                InitDate = unpacker.GetInt("INIT_DATE", 0),
                                MoneyType = unpacker.GetStr("MONEY_TYPE", ""),
                                OccurBalance = unpacker.GetDouble("OCCUR_BALANCE", 0.00),
                                PostBalance = unpacker.GetDouble("POST_BALANCE", 0.00),
                                Remark = unpacker.GetStr("REMARK", ""),
                                SerialNo = unpacker.GetInt("SERIAL_NO", 0),
                                PositionStr = unpacker.GetStr("POSITION_STR"),
                                BusinessDate = unpacker.GetInt("BUSINESS_DATE", 0),
                                CurrDate = unpacker.GetInt("CURRENT_DATE", 0),
                                BusinessTime = unpacker.GetInt("BUSINESS_TIME", 0),
                            };

                            // Keeps the latest row's position string as the cursor for the next
                            // call.
                            positionStr = dataItem.PositionStr;
                            // Rows accumulate across all pages into the same Result collection.
                            reply.Result.Add(dataItem);

                            unpacker.Next();
                            // Counts rows in this page. The loop condition uses this count to stop
                            // after an empty page.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Records the failure on the reply. The loop tests reply.HasError before
                        // requesting another page.
                        reply.SetError(ex.Message);
                        UcfContext.LogError(ex.Message);
                    }
                }.Call().ConfigureAwait(false);

                // Stops when the last row carried no position string. On a first page that returns
                // no rows, positionStr is still empty, so this also ends the loop there.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // If an error stopped paging, rows added from earlier successful pages stay in Result
            // alongside the error.
            return reply;
        }

        /// <summary>
        /// 委托流水查询,历史委托明细,可查询出历史证券委托数据
        /// Function：362906
        /// 逻辑：循环【分页（8）】调用反回结果合并
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<HisEntrustQryResponse>> QueryHisEntrust(HisEntrustQryRequest request)
        {
            //*****请使用(YjReal)实盘接口****
            var reply = new Reply<HisEntrustQryResponse>();
            // Same re-login short-circuit as the fund flow query: an error reply is returned
            // without any remote call.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Uses the same paging scheme as QueryHisCapitalFlow. A QueryRequestNum below 1
            // returns an empty reply, and each later page is requested with the previous last
            // row's position string.
            int count = request.QueryRequestNum;
            string positionStr = "";
            char pageFlag = '1';

            // Ends on an error, on a page flag other than '1', or after a page with no rows.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                count = 0;
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362906,
                    PackerHandler = packer =>
                    {
                        // As above, the field definitions and the AddValue calls must stay in the
                        // same order and count.
                        HeaderPacker(packer); //公共访问参数
                        packer.AddField("OP_ENTRUST_WAY", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4); //委托方式
                        packer.AddField("OP_STATION", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //站点地址
                        packer.AddField("BRANCH_NO", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //营业部号
                        packer.AddField("CLIENT_ID", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //客户编号
                        packer.AddField("FUND_ACCOUNT", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //资金账户
                        packer.AddField("PASSWORD", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //密码
                        packer.AddField("USER_TOKEN", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //用户令牌
                        packer.AddField("ASSET_PROP", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4); //资产属性
                        // This function names its begin-date field START_DATE, and the value comes
                        // from request.StartDate.
                        packer.AddField("START_DATE", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //开始日期
                        packer.AddField("END_DATE", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //结束日期
                        packer.AddField("POSITION_STR", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //定位串
                        packer.AddField("REQUEST_NUM", TORREBEX.Communication.T2PackerFieldType.Int, 16000000, 4); //请求行数
                        packer.AddField("EN_ENTRUST_PROP", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //委托属性
                        packer.AddField("CLIENT_GUID", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("CLIENT_INFO", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("CLIENT_IP", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("CLIENT_MAC", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);
                        // ACCOUNT_CODE, ASSET_NO and QUERYTYPE are defined last, so their values
                        // are also added last, after ClientMAC.
                        packer.AddField("ACCOUNT_CODE", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4); //资金账户  debug:ACCOUNT_CODE
                        packer.AddField("ASSET_NO", TORREBEX.Communication.T2PackerFieldType.Str, 16000000, 4);    //产品代码  debug:ASSET_NO
                        packer.AddField("QUERYTYPE", TORREBEX.Communication.T2PackerFieldType.Char, 16000000, 4);    //查询方式 debug:QUERYTYPE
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
                        // Passes the cursor from the previous page, or an empty string on the
                        // first call.
                        packer.AddValue(positionStr);
                        // Resent as the page size on every round.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);

                        // These three values line up with the last three field definitions.
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.QueryType);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // As in the fund flow query, only the final row's page flag and position
                        // string steer the next round.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("URL_PAGE_FLAG", '1');
                            // FundAccount falls back to the request's account when the row lacks
                            // it. OrderId and OrigOrderId are read from MARKET_NO and
                            // ORG_MARKET_NO, and StockAccount from STOCKHOLDER_ID. PositionStr
                            // defaults to an empty string.
                            var dataItem = new HisEntrustQryResponse
                            {
                                FundAccount = unpacker.GetStr("FUND_ACCOUNT", request.FundAccount),
                                ExchangeType = unpacker.GetStr("EXCHANGE_TYPE", ""),
                                StockAccount = unpacker.GetStr("STOCKHOLDER_ID", ""),
                                StockCode = unpacker.GetStr("STOCK_CODE", ""),
                                EntrustBS = unpacker.GetChar("ENTRUST_BS", '0'),
                                BusinessPrice = unpacker.GetDouble("BUSINESS_PRICE", 0.00),
                                BusinessAmount = unpacker.GetInt("BUSINESS_AMOUNT", 0),
                                EntrustNo = unpacker.GetStr("ENTRUST_NO", ""),
                                StockName = unpacker.GetStr("STOCK_NAME", ""),
                                ReportNo = unpacker.GetInt("REPORT_NO", 0),
                                EntrustProp = unpacker.GetStr("ENTRUST_PROP", ""),
                                OrderId = unpacker.GetStr("MARKET_NO", ""),
                                OrigOrderId = unpacker.GetStr("ORG_MARKET_NO", ""),
                                BatchNo = unpacker.GetInt("BATCH_NO", 0),
                                CancelInfo = unpacker.GetStr("CANCEL_INFO", ""),
                                EntrustAmount = unpacker.GetInt("ENTRUST_AMOUNT", 0),
                                EntrustDate = unpacker.GetInt("ENTRUST_DATE", 0),
                                EntrustPrice = unpacker.GetDouble("ENTRUST_PRICE", 0.00),
                                EntrustStatus = unpacker.GetChar("ENTRUST_STATUS", '0'),
                                EntrustTime = unpacker.GetInt("ENTRUST_TIME", 0),
                                EntrustType = unpacker.GetChar("ENTRUST_TYPE", '0'),
                                ReportTime = unpacker.GetInt("REPORT_TIME", 0),
                                WithdrawAmount = unpacker.GetInt("WITHDRAW_AMOUNT", 0),
                                BusinessBalance = unpacker.GetDouble("BUSINESS_BALANCE", 0.00),
                                CurrDate = unpacker.GetInt("CURRENT_DATE", 0),
                                FrozenBalance = unpacker.GetDouble("F_BALANCE", 0.00),
                                SeatNo = unpacker.GetStr("SEAT_NO", ""),
                                PositionStr = unpacker.GetStr("POSITION_STR", ""),
                                AccountCode = unpacker.GetStr("ACCOUNT_CODE", ""),
                                AssetNo = unpacker.GetStr("ASSET_NO", "")
                            };
                            // Updates the cursor. An empty value here ends paging after this page.
                            positionStr = dataItem.PositionStr;
                            reply.Result.Add(dataItem);

                            unpacker.Next();
                            // Per-page row count that the loop condition checks.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Marks the reply as failed so no further page is requested.
                        reply.SetError(ex.Message);
                        UcfContext.LogError(ex.Message);
                    }
                }.Call().ConfigureAwait(false);

                // Breaks when the last row had no position string, including when the first page
                // returned no rows.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Returns every row merged from all pages. On failure it also carries the error
            // message, with rows from earlier pages kept.
            return reply;
        }
    }
}
