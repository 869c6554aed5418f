using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 快速抢板插件
    /// </summary>
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region 事件处理
        /// <summary>
        /// 处理行情逻辑
        /// </summary>
        /// <param name="snapshot"></param>
        private void ProcessSnapshot(QuoteSnapshot snapshot)
        {
            if (IsMonitoring)
            {
                // A stock counts as limit-up either by the helper's exact check or by reaching the
                // configured percentage. See IsReachedLimit.
                var isLimitUp =QuoteHelper.IsLimitUp(snapshot) || IsReachedLimit(snapshot);
                //处理备选数据
                if (!PDAJo20gop.ContainsKey(snapshot.ProdCode))
                {
                    if (isLimitUp)
                    {
                        var msg = $"{snapshot.ProdCode}三档及以上行情更新，进入涨停备选池";
                        LogPlugin.AddLog(msg);
                        LogInfo($"{msg}；最新价：{snapshot.LastPrice},涨停价：{snapshot.UpPrice},买一价：{snapshot.OfferInfos[0].Price}");
                    }
                    // The first snapshot seen for each code is kept as the baseline. TryAdd never
                    // overwrites it later.
                    PDAJo20gop.TryAdd(snapshot.ProdCode, snapshot);
                }
                var originalSnapshot = snapshot;
                // A new automatic monitor starts only on a transition. The baseline must be not
                // limit-up and the current snapshot limit-up. Stocks that are already at the limit
                // when first seen are never picked up.
                if(!UPVJcixjwk.ContainsKey(snapshot.ProdCode) && PDAJo20gop.TryGetValue(snapshot.ProdCode,out originalSnapshot))
                {
                    var prevIsLimitUp = QuoteHelper.IsLimitUp(originalSnapshot) || IsReachedLimit(originalSnapshot);
                    if (isLimitUp && !prevIsLimitUp)
                    {
                        // Creation order matters here. StartMonitor may immediately complete the
                        // info if this code has already triggered, yet it is still added to both
                        // collections.
                        var info = new GrabLimitUpMonitorInfo(jguJebDZYf, snapshot);
                        StartMonitor(info);
                        lock (zj2JZskXjm)
                        {
                            MonitorInfos.Add(info);
                        }
                        UPVJcixjwk.TryAdd(info.StockCode, info);
                    }
                    else
                    {
                        // This assignment only changes the local variable. The stored baseline
                        // snapshot in the dictionary stays as it was.
                        originalSnapshot = snapshot;
                    }
                }

                if (UPVJcixjwk.TryGetValue(snapshot.ProdCode, out var monitorInfo))
                {
                    if(monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring || monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
                    {
                        monitorInfo.UpdateMarketInfo(snapshot);
                    }
                }
            }
            if (xRYJ1wo6fZ.TryGetValue(snapshot.ProdCode, out var customMonitorInfo))
            {
                if (customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring && !customMonitorInfo.CustomSnapshotInitialed)
                {
                    customMonitorInfo.CustomSnapshotInitialed = true;
                    //判断是否涨停
                    if (QuoteHelper.IsLimitUp(snapshot) || IsReachedLimit(snapshot))
                    {
                        customMonitorInfo.UpdateStatus(GrabLimitUpMonitorStatus.Cancelled);
                        var msg = $"{snapshot.ProdCode}已涨停，取消监控";
                        LogPlugin.AddLog(msg);
                        LogInfo($"{msg}；最新价：{snapshot.LastPrice},涨停价：{snapshot.UpPrice},买一价：{snapshot.OfferInfos[0].Price}");
                    }
                }
                if (customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring || customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
                {
                    customMonitorInfo.UpdateMarketInfo(snapshot);
                }
            }
        }

        /// <summary>
        /// 科创板入围
        /// </summary>
        /// <param name="snapshot"></param>
        private void DetectKCBTriggered(QuoteSnapshot snapshot)
        {
            LogDebugInfo($"===========开始执行{snapshot.ProdCode}科创板检测===========");
            // Custom monitors take precedence over automatic ones for the same code. Only the
            // first match is evaluated on each tick.
            if (xRYJ1wo6fZ.TryGetValue(snapshot.ProdCode, out var customMonitorInfo) && customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                DetectKCBTriggered(snapshot, customMonitorInfo);
                return;
            }
            if (UPVJcixjwk.TryGetValue(snapshot.ProdCode, out var monitorInfo) && monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring)
            {
                DetectKCBTriggered(snapshot, monitorInfo);
                return;
            }
            LogDebugInfo($"不存在{snapshot.ProdCode}代码的监控信息，跳过科创板检测");
        }

        /// <summary>
        /// 自动过撤单扫描
        /// </summary>
        /// <param name="snapshot"></param>
        private void DetectAutoForbid(QuoteSnapshot snapshot)
        {
            LogDebugInfo($"===========开始执行{snapshot.ProdCode}自动封禁检测===========");
            // Same precedence as the trigger check, but this step only applies to monitors in the
            // Triggered state.
            if (xRYJ1wo6fZ.TryGetValue(snapshot.ProdCode, out var customMonitorInfo) && customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
            {
                DetectAutoForbid(snapshot, customMonitorInfo);
                return;
            }
            if (UPVJcixjwk.TryGetValue(snapshot.ProdCode, out var monitorInfo) && monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
            {
                DetectAutoForbid(snapshot, monitorInfo);
                return;
            }
            LogDebugInfo($"不存在{snapshot.ProdCode}代码的监控信息，跳过自动封禁检测");
        }

        /// <summary>
        /// 自动过撤单
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="info"></param>
        private void DetectAutoForbid(QuoteSnapshot snapshot,GrabLimitUpMonitorInfo info)
        {
            if (info == null)
            {
                LogDebugInfo($"{snapshot.ProdCode}未获取到对应监控信息，跳过自动封禁检测");
                return;
            }
            if (snapshot.TradeStatus != TradeStatus.Trading)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前交易状态为{snapshot.TradeStatus}，跳过自动封禁检测");
                return;
            }
            if (info.MonitorStatus != GrabLimitUpMonitorStatus.Triggered)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前监控状态为{info.MonitorStatus}，跳过自动封禁检测");
                return;
            }
            // Automatic forbidding and cancelling only proceed when the user's init date equals
            // today's yyyyMMdd. Stale login data therefore never cancels orders.
            if (((User)SecuUser).InitDate != int.Parse(DateTime.Now.ToString(HSConst.Format_YYYYMMDD)))
            {
                LogDebugInfo($"{snapshot.ProdCode}当前用户初始化日期{((User)SecuUser).InitDate}与系统当前日期{DateTime.Now.ToString(HSConst.Format_YYYYMMDD)}不一致，跳过自动封禁检测");
                return;
            }
            xYnJ8mB9D0.TryGetValue(info.StockCode,out var triggeredInfo);
            // Without recorded entrust numbers there is nothing of this plugin's own to cancel, so
            // the check stops here.
            if (triggeredInfo == null|| triggeredInfo.EntrustNos==null || triggeredInfo.EntrustNos.Count==0)
            {
                var errorMsg = triggeredInfo == null ? $"{snapshot.ProdCode}未获取到触发时间信息，跳过自动封禁检测" : $"{snapshot.ProdCode}未获取到触发时的委托单信息，跳过自动封禁检测";
                LogDebugInfo(errorMsg);
                return;
            }
            // TriggerTime holds only a time of day. ParseExact places it on today's date, so
            // GetTriggeredTimeInterval assumes the trigger happened on the same day.
            var originalDateTime = DateTime.ParseExact(triggeredInfo.TriggerTime, HSConst.Format_HHMMSS, CultureInfo.CurrentCulture);
            var triggleTimeInterval = GetTriggeredTimeInterval(originalDateTime);
            // The wait is measured in trading seconds, so time in the midday break does not count
            // toward AutoWithdrawWaitTime.
            if (triggleTimeInterval.DoubleGreaterThanEquals(info.AutoWithdrawWaitTime))
            {
                #region 计算书单金额
                //【获取封单额=委卖一量 * 涨停价 ， 获取封单量=委卖一量（当前位置的满足该条件的量）】
                bool condition = info.ClosureValueType == ClosureValueType.Amount ? snapshot.BidInfos[0].Amount <= info.ClosureAmount : ((double)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price)) <= info.ClosureBalance;
                #endregion
                // A non-short-circuit & is used, so both operands are always evaluated. Both must
                // hold: the quote is still at limit-up and the queued size at level one is at or
                // below the configured threshold.
                if (QuoteHelper.IsLimitUp(snapshot) & condition)
                {
                    var msg = $"{snapshot.ProdCode}已入围自动封单且大于等待时间,判断封单小于设定值,开始过撤单!";
                    LogPlugin.AddLog(msg);
                    LogInfo($"{msg};闭合值类型：{info.ClosureValueType},当前卖一量：{snapshot.BidInfos[0].Amount},设定闭合值量：{info.ClosureAmount},卖一价：{snapshot.BidInfos[0].Price}，设定闭合值额：{info.ClosureBalance}");
                    // The stock is forbidden and removed from monitoring before the cancel is
                    // sent, so a later timer tick cannot trigger again while the async cancel is
                    // running.
                    TriggeredAutoForbid(snapshot, triggeredInfo);
                    // This is async void and runs fire-and-forget. Any exception inside it is not
                    // observed by this caller.
                    AutoWithdraw(snapshot, triggeredInfo);
                }
                else
                {
                    if (!QuoteHelper.IsLimitUp(snapshot))
                    {
                        LogDebugInfo($"{snapshot.ProdCode}当前六档行情不满足涨停行情，跳过自动封禁检测");
                        return;
                    }
                    var debugInfo = $"{snapshot.ProdCode}已入围自动封单且大于等待时间,判断封单大于设定值,跳过自动封禁检测;闭合值类型：{info.ClosureValueType},当前卖一量：{snapshot.BidInfos[0].Amount},设定闭合值量：{info.ClosureAmount},卖一价：{snapshot.BidInfos[0].Price}，设定闭合值额：{info.ClosureBalance}";
                    LogDebugInfo(debugInfo);
                }
            }
            else
            {
                var debugInfo = $"{snapshot.ProdCode}当前入围时间{triggleTimeInterval}秒不满足等待时间{info.AutoWithdrawWaitTime},跳过自动封禁检测;当前时间：{triggleTimeInterval},成交时间：{originalDateTime},过撤单等待时间：{info.AutoWithdrawWaitTime}";
                LogDebugInfo(debugInfo);
            }
        }

        /// <summary>
        /// 获取当前时间至{originalDateTime}的秒数
        /// </summary>
        /// <param name="originalDateTime"></param>
        /// <returns></returns>
        private double GetTriggeredTimeInterval(DateTime originalDateTime)
        {
            // Sessions are split at 11:30:00 and 13:00:00 by comparing HHmmss integers. For
            // example, 10:15:30 becomes 101530. The midday break is removed, so the result is
            // trading seconds only.
            if (originalDateTime.ToString(HSConst.Format_HHMMSS).ToInt32() < 113000)
            {
                if (DateTime.Now.ToString(HSConst.Format_HHMMSS).ToInt32() <= 113000)
                {
                    // Trigger time and now are both in the morning session, so the elapsed time is
                    // plain wall-clock seconds.
                    return (DateTime.Now - originalDateTime).TotalSeconds;
                }
                else if (DateTime.Now.ToString(HSConst.Format_HHMMSS).ToInt32() > 113000)
                {
                    if (DateTime.Now.ToString(HSConst.Format_HHMMSS).ToInt32() < 130000)
                    {
                        // Now falls inside the midday break, so the count is frozen at the morning
                        // close. For example, triggering at 11:29:00 gives 60 seconds for as long
                        // as the break lasts.
                        return (Convert.ToDateTime("11:30:00") - originalDateTime).TotalSeconds;
                    }
                }
                // Now is in the afternoon, so the 90-minute break from 11:30 to 13:00 (5400
                // seconds) is subtracted. For example, triggering at 11:00:00 with now at 13:10:00
                // gives 8400 - 5400 = 3000 seconds.
                return (DateTime.Now - originalDateTime).TotalSeconds - (90 * 60);
            }
            else if (originalDateTime.ToString(HSConst.Format_HHMMSS).ToInt32() > 113000 && originalDateTime.ToString(HSConst.Format_HHMMSS).ToInt32() < 130000)
            {
                // Triggered during the midday break, so no trading time has passed until 13:00.
                if (DateTime.Now.ToString(HSConst.Format_HHMMSS).ToInt32() < 130000)
                {
                    return 0;
                }
                else
                {
                    // Counting starts from 12:59:59, so at 13:00:00 the result is already 1 second
                    // and never 0.
                    return (DateTime.Now - Convert.ToDateTime("12:59:59")).TotalSeconds;
                }
            }
            // Also covers a trigger at exactly 11:30:00, which neither branch above catches, and
            // any afternoon trigger.
            return (DateTime.Now - originalDateTime).TotalSeconds;
        }


        /// <summary>
        /// 自动过撤单
        /// </summary>
        private async Task<Reply<BatchEntrustResponse>> AutoWithdraw(GrabLimitUpMonitorInfo info)
        {
            LogPlugin.AddLog($"{info.StockCode}开始过撤单");
            // This overload matches orders by EntrustNo as a string against EntrustNoList. It
            // returns the reply without requeueing failures.
            var selectData = (await QueryEntrust()).Where(a => info.EntrustNoList.Any(t => t == a.EntrustNo.ToString())).ToList();

            var request = new List<CancelEntrustRequestRaw>();
            foreach (var item in selectData)
            {
                request.Add(new CancelEntrustRequestRaw()
                {
                    CommonRequest = new CommonRequest()
                    {
                        AccountCode = ((User)SecuUser).UserId,
                        BranchCode = ((User)SecuUser).FundAccountInfos.Count != 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                        ClientType = ClientType.ptrade
                    },
                    EntrustBs = item.EntrustBs,
                    EntrustNo = item.SentRequestId
                });
            }
            LogPlugin.AddLog($"{info.StockCode}开始发送批量撤单,撤单笔数：{selectData.Count}");
            var result = await EntrustHelper.BatchCancelEntrustAsync(request);
            LogPlugin.AddLog($"{info.StockCode}过撤单返回数量：{(result.ResultData != null && result.ResultData.CancelResponseCommonInfoRows != null ? result.ResultData.CancelResponseCommonInfoRows.Count : 0)}");
            return result;
        }

        /// <summary>
        /// 自动回撤处理
        /// </summary>
        /// <param name="snapshot"></param>
        private async void AutoWithdraw(QuoteSnapshot snapshot, GrabLimitUpTriggeredInfo triggeredInfo)
        {
            var info = triggeredInfo.MonitorInfo;
            // Triggered orders are matched by SentRequestId. The older AutoWithdraw overload
            // matches by EntrustNo instead.
            var selectData = (await QueryEntrust()).Where(a => triggeredInfo.EntrustNos.Any(t => t == a.SentRequestId)).ToList();
            //重新获取委托数据
            for (int i = 0; i <= 20; i++)
            {
                if (selectData.Count == 0)
                {
                    await Task.Delay(2000);
                    selectData = (await QueryEntrust()).Where(a => triggeredInfo.EntrustNos.Any(t => t == a.SentRequestId)).ToList();
                    LogPlugin.AddLog($"重新查询{triggeredInfo.StockCode}可过撤数据，委托编号：{string.Join(",", triggeredInfo.EntrustNos)}，当前可撤{selectData.Count}笔");
                    continue;
                }
                break;
            }
            // If the orders still cannot be found, they are handed to the automatic withdrawal
            // queue so the cancel keeps being retried. The monitor itself is then marked Error.
            if (selectData.Count == 0)
            {
                #region 放入自动撤单队列

                LogPlugin.AddLog($"{triggeredInfo.StockCode}超过最大获取可撤单数据次数，放入自动撤单队列等待继续获取");
                CommandHelper.AutomaticWithdrawal(info.StockCode, info.EntrustNoList);

                #endregion
                info.UpdateStatus(GrabLimitUpMonitorStatus.Error, "获取可过撤单异常");
                return;
            }
            var request = new List<CancelEntrustRequestRaw>();

            selectData.ForEach(entrust =>
            {
                request.Add(new CancelEntrustRequestRaw()
                {
                    CommonRequest = new CommonRequest()//委托请求
                    {
                        AccountCode = ((User)SecuUser).UserId,
                        BranchCode = ((User)SecuUser).FundAccountInfos.Count != 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                        ClientType = ClientType.ptrade
                    },
                    EntrustBs = entrust.EntrustBs,//市场
                    EntrustNo = entrust.SentRequestId
                });
            });
            LogPlugin.AddLog($"{info.StockCode}开始发送批量撤单,撤单笔数：{selectData.Count}");
            BatchEntrustResponse result = (await EntrustHelper.BatchCancelEntrustAsync(request)).ResultData;
            LogPlugin.AddLog($"{info.StockCode}过撤单返回数量：{(result != null && result.CancelResponseCommonInfoRows != null ? result.CancelResponseCommonInfoRows.Count : 0)}");
            #region 打印每笔撤单原因

            if (result != null && result.CancelResponseCommonInfoRows != null)
            {
                //通知UI
                foreach (var item in result.CancelResponseCommonInfoRows)
                {
                    EventAggregator.GetEvent<PubSubEvent<CancelMessage>>().Publish(new CancelMessage()
                    {
                        State = CancelStateType.TRADE,
                        SentId = item.SentRequestId,
                        RejectType = item.RejectType
                    });

                    // A partially failed batch is not retried here. Only the failed entries are
                    // requeued one by one, using the instrument of the matching queried order.
                    if (item.RejectType != CancelRejectType.SUCCESS)
                    {
                        #region 可能会存在部分单撤单失败，放入撤单队列，等待继续撤单以及买单未成交释放保证金

                        // The failed response row is matched back to the queried order by
                        // SentRequestId. It is logged only when that order is missing from the
                        // query result.
                        var databaseItem = selectData.FirstOrDefault(a => a.SentRequestId == item.SentRequestId);
                        if (databaseItem != null)
                        {
                            LogPlugin.AddLog($"{triggeredInfo.StockCode}撤单失败，放入撤单队列重新撤单");
                            CommandHelper.AutomaticWithdrawal(databaseItem.InstrumentId, new string[] { item.SentRequestId });
                        }
                        else
                        {
                            LogPlugin.AddLog($"{triggeredInfo.StockCode}撤单失败，但在数据库查询不到相关委托数据");
                        }

                        #endregion
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// 检测是否科创板入围
        /// </summary>
        /// <param name="snapshot"></param>
        private async void DetectKCBTriggered(QuoteSnapshot snapshot, GrabLimitUpMonitorInfo info)
        {
            if (info == null)
            {
                LogDebugInfo($"{snapshot.ProdCode}未获取到对应监控信息，跳过科创板检测");
                return;
            }
            if (snapshot.TradeStatus != TradeStatus.Trading)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前交易状态为{snapshot.TradeStatus}，跳过科创板检测");
                return;
            }
            if (info.MonitorStatus != GrabLimitUpMonitorStatus.Monitoring)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前监控状态为{info.MonitorStatus}，跳过科创板检测");
                return;
            }
            // A snapshot carrying open or close prices in its bid, offer or last fields ends the
            // monitor as Closed. It is not treated as a cancellation.
            if (SnapshotHelper.HasClose(snapshot))
            {
                (this as IScreen).Notification($"{snapshot.ProdCode}取消监控");
                info.UpdateStatus(GrabLimitUpMonitorStatus.Closed,"当前截面数据中买一价、卖一价、最新价出现收、开盘价",true);
                LogDebugInfo($"{snapshot.ProdCode}当前六档行情不满足条件，跳过科创板检测");
                return;
            }
            // Only buy-direction parameters can trigger. Any other direction puts the monitor into
            // Error permanently.
            if (info.ParameterInfo.Info.Direction != ConditionalOrderReqDirection.Buy)
            {
                //当设置的买入方向不是买入的时候，直接取消监控
                info.UpdateStatus(GrabLimitUpMonitorStatus.Error, "监控方向不是买入方向，无法监控");
                LogPlugin.AddLog($"{snapshot.ProdCode}当前监控信息设置的方向不是买入方向，无法监控");
                LogDebugInfo($"{snapshot.ProdCode}监控方向不是买入方向，请检查设置！");
                return;
            }

            var isHotStock = snapshot.IsHotStock();
            var isLimitUp = QuoteHelper.IsLimitUp(snapshot) || IsReachedLimit(snapshot);
            // A hot stock may continue even when it is not at the limit. Entry later still
            // requires bid one to equal the up price.
            var isValidStock = isLimitUp ||isHotStock;

            ////判断是否涨停或异动
            if (!isValidStock)
            {
                info.UpdateStatus(GrabLimitUpMonitorStatus.Cancelled);
                LogPlugin.AddLog($"{snapshot.ProdCode}未涨停，取消监控");
                LogDebugInfo($"{snapshot.ProdCode}当前六档行情不满足涨停行情或异动行情，跳过科创板检测");
                return;
            }
            ParameterGroup parameterGroup=info.ParameterInfo;
            Parameter top1Info = parameterGroup.Top1Info, top2Info = parameterGroup.Top2Info, top3Info = parameterGroup.Top3Info, top4Info = parameterGroup.Top4Info;
            #region 开始计算当前入围策略

            ////如果是在涨停板
            JobStatus jobStatus = null;
            #region 当前执行第一档策略 【若最高买入价撤单之后未成交，输入自动进行第二档买入】
            #region 当前金额
            // The value is capped by GotoQuota, so the comparison with CostAmount can pass only if
            // GotoQuota is at least CostAmount. Bid one's value is amount × SharesPerHand × price,
            // truncated to int.
            double currentBalance = (double)Math.Min(top1Info.GotoQuota, (int)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price));
            #endregion
            #region 当前量
            // Share count is derived as GotoQuota divided by the bid-one price, then capped by the
            // bid-one amount in hands.
            int currentAmount = (int)Math.Min(top1Info.GotoQuota / snapshot.BidInfos[0].Price, (int)snapshot.BidInfos[0].Amount);
            #endregion
            if (top1Info.OrderType == HeadOrderType.LIMIT_UP)
            {
                //如果单价大于等于涨停价则是涨停板即满足条件
                if (snapshot.BidInfos[0].Price >= snapshot.UpPrice)
                {
                    switch (top1Info.OrderMethod)
                    {
                        case OrderMethod.Amount://金额
                            if (currentBalance >= parameterGroup.CostAmount)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{parameterGroup.CostAmount}元满足买一至卖五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第一档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    LastPriceType = top1Info.LastPriceType,
                                    CostAmount = parameterGroup.CostAmount,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买一至卖五入围金额{parameterGroup.CostAmount}元");
                            }
                            break;
                        // Amount8888 never triggers tier 1. Evaluation falls through to the lower
                        // tiers.
                        case OrderMethod.Amount8888://当前自动按100% 忽略
                            LogDebugInfo($"{snapshot.ProdCode}按金额可上8888元全额入围,跳过第一档策略入围");
                            break;
                        case OrderMethod.Ratio://比例
                            if (currentAmount >= (int)top1Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足买一至卖五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第一档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    LastPriceType = top1Info.LastPriceType,
                                    Ratio = top1Info.Ratio,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买一至卖五量{currentAmount}手不满足可入围量{top1Info.Ratio}");
                            }
                            break;
                    }
                }
                else
                {
                    LogDebugInfo($"{snapshot.ProdCode}当前买一价{snapshot.BidInfos[0].Price}没有涨停{snapshot.UpPrice}，跳过第一档策略入围");
                }
            }
            #endregion
            #region 当前执行第二档策略【买五一定价格买入】
            // Tiers are tried in order 1 to 4, and the first that builds a JobStatus wins. The
            // lower tiers reuse currentBalance and currentAmount, recomputed from other book
            // levels.
            if (jobStatus == null) // 上面第一档策略没有触发时，下面开始继续运行第二档策略
            {
                #region 当前金额
                // Tier 2 measures offer level one, the sell side, while tiers 3 and 4 measure bid
                // level two.
                currentBalance = (double)Math.Min(top2Info.Balance, ((int)(snapshot.OfferInfos[0].Amount * snapshot.SharesPerHand * snapshot.OfferInfos[0].Price)));
                #endregion
                #region 当前量
                currentAmount = (int)Math.Min(top2Info.Ratio / snapshot.OfferInfos[0].Price, (int)snapshot.OfferInfos[0].Amount);
                #endregion
                if (top2Info.OrderType == HeadOrderType.SELL_5)
                {
                    switch (top2Info.OrderMethod)
                    {
                        case OrderMethod.Amount://根据金额
                            if (currentBalance >= top2Info.Balance)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{top2Info.Balance}元满足买五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第二档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    CostAmount = top2Info.Balance,
                                    LastPriceType = top2Info.LastPriceType
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买五入围金额{top2Info.Balance}元");
                            }
                            break;
                        case OrderMethod.Ratio://根据比例
                            if (currentAmount >= (int)top2Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足买五入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第二档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    Ratio = top2Info.Ratio,
                                    LastPriceType = top2Info.LastPriceType
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买五量{currentAmount}手不满足可入围量{top2Info.Ratio}");
                            }
                            break;
                    }
                }
            }
            #endregion
            #region 当前执行第三挡策略【买二二档均价】
            if (jobStatus == null)// 上面策略均没有触发，下面开始继续第三档策略
            {
                #region 当前金额
                currentBalance = (double)Math.Min(top3Info.Balance, ((int)(snapshot.BidInfos[1].Amount * snapshot.SharesPerHand * snapshot.BidInfos[1].Price)));
                #endregion
                #region 当前量
                // The cap divides by the bid-one price while the amount comes from bid level two.
                // Tier 4 does the same.
                currentAmount = (int)Math.Min(top3Info.Ratio / snapshot.BidInfos[0].Price, (int)snapshot.BidInfos[1].Amount);
                #endregion
                if (top3Info.OrderType == HeadOrderType.BUY_2)
                {
                    switch (top3Info.OrderMethod)
                    {
                        case OrderMethod.Amount:// 根据金额演算
                            if (currentBalance >= top3Info.Balance)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{top3Info.Balance}元满足买二入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第三档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    CostAmount = top3Info.Balance,
                                    LastPriceType = top3Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买二入围金额{top3Info.Balance}元");
                            }
                            break;
                        case OrderMethod.Ratio://比例
                            if (currentAmount >= (int)top3Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足买二入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第三档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    Ratio = top3Info.Ratio,
                                    LastPriceType = top3Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买二量{currentAmount}手不满足可入围量{top3Info.Ratio}");
                            }
                            break;
                    }
                }
            }
            #endregion
            #region 当前执行第四挡策略【二挡均价- 增减 预定价差】
            if (jobStatus == null)// 上面策略都没有执行，继续执行下面第四档策略
            {
                #region 当前金额
                currentBalance = (double)Math.Min(top4Info.Balance, ((int)(snapshot.BidInfos[1].Amount * snapshot.SharesPerHand * snapshot.BidInfos[1].Price)));
                #endregion
                #region 当前量
                currentAmount = (int)Math.Min(top4Info.Ratio / snapshot.BidInfos[0].Price, (int)snapshot.BidInfos[1].Amount);
                #endregion
                if (top4Info.OrderType == HeadOrderType.BUY_2_PLUS)//选择二档价加减预定价差
                {
                    switch (top4Info.OrderMethod)
                    {
                        case OrderMethod.Amount:// 按金额演算
                            if (currentBalance >= top4Info.Balance)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}金额{top4Info.Balance}元满足二价{(top4Info.PlusOrMinus ? "+" : "-")}{top4Info.PriceDifference}入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第四档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    CostAmount = top4Info.Balance,
                                    LastPriceType = top4Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前金额{currentBalance}元不满足买二入围金额{top4Info.Balance}元");
                            }
                            break;
                        case OrderMethod.Ratio:// 按比例演算
                            if (currentAmount >= (int)top4Info.Ratio)
                            {
                                LogPlugin.AddLog($"{snapshot.ProdCode}占比100%满足二价{(top4Info.PlusOrMinus ? "+" : "-")}{top4Info.PriceDifference}入围条件，开始入围");
                                LogDebugInfo($"{snapshot.ProdCode}第四档条件满足，入围触发");
                                jobStatus = new JobStatus()
                                {
                                    SnapShot = snapshot,
                                    Ratio = top4Info.Ratio,
                                    LastPriceType = top4Info.LastPriceType,
                                };
                            }
                            else
                            {
                                LogDebugInfo($"{snapshot.ProdCode}当前买二量{currentAmount}手不满足可入围量{top4Info.Ratio}");
                            }
                            break;
                    }
                }
            }
            #endregion
            #endregion
            if (jobStatus != null)
            {
                #region 获取入围信息
                //获取入围信息
                //判断买一价 非空指，0值
                if (snapshot.BidInfos != null && snapshot.BidInfos.Count() > 0 && snapshot.BidInfos[0].Price.DoubleGreaterThan(0d))
                {
                    //判断是否为涨停板，涨停板入围时 必须买一价涨停价。（非涨停不对价格校验）
                    if (snapshot.BidInfos[0].Price.DoubleEquals(snapshot.UpPrice))
                    {
                        jobStatus.Message = $"[{snapshot.ProdCode}]金额:[{jobStatus.CostAmount}]占比:[{jobStatus.Ratio}]入围";
                        // The status is set to Triggered before orders go out, so the next timer
                        // tick skips this monitor instead of entering it twice.
                        info.UpdateStatus(GrabLimitUpMonitorStatus.Triggered);
                        if (info.MonitorType == MonitorType.Custom)
                        {
                            TriggerCustomPlugin(info);
                        }
                        else
                        {
                            TriggerPlugin(info);
                        }
                        Work(jobStatus);
                    }
                    else
                    {
                        LogPlugin.AddLog($"[非补单类]{snapshot.ProdCode}买一价不等于涨停价，无法入围");
                        LogDebugInfo($"[非补单类]{snapshot.ProdCode}买一价{snapshot.BidInfos[0].Price}不等于涨停价{snapshot.UpPrice}，无法入围");
                    }
                }
                else
                {
                    LogPlugin.AddLog($"[非补单类]{snapshot.ProdCode}买一价为null,无法入围");
                    LogDebugInfo($"[非补单类]{snapshot.ProdCode}买一价为null,无法入围");
                }
                #endregion
            }
            else
            {
                // When no tier matches, the monitor is Cancelled, not left waiting. A single
                // failed evaluation ends it.
                info.UpdateStatus(GrabLimitUpMonitorStatus.Cancelled);
                LogPlugin.AddLog($"{snapshot.ProdCode}当前行情数据未满足所有入围条件，取消监控");
                LogDebugInfo($"{snapshot.ProdCode}当前行情数据未满足所有入围条件，取消监控");
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 结束指定代码的监控
        /// </summary>
        /// <param name="info"></param>
        private void CompleteMonitor(GrabLimitUpMonitorInfo info)
        {
            // Both the list and the dictionary entries are completed, because the two can hold
            // different instances for the same code.
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var customMonitor = CustomMonitorInfos[i];
                if (customMonitor.StockCode == info.StockCode)
                {
                    customMonitor.CompleteMonitor();
                    break;
                }
            }
            if (xRYJ1wo6fZ.TryGetValue(info.StockCode, out var customMonitorInfo))
            {
                customMonitorInfo.CompleteMonitor();
            }
            for (int i = 0; i < MonitorInfos.Count; i++)
            {
                if (MonitorInfos[i].StockCode == info.StockCode)
                {
                    MonitorInfos[i].CompleteMonitor();
                    break;
                }
            }
            if (UPVJcixjwk.TryGetValue(info.StockCode, out var monitorInfo))
            {
                monitorInfo.CompleteMonitor();
            }
        }

        /// <summary>
        /// 开启监控
        /// </summary>
        /// <param name="info"></param>
        private void StartMonitor(GrabLimitUpMonitorInfo info)
        {
            //如果当前状态是已触发，是不允许撤销监控
            if (xYnJ8mB9D0.ContainsKey(info.StockCode))
            {
                info.CompleteMonitor();
                return;
            }
            info.StartMonitor(); 
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        private void LogInfo(string message)
        {
            LogHelper.LogInfo(string.Format("{0}",message));
        }

        /// <summary>
        /// 输出debug日志
        /// </summary>
        /// <param name="message"></param>
        private void LogDebugInfo(string message)
        {
            if (!IsRecordDebugLog)
            {
                return;
            }
            // Debug lines go through the same info log with a [调试] prefix, and only when
            // IsRecordDebugLog is on.
            LogHelper.LogInfo(string.Format("{0}", $@"[调试]-{message}"));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // All three timers fire every 2000 ms. They are only created here, and started
            // elsewhere.
            YjhJnQq8cM = new Timer(2000);
            YjhJnQq8cM.Elapsed += DetectionTimer_Elapsed;
            k57JE1mnK2 = new Timer(2000);
            k57JE1mnK2.Elapsed += CustomDetectionTimer_Elapsed;
            HdCJRK5k5D = new Timer(2000);
            HdCJRK5k5D.Elapsed += AutoForbidTimer_Elapsed;
        }

        /// <summary>
        /// 释放定时器
        /// </summary>
        private void UnInitTimer()
        {
            // Timers are stopped and unsubscribed but not disposed, so Init can create fresh ones
            // later.
            if (YjhJnQq8cM != null)
            {
                YjhJnQq8cM.Stop();
                YjhJnQq8cM.Elapsed -= DetectionTimer_Elapsed;
            }
            if (k57JE1mnK2 != null)
            {
                k57JE1mnK2.Stop();
                k57JE1mnK2.Elapsed -= CustomDetectionTimer_Elapsed;
            }
            if (HdCJRK5k5D != null)
            {
                HdCJRK5k5D.Stop();
                HdCJRK5k5D.Elapsed -= AutoForbidTimer_Elapsed;
            }
        }

        /// <summary>
        /// 触发自动封禁
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="triggeredInfo"></param>
        private void TriggeredAutoForbid(QuoteSnapshot snapshot, GrabLimitUpTriggeredInfo triggeredInfo)
        {
            //清除监控列表
            #region remove code when triggered in order not to detect it later on the loop
            //清除自选监控
            if (xRYJ1wo6fZ.TryGetValue(triggeredInfo.StockCode, out var customMonitorInfo))
            {
                // Removal goes through the list with i-- so that duplicates with the same code are
                // all removed. Each Remove takes the list's lock, but the iteration itself does
                // not.
                for (var i=0;i< CustomMonitorInfos.Count;i++)
                {
                    var customMonitor=CustomMonitorInfos[i];
                    if (customMonitor.StockCode == triggeredInfo.StockCode)
                    {
                        lock (t7hJlxKVJq)
                        {
                            CustomMonitorInfos.Remove(customMonitor);
                        }
                        i--;
                    }
                }
                // The lookup dictionary is rebuilt from the list after removal. Where codes are
                // duplicated, the first one in list order wins.
                xRYJ1wo6fZ.Clear();
                //重置自选监控表
                for(var i = 0; i < CustomMonitorInfos.Count; i++)
                {
                    var monitorInfo = CustomMonitorInfos[i];
                    xRYJ1wo6fZ.TryAdd(monitorInfo.StockCode, monitorInfo);
                }
            }
            //清除自动监控
            if (UPVJcixjwk.TryGetValue(triggeredInfo.StockCode, out var monitorInfo1))
            {
                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    var monitorInfo = MonitorInfos[i];
                    if (monitorInfo.StockCode == triggeredInfo.StockCode)
                    {
                        lock (zj2JZskXjm)
                        {
                            MonitorInfos.Remove(monitorInfo);
                        }
                        i--;
                    }
                }
                UPVJcixjwk.Clear();
                //重置自动监控表
                for (var i = 0; i < MonitorInfos.Count; i++)
                {
                    var monitorInfo = MonitorInfos[i];
                    UPVJcixjwk.TryAdd(monitorInfo.StockCode, monitorInfo);
                }
            }
            #endregion
            var forbidInfo = new GrabLimitUpForbidCodeInfo
            {
                StockCode = snapshot.ProdCode,
                StockName = snapshot.Name,
                MarketCode = snapshot.MarketCode,
                ExchangeType = snapshot.MarketCode.MarketCodeToExchangeType(),
                Source = GrabLimitUpForbidCodeInfo.AUTO_FORBID_SOURCE
            };
            // Each code is forbidden at most once. Repeated triggers only refresh and notify.
            if (!JLtJYEaZcm.ContainsKey(forbidInfo.StockCode))
            {
                JLtJYEaZcm.TryAdd(forbidInfo.StockCode, forbidInfo);
                lock (KuUJQkenLR)
                {
                    ForbidCodeInfos.Add(forbidInfo);
                }
            }
            UpdateForbidCodeInfos();
            NotifyForbidCodeInfosChanged();
        }

        /// <summary>
        /// 修改参数
        /// </summary>
        /// <param name="isInteractive">是否用户交互</param>
        private void UpdateParameterInfo(bool isInteractive)
        {
            var lockObj = this.zj2JZskXjm;

            //遍历自选监控信息
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var info = CustomMonitorInfos[i];
                if (info.UseTemplate)
                {
                    info.UpdateParameterInfo(jguJebDZYf);
                }
            }
            // Stale monitors are pruned only when the user changed parameters interactively while
            // monitoring is on.
            isInteractive = IsMonitoring && isInteractive;
            //遍历监控信息，并修改
            for (int i = 0; i < MonitorInfos.Count; i++)
            {
                var info = MonitorInfos[i];
                //判断当前是否正在监控，并且用户是否允许强制刷新
                if (isInteractive)
                {
                    var snapshot = info.Snapshot;//获取当前快照
                                                 //判断当前的快照是否还处于涨停状态，如果不是则移除监控
                    if (!QuoteHelper.IsLimitUp(snapshot) && !IsReachedLimit(snapshot))
                    {
                        // A monitor whose last snapshot is no longer limit-up is dropped from both
                        // the dictionary and the list before parameters are applied.
                        UPVJcixjwk.TryRemove(info.StockCode, out var value);
                        lock (lockObj)
                        {
                            MonitorInfos.Remove(info);
                        }
                        i--;
                        continue;
                    }
                }
                //更新参数
                info.UpdateParameterInfo(jguJebDZYf);
            }
        }

        /// <summary>
        /// 检查用户类型
        /// </summary>
        /// <returns></returns>
        private bool CheckUserType()
        {
            UserType userType = UserType.AllowStock;
            userType = LoginHelper.CheckUser(userType);
            if (userType != UserType.PreLoginSuccess)
            {
                NeedUserMessage message = new NeedUserMessage();
                message.UserType = userType;
                EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                // For a user who is not pre-logged, the result comes from whoever handles
                // NeedUserMessage, which is expected to set IsSuccess synchronously during
                // Publish.
                return message.IsSuccess;
            }
            return true;
        }

        /// <summary>
        /// 检查撤单优先级
        /// </summary>
        private async Task CheckWithdrawPriority()
        {
            // Only runs when WithdrawalFlag is set. Each exchange whose priority is not 2 is
            // switched to 2, and the user is notified per exchange.
            if (((AdvanceSetting)Setting).WithdrawalFlag)
            {
                #region 是否可以开启 撤单优先级
                var request = new AccountCancelPriorityQryRequest
                {
                    CommonRequest = new CommonRequest()
                    {
                        AccountCode = ((User)SecuUser).UserId,
                        BranchCode = ((User)SecuUser).FundAccountInfos.Count > 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                        ClientType = ClientType.ptrade
                    },
                    ExchangeType = ExchangeType.All
                };
                var result = await EntrustHelper.AccountCancelPriorityQryAsync(request);
                foreach (var item in result.ResultData.Data)
                {
                    if (item.Priority != 2)
                    {
                        EventAggregator.GetEvent<PubSubEvent<NoticeMessage>>().Publish(new NoticeMessage()
                        {
                            Message = $"当前账户未设置为优先撤单优先级!  系统将自动设置为（{item.ExchangeType.ExchangeTypeToInstrumentCode()} 优先回退）"
                        });


                        //设置优先级
                        await EntrustHelper.AccountCancelPrioritySetAsync(
                                new AccountCancelPrioritySetRequest()
                                {
                                    Priority = 2,
                                    ExchangeType = item.ExchangeType,
                                    CommonRequest = new CommonRequest()
                                    {
                                        AccountCode = ((User)SecuUser).UserId,
                                        BranchCode = ((User)SecuUser).FundAccountInfos.Count != 0 ? ((User)SecuUser).FundAccountInfos[0].BranchCode : "",
                                        ClientType = ClientType.ptrade
                                    }
                                });
                    }
                }
                #endregion
            }

        }

        /// <summary>
        /// 获取融资买入委托类型
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private char GetCreditEntrustType(GrabLimitUpMonitorInfo info)
        {
            char entrustType = '0';
            if (UseCredit)
            {
                // For a credit account, financed buying uses the monitor's CrdtBuyEntrustType only
                // for codes in the list. Other codes use '9', and non-credit accounts use '0'.
                entrustType = WOMJVnkiaL.FirstOrDefault(item => item.StockCode == info.StockCode) != null ? info.CrdtBuyEntrustType : '9';
            }
            return entrustType;
        }

        /// <summary>
        /// 判断是否创业/科创板进行调整
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        private bool IsReachedLimit(QuoteSnapshot snapshot)
        {
            bool result;
            // Market codes "3" and "1" use GEMUpDownPercent, and every other market uses
            // UpDownPercent. The comparison is greater-or-equal.
            if (snapshot.MarketCode == "3" || snapshot.MarketCode == "1")
            {
                result = QuoteHelper.IsReachedLimit(snapshot, (decimal)jguJebDZYf.GEMUpDownPercent, TriggerOperator.GreaterEqual);
            }
            else
            {
                result = QuoteHelper.IsReachedLimit(snapshot, (decimal)jguJebDZYf.UpDownPercent, TriggerOperator.GreaterEqual);
            }
            return result;
        }
        #endregion

    }

}
