/*
 * Runs the chase-limit-up monitor on each incoming quote snapshot: it finds the stock's monitor
 * record, trims its cached snapshot history, and moves the record through its statuses by checking
 * a series of price, order-book and timing rules. A record still in Monitoring that meets the
 * entry test is set to Triggering and handed to Entrust. A record in Triggered is watched for
 * signs that the limit-up seal is weakening, and then it is set to Withdrawed and handed to
 * Withdraw. Access to the monitor list is guarded by _monitorInfosLock, and the snapshot cache by
 * each record's own SnapshotCacheLocker. Elapsed times come from IsTradingDay, which subtracts the
 * midday market break.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using System.Threading.Tasks;
using System.Windows.Threading;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using System.Windows;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 追板二监控视图模型
    /// </summary>
    public partial class ChaseLimitUpTwoViewModel : ToolPlugin
    {
        #region 方法

        /// <summary>
        /// 行情快照计算事件
        /// </summary>
        /// <param name="snapshot">行情快照</param>
        private void snapshotPipe(QuoteSnapshot snapshot)
        {
            var monitorInfo = default(ChaseLimitUpTwoMonitorInfo);
            // Snapshots for codes that have no monitor record are ignored.
            this._monitorInfoDic.TryGetValue(snapshot.ProdCode, out monitorInfo);

            if (monitorInfo == null)
                return;

            // A stock's own parameter set takes precedence, and the shared _parameter is the
            // fallback.
            var parameter = monitorInfo.Parameter ?? _parameter;

            // Cache trimming runs before the status check, so the history keeps being bounded even
            // after monitoring has stopped.
            if (monitorInfo.SnapshotCacheInfoList.Count > parameter.TickNo)
            {
                var seconds = Math.Max(parameter.TotalAmountTime, parameter.ClosureCircleTime);

                lock (monitorInfo.SnapshotCacheLocker)
                {
                    // The offset is the index of the first cached entry that lies within the
                    // longest look-back window, capped so that at least TickNo entries remain. For
                    // example, with 50 entries and TickNo 10, a first in-window index of 30
                    // removes 30 entries, while an index of 45 is capped at 40 and leaves 10. If
                    // no entry is inside the window, FindIndex returns -1 and nothing is removed.
                    var offset = Math.Min(monitorInfo.SnapshotCacheInfoList.FindIndex(p => (snapshot.DataTime - p.DataTime).TotalSeconds <= seconds), monitorInfo.SnapshotCacheInfoList.Count - parameter.TickNo);

                    if (offset > 0)
                        monitorInfo.SnapshotCacheInfoList.RemoveRange(0, offset);
                }
            }

            if (monitorInfo.IsMonitoringStatus == false)
                return;

            // isReachedLimitUp is the configured-percentage test, and isLimitUp is the snapshot's
            // own limit-up test; the rules below use the two separately.
            var isReachedLimitUp = snapshot.IsReachedLimit((decimal)parameter.UpDownPercent, TriggerOperator.GreatEqual);
            var isLimitUp = snapshot.IsLimitUp(true);

            // Only the first evaluated snapshot can cancel the stock because it was already
            // sealed, already at limit-up, or had already touched the up price. The flag is set
            // first, so these checks never run again.
            if (monitorInfo.InitialChecked == false)
            {
                monitorInfo.InitialChecked = true;

                if (isReachedLimitUp)
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, "当日封板");

                    this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3})", monitorInfo.StockCode, monitorInfo.StockName, "当日封板", snapshot.LastPrice), TORREBEX.Log.HSLogLevel.Info);
                    return;
                }
                else if (isLimitUp)
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, "当日最高涨停");

                    this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3})", monitorInfo.StockCode, monitorInfo.StockName, "当日最高涨停", snapshot.LastPrice), TORREBEX.Log.HSLogLevel.Info);
                    return;
                }
                else if (snapshot.HighPrice >= snapshot.UpPrice && parameter.CancelReachedUpPrice)
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, "最高价超涨停");

                    this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3})", monitorInfo.StockCode, monitorInfo.StockName, "最高价超涨停", snapshot.HighPrice), TORREBEX.Log.HSLogLevel.Info);
                    return;
                }
            }

            if (isReachedLimitUp && monitorInfo.ReachedLimitDateTime.HasValue == false)
            {
                // Only the first snapshot that reaches the threshold records the sealing time.
                // Later snapshots fall through to the timeout branch instead.
                monitorInfo.ReachedLimitDateTime = snapshot.DataTime;
                monitorInfo.Remark = "封板";

                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3}%，{4}，{5})", monitorInfo.StockCode, monitorInfo.StockName, "封板", parameter.UpDownPercent * 100D, snapshot.LastPrice, snapshot.DataTime), TORREBEX.Log.HSLogLevel.Info);
            }
            else if (monitorInfo.ReachedLimitDateTime.HasValue && monitorInfo.IsTriggeredStatus == false && IsTradingDay(monitorInfo.ReachedLimitDateTime.Value, snapshot.DataTime).DoubleGreaterThan(parameter.LimitUpTime))
            {
                // Reached when the sealing time is known, the order has not been triggered, and
                // more trading seconds than LimitUpTime have passed since sealing. The record is
                // cancelled without unsubscribing the quote.
                monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, "超时出局");

                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，大于设置值{3}，因为[封板]时间[{4}]/当前时间[{5}])", monitorInfo.StockCode, monitorInfo.StockName, "超时出局", parameter.LimitUpTime, monitorInfo.ReachedLimitDateTime.Value, snapshot.DataTime), TORREBEX.Log.HSLogLevel.Info);
                return;
            }

            // The single | is a non-short-circuit OR that binds tighter than &&, so the up-price
            // time is recorded once, the first time either the last price reaches UpPrice or the
            // snapshot is at limit-up.
            if (monitorInfo.ReachedUpPriceDateTime.HasValue == false && snapshot.LastPrice >= snapshot.UpPrice | isLimitUp)
            {
                monitorInfo.ReachedUpPriceDateTime = snapshot.DataTime;
                monitorInfo.Remark = "涨停价";

                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3}，{4})", monitorInfo.StockCode, monitorInfo.StockName, "涨停价", snapshot.LastPrice, snapshot.DataTime), TORREBEX.Log.HSLogLevel.Info);
            }

            // The stored flag is carried between snapshots, so a result computed while the
            // sell-side window was open stays in force after the window closes.
            var isUnderOfferOne = monitorInfo.IsUnderOfferOne;
            var logMessage = string.Empty;
            var cancelMessage = string.Empty;
            var checkMessage = string.Empty;

            if (monitorInfo.ReachedUpPriceDateTime.HasValue)
            {
                if (parameter.GearValueType == GearValueType.OfferOneAmount || parameter.GearValueType == GearValueType.OfferOneBalance)
                {
                    // Measures trading seconds since the up price was first reached. Once
                    // OfferOneAmountTime is exceeded the flag is no longer recomputed, and the
                    // stock is cancelled and unsubscribed if the flag never became true.
                    if (IsTradingDay(monitorInfo.ReachedUpPriceDateTime.Value, snapshot.DataTime).DoubleGreaterThan(parameter.OfferOneAmountTime))
                    {
                        if (isUnderOfferOne == false)
                        {
                            cancelMessage = "超时未触档";

                            CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                            monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, cancelMessage);

                            this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，时间[{3}]/触击一档时间[{4}]，{5})", monitorInfo.StockCode, monitorInfo.StockName, cancelMessage, snapshot.DataTime, monitorInfo.ReachedUpPriceDateTime.Value, checkMessage), TORREBEX.Log.HSLogLevel.Info);
                            return;
                        }
                    }
                    else
                    {
                        if (parameter.GearValueType == GearValueType.OfferOneAmount)
                        {
                            // In lot mode, the test passes when the sell-one lot count is at or
                            // below GearValue.
                            isUnderOfferOne = snapshot.OfferInfos[0].Amount <= parameter.GearValue;
                            checkMessage = string.Format("一档委托额：{0}", snapshot.OfferInfos[0].Amount);
                            cancelMessage = "超时未触档";
                            logMessage = "触卖一手数";
                        }
                        else
                        {
                            // In balance mode, sell-one value is lots × shares per lot × price.
                            // For example, 200 × 100 × 10.5 gives 210000, which is compared with
                            // GearBalance.
                            var offerOneBalance = (double)(snapshot.OfferInfos[0].Amount * snapshot.SharesPerHand * snapshot.OfferInfos[0].Price);

                            isUnderOfferOne = offerOneBalance.DoubleLessThanEquals(parameter.GearBalance);
                            checkMessage = string.Format("一档委托额：{0}（{1} * {2}* {3}）", offerOneBalance.ToString("F02"), snapshot.OfferInfos[0].Amount, snapshot.SharesPerHand, snapshot.OfferInfos[0].Price.CastTo(0D));
                            logMessage = "触卖一金额";
                        }

                        // The flag is stored only while the window is open, which is what freezes
                        // it once the window expires.
                        monitorInfo.IsUnderOfferOne = isUnderOfferOne;
                    }
                }
            }

            if (monitorInfo.LimitUpDateTime.HasValue == false && isLimitUp)
            {
                // Records the first limit-up time; the Triggered-phase checks below measure their
                // seconds from this value.
                monitorInfo.LimitUpDateTime = snapshot.DataTime;
                monitorInfo.Remark = "涨停";
                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3}，{4})", monitorInfo.StockCode, monitorInfo.StockName, "涨停", snapshot.LastPrice, snapshot.DataTime), TORREBEX.Log.HSLogLevel.Info);
            }

            if (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Monitoring && isLimitUp)
            {
                // When the day's traded value is below BusinessBalance the record is cancelled,
                // but the quote subscription is left in place.
                if (snapshot.TotalBalance < (decimal)parameter.BusinessBalance)
                {
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, "撤单未触及");

                    monitorInfo.Remark = "成交额";
                    this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3}，总金额：{4}）", monitorInfo.StockCode, monitorInfo.StockName, "撤单未触及", snapshot.DataTime, ((double)snapshot.TotalBalance).ToString("F02")), TORREBEX.Log.HSLogLevel.Info);
                    return;
                }

                // The snapshot's five-minute change is divided by 100 before comparison. For
                // example, 3 becomes 0.03, which is below a parameter of 0.05 and cancels the
                // stock.
                var changePctMin5 = snapshot.ChangePctMin5 / 100;

                if (changePctMin5 < (decimal)parameter.ChangePctMin5)
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, cancelMessage);

                    monitorInfo.Remark = "五分钟涨跌幅";
                    this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3}，五分钟涨跌幅：{4}%）", monitorInfo.StockCode, monitorInfo.StockName, logMessage, snapshot.DataTime, changePctMin5), TORREBEX.Log.HSLogLevel.Info);
                    return;
                }

                // For buy-side gear types the flag is overwritten by a fresh buy-one test, which
                // passes at or above the threshold. This is the reverse of the sell-side
                // at-or-below rule.
                if (parameter.GearValueType == GearValueType.BidOneAmount || parameter.GearValueType == GearValueType.BidOneBalance)
                {
                    if (parameter.GearValueType == GearValueType.BidOneAmount)
                    {
                        isUnderOfferOne = snapshot.BidInfos[0].Amount >= parameter.GearValue;
                        checkMessage = string.Format("一档买入委托手数：{0}", snapshot.BidInfos[0].Amount);
                        logMessage = "触买一手数";
                    }
                    else
                    {
                        var bidOneBalance = (double)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price);

                        isUnderOfferOne = bidOneBalance.DoubleGreaterThanEquals(parameter.GearBalance);
                        checkMessage = string.Format("一档买入委托金额：{0}（{1} * {2}* {3}）", bidOneBalance.ToString("F02"), snapshot.BidInfos[0].Amount, snapshot.SharesPerHand, snapshot.BidInfos[0].Price.CastTo(0D));
                        logMessage = "触买一金额";
                    }
                }

                // The flag now holds either the sell-side result or the buy-side result, depending
                // on GearValueType.
                if (isUnderOfferOne)
                {
                    // The time-of-day window comes from the shared _parameter, not from the
                    // stock's own parameter set.
                    if (IsTradingDate(snapshot.DataTime) == false)
                    {
                        monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, "买入日期错误");

                        // Begin and end times are padded to six digits, and a colon is inserted at
                        // index 4 before index 2 so the first insert does not shift the second
                        // position. For example, 93000 becomes 093000 and then 09:30:00.
                        this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，当前买入日期[{3}]，买入日期（{4} - {5}）", monitorInfo.StockCode, monitorInfo.StockName, "买入日期错误", snapshot.DataTime.ToString("yyyyMMdd"), parameter.BeginTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":"), parameter.EndTime.ToString().PadLeft(6, '0').Insert(4, ":").Insert(2, ":")), TORREBEX.Log.HSLogLevel.Info);
                        return;
                    }
                    else
                    {
                        // Triggering is set before Entrust, which moves it to Triggered on success
                        // and to Cancelled on a rejected order.
                        monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Triggering, logMessage);

                        this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，时间[{3}]/涨停时间[{4}]，{5}，{6})", monitorInfo.StockCode, monitorInfo.StockName, logMessage, snapshot.DataTime, snapshot.DataTime, changePctMin5, checkMessage), TORREBEX.Log.HSLogLevel.Info);
                        Entrust(monitorInfo, snapshot);
                    }
                }
            }
            else if (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Triggered)
            {
                // All withdrawal rules measure elapsed trading seconds from the first limit-up
                // time, so nothing is withdrawn until that time has been recorded.
                if (monitorInfo.LimitUpDateTime.HasValue)
                {
                    var seconds = IsTradingDay(monitorInfo.LimitUpDateTime.Value, snapshot.DataTime);

                    if (seconds.DoubleGreaterThanEquals(parameter.TotalAmountTime))
                    {
                        // Each window starts at the first cached snapshot at or after now minus
                        // its length, and the traded volume in the window is the current
                        // cumulative TotalAmount minus that snapshot's value.
                        var totalDateTime = snapshot.DataTime.AddSeconds(-parameter.TotalAmountTime);
                        var tailDateTime = snapshot.DataTime.AddSeconds(-parameter.TailAmountTime);

                        var currentTotalAmountInfo = monitorInfo.SnapshotCacheInfoList.FirstOrDefault(p => p.DataTime >= totalDateTime);
                        var currentTailAmountInfo = monitorInfo.SnapshotCacheInfoList.FirstOrDefault(p => p.DataTime >= tailDateTime);

                        if (currentTotalAmountInfo != null && currentTailAmountInfo != null)
                        {
                            var totalDifference = snapshot.TotalAmount - currentTotalAmountInfo.TotalAmount;
                            var tailDifference = snapshot.TotalAmount - currentTailAmountInfo.TotalAmount;

                            // Withdraws when recent volume dominates the longer window. For
                            // example, 600 traded in the tail against 1000 in the total gives 0.6,
                            // which exceeds an AmountRate of 0.5. A zero total difference skips
                            // the test, which avoids dividing by zero.
                            if (totalDifference != 0 && ((double)tailDifference / (double)totalDifference).DoubleGreaterThan(parameter.AmountRate))
                            {
                                monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Withdrawed, "大单撤单");
                                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3} {4})", monitorInfo.StockCode, monitorInfo.StockName, "大单撤单", totalDifference, tailDifference), TORREBEX.Log.HSLogLevel.Info);

                                Withdraw(monitorInfo);
                                return;
                            }
                        }
                    }

                    if (monitorInfo.SnapshotCacheInfoList.Count >= parameter.TickNo)
                    {
                        // Compares against the cached ClosureAmount from TickNo entries back. For
                        // example, with 20 entries and TickNo 5 this reads index 15. A drop from
                        // 1000 to a current buy-one of 300 gives 0.3, which is below a ClosureRate
                        // of 0.5 and withdraws.
                        var offerOneAmount = monitorInfo.SnapshotCacheInfoList[monitorInfo.SnapshotCacheInfoList.Count - parameter.TickNo].ClosureAmount;

                        if (offerOneAmount != 0)
                        {
                            var currentOfferOneAmount = snapshot.BidInfos[0].Amount;

                            if ((currentOfferOneAmount / (double)offerOneAmount).DoubleLessThan(parameter.ClosureRate))
                            {
                                monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Withdrawed, "委一跳撤比");
                                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}，{3} {4})", monitorInfo.StockCode, monitorInfo.StockName, "委一跳撤比", offerOneAmount, currentOfferOneAmount), TORREBEX.Log.HSLogLevel.Info);

                                Withdraw(monitorInfo);
                                return;
                            }
                        }
                    }

                    if (seconds.DoubleGreaterThanEquals(parameter.ClosureCircleTime))
                    {
                        // The current buy-one value is either a lot count or lots × shares per lot
                        // × price, and it is compared with the matching ClosureAmount or
                        // ClosureBalance threshold.
                        var bidAmount = (parameter.ClosureValueType == ClosureValueType.ClosureAmount) ? snapshot.BidInfos[0].Amount : (double)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price);
                        var bidValue = parameter.ClosureValueType == ClosureValueType.ClosureAmount ? parameter.ClosureAmount : parameter.ClosureBalance;

                        if (bidAmount <= bidValue)
                        {
                            var dateTime = snapshot.DataTime.AddSeconds(-parameter.ClosureCircleTime);
                            var query = monitorInfo.SnapshotCacheInfoList.Where(p => p.DataTime >= dateTime);

                            // Withdraws only if every cached snapshot in the last
                            // ClosureCircleTime seconds is at or below ClosureAmount. An empty
                            // window gives 0 == 0, so it also passes.
                            if (query.Count(p => p.ClosureAmount <= parameter.ClosureAmount) == query.Count())
                            {
                                var closureMessage = parameter.ClosureValueType == ClosureValueType.ClosureAmount ? "封急撤委一数" : "封急撤委一额";
                                monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Withdrawed, closureMessage);
                                this.LogPlugin.AddLog(string.Format("[{0}:{1}]({2}）", monitorInfo.StockCode, monitorInfo.StockName, closureMessage), TORREBEX.Log.HSLogLevel.Info);

                                Withdraw(monitorInfo);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查并设置监控股票参数
        /// </summary>
        private void checkParameterWithMonitorInfos()
        {
            // Only records without their own parameter set receive the shared _parameter, so
            // settings configured per stock are kept.
            lock (_monitorInfosLock)
            {
                foreach (var monitorInfo in MonitorInfos)
                    if (monitorInfo.Parameter == null)
                        monitorInfo.SetParameter(_parameter);
            }
        }

        /// <summary>
        /// 检查是否在日内交易日期
        /// </summary>
        private bool IsTradingDate(DateTime dateTime)
        {
            // Time of day becomes an HHmmss integer, for example 09:35:00 becomes 93500. It is
            // compared inclusively with BeginTime and EndTime, which are assumed to use the same
            // encoding.
            var time = int.Parse(dateTime.ToString("HHmmss"));

            return !(time < _parameter.BeginTime || time > _parameter.EndTime);
        }

        /// <summary>
        /// 报价订阅
        /// </summary>
        /// <param name="quoteCode">报价代码</param>
        private void SubscribeSnapshot(QuoteCode quoteCode)
        {
            // Registers this plugin as the receiver of the code's snapshot updates, subscribing
            // with the OfferInfo type.
            QuoteHelper.SubscribeSnapshot(quoteCode, this, SubscribeType.OfferInfo);
        }

        /// <summary>
        /// 取消报价订阅
        /// </summary>
        /// <param name="quoteCode">报价代码</param>
        private void CancelSubscribeSnapshot(QuoteCode quoteCode)
        {
            QuoteHelper.CancelSubscribeSnapshot(quoteCode, this);
        }

        /// <summary>
        /// 保存股票监控信息
        /// </summary>
        private void saveStockMonitorData()
        {
            try
            {
                // The data name includes the fund account, so each account saves its own monitor
                // list.
                var name = string.Format("ChaseLimitUpTwoMonitorInfos_{0}", this.SecuUser.FundAccount);

                lock (_monitorInfosLock)
                    DataHelper.SaveUserToolJsonData(name, MonitorInfos, TypeNameHandling.None, this.SecuUser.InitDate);
            }
            catch (Exception exception)
            {
                // Save failures are logged and not rethrown, so a failed save does not interrupt
                // the caller.
                UcfContext.LogException(exception);
            }
        }

        /// <summary>
        /// 计算两个时间之间的交易秒数（跨越午间休市时扣除休市时长）
        /// </summary>
        /// <param name="first">开始时间</param>
        /// <param name="second">结束时间</param>
        /// <returns>交易秒数</returns>
        private double IsTradingDay(DateTime first, DateTime second)
        {
            // Returns elapsed seconds, minus 5400 when the span crosses the 11:30–13:00 break. For
            // example, 11:20:00 to 13:10:00 is 6600 − 5400 = 1200 seconds. Spans across days and
            // any other breaks are not adjusted.
            var ts = second - first;
            if (first.ToString("HHmmss").CastTo<int>() <= 113000
                && second.ToString("HHmmss").CastTo<int>() >= 130000)
                return ts.TotalSeconds - 90 * 60;
            return ts.TotalSeconds;
        }

        
        #endregion
    }
}
