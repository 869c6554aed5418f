/*
 * Runs an iceberg-style order execution across a set of monitored stocks, placing one small slice
 * at a time. Init builds one monitor item per security detail from the passed setting, subscribes
 * each to snapshot quotes and queues an end-time StopCheck on the shared timer. Each snapshot goes
 * through UpdateSnapshot into Trigger, which checks the time, status and pacing rules, prices a
 * slice of at most OpenAmount*100 shares and hands it to SubmitEntrust. Order replies come back
 * through UpdateResponse and UpdateStockEntrust, are deduplicated in responseDic under
 * defaultGateWayUpdateLock, and UpdateEntrustResponse folds them into the item's remaining amount,
 * average price, MPE and status. OnStart, OnStop, OnCancel and ModifyParam change the item
 * statuses that Trigger reads before placing each slice.
 */
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// Implementing IUpdateResponse lets this monitor register itself as the listener for snapshot
    /// subscriptions in Init and ReSubscribe, and as an entrust subscriber in SubmitEntrust.
    /// </summary>
    public class AlgoIceBergTradeMonitor : AlgoTradeMonitor, IUpdateResponse
    {
        /// <summary>
        /// 冰山交易的参数
        /// </summary>
        public AlgoIcebergSetting TradeSetting { get; set; }

        /// <summary>
        /// Timestamp of the last snapshot that Trigger acted on. It is paired with localCode, and
        /// both are read and written only under defaultGateWayUpdateLock.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime localTime;

        /// <summary>
        /// Stock code of the last snapshot that Trigger acted on. It is compared together with
        /// localTime.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string localCode;

        /// <summary>
        /// One lock guards both the responseDic updates in UpdateStockEntrust and the
        /// duplicate-snapshot check in Trigger, so quote callbacks and reply callbacks serialize on
        /// it. It is created in the constructor, not in Init.
        /// </summary>
        private object defaultGateWayUpdateLock;
        /// <summary>
        /// Keyed by request id. UpdateResponse removes an entry when a reply with that RequestId
        /// arrives and attaches the reply to the entry's first WithdrawInfo.
        /// </summary>
        private ConcurrentDictionary<int, AlgoEntrustInfo> entrustDic;

        /// <summary>
        /// 初始化策略数据
        /// </summary>
        /// <param name="algoSetting"></param>
        /// <param name="details"></param>
        public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {
            // TradeSetings is the base class's AlgorithmSetting and holds the trigger window.
            // TradeSetting is the iceberg-specific setting. Both get the same start and end times
            // below.
            TradeSetings = new AlgorithmSetting();

            // The cast throws InvalidCastException if algoSetting is not an AlgoIcebergSetting.
            // Init has no catch, so the exception reaches the caller.
            TradeSetting = (AlgoIcebergSetting)((AlgoIcebergSetting)algoSetting).Clone();
            // Items are keyed by StockCode. The Add at the end of the loop throws
            // ArgumentException if two details share a StockCode.
            MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
            // Only the hour and minute of the configured times are used, placed on today's date.
            // For example, a StartTime of 09:35:40 on any date becomes today at 09:35:00. Seconds
            // and the original date are dropped.
            TradeSetings.TriggerBeginTime =
                TradeSetting.StartTime = DateTime.Now.Date.AddHours(algoSetting.StartTime.Hour).AddMinutes(algoSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime =
                TradeSetting.EndTime = DateTime.Now.Date.AddHours(algoSetting.EndTime.Hour).AddMinutes(algoSetting.EndTime.Minute);

            foreach (var item in details)
            {
                // A new item starts in Run with RemainAmount equal to the target AimAmount. Its
                // side is B when TransactionStatus is true and S otherwise, and that side decides
                // the direction of every price rule below.
                var item1 = new AlgoPortfolioMonitorItem()
                {
                    ID = ID,
                    AlgorithmicType = AlgorithmicType.AlgoIceBerg,
                    StarteTime = DateTime.Now.Date.AddHours(algoSetting.StartTime.Hour).AddMinutes(algoSetting.StartTime.Minute),
                    EndTime = DateTime.Now.Date.AddHours(algoSetting.EndTime.Hour).AddMinutes(algoSetting.EndTime.Minute),
                    StockCode = item.StockCode,
                    StockMarket = item.MarketCode,
                    StockName = item.StockName,
                    TargetAmount = item.AimAmount,
                    RemainAmount = item.AimAmount,
                    EntrustBS = algoSetting.TransactionStatus ? EntrustBS.B : EntrustBS.S,
                    TradeStatus = AlgoTradeStatus.Run,
                };
                item1.SetCompareObject(algoSetting.CompRef, AlgorithmicType.AlgoIceBerg);

                // The subscription is made before the item is added to MonitorItems. A snapshot
                // that arrives in between fails UpdateSnapshot's ContainsKey check and is dropped.
                QuaberixContext.QuoteAdapter.Subscribe(item.StockCode, item.MarketCode, this, SubscribeType.Snapshot);

                MonitorItems.Add(item1.StockCode, item1);

                //判断有没有超时，如果超时，直接修改状态为已终止，如果没超时，则把当前时间超时的任务添加到定时队列
                if (DateTime.Now >= item1.EndTime)
                {
                    // An item created at or after today's end time goes straight to End, and no
                    // StopCheck is queued for it.
                    item1.TradeStatus = AlgoTradeStatus.End;
                }
                else
                {
                    // item1 is declared inside the loop, so each queued closure captures its own
                    // item rather than the last one.
                    SELLAFENContext.Timer.AddAction(item1.EndTime, new Amib.Threading.Action(() =>
                    {
                        StopCheck(item1);
                    }));
                }
            }
        }

        /// <summary>
        /// 行情重订阅
        /// </summary>
        public void ReSubscribe()
        {
            // Repeats the snapshot subscription for every item already in MonitorItems, using the
            // stored code and market and this monitor as the listener.
            foreach (var item in MonitorItems)
            {
                QuaberixContext.QuoteAdapter.Subscribe(item.Value.StockCode, item.Value.StockMarket, this, SubscribeType.Snapshot);
            }
        }

        /// <summary>
        /// 时间结束的时候，判断一下当前任务的状态
        /// </summary>
        /// <param name="item"></param>
        public void StopCheck(AlgoPortfolioMonitorItem item)
        {
            // The item is ended only when the check runs strictly after EndTime. A check that runs
            // at or before EndTime re-queues itself for EndTime. This also covers an EndTime that
            // OnStart has since pushed later: the old timer fires early and moves to the new time.
            if (DateTime.Now > item.EndTime)
            {
                // Complete and End are terminal states. Only the other states, such as Run or
                // Pause, are turned into End here.
                if (item.TradeStatus != AlgoTradeStatus.Complete && item.TradeStatus != AlgoTradeStatus.End)
                {
                    item.TradeStatus = AlgoTradeStatus.End;
                }
            }
            else
            {
                SELLAFENContext.Timer.AddAction(item.EndTime, new Amib.Threading.Action(() =>
                {
                    StopCheck(item);
                }));
            }
        }

        /// <summary>
        /// 获取报价
        /// </summary>
        /// <param name="item"></param>
        /// <param name="limitPrice"></param>
        /// <returns></returns>
        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            var shot = QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket);
            // Asks for the counter price on the item's side with a zero offset. The result may be
            // null, and a null result goes through the checks below unchanged.
            double? result = ArbitrageHelper.GetEntrustPrice(shot, item.EntrustBS, CommissionType.CounterPrice, 0);        //获取交易的最优委托价格

            // Clamps the counter price into the band between DownPrice and UpPrice. A comparison
            // with null is false, so a null result passes through unclamped.
            if (result > (double)shot.UpPrice)
            {
                result = (double)shot.UpPrice;
            }
            else if (result < (double)shot.DownPrice)
            {
                result = (double)shot.DownPrice;
            }

            // The limit is computed from a fresh snapshot fetched again, with the relative-limit
            // fields of TradeSetting.
            limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket), TradeSetting.RelativeLimitPrice, TradeSetting.LimitForm, TradeSetting.LimitAmount, TradeSetting.LimitPrice, item);

            // With RelativeLimitPriceType.NoLimit, GetLimitPrice returns null, and the clamped
            // counter price is used as it is.
            if (limitPrice == null)
            {
                return result;
            }
            else
            {

                // On the B side the counter price must not be above the limit, and on the S side
                // it must not be below it. Otherwise the result becomes null, and Trigger then
                // logs a warning and skips the slice. For example, with B, a limit of 10.05 and a
                // counter price of 10.08, the result is null. With a counter price of 10.02, the
                // result is 10.02.
                if (item.EntrustBS == EntrustBS.B)
                {
                    result = limitPrice >= result ? result : null;
                }
                else
                {
                    result = limitPrice <= result ? result : null;
                }
                return result;
            }
        }

        /// <summary>
        /// 计算限价
        /// </summary>
        protected double? GetLimitPrice(QUABERIX.Common.Models.QuoteSnapshot shot, RelativeLimitPriceType RelativeLimitPrice, LimitFormType LimitForm, double LimitAmount, double limitPrice, AlgoPortfolioMonitorItem item)
        {
            // Chooses the reference price from the snapshot or the fixed limit, then moves it by
            // an offset toward the side's aggressive direction, and clamps it into the daily band.
            double price1 = 0;
            switch (RelativeLimitPrice)
            {
                // NoLimit returns before any offset is applied, and GetEntrustPrice treats this
                // null as "no limit".
                case RelativeLimitPriceType.NoLimit:
                    return null;
                case RelativeLimitPriceType.AvgPrice:
                    price1 = (double)shot.AvgPrice;
                    break;
                case RelativeLimitPriceType.OpenPrice:
                    price1 = (double)shot.OpenPrice;
                    break;
                case RelativeLimitPriceType.PreClosePrice:
                    price1 = (double)shot.PreClose;
                    break;
                case RelativeLimitPriceType.OnePrice:
                    // OnePrice uses the fixed limitPrice argument, which GetEntrustPrice fills
                    // from TradeSetting.LimitPrice.
                    price1 = limitPrice;
                    break;
                default:
                    // Any other enum value throws here. GetEntrustPrice does not catch it, so the
                    // exception ends in Trigger's outer catch and is logged there.
                    throw new Exception("错误的限价条件");
            }
            // In Price form the offset is LimitAmount steps of GetMinOffset; otherwise it is
            // LimitAmount percent of the reference. For example, a reference of 10.00 in Price
            // form with LimitAmount 3 and a step of 0.01 gives 0.03. In ratio form, LimitAmount 2
            // gives 0.20.
            double offset = LimitForm == LimitFormType.Price ? LimitAmount * ArbitrageHelper.GetMinOffset(shot) : price1 * LimitAmount / 100.0;
            if (item.EntrustBS == EntrustBS.B)
            {
                // On the B side the offset raises the limit. A zero reference price gives UpPrice
                // instead, so no cap applies. For example, 10.00 + 0.20 = 10.20, which stays as it
                // is when UpPrice is 11.00.
                price1 = price1 == 0 ? 0 : price1 + offset;
                price1 = (price1 == 0 || price1 > (double)shot.UpPrice) ? (double)shot.UpPrice : price1;
            }
            else
            {
                // On the S side the offset lowers the limit. A zero reference price falls to
                // DownPrice, so no floor applies.
                price1 = price1 == 0 ? 0 : price1 - offset;
                price1 = (price1 == 0 || price1 < (double)shot.DownPrice) ? (double)shot.DownPrice : price1;
            }

            // This final clamp can still change the price after the side-specific step. For
            // example, a B price can still fall below DownPrice when a negative offset is used.
            if (price1 > (double)shot.UpPrice)
            {
                return (double)shot.UpPrice;
            }
            else if (price1 < (double)shot.DownPrice)
            {
                return (double)shot.DownPrice;
            }
            else
            {
                return price1;
            }
        }

        /// <summary>
        /// 快照的实时更新
        /// </summary>
        /// <param name="snapshot"></param>
        public override void UpdateSnapshot(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {

            // A snapshot for a code that is not monitored is ignored entirely.
            if (!MonitorItems.ContainsKey(snapshot.ProdCode))
                return;

            // Every monitored item receives the same snapshot, and StartOrEndTimeSpan(true) is
            // called on each item's compare object, not only on the item whose code matches.
            foreach (var item in MonitorItems.Values)
            {
                item.CompareObject.StartOrEndTimeSpan(true);
                item.UpdateSnapshot(snapshot);
            }

            // lock(this) runs one Trigger at a time. This keeps the LastEntrustTime pacing check
            // and the slice submission from overlapping between concurrent quote callbacks.
            lock (this)
            {
                Trigger(snapshot);
            }
        }

        /// <summary>
        /// 用户返回实时更新
        /// </summary>
        /// <param name="response"></param>
        public override void UpdateStockEntrust(StockEntrustQueryResponse response)
        {
            // Any failure is logged and swallowed, so one bad reply does not stop later replies
            // from being handled.
            try
            {
                StockEntrustQueryResponse oldResponse = null;
                // The stored copy and the key both come from the clone. Replies with the same
                // GetEntrustKey share one slot in responseDic.
                StockEntrustQueryResponse newResponse = response.Clone();
                string key = newResponse.GetEntrustKey();

                lock (defaultGateWayUpdateLock)
                {
                    // A known key is replaced only when CanResponseReplace allows it, and then
                    // oldResponse holds the previous stored reply. When replacement is refused,
                    // oldResponse stays null, but newResponse is still passed on.
                    if (responseDic.ContainsKey(key))
                    {
                        if (ArbitrageHelper.CanResponseReplace(responseDic[key], response))
                        {
                            oldResponse = responseDic[key];
                            responseDic[key] = newResponse;
                        }
                    }
                    else
                    {
                        responseDic[key] = newResponse;
                    }
                }
                // Runs outside the lock, so processing of the reply does not hold up other reply
                // or quote threads.
                UpdateEntrustResponse(oldResponse, newResponse);
            }
            catch (Exception e)
            {
                SELLAFENUserContext.Logger.LogError("UpdateStockEntrust出错" + e.ToString());
            }
        }

        /// <summary>
        /// Applies one entrust reply to the monitored item's totals and status, and to the child
        /// slice that carries the reply's BatchNo.
        /// </summary>
        protected override void UpdateEntrustResponse(StockEntrustQueryResponse before, StockEntrustQueryResponse after)
        {
            // For a reply that IsStockOnTrading reports as no longer trading, the reply is skipped
            // when its status equals the previous stored status. This avoids counting a repeated
            // final reply twice. Replies that are still trading are always processed.
            if (!ArbitrageHelper.IsStockOnTrading(after))
            {
                
                if (before != null && before.EntrustStatus == after.EntrustStatus)
                {
                    return;
                }

            }

            // The dictionary indexer throws KeyNotFoundException for an unknown code. The callers
            // in this class catch and log that exception.
            var tempMonitorItem = MonitorItems[after.StockCode];

            if (tempMonitorItem == null)
            {
                return;
            }

            // A declined order sets NeedStop and returns its amount to the item. For example, when
            // a 500-share slice is declined, the open amount drops by 500 and RemainAmount rises
            // by 500.
            if (after.EntrustStatus == EntrustStatus.Declined)
            {
                TradeSetings.NeedStop = true;
                tempMonitorItem.OrderManger.AddEntrsut(-after.EntrustAmount);
                tempMonitorItem.RemainAmount += after.EntrustAmount;
                log.AddLog(string.Format("冰山交易{0}", after.CancelInfo), HSLogLevel.Fail);
            }
            else
            {
                // Finds the most recent child slice whose Responses contain this BatchNo. A reply
                // that matches no child, including one that arrives before SubmitEntrust has added
                // the child, is ignored.
                var algoEntrustInfo = tempMonitorItem.EntrusDetail.LastOrDefault(e => e.Responses.ContainsKey(after.BatchNo));
                if (algoEntrustInfo == null)
                {
                    return;
                }

                tempMonitorItem.OrderManger.UpdateResponse(after);

                // The remaining amount is the target minus the shares still open minus the shares
                // filled. For example, a target of 10000 with 500 open and 3000 filled leaves
                // 6500.
                tempMonitorItem.RemainAmount = tempMonitorItem.TargetAmount - tempMonitorItem.OrderManger.EntrustAmount - tempMonitorItem.OrderManger.BusinessAmount;

                // The average fill price is the filled balance divided by the filled amount. It is
                // 0 when nothing has filled, which avoids a division by zero.
                tempMonitorItem.AvgBusinessPrice = tempMonitorItem.OrderManger.BusinessAmount == 0 ? 0 : tempMonitorItem.OrderManger.BusinessBalance / tempMonitorItem.OrderManger.BusinessAmount;

                // MPE is the price gap measured in parts per 10000 of ComparePrice, positive when
                // the fills are better than the comparison price for the side. For example, B with
                // a comparison of 10.00 and an average of 9.98 gives 0.02*10000/10.00 = 20. S with
                // an average of 10.03 gives 30.
                if (tempMonitorItem.CompareObject.ComparePrice.HasValue && tempMonitorItem.AvgBusinessPrice != 0)
                {
                    tempMonitorItem.MPE = (tempMonitorItem.EntrustBS == EntrustBS.B ?
                       tempMonitorItem.CompareObject.ComparePrice.Value - tempMonitorItem.AvgBusinessPrice :
                       -tempMonitorItem.CompareObject.ComparePrice.Value + tempMonitorItem.AvgBusinessPrice) * 10000;
                    tempMonitorItem.MPE = tempMonitorItem.MPE / tempMonitorItem.CompareObject.ComparePrice.Value;
                }
                else
                {
                    tempMonitorItem.MPE = 0;
                }
                // FinishedPercent is a fraction from 0 to 1, not a percent. For example, 3000
                // filled of 10000 gives 0.3. A zero TargetAmount gives NaN or Infinity from the
                // double division.
                tempMonitorItem.FinishedPercent = Convert.ToDouble(tempMonitorItem.OrderManger.BusinessAmount) / Convert.ToDouble(tempMonitorItem.TargetAmount);
                // The item becomes Complete only when nothing remains, nothing is open, and the
                // fills have reached the target.
                if (tempMonitorItem.RemainAmount == 0
                    && tempMonitorItem.OrderManger.EntrustAmount == 0)
                {
                    if (tempMonitorItem.TargetAmount <= tempMonitorItem.OrderManger.BusinessAmount)
                    {
                        tempMonitorItem.TradeStatus = AlgoTradeStatus.Complete;
                    }
                }

                // The child slice applies the same reply to its own OrderManger. It becomes
                // Complete when nothing is open and its fills have reached PlanAmount.
                algoEntrustInfo.OrderManger.UpdateResponse(after);
                if (algoEntrustInfo.OrderManger.EntrustAmount == 0)
                {
                    if (algoEntrustInfo.PlanAmount <= algoEntrustInfo.OrderManger.BusinessAmount)
                    {
                        algoEntrustInfo.Status = AlgoTradeStatus.Complete;
                    }
                }
                // A Part or Cancel status marks the child End, and this overrides a Complete set
                // just above.
                if (after.EntrustStatus == EntrustStatus.Part || after.EntrustStatus == EntrustStatus.Cancel)
                {
                    algoEntrustInfo.Status = AlgoTradeStatus.End;
                }

            }
        }

        /// <summary>
        /// Any error on a single slice ends both that slice and its whole monitored item, so
        /// Trigger places no further slices for that stock.
        /// </summary>
        public override void UpdateError(StockErrorResponse error, AlgoEntrustInfo info)
        {
            try
            {
                //更新错误
                var tempMonitorItem = MonitorItems[info.StockCode];
                // Writes the failure to the strategy log and to the user logger. An unknown code
                // throws at the lookup above, so neither message is written and only the exception
                // text is logged.
                log.AddLog(string.Format("{0}冰山交易失败，失败信息：{1}，id={2}.", info.StockCode, error.ErrorInfo, info.GroupID), HSLogLevel.Error);
                SELLAFENUserContext.Logger.LogInfo(string.Format("冰山交易失败,原因：requestID={0},ErrorNo={1},failMsg={2},requestType={3}", error.RequestId, error.ErrorNo, error.ErrorInfo, error.RequestType), null);
                if (tempMonitorItem != null)
                {
                    info.Status = AlgoTradeStatus.End;
                    tempMonitorItem.TradeStatus = AlgoTradeStatus.End;
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogInfo(ex.ToString(), null);
            }
        }

        /// <summary>
        /// Only the amount is passed to the base, so any per-item adjustment the base could make
        /// with monitorItem is not used.
        /// </summary>
        protected override int GetEntrustAmount(int amount, AlgoPortfolioMonitorItem monitorItem = null)
        {
            amount = base.GetEntrustAmount(amount);
            return amount;
        }

        #region MVVM命令
        /// <summary>
        /// 开始执行策略
        /// </summary>
        public override void OnStart(int? PortfolioID = null)
        {
            // PortfolioID is ignored. Every item that is neither Complete nor End is set back to
            // Run and gets a fresh StopCheck. Its unfinished child slices are closed, and its end
            // time may be extended.
            try
            {
                foreach (var item in MonitorItems.Values)
                {
                    var temp = item;
                    if (temp == null)
                    {
                        continue;
                    }

                    if (temp.TradeStatus == AlgoTradeStatus.Complete ||
                            temp.TradeStatus == AlgoTradeStatus.End)
                    {
                        continue;
                    }
                    var config = TradeSetting;

                    // A missing setting stops the whole loop, so the remaining items are not
                    // restarted.
                    if (config == null)
                    {
                        break;
                    }
                    if (temp.TradeStatus != AlgoTradeStatus.Run)
                        temp.TradeStatus = AlgoTradeStatus.Run;

                    // A new StopCheck is queued on every start. Earlier queued checks still fire,
                    // which causes no harm because StopCheck only ends an item after EndTime or
                    // re-queues itself.
                    SELLAFENContext.Timer.AddAction(temp.EndTime, new Amib.Threading.Action(() =>
                    {
                        StopCheck(temp);
                    }));

                    #region 重启
                    // Child slices left in Run or Pause are marked End, so the next slice after a
                    // restart is priced fresh. Their orders are not touched here.
                    foreach (var entrustInfo in temp.EntrusDetail)
                    {
                        if (entrustInfo.Status == AlgoTradeStatus.Run ||
                            entrustInfo.Status == AlgoTradeStatus.Pause)
                            entrustInfo.Status = AlgoTradeStatus.End;
                    }
                    //如果重启后处理方式为继续交易
                    if (config.ProcessAfterRestart == ProcessType.Continue)
                    {
                        // Continue mode pushes EndTime later by the trading seconds that
                        // SuspendTime.GetSeconds returns for the current time. Because config is
                        // shared by all items, TradeSetting.EndTime ends up as the last restarted
                        // item's new end time, and Trigger's end check uses that value.
                        temp.EndTime = temp.EndTime.AddTradeSeconds(config.SuspendTime.GetSeconds(DateTime.Now));
                        config.EndTime = temp.EndTime;
                    }
                    #endregion
                    continue;
                }

            }
            catch (Exception e)
            {
                log.AddLog(e.ToString(), HSLogLevel.Fail);
            }
        }

        /// <summary>
        /// 暂停冰山交易
        /// </summary>
        public override void OnStop(int? PortfolioID = null)
        {
            try
            {
                // Without a PortfolioID, every item that is neither Complete nor End is paused.
                // SuspendTime is not recorded on this path.
                if (PortfolioID == null)
                {
                    foreach (var item in MonitorItems.Values)
                    {
                        if (item.TradeStatus != AlgoTradeStatus.Complete &&
                                item.TradeStatus != AlgoTradeStatus.End)
                        {
                            item.TradeStatus = AlgoTradeStatus.Pause;
                        }
                    }
                    return;
                }

                // With a PortfolioID, its value is never compared. Every branch ends in break, so
                // at most the first non-null item is examined.
                foreach (var item in MonitorItems.Values)
                {
                    var tempMonitorItem = item;
                    if (tempMonitorItem == null)
                    {
                        continue;
                    }

                    if (tempMonitorItem.TradeStatus == AlgoTradeStatus.Complete)
                    {
                        break;
                    }

                    var config = TradeSetting;
                    if (config == null)
                    {
                        break;
                    }

                    if (tempMonitorItem.TradeStatus == AlgoTradeStatus.Run)
                    {
                        tempMonitorItem.TradeStatus = AlgoTradeStatus.Pause;
                        // SuspendTime is recorded only here, and OnStart's Continue mode reads it
                        // to extend the end time.
                        config.SuspendTime = DateTime.Now;
                    }
                    break;
                }
            }
            catch (Exception e)
            {
                log.AddLog(e.ToString(), HSLogLevel.Fail);
            }
        }

        /// <summary>
        /// 取消冰山交易
        /// </summary>
        public override void OnCancel(int? templateID = null)
        {
            // Cancelling sets NeedStop on the shared setting and moves every item that is not
            // Complete to End. Trigger then stops placing slices for those items.
            try
            {
                foreach (var item in MonitorItems)
                {
                    var val = item.Value;

                    if (val == null)
                    {
                        continue;
                    }

                    var config = TradeSetting;

                    if (config == null)
                    {
                        // Unlike OnStart, a missing setting skips only the current item, and the
                        // loop goes on.
                        continue;
                    }
                    config.NeedStop = true;
                    if (val.TradeStatus != AlgoTradeStatus.Complete)
                        val.TradeStatus = AlgoTradeStatus.End;

                    try
                    {
                        if (val.EntrusDetail.Count > 0)
                        {
                            var info = val.EntrusDetail.Last().Responses.Values.FirstOrDefault();
                            if (info == null)
                                continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        SELLAFENUserContext.Logger.LogError(ex.ToString());
                    }
                    continue;
                }
            }
            catch (Exception e)
            {
                log.AddLog(e.ToString(), HSLogLevel.Fail);
            }
        }



        /// <summary>
        /// 修改策略参数，重设置几个交易时间
        /// </summary>
        /// <param name="algoSetting"></param>
        /// <param name="stockcode"></param>
        /// <param name="tradeMonitor"></param>
        public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {
            // The base runs first, then TradeSetting is replaced by a clone of the new setting.
            // Only the item for stockcode receives the new times.
            base.ModifyParam(algoSetting, stockcode, tradeMonitor);
            TradeSetting = (AlgoIcebergSetting)((AlgoIcebergSetting)algoSetting).Clone();
            // The indexer throws KeyNotFoundException for an unknown stockcode, and this method
            // has no catch.
            var temp = MonitorItems[stockcode];
            if (temp != null)
            {
                // Uses the same rule as Init: the hour and minute are placed on today's date. The
                // shared TradeSetting times change for every item, but the TradeSetings trigger
                // window is left as it was.
                temp.StarteTime = TradeSetting.StartTime =
                    DateTime.Now.Date.AddHours(algoSetting.StartTime.Hour).AddMinutes(algoSetting.StartTime.Minute);

                temp.EndTime = TradeSetting.EndTime =
                    DateTime.Now.Date.AddHours(algoSetting.EndTime.Hour).AddMinutes(algoSetting.EndTime.Minute);

                // The modified item is paused, so Trigger skips it until OnStart sets it back to
                // Run.
                temp.TradeStatus = AlgoTradeStatus.Pause;
            }
        }


        #endregion

        #region 私有方法
        /// <summary>
        /// Creates the lock and dictionary that Trigger, UpdateStockEntrust and UpdateResponse rely
        /// on. Init does not recreate them.
        /// </summary>
        public AlgoIceBergTradeMonitor()
        {
            defaultGateWayUpdateLock = new object();
            entrustDic = new ConcurrentDictionary<int, AlgoEntrustInfo>();
        }

        /// <summary>
        /// 报价变化时
        /// </summary>
        /// <param name="a"></param>
        private void Trigger(QUABERIX.Common.Models.QuoteSnapshot a)
        {
            // Gate order for placing a slice: duplicate snapshot, paused or finished item, trading
            // hours, the setting's start and end time, the pacing interval, and the remaining
            // amount. Only after all of these pass is a price computed and a slice submitted.
            try
            {
                //判断最优报价的盘口信息是否发生变化，如果发生变化，进行下一步
                lock (defaultGateWayUpdateLock)
                {
                    // Snapshots are deduplicated by DataTime and stock code, under the shared
                    // lock. A snapshot with the same timestamp and code as the last one is ignored.
                    if (localTime == a.DataTime && localCode == a.ProdCode)
                    {
                        // Only the last acted-on snapshot is remembered. A sequence of codes A, B,
                        // A with the same DataTime is therefore processed three times.
                        return;
                    }
                    localTime = a.DataTime;
                    localCode = a.ProdCode;
                }
                //如果状态正常进行下单操作
                var tempMonitorItem = MonitorItems[a.ProdCode];
                // A paused item keeps its state and is skipped until OnStart or ModifyParam
                // changes it.
                if (tempMonitorItem.TradeStatus == AlgoTradeStatus.Pause)
                {
                    return;
                }

                // Every path through this block returns, so an item that is Complete or End never
                // places another slice.
                if (tempMonitorItem.TradeStatus == AlgoTradeStatus.Complete || tempMonitorItem.TradeStatus == AlgoTradeStatus.End)
                {
                    try
                    {
                        if (tempMonitorItem.EntrusDetail.Count > 0)
                        {

                            var info = tempMonitorItem.EntrusDetail.Last().Responses.Values.FirstOrDefault();
                            if (info == null)
                                return;

                            StockEntrustQueryResponse rs = (StockEntrustQueryResponse)info.LastResponse;
                            if (ArbitrageHelper.IsStockOnTrading(rs) == false)
                                return;

                        }
                    }
                    catch (Exception ex)
                    {
                        SELLAFENUserContext.Logger.LogError(ex.ToString());
                    }
                    return;
                }
                // Outside the trading time that Utility.IsTradeTime reports, nothing is done.
                var isTradeTime = Utility.IsTradeTime(DateTime.Now);
                if (isTradeTime != true)
                {
                    return;
                }

                var entrust = TradeSetting;
                if (entrust == null)
                {
                    return;
                }

                // Before the setting's start time, the snapshot is ignored.
                if (entrust.StartTime > DateTime.Now)
                {
                    return;
                }

                // Once the configured end time has passed, the item is marked End.
                if (entrust.EndTime < DateTime.Now)
                {
                    // Only the item for this snapshot is ended here. Other items end on their own
                    // snapshots or through StopCheck.
                    tempMonitorItem.TradeStatus = AlgoTradeStatus.End;
                    return;
                }
                // The item is still in its pacing interval from the previous attempt.
                if (tempMonitorItem.LastEntrustTime > DateTime.Now)
                    return;
                // The next allowed time is set before the remaining amount and price are checked,
                // so a failed attempt also uses up the interval. For example, a
                // ContinuousCommissionTime of 30 means 30 trading seconds, as AddTradeSeconds
                // counts them, until the next attempt.
                tempMonitorItem.LastEntrustTime = DateTime.Now.AddTradeSeconds(entrust.ContinuousCommissionTime);

                if (tempMonitorItem.RemainAmount > 0)
                {
                    //达到委托条件,进行委托操作
                    //计算一笔冰山交易需要的股票数量

                    //获取交易的最优委托价格
                    double? limitPrice = 0;
                    double? bestPrice = GetEntrustPrice(tempMonitorItem, out limitPrice);
                    if (bestPrice == null)
                    {
                        SELLAFENUserContext.Logger.LogWarn("获取委托价格失败，无法继续");
                        return;
                    }
                    // OpenAmount is counted in hundreds of shares and is capped by the remaining
                    // amount. For example, OpenAmount 5 gives 500 shares, but only 300 when 300
                    // remain.
                    int amount1 = entrust.OpenAmount * 100;        //记录一笔交易的数量
                    //如果股票总量小于一笔交易的数量，则设置一笔交易的数量为股票总数
                    if (amount1 > tempMonitorItem.RemainAmount)
                        amount1 = tempMonitorItem.RemainAmount;
                    // StepAmount is what SubmitEntrust reads as the slice size.
                    tempMonitorItem.StepAmount = amount1;
                    AlgoEntrustInfo algoEntrustInfo = null;

                    var withdraws = tempMonitorItem.EntrusDetail;

                    if (withdraws != null && withdraws.Count > 0)
                    {
                        algoEntrustInfo = withdraws.LastOrDefault();
                    }

                    // If the last child slice exists and its latest reply is still trading, the
                    // new slice follows the stricter rule in this block.
                    if (algoEntrustInfo != null && algoEntrustInfo.Responses != null && algoEntrustInfo.Responses.Count > 0)
                    {
                        WithdrawInfo tempWithdraw = algoEntrustInfo.Responses.LastOrDefault().Value;

                        QueryResponse queryResponse = tempWithdraw.LastResponse;

                        if (ArbitrageHelper.IsStockOnTrading((StockEntrustQueryResponse)queryResponse))
                        {

                            // A zero counter price cancels this attempt.
                            if (bestPrice.Value == 0)
                            {
                                return;
                            }

                            double price1 = GetLimitPriceOrDownPriceOrUpPrice(tempMonitorItem);

                            var status = false;
                            if (tempMonitorItem.EntrustBS == EntrustBS.B)
                            {
                                // A slice is sent only when the target price is beyond the counter
                                // price, so the counter price is used. For example, B with a
                                // counter of 10.00 and a target of 10.05 sends at 10.00, while a
                                // target of 9.95 sends nothing. S with a counter of 10.00 and a
                                // target of 9.95 sends at 10.00.
                                status = !(price1 > bestPrice.Value);
                                bestPrice = Math.Min(bestPrice.Value, price1);
                            }
                            else
                            {
                                status = !(price1 < bestPrice.Value);
                                bestPrice = Math.Max(bestPrice.Value, price1);
                            }

                            if (!status)
                            {
                                // The snapshot must also pass CanEntrust under the common
                                // LimitHandleMode for this side.
                                if (!ArbitrageHelper.CanEntrust(ComonSetting.LimitHandleMode, tempMonitorItem.EntrustBS, a))
                                {
                                    return;
                                }
                                SubmitEntrust(tempMonitorItem, bestPrice, limitPrice, entrust);

                            }

                            // Whether or not a slice was sent, this path does not fall through to
                            // the general submission below.
                            return;
                        }

                    }

                    // This path applies when there is no earlier slice or the last one has stopped
                    // trading. The price is capped by the target: B takes the lower and S takes
                    // the higher. For example, B with a counter of 10.00 and a target of 9.90
                    // sends at 9.90.
                    if (!ArbitrageHelper.CanEntrust(ComonSetting.LimitHandleMode, tempMonitorItem.EntrustBS, a))
                    {
                        return;
                    }

                    var abc = GetLimitPriceOrDownPriceOrUpPrice(tempMonitorItem);


                    if (tempMonitorItem.EntrustBS == EntrustBS.B)
                    {
                        bestPrice = Math.Min(bestPrice.Value, abc);
                    }
                    else
                    {
                        bestPrice = Math.Max(bestPrice.Value, abc);
                    }

                    SubmitEntrust(tempMonitorItem, bestPrice, limitPrice, entrust);


                }
            }
            catch (Exception e)
            {
                // Catches everything raised above, including lookup failures and an invalid
                // relative-limit setting, and logs it to the strategy log.
                log.AddLog(e.ToString(), HSLogLevel.Fail);
            }
        }

        /// <summary>
        /// 计算目标价格，并限制在涨跌停价之内
        /// </summary>
        /// <param name="a"></param>
        private double GetLimitPriceOrDownPriceOrUpPrice(AlgoPortfolioMonitorItem a)
        {
            // ByPrice uses PurposePrice directly, with 0 when it is null. Other choices start from
            // the open or previous close and apply the offset and the PurposePrice cap. Every path
            // ends with a clamp into the daily band.
            AlgoIcebergSetting ice = TradeSetting;
            var purposePriceRefValue = 0.0;

            var shot = QuoteHelper.GetSnapshot(a.StockCode, a.StockMarket);


            if (ice.RelativeAim == RelativeAimType.ByPrice)
            {
                purposePriceRefValue = ice.PurposePrice.GetValueOrDefault();
            }
            else
            {
                purposePriceRefValue = ice.RelativeAim == RelativeAimType.OpenPrice ? (double)shot.OpenPrice : (double)shot.PreClose;
                //偏移数量

                switch (TradeSetting.Unit)
                {
                    case LimitFormType.Price:
                        {
                            // In Price unit, OffsetAmount is scaled by 0.01. B adds the result and
                            // S subtracts it. For example, an OffsetAmount of 5 from 10.00 gives
                            // 10.05 for B and 9.95 for S.
                            purposePriceRefValue = a.EntrustBS == EntrustBS.B ? purposePriceRefValue + (double)ice.OffsetAmount * 0.01 : purposePriceRefValue - (double)ice.OffsetAmount * 0.01;
                        }
                        break;
                    case LimitFormType.Ratio:
                        {
                            // In Ratio unit, OffsetAmount is a percent, and the result is rounded
                            // to two decimals away from zero. For example, 9.99 with an
                            // OffsetAmount of 1.5 for B gives 10.13985, which rounds to 10.14.
                            purposePriceRefValue = a.EntrustBS == EntrustBS.B ? purposePriceRefValue * (1 + (double)ice.OffsetAmount / 100) : purposePriceRefValue * (1 - (double)ice.OffsetAmount / 100);
                            purposePriceRefValue = Math.Round(purposePriceRefValue, 2, MidpointRounding.AwayFromZero);
                        }
                        break;
                    // Any other unit leaves the reference price without an offset.
                    default:
                        break;
                }

                // A positive PurposePrice caps the result: B takes the lower of the two prices and
                // S takes the higher. For example, B with 10.15 and a PurposePrice of 10.10 gives
                // 10.10. A null PurposePrice fails the comparison and skips the cap.
                if (ice.PurposePrice > 0)
                {
                    purposePriceRefValue = a.EntrustBS == EntrustBS.B && purposePriceRefValue >= ice.PurposePrice ? ice.PurposePrice.GetValueOrDefault() :
                        a.EntrustBS == EntrustBS.B && purposePriceRefValue < ice.PurposePrice ? purposePriceRefValue :
                        a.EntrustBS == EntrustBS.S && purposePriceRefValue >= ice.PurposePrice ? purposePriceRefValue :
                        a.EntrustBS == EntrustBS.S && purposePriceRefValue < ice.PurposePrice ? ice.PurposePrice.GetValueOrDefault()
                        : purposePriceRefValue;
                }
            }
            //限价
            if (purposePriceRefValue > (double)shot.UpPrice)
            {
                // On the ByPrice path this clamp is the only bound. A null PurposePrice therefore
                // gives 0, which turns into DownPrice when DownPrice is above zero.
                return (double)shot.UpPrice;
            }
            else if (purposePriceRefValue < (double)shot.DownPrice)
            {
                return (double)shot.DownPrice;
            }
            else
            {
                return purposePriceRefValue;
            }
        }

        /// <summary>
        /// 新建一笔交易的记录
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        private AlgoEntrustInfo CreateInfo(AlgoPortfolioMonitorItem a, StockEntrustRequest strr)
        {
            // Builds the child slice record from the request: the planned amount and price, Run
            // status, and an empty Responses map. The planned amount is counted as open on the
            // child's own OrderManger. On failure it logs and returns null.
            try
            {
                AlgoEntrustInfo info = new AlgoEntrustInfo()
                {
                    StockCode = a.StockCode,
                    AlgorithmicType = a.AlgorithmicType,
                    OrderManger = { BusinessAmount = 0 },
                    EntrustBS = a.EntrustBS,
                    EntrustTime = DateTime.Now,
                    PlanAmount = strr.EntrustAmount,//计划委托数量
                    StockName = a.StockName,
                    OrderPrice = strr.EntrustPrice,
                    GroupID = a.ID,
                    Martket = a.StockMarket,
                    Status = AlgoTradeStatus.Run,
                    Responses = new ConcurrentDictionary<int, WithdrawInfo>(),
                };
                // This mirrors the reservation that SubmitEntrust makes on the item's OrderManger,
                // so the item and the child track the same open amount.
                info.OrderManger.AddEntrsut(strr.EntrustAmount);
                return info;
            }
            catch (Exception ex)
            {
                log.AddLog("UpdateStockEntrust出错" + ex.ToString(), HSLogLevel.Fail);
            }

            return null;
        }

        /// <summary>
        /// 提交委托
        /// </summary>
        /// <param name="a">监控项</param>
        /// <param name="bestPrice">委托价格</param>
        /// <param name="limitPrice">限价</param>
        /// <param name="entrust">冰山设置项</param>
        private void SubmitEntrust(AlgoPortfolioMonitorItem a, double? bestPrice, double? limitPrice,
            AlgoIcebergSetting entrust)
        {
            TotalWithdraw();


            StockEntrustRequest request = new StockEntrustRequest();
            // A null price returns before any amount is reserved.
            if (bestPrice == null)
                return;
            request.EntrustPrice = bestPrice.Value;

            // A null limit is sent as 0.
            request.LimitPrice = limitPrice ?? 0; 
            // BatchNo becomes the key of the child's Responses and the WithdrawInfo Key, and
            // UpdateEntrustResponse matches replies back to the slice by this value.
            request.BatchNo = SELLAFENContext.EntrustData.GetBatchNo(83, 9);
            request.EntrustBS = a.EntrustBS;
            request.ExchangeType = a.StockMarket;
            request.StockCode = a.StockCode;
            var canCount = GetEntrustAmount(a.StepAmount);
            request.EntrustAmount = canCount;
            request.ModelID = "IceBerg";

            //以数量为依据就以数量为主
            a.OrderManger.AddEntrsut(canCount);
            // The amount has already been reserved on the item's OrderManger, so the open amount
            // grows at once and the next RemainAmount calculation counts it. A zero amount
            // reserves nothing and sends no order.
            if (canCount == 0)
                return;

            SELLAFENContext.EntrustData.StockEntrustAsyc(request
                , new TriggerInfos(account) { ModelId = "IceBerg", StrategyID = ID, TriggerInfo = "0" }
                , true, (e) =>
               {
                   // On success, the child record and its withdraw registration are created, and
                   // this monitor subscribes to replies under the stock code joined with
                   // EntrustNo.
                   if (!e.HasError)
                   {
                       AlgoEntrustInfo algoEntrustInfo = CreateInfo(a, request);
                       AddWithdrawInfo(request, e, false, algoEntrustInfo);

                       SELLAFENContext.EntrustData.AddSubscriber(e.StockCode + e.EntrustNo, this);

                       // Dispatcher.Invoke runs the add on the application's UI thread and waits
                       // for it. Until it finishes, replies for this slice find no child and are
                       // ignored.
                       Application.Current.Dispatcher.Invoke(new Action(() =>
                        {

                            a.EntrusDetail.Add(algoEntrustInfo);
                        }));
                       SELLAFENUserContext.Logger.LogDebug(string.Format("冰山交易生成子任务,id={0},代码={1}，名称={2}，数量={3}", a.ID, a.StockCode, a.StockName, a.StepAmount), null);
                   }
                   else
                   {
                       // On failure, the reserved amount is released and every unfinished item is
                       // paused through OnStop with no PortfolioID.
                       a.OrderManger.AddEntrsut(-canCount);
                       OnStop();
                       this.log.AddLog(string.Format("id={0}冰山交易报价失败,代码={1}，失败信息：{2}.", this.ID, e.StockCode, e.ErrorInfo), HSLogLevel.Error);
                   }
               });

        }

        /// <summary>
        /// 登记委托的撤单信息
        /// </summary>
        /// <param name="request">委托请求</param>
        /// <param name="response">委托应答</param>
        /// <param name="autoWithdraw">是否自动撤单</param>
        /// <param name="algoEntrustInfo">交易记录</param>
        private void AddWithdrawInfo(StockEntrustRequest request, StockEntrustResponse response, bool autoWithdraw, AlgoEntrustInfo algoEntrustInfo)
        {
            // Builds the withdraw tracking entry for a placed slice from the converted response
            // and TradeSetings. WithdrawSpan is given in seconds, so 5 gives a five-second
            // WithdrawTimespan. A null StopTime gives DateTime.MaxValue as the end.
            StockEntrustQueryResponse rs = ArbitrageHelper.ConvertStockResponse(response);
            WithdrawInfo wd = new WithdrawInfo(request.EntrustAmount)
            {
                AutoWithdraw = autoWithdraw,
                EntrustBS = request.EntrustBS,
                Handicap = ArbitrageHelper.GetHandicpByEntrustBs(TradeSetings.Handicap, request.EntrustBS),
                WithdrawTimespan = new TimeSpan(0, 0, 0, 0, TradeSetings.WithdrawSpan * 1000),
                Code = rs.StockCode,
                Market = request.ExchangeType,
                UnderlyingType = UnderlyingTypeEnum.Stock,
                EndTime = algoEntrustInfo.StopTime ?? DateTime.MaxValue,
                ModelID = "IceBerg",
                Acount = new TriggerInfos(account) { ModelId = "IceBerg", StrategyID = ID.ToString(), TriggerId = ID.ToString(), TriggerInfo = "1" },
                LastResponse = rs,
                Offset = TradeSetings.Offset,
                Key = request.BatchNo.ToString(),
                NeedWithdraw = autoWithdraw
            };

            // The entrust key is registered with a false flag. WithdrawManager is then subscribed
            // under the same key, so it also receives replies for this order.
            wd.EntrustNos.TryAdd(rs.GetEntrustKey(), false);
            SELLAFENContext.WithdrawManager.AddWithdraw(wd);

            SELLAFENContext.EntrustData.AddSubscriber(rs.GetEntrustKey(), SELLAFENContext.WithdrawManager);

            // The BatchNo key links the child back to replies in UpdateEntrustResponse. TryAdd
            // leaves an existing entry under the same BatchNo unchanged.
            algoEntrustInfo.Responses.TryAdd(request.BatchNo, wd);
        }

        public override void UpdateResponse(QueryResponse response)
        {
            // The cast sits outside the try, so a reply of another type throws
            // InvalidCastException out of this method.
            StockEntrustQueryResponse rd = (StockEntrustQueryResponse)response;
            try
            {
                // A successful reply updates the LastResponse of any pending entrustDic entry,
                // then goes through UpdateStockEntrust.
                if (!response.HasError)
                {
                    AlgoEntrustInfo temp;
                    if (entrustDic.TryRemove(rd.RequestId, out temp))
                    {
                        temp.Responses.Values.FirstOrDefault().LastResponse = response;
                    }
                    UpdateStockEntrust(rd);
                }
                else
                {
                    // An error reply is acted on only when entrustDic holds its RequestId. It is
                    // then turned into a StockErrorResponse and passed to UpdateError, which ends
                    // the item.
                    AlgoEntrustInfo temp;
                    if (entrustDic.TryRemove(rd.RequestId, out temp))
                    {
                        temp.Responses.Values.FirstOrDefault().LastResponse = response;
                        StockErrorResponse se = new StockErrorResponse()
                        {
                            ErrorInfo = rd.ErrorInfo,
                            RequestId = rd.RequestId
                        };
                        UpdateError(se, temp);
                    }
                }
            }
            catch (Exception)
            {

            }
        }



        #endregion
    }
}
