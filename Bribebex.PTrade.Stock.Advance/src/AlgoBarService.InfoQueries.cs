/*
 * Loads algorithmic trading schemes, their per-security holdings, orders and fills from the trade
 * API, and publishes the results into bound collections on this service. AlgoInfoQuery merges one
 * fetched scheme into SchemeInfos after a strategy-group filter. The holdings, order and fill
 * queries each capture the current scheme (and selected security) before awaiting, then discard
 * the reply if the user switched selection while the request was in flight. BasketBatchEntrust
 * fires one asynchronous scheme order per request, waits on a shared event for up to 30 seconds,
 * then tallies successes and failures into one combined reply.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 智能算法功能
    /// </summary>
    public partial class AlgoBarService : BindableBase
    {
        #region 网络服务

        /// <summary>
        /// 获取方案信息
        /// </summary>
        /// <param name="schemecode"></param>
        /// <returns></returns>
        public async Task<Reply> AlgoInfoQuery(long schemecode)
        {
            // Snapshot the current scheme before the await, since CurrSchemeInfo may change while
            // the query runs.
            OldSchemeInfo = CurrSchemeInfo;

            Reply<QuerySchemeInfoResponse> reply;
            // SuperStyle uses the user-scoped scheme query; every other group uses the general
            // one.
            if (GroupId == (int)LeafGroup.SuperStyle)
                reply = await QueryUsersSchemeInfosAsync(schemecode);
            else
                reply = await QuerySchemeInfosAsync(schemecode);
            // Proceeds when the reply has no error, or when it has an error but still carries
            // results.
            if (!reply.HasError || reply.Result.Count > 0)
            {
                var info = reply.Result.FirstOrDefault();
                if (info == null)
                    return reply;
                // Re-points the snapshot at the freshly fetched object when it refers to the same
                // scheme, so comparisons use current data.
                if (OldSchemeInfo != null && OldSchemeInfo.SchemeCode == info.SchemeCode) OldSchemeInfo = info;
                // Advance and basket groups keep only strategies in CurrDayStrategyList, repay
                // keeps only those not in it, and every other group keeps all.
                bool inGroup = false;
                //处理策略分组
                if (GroupId == (int)LeafGroup.Advance || GroupId == (int)LeafGroup.Basktet) inGroup = CurrDayStrategyList.Contains(info.StrategyId);
                else if (GroupId == (int)LeafGroup.Repay) inGroup = !CurrDayStrategyList.Contains(info.StrategyId);
                else inGroup = true;

                // Changes to SchemeInfos are serialized with other code that locks mSchemeInfos.
                lock (mSchemeInfos)
                {
                    if (inGroup)
                    {
                        double rate;
                        // A locally stored participation rate for this scheme overrides the
                        // server's Schedule value.
                        if (schemeScheduleDictionary.TryGetValue(info.SchemeCode, out rate))//修改方案参与率
                        {
                            info.Schedule = rate;
                        }
                        var newItem = SchemeInfos.FirstOrDefault(i => i.SchemeCode == schemecode);
                        if (newItem == null)
                        {
                            // An unknown scheme is only added when OriginNo parses to a positive
                            // integer; with OriginNo "0" nothing is added to the list.
                            if (Convert.ToInt32(info.OriginNo) > 0)//传奇方案的原始方案不默认显示，直接更新
                            {
                                // At most one row is kept per origin; if none exists the scheme is
                                // added and becomes current when nothing is selected.
                                newItem = SchemeInfos.FirstOrDefault(i => i.OriginNo == info.OriginNo);
                                if (newItem == null)
                                {
                                    SchemeInfos.Add(info);
                                    if (CurrSchemeInfo == null) CurrSchemeInfo = info;
                                }
                                else if (Convert.ToInt32(info.SchemeCode) > Convert.ToInt32(newItem.SchemeCode))
                                {
                                    // Only a newer scheme replaces the row: existing 1005 and
                                    // incoming 1012 updates it, incoming 1003 is ignored.
                                    newItem.UpdateData(info);
                                }
                            }
                        }
                        else
                        {
                            newItem.UpdateData(info);
                        }
                        // Set whenever the scheme passes the group filter, even if no row was
                        // added or updated.
                        TimerUpdatePlan = true;
                    }
                }
            }
            return reply;
        }

        /// <summary>
        /// 切换方案后获取持仓信息
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> AlgoDetailInfoQuery()
        {
            // Capture the scheme before awaiting so the reply can be matched against it
            // afterwards.
            var info = CurrSchemeInfo;
            if (info == null || CurrUser == null) return new Reply();
            OldSchemeInsInfo = CurrSchemeInsInfo;

            var schemeCode = info.SchemeCode;
            var responses = await QuerySchemeInsInfosAsync(schemeCode);

            if (!responses.HasError)
            {
                // Drops the reply if the user switched scheme while the query was pending.
                if (schemeCode == CurrSchemeInfo?.SchemeCode)//轻量级无需判断证券代码，但必须判断方案号
                {
                    //持仓明细数据
                    if (GroupId == (int)LeafGroup.Basktet)//篮子策略绘制不能直接用证券编码
                    {
                        List<Bribebex.TradeApi.QuerySchemeInsInfoResponse> pi_ = new List<Bribebex.TradeApi.QuerySchemeInsInfoResponse>();
                        // Per ReportCode, ordinary rows are kept as is, while a MatchType 3 row
                        // and a MatchType 8 row are merged into one via UpdateDetailInfo. For
                        // types 1, 3 and 8 the output is row 1 plus one merged row; a lone 3 or
                        // lone 8 is dropped.
                        var groupResult = responses.Result.GroupBy(p => p.ReportCode);
                        foreach (var dc in groupResult)
                        {
                            var dc_ = dc.ToList().Where(r => (r.MatchType != 3 && r.MatchType != 8));
                            if (dc_.Any()) pi_.AddRange(dc_);
                            var dcCancel = dc.Where(r => r.MatchType == 3 || r.MatchType == 8).ToList();
                            if (dcCancel.Any())
                            {
                                var first = dcCancel.FirstOrDefault(r => r.MatchType == 3);
                                var second = dcCancel.FirstOrDefault(r => r.MatchType == 8);
                                if (first != null && second != null) pi_.Add(first.UpdateDetailInfo(first, second));
                            }
                        }
                        // Re-points the previous selection at the new row with the same
                        // ReportCode; it becomes null if that security no longer appears.
                        if (OldSchemeInsInfo != null) OldSchemeInsInfo = pi_.FirstOrDefault(p => p.ReportCode == CurrSchemeInsInfo?.ReportCode);
                        SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>(pi_);
                    }
                    else
                    {
                        if (OldSchemeInsInfo != null)
                            OldSchemeInsInfo = responses.Result.FirstOrDefault(p => p.ReportCode == CurrSchemeInsInfo?.ReportCode);
                        // Replacing the whole collection lets bindings see the new list in one
                        // change.
                        SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>(responses.Result);
                    }
                }
            }
            return responses;
        }

        /// <summary>
        /// 订单信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryEntrustReportQuery()
        {
            var info = CurrSchemeInfo;
            var insInfo = CurrSchemeInsInfo;
            if (info == null || CurrUser == null) return new Reply();
            var schemeCode = info.SchemeCode;
            // Empty strings stand for "no security selected" and are passed to the query as is.
            string reportCode = string.Empty;
            string marketNo = string.Empty;
            if (insInfo != null)
            {
                reportCode = insInfo.ReportCode;
                marketNo = insInfo.MarketNo;
            }
            var responses = await QueryAlgoEntrustsAsync(schemeCode, reportCode, marketNo, "");
            if (!responses.HasError)
            {
                //委托按委托时间排序
                lock (lockAlgoEntrustInfos)
                {
                    // Sorted newest first; the ordering is lazy and is evaluated when the
                    // collection is built below.
                    var Equalresult = responses.Result.OrderByDescending(r => r.EntrustTime);
                    // Uses the same empty-string defaults as above, so an unchanged "no selection"
                    // still matches and the result is kept.
                    if (schemeCode == CurrSchemeInfo?.SchemeCode
                        && reportCode == (CurrSchemeInsInfo == null ? string.Empty : CurrSchemeInsInfo.ReportCode)
                        && marketNo == (CurrSchemeInsInfo == null ? string.Empty : CurrSchemeInsInfo.MarketNo))//处理在切换周期或切换证券时保证判断证券是否切换防止数据错乱
                    {
                        SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>(Equalresult);
                    }
                }
            }
            return responses;
        }

        /// <summary>
        /// 流水信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryDealReportQuery()
        {
            var info = CurrSchemeInfo;
            var insInfo = CurrSchemeInsInfo;
            if (info == null || CurrUser == null) return new Reply();
            var schemeCode = info.SchemeCode;
            string reportCode = string.Empty;
            string marketNo = string.Empty;
            if (insInfo != null)
            {
                reportCode = insInfo.ReportCode;
                marketNo = insInfo.MarketNo;
            }
            var responses = await QueryAlgoDealsAsync(schemeCode, reportCode, marketNo, "", "");
            if (!responses.HasError)
            {
                //委托按委托时间排序，再按销售顺序排序
                lock (lockAlgoDealInfos)
                {
                    // Fills with the same DealTime are ordered by DealNo, highest first.
                    var result = responses.Result.OrderByDescending(r => r.DealTime).ThenByDescending(r => r.DealNo);
                    if (schemeCode == CurrSchemeInfo?.SchemeCode
                        && reportCode == (CurrSchemeInsInfo == null ? string.Empty : CurrSchemeInsInfo.ReportCode)
                        && marketNo == (CurrSchemeInsInfo == null ? string.Empty : CurrSchemeInsInfo.MarketNo))//处理在切换周期或切换证券时保证判断证券是否切换防止数据错乱
                    {
                        SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>(result);
                    }
                }
            }
            return responses;
        }

        /// <summary>
        /// 篮子订单批量报送
        /// </summary>
        /// <param name="requests"></param>
        /// <returns></returns>
        public async Task<Reply<BatchEntrustResponse>> BasketBatchEntrust(IList<SchemeOrderRequest> requests)
        {
            // Request ids are stored in the same order as requests, so list[i] belongs to
            // requests[i] in the loop below.
            List<int> list = new List<int>();
            await Task.Factory.StartNew(() =>
            {
                if (requests.Count > 0)
                {
                    // One handle is shared by every request model through batchEvent, with
                    // WaitCount set to the number of requests.
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    BatchEvent batchEvent = new BatchEvent { EventHandle = waitHandle, WaitCount = requests.Count };
                    foreach (var item in requests)
                    {
                        BatchRequestModel<SchemeOrderResponse> requestModel = new BatchRequestModel<SchemeOrderResponse> { Event = batchEvent };
                        int requestId = RequestId.New();
                        list.Add(requestId);
                        // Each request model is registered under its id before the order is sent,
                        // so its reply can be looked up afterwards.
                        BatchEntrustModels.Add(requestId, requestModel);
                        ((PTradeApi)CurrApi).SchemeOrderAsync(item, requestId);
                    }
                    // Waits at most 30 seconds; replies are read afterwards whether or not the
                    // handle was signaled.
                    waitHandle.WaitOne(30000);
                }
            });

            StringBuilder builder = new StringBuilder();
            Reply<BatchEntrustResponse> re = new Reply<BatchEntrustResponse>();
            for (int i = 0; i < list.Count; i++)
            {
                // Only the first stock of each request is used, for the message text.
                AlgoSchemeStock item = requests[i].SchemeStocks.FirstOrDefault<AlgoSchemeStock>();
                try
                {
                    // Any exception while reading or removing the reply is logged and counted as a
                    // failure for that request.
                    Reply<SchemeOrderResponse> reply = this.BatchEntrustModels[list[i]].Reply;
                    // Removing the entry keeps BatchEntrustModels from growing with completed
                    // batches.
                    this.BatchEntrustModels.Remove(list[i]);
                    re.Response.SchemeResponses.Add(reply.Response);
                    if (reply.HasError)
                    {
                        re.Response.FailNum++;
                        builder.AppendLine($"{item.ReportCode}下单{item.InsAmount}股拆单失败：{reply.ErrorInfo}");
                    }
                    else if (reply.Response.SchemeCode < 1L)
                    {
                        // A reply without an error but with a scheme code below 1 still counts as
                        // a failure.
                        re.Response.FailNum++;
                        builder.AppendLine($"{item.ReportCode}下单{item.InsAmount}股拆单失败");
                    }
                    else
                    {
                        re.Response.SuccessNum++;
                    }
                }
                catch (Exception ex)
                {
                    TORREBEX.WPF.Core.UcfContext.LogException(ex, null);
                    re.Response.FailNum++;
                    builder.AppendLine($"{item.ReportCode}下单{item.InsAmount}股拆单失败");
                }
            }
            if (re.Response.FailNum > 0)
            {
                // The summary line is prepended: 5 requests with 2 failures gives total 5, success
                // 3, failure 2. The error is only set when at least one request failed.
                builder.Insert(0, $"总共{re.Response.SuccessNum + re.Response.FailNum}拆单，成功{re.Response.SuccessNum}拆单,失败{re.Response.FailNum}");
                re.SetError(builder.ToString());
            }
            return re;
        }

        #endregion 网络服务

    }
}
