/*
 * Runs two paged queries through UfxFunction, one for vote-result history (function 362988) and
 * one for vote info (function 362701), and gathers the rows from every page into a single Reply.
 * Each method builds a UfxFunction whose packer handler writes a fixed field list plus the
 * request's values, and whose unpacker handler turns each returned row into a response object. The
 * handlers share locals with the surrounding do-while loop: the unpacker updates the position
 * string, page flag and row count, and the next packer sends that position string back so the
 * following page starts where the last one ended. Paging stops on an error, an empty position
 * string, a page flag other than '1', or a page with no rows.
 */
namespace Bribebex.TradeApi
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using TORREBEX.Communication;
    using Newtonsoft.Json;
    using Bribebex.Core;
    using Bribebex.Debug;

    /// <summary>
    /// 平台接口的API。
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 历史配股配售查询（新三板）
        /// </summary>
        /// <param name="request">请求的Request对象</param>
        public async Task<Reply<SecuVoteResultResponse>> SecuprtHisVoteResultAll(SecuHisVoteResultRequest request)
        {
            //功能号:362988
            var pageFlag = '1';//分页标志
            // One reply collects the rows of all pages; every UnPackerHandler pass adds its rows
            // to the same Result list.
            var reply = new Reply<SecuVoteResultResponse>();
            // The loop sets count back to zero at the start of every pass, so only the unpacker's
            // increments decide whether paging continues.
            var count = request.QueryRequestNum;
            // The position string starts empty for the first page and afterwards holds the last
            // row's PositionStr from the previous page. The lambdas capture it, so their writes
            // are seen by the loop condition.
            string positionStr = string.Empty;
            do
            {
                // This counts the rows of the current page only. A page that returns nothing
                // leaves count at 0, which ends the loop even if the page flag and position string
                // would allow another pass.
                count = 0;

                // Both handlers below are closures over reply, positionStr, pageFlag and count, so
                // their effects reach the loop through those shared locals.
                Task task = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362988,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        // The AddValue calls below follow the same order as these AddField
                        // declarations. A new field needs its value added at the matching
                        // position.
                        packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4); //委托方式
                        packer.AddField("OpStation", T2PackerFieldType.Str, 16000000, 4);  //站点地址
                        packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);  //营业部号
                        packer.AddField("ClientId", T2PackerFieldType.Str, 16000000, 4);  //客户编号
                        packer.AddField("FundAccount", T2PackerFieldType.Str, 16000000, 4);  //资金账号
                        packer.AddField("Password", T2PackerFieldType.Str, 16000000, 4);  //密码
                        packer.AddField("UserToken", T2PackerFieldType.Str, 16000000, 4); //帐密
                        packer.AddField("AssetProp", T2PackerFieldType.Char, 16000000, 4);  //资产性质
                        packer.AddField("BeginDate", T2PackerFieldType.Int, 16000000, 4);  //开始日期
                        packer.AddField("EndDate", T2PackerFieldType.Int, 16000000, 4);    //结束日期
                        packer.AddField("StockCode", T2PackerFieldType.Str, 16000000, 4);  //证券代码
                        packer.AddField("MeetingSeq", T2PackerFieldType.Str, 16000000, 4);  //会议编码
                        packer.AddField("ExchangeType", T2PackerFieldType.Str, 16000000, 4); //交易市场
                        packer.AddField("PositionStr", T2PackerFieldType.Str, 16000000, 4); //定位串
                        packer.AddField("QueryRequestNum", T2PackerFieldType.Int, 16000000, 4); //请求记录数
                        packer.AddField("ClientGuid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.Str, 16000000, 4);
                        // RequestPacker runs after all field declarations and before the first
                        // AddValue.
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.MeetingSeq);
                        packer.AddValue(request.ExchangeType);
                        // This is the shared loop variable, not request.PositionStr. It is empty
                        // on the first pass and afterwards carries the last row's position, so the
                        // service resumes after that row.
                        packer.AddValue(positionStr);//定位串
                        // The requested page size is sent unchanged on every pass. The loop does
                        // not compare the returned row count with it; it only checks for at least
                        // one row.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each pass of this loop reads one row and then advances with Next.
                        while (!unpacker.IsEOF)
                        {
                            // PageFlag is read on every row, so the last row's value decides the
                            // loop test. A missing field yields '1', which keeps paging going
                            // while the other conditions allow it.
                            pageFlag = unpacker.GetChar("PageFlag", '1'); //分页标志

                            // FundAccount is not read from the row; it is copied from the request
                            // so each item records the account that was queried.
                            var item = new SecuVoteResultResponse
                            {
                                InitDate = unpacker.GetInt("InitDate"),
                                CompanyName = unpacker.GetStr("CompanyName"),
                                MeetingSeq = unpacker.GetStr("MeetingSeq"),
                                CompanyCode = unpacker.GetStr("CompanyCode"),
                                BeginDate = unpacker.GetInt("BeginDate"),
                                EndDate = unpacker.GetInt("EndDate"),
                                MeetingType = unpacker.GetChar("MeetingType"),
                                MeetingName = unpacker.GetStr("MeetingName"),
                                RegisterDate = unpacker.GetInt("RegisterDate"),
                                LastTradeDate = unpacker.GetInt("LastTradeDate"),
                                StockName = unpacker.GetStr("StockName"),
                                VoteInfo = unpacker.GetStr("VoteInfo"),
                                VoteType = unpacker.GetChar("VoteType"),
                                StockCode = unpacker.GetStr("StockCode"),
                                ClientId = unpacker.GetStr("ClientId"),
                                StockAccount = unpacker.GetStr("StockAccount"),
                                ExchangeType = unpacker.GetStr("ExchangeType"),
                                BusinessAmount = unpacker.GetInt("BusinessAmount"),
                                BusinessPrice = unpacker.GetDouble("BusinessPrice"),
                                BusinessDate = unpacker.GetInt("BusinessDate"),
                                BusinessTime = unpacker.GetInt("BusinessTime"),
                                WithdrawReason = unpacker.GetStr("WithdrawReason"),
                                SpareFlag = unpacker.GetChar("SpareFlag"),
                                Remark = unpacker.GetStr("Remark"),
                                PositionStr = unpacker.GetStr("PositionStr"),
                                FundAccount = request.FundAccount
                            };
                            // Only the final row's PositionStr survives the loop. For example,
                            // with pages of 50, 50 and 0 rows, the third request carries the 100th
                            // row's position, gets no rows and stops with 100 items.
                            positionStr = item.PositionStr;

                            reply.Result.Add(item);
                            unpacker.Next();
                            // count feeds the count >= 1 test of the do-while condition.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Only the exception message is kept. The error marks the reply, and the
                        // loop condition then ends paging after this pass.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                // The call must complete before the loop condition reads the shared locals.
                await task;
            }
            while (string.IsNullOrEmpty(positionStr) == false && (!reply.HasError) && pageFlag == '1' && count >= 1);

            return reply;
        }

        /// <summary>
        /// 增强版新三板配股配售信息查询
        /// </summary>
        public async Task<Reply<SecuEnVoteInfoGetResponse>> QuerySecuEnVoteInfoGet(SecuEnVoteInfoGetRequest request)
        {
            //功能号:362701
            var pageFlag = '1';//分页标志
            // The result type differs from the history query, but the paging design is the same:
            // one reply gathers the rows of every page.
            var reply = new Reply<SecuEnVoteInfoGetResponse>();
            var count = request.QueryRequestNum;
            string positionStr = string.Empty;
            do
            {
                // Reset per pass as in the history query, so a page with no rows ends the loop.
                count = 0;

                // The task from Call is awaited in place, with the same effect as storing it and
                // awaiting it as the history query does.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362701,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);//委托方式
                        packer.AddField("OpStation", T2PackerFieldType.Str, 16000000, 4);//站点地址
                        packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);//营业部号
                        packer.AddField("ClientId", T2PackerFieldType.Str, 16000000, 4);//客户编号
                        packer.AddField("FundAccount", T2PackerFieldType.Str, 16000000, 4);//资金账号
                        packer.AddField("Password", T2PackerFieldType.Str, 16000000, 4);//密码
                        // SortType is declared here but does not come from the request; its value
                        // is a fixed constant further down.
                        packer.AddField("SortType", T2PackerFieldType.Char, 16000000, 4);//排序方的方式
                        packer.AddField("UserToken", T2PackerFieldType.Str, 16000000, 4);//帐密
                        packer.AddField("CompanyCode", T2PackerFieldType.Str, 16000000, 4);//挂牌公司代码
                        packer.AddField("MeetingSeq", T2PackerFieldType.Str, 16000000, 4);//会议编码
                        packer.AddField("StockCode", T2PackerFieldType.Str, 16000000, 4);//证券代码
                        packer.AddField("ExchangeType", T2PackerFieldType.Str, 16000000, 4);//交易市场
                        packer.AddField("StockAccount", T2PackerFieldType.Str, 16000000, 4);//证券账号
                        packer.AddField("StockCheckFlag", T2PackerFieldType.Char, 16000000, 4);//即时校验标志
                        packer.AddField("PositionStr", T2PackerFieldType.Str, 16000000, 4);//定位串
                        packer.AddField("QueryRequestNum", T2PackerFieldType.Int, 16000000, 4);//请求记录数
                        packer.AddField("QueryFlag", T2PackerFieldType.Int, 16000000, 4);//查询标志
                        packer.AddField("ClientGuid", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.Str, 16000000, 4);
                        // The values below must keep the same order as the field declarations
                        // above, including the fixed SortType value in the seventh slot.
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The SortType slot always gets '2' here, whatever the request holds.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.CompanyCode);
                        packer.AddValue(request.MeetingSeq);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.StockCheckFlag);
                        // The shared position string is sent, empty on the first pass and set to
                        // the previous page's last row afterwards.
                        packer.AddValue(positionStr);//定位串
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.QueryFlag);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // As in the history query, the last row's PageFlag decides whether the
                            // loop continues, and a missing field counts as '1'.
                            pageFlag = unpacker.GetChar("PageFlag", '1'); //分页标志

                            // Unlike the history query, every field except PositionStr is read
                            // with an explicit fallback (0, "" or '\0'). The items also carry no
                            // FundAccount.
                            var item = new SecuEnVoteInfoGetResponse
                            {
                                InitDate = unpacker.GetInt("InitDate", 0),
                                CompanyName = unpacker.GetStr("CompanyName", ""),
                                CompanyCode = unpacker.GetStr("CompanyCode", ""),
                                BeginDate = unpacker.GetInt("BeginDate", 0),
                                EndDate = unpacker.GetInt("EndDate", 0),
                                MeetingType = unpacker.GetChar("MeetingType", '\0'),
                                MeetingName = unpacker.GetStr("MeetingName", ""),
                                MeetingSeq = unpacker.GetStr("MeetingSeq", ""),
                                StockCode = unpacker.GetStr("StockCode", ""),
                                RegisterDate = unpacker.GetInt("RegisterDate", 0),
                                ExchangeType = unpacker.GetStr("ExchangeType", ""),
                                LastTradeDate = unpacker.GetInt("LastTradeDate", 0),
                                StockName = unpacker.GetStr("StockName", ""),
                                SortName = unpacker.GetStr("SortName", ""),
                                DealStatus = unpacker.GetChar("DealStatus", '\0'),
                                StockHoldFlag = unpacker.GetChar("StockHoldFlag", '\0'),
                                CompanyNameLong = unpacker.GetStr("CompanyNameLong", ""),
                                DisclosureDate = unpacker.GetInt("DisclosureDate", 0),
                                MeetingDate = unpacker.GetInt("MeetingDate", 0),
                                PositionStr = unpacker.GetStr("PositionStr")
                            };
                            // The last row's position becomes the resume point for the next
                            // request. An empty value here stops the loop.
                            positionStr = item.PositionStr;
                            reply.Result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The message is recorded on the reply; HasError then fails the loop
                        // condition, and the reply is returned with whatever it holds.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            while (string.IsNullOrEmpty(positionStr) == false && (!reply.HasError) && pageFlag == '1' && count >= 1);
            // The reply returned here can hold rows from several pages, an error, or both.
            return reply;
        }
    }
}
