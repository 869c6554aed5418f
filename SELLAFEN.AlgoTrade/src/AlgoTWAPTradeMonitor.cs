/*
 * Runs a TWAP execution for a basket of securities on a shared timer. Init turns the TWAP setting
 * into the AlgorithmSetting held in TradeSetings, creates one monitor item per stock and builds
 * TrigerTimes, a jittered list of trigger moments between the start and end time. OnStart
 * schedules ProcessSingle at the trigger for the current SliceIndex. Each run sizes every stock's
 * slice from its remaining amount, places orders through AutoOrder and reschedules itself for the
 * next trigger until the list runs out. SuspendToRuning and ModifyParam shift or rebuild
 * TrigerTimes and SliceCount, and all methods share TradeSetings, TrigerTimes and MonitorItems.
 */
using DevExpress.Xpf.Grid;
using SELLAFEN;
using SELLAFEN.DataCenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
namespace SELLAFEN.AlgoTrade
{
    public partial class AlgoTWAPTradeMonitor : AlgoStepTimerTradeMonitor
    {
        /// <summary>
        /// The user-facing TWAP parameters. TradeSetings is derived from them in Init and
        /// ModifyParam, and the rounding, limit and jitter steps later read this object directly.
        /// </summary>
        public AlgoTwapSetting TradeSetting { set; get; }
        /// <summary>
        /// Builds all state for a fresh run. Begin and end times are today's date plus only the
        /// hour and minute of the setting, so a 09:30:45 start becomes 09:30:00 today.
        /// </summary>
        public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {
            // Items are keyed by stock code, so two details with the same StockCode make
            // Dictionary.Add throw, and Init stops before IsInitFinished is set.
            MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
            TradeSetting = (AlgoTwapSetting)algoSetting;
            TradeSetings = new AlgorithmSetting();
            TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
            TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
            TradeSetings.AlgorithmicType = AlgorithmicType.TWAP;
            TradeSetings.EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell;
            TradeSetings.Handicap = TradeSetting.Handicap;
            TradeSetings.NeedStop = false;
            TradeSetings.Offset = TradeSetting.OffsetAmount;
            TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
            // This count is provisional: InitTriggerTime below replaces SliceCount with the number
            // of trigger times it actually builds.
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
            TradeSetings.TradeStatus = AlgoTradeStatus.TradeWaiting;
            foreach (var detail in details)
            {
                var item = new AlgoPortfolioMonitorItem();
                item.AlgorithmicType = AlgorithmicType.TWAP;
                item.EndTime = TradeSetings.TriggerEndTime;
                item.StarteTime = TradeSetings.TriggerBeginTime;
                item.StockCode = detail.StockCode;
                item.StockMarket = detail.MarketCode;
                item.StockName = detail.StockName;
                item.TargetAmount = detail.AimAmount;
                item.ID = ID.ToString();
                item.EntrustBS = TradeSetings.EntrustBS;
                // Nothing has been traded yet, so the remaining amount starts equal to the target
                // and is the amount CalculateStepAmount divides.
                item.RemainAmount = detail.AimAmount;
                item.SetCompareObject(TradeSetting.CompRef, item.AlgorithmicType);
                item.TradeStatus = AlgoTradeStatus.TradeRuning;
                MonitorItems.Add(item.StockCode, item);
            }
            InitTriggerTime();
            // The reset gives CorrectSliceIndex a known starting point before it moves the index
            // to the current position.
            TradeSetings.SliceIndex = -1;
            CorrectSliceIndex();
            IsInitFinished = true;
        }
        private int timerOffset;
        /// <summary>
        /// Acts only from TradeWaiting after Init has finished; any other state is handed to
        /// base.OnStart. Statuses switch to running even when CanOrder then refuses, and in that
        /// case nothing is scheduled.
        /// </summary>
        public override void OnStart(int? PortfolioID = null)
        {
            if (TradeSetings.TradeStatus == AlgoTradeStatus.TradeWaiting && IsInitFinished)
            {
                TradeSetings.TradeStatus = AlgoTradeStatus.TradeRuning;
                foreach (var item in this.MonitorItems)
                {
                    item.Value.TradeStatus = AlgoTradeStatus.TradeRuning;
                }
                try
                {
                    if (CanOrder())
                    {
                        SELLAFENUserContext.Logger.LogDebug(string.Format("【TWAP算法】执行启动计算 当前时间：{0}", DateTime.Now), null);
                        // Schedules the first ProcessSingle at the trigger chosen by
                        // CorrectSliceIndex in Init. The key made of ID plus "TimerDispose" is
                        // reused for every later scheduling of this monitor.
                        SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], new Amib.Threading.Action(ProcessSingle), this.ID + "TimerDispose", null);
                        foreach (var item in this.MonitorItems)
                        {
                            item.Value.CompareObject.StartOrEndTimeSpan(true);
                        }
                    }
                    else
                    {
                        log.AddLog(string.Format("超出 委托时间段 当前时间{0}", DateTime.Now), TORREBEX.Log.HSLogLevel.Error);
                    }
                }
                catch
                {
                    // Any exception in the try, including an index outside TrigerTimes when
                    // SliceIndex is -1 or past the end, is logged with the same out-of-window
                    // message as a CanOrder refusal.
                    log.AddLog(string.Format("超出 委托时间段 当前时间{0}", DateTime.Now), TORREBEX.Log.HSLogLevel.Error);
                }
            }
            else
                base.OnStart(PortfolioID);

        }


        /// <summary>
        /// Builds the trigger grid: the first trigger is one Step after the start minute, and later
        /// ones follow Step apart up to the end time; then each gets random jitter. With a 09:30 to
        /// 10:00 window and Step 300, if each AddTradeSeconds call moves 300 seconds ahead, the
        /// grid is 09:35, 09:40 … 10:00, six triggers.
        /// </summary>
        protected override void InitTriggerTime()
        {
            TrigerTimes = new List<DateTime>();
            TradeSetings.SliceIndex = -1;
            DateTime beginTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            var offset = 0;
            beginTime = Utility.AddTradeSeconds(beginTime, TradeSetings.Step * (offset + 1));
            Random random = new Random();
            // The end time is inclusive. If it comes before the first grid point, the list stays
            // empty and SliceCount becomes 0.
            while (beginTime <= TradeSetings.TriggerEndTime)
            {
                TrigerTimes.Add(beginTime);
                beginTime = Utility.AddTradeSeconds(beginTime, TradeSetings.Step * (offset + 1));
            }
            for (int i = 0; i < TrigerTimes.Count; i++)
            {
                // (NextDouble() - 0.5) * 2 lies in [-1, 1), so the shift is up to plus or minus
                // the random span factor times Step. A factor of 0.2 with Step 60 gives a shift in
                // [-12, 12) seconds.
                var rangTime = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                // The last trigger may move earlier but never later, so it stays at or before its
                // grid point, which is no later than TriggerEndTime.
                if (i == TrigerTimes.Count - 1)
                {
                    rangTime =
                        rangTime > 0 ? 0
                        : rangTime;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], rangTime);
            }

            // GetNextTriggerTime and CalculateStepAmount rely on SliceCount matching
            // TrigerTimes.Count.
            TradeSetings.SliceCount = TrigerTimes.Count;
        }

        /// <summary>
        /// Timer callback for one slice. It reschedules itself only near the end of the try block,
        /// so an early return on CanOrder or an exception leaves no further ProcessSingle queued by
        /// this run.
        /// </summary>
        public override void ProcessSingle()
        {
            try
            {
                var start = DateTime.Now;
                // SliceIndex is re-aligned before anything reads it. TotalWithdraw runs before the
                // CanOrder check, so it happens even when that check stops the slice.
                CorrectSliceIndex();
                TotalWithdraw();
                var tt12 = DateTime.Now;
                if (!CanOrder())
                {
                    log.AddLog(string.Format("{0} 已做到 {1}）次委托 但 超出 委托时间段", this.ID, TradeSetings.SliceIndex), TORREBEX.Log.HSLogLevel.Error);
                    return;
                }
                foreach (var item in this.MonitorItems)
                {
                    item.Value.CompareObject.StartOrEndTimeSpan(true);
                }
                var start1 = DateTime.Now;
                // The next time is fetched before sizing and ordering because AutoOrder receives
                // it, and a null result marks this as the last run.
                DateTime? nextTimerTime = GetNextTriggerTime();
                CalculateStepAmount();
                var start2 = DateTime.Now;
                AutoOrder(nextTimerTime);
                var start3 = DateTime.Now;
                // With a next time the chain continues; without one, every item is set to
                // TradeFinish right after the final AutoOrder.
                if (nextTimerTime != null)
                {
                    SELLAFENContext.Timer.AddAction(nextTimerTime.Value, new Amib.Threading.Action(ProcessSingle), this.ID + "TimerDispose", this.timerOffset + "Tw");
                }
                else
                {
                    foreach (var item in this.MonitorItems)
                    {
                        item.Value.TradeStatus = AlgoTradeStatus.TradeFinish;
                    }
                }
                // The logged values are clock readings in minutes:seconds taken at each stage, not
                // durations; their differences give the time each stage took.
                SELLAFENUserContext.Logger.LogDebug(string.Format("{0} 【TWAP算法】第{1}次委托 {{ 下一次委托时刻{2} 总共耗时 {3} 获取下次委托时间 {4}  计算委托单 {5}  记录第{1}次委托日志 {6} 记录委托日志 {7}", this.ID,
                    TradeSetings.SliceIndex, (nextTimerTime == null) ? "无" : nextTimerTime.Value.ToString("HH:mm:ss"), start.ToString("mm:ss"), tt12.ToString("mm:ss"), start1.ToString("mm:ss"), start2.ToString("mm:ss"), start3.ToString("mm:ss")), null);
            }
            catch (Exception e)
            {
                // The error is logged with the slice index and the full exception, and the slice
                // is not retried.
                log.AddLog(string.Format("{0} 【TWAP算法】第{1}次委托 ", this.ID, TradeSetings.SliceIndex), TORREBEX.Log.HSLogLevel.Error);
                SELLAFENUserContext.Logger.LogError(e.ToString(), null);
            }
        }

        protected override bool CanOrder()
        {
            if (!base.CanOrder())
                return false;
            return true;
        }

        /// <summary>
        /// Sizes each stock's next order. The remaining amount is split evenly, randomised, capped
        /// at what remains and at the per-cycle limit, and rounded to a unit of 100 with the
        /// configured method.
        /// </summary>
        protected override void CalculateStepAmount()
        {
            // The random.Next() call below only advances the generator, and its value is
            // discarded. rangOffset is the fraction by which the quantity may vary.
            Random random = new Random();
            var rangOffset = Utility.GetRandomAmount(TradeSetting.SubQuantityRandomOffset);
            random.Next();
            foreach (var item in this.MonitorItems.Values)
            {
                // Divides by SliceCount - SliceIndex + 1. With RemainAmount 10000, SliceCount 10
                // and SliceIndex 3, the average is 10000 / 8 = 1250.
                double stepAmount = (double)item.RemainAmount / (TradeSetings.SliceCount - TradeSetings.SliceIndex + 1);
                SELLAFENUserContext.Logger.LogDebug(string.Format("【TWAP算法】 股票ID {0} 股票名称{1} 计算{2} 当前第{3}次委托，一共{4}次委托 ，平均委托量{5} ，剩余委托量 {6} ",
                    this.ID,
                        item.StockName,
                        DateTime.Now, TradeSetings.SliceIndex, TradeSetings.SliceCount, stepAmount, item.RemainAmount), null);
                // Shifts the amount by up to plus or minus rangOffset of itself. With rangOffset
                // 0.1, the 1250 above becomes a value in [1125, 1375).
                stepAmount += (random.NextDouble() - 0.5) * 2 * rangOffset * stepAmount;
                if (stepAmount > item.RemainAmount)
                    stepAmount = item.RemainAmount;
                item.StepAmount =
                    Utility.Round(stepAmount, TradeSetting.RoundingMethod, 100);
                // The per-cycle limit applies only when it is set and positive, and only when it
                // is smaller than the amount; a limit of 800 turns 1300 into 800.
                item.StepAmount = (TradeSetting.UnitCycleCommissionAmountLimit == null || TradeSetting.UnitCycleCommissionAmountLimit.Value <= 0 || TradeSetting.UnitCycleCommissionAmountLimit.Value >= item.StepAmount) ? item.StepAmount : TradeSetting.UnitCycleCommissionAmountLimit.Value;
                var type = TradeSetting.RoundingMethod;
                // The amount is rounded a second time because the limit value may not be a
                // multiple of 100.
                item.StepAmount = Utility.Round(item.StepAmount, type, 100);
                // When the index has reached SliceCount, the whole remaining amount is sent
                // unrounded, so any remainder that rounding to 100 would strand is included.
                if (TradeSetings.SliceIndex == TradeSetings.SliceCount)
                {
                    item.StepAmount = item.RemainAmount;
                }
                SELLAFENUserContext.Logger.LogDebug(string.Format("【TWAP算法】 股票ID {0} 股票名称{1} 计算{2} 当前第{3}次委托，一共{4}次委托 ，平均委托量{5} ，剩余委托量 {6} ",
                    this.ID,
                        item.StockName,
                        DateTime.Now, TradeSetings.SliceIndex, TradeSetings.SliceCount, item.StepAmount, item.RemainAmount), null);
            }
        }

        /// <summary>
        /// Returns the trigger at the current SliceIndex, which ProcessSingle uses as its next
        /// schedule time. A null result once the index reaches SliceCount ends the chain, and a
        /// SliceIndex of -1 makes the list index throw.
        /// </summary>
        protected override DateTime? GetNextTriggerTime()
        {
            if (TradeSetings.SliceIndex >= TradeSetings.SliceCount)
                return null;
            return TrigerTimes[TradeSetings.SliceIndex];
        }

        /// <summary>
        /// Adds a limit-price filter to the base price. A null base price stays null, and a price
        /// on the wrong side of the limit becomes null.
        /// </summary>
        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            var price = base.GetEntrustPrice(item, out limitPrice);
            if (price == null)
                return null;

            // The limit is computed from the stock's current quote snapshot and the relative or
            // absolute limit settings.
            limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket)
                , TradeSetting.RelativeLimitPrice, TradeSetting.LimitForm, TradeSetting.LimitAmount, TradeSetting.LimitPrice);
            // Without a limit, the base price is used unchanged.
            if (limitPrice == null)
                return price;


            // A buy keeps its price only at or below the limit, and a sell only at or above it. A
            // buy at 10.52 against a limit of 10.50 returns null.
            if (TradeSetings.EntrustBS == EntrustBS.Buy)
            {
                //限制价格不能高于委托价格
                price = (limitPrice >= price) ? price : null;
            }
            else
            {
                //限制价格不能低于委托价格
                price = (limitPrice <= price) ? price : null;
            }
            return price;
        }




        /// <summary>
        /// Resumes after a pause. Step keeps the original schedule and only re-aligns SliceIndex,
        /// while Auto pushes the remaining schedule back by the time spent suspended.
        /// </summary>
        protected override void SuspendToRuning()
        {
            switch (TradeSetting.ProcessAfterRestart)
            {
                case ProcessType.Step:
                    CorrectSliceIndex();
                    break;
                case ProcessType.Auto:
                    int offSet = 0;

                    // Time counts only if a suspend time is recorded and the window has already
                    // opened; otherwise offSet stays 0 and no times move.
                    if (TradeSetings.LastSuspendTime != null && DateTime.Now >= TradeSetings.TriggerBeginTime)
                    {
                        // Suspension before the window began is not counted, so LastSuspendTime is
                        // raised to the begin time, and this is written back into the setting.
                        if (TradeSetings.LastSuspendTime < TradeSetings.TriggerBeginTime)
                            TradeSetings.LastSuspendTime = TradeSetings.TriggerBeginTime;
                        // If GetSeconds and AddTradeSeconds count plain seconds here, a pause from
                        // 10:00 to 10:10 gives 600, and a 10:05 trigger moves to 10:15.
                        offSet = Utility.GetSeconds(TradeSetings.LastSuspendTime.Value, DateTime.Now);
                    }
                    else
                    {
                        offSet = 0;
                    }
                    TradeSetings.TriggerEndTime = Utility.AddTradeSeconds(TradeSetings.TriggerEndTime, offSet);
                    // Only triggers from the current SliceIndex on are moved, and earlier ones
                    // keep their times. SliceIndex must not be negative here.
                    for (int i = TradeSetings.SliceIndex; i < TradeSetings.SliceCount; i++)
                    {
                        TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], offSet);
                    }
                    // The loop walks backwards so RemoveAt does not shift entries still to be
                    // checked. Triggers for which IsTradeTime returns null are dropped.
                    for (int i = TradeSetings.SliceCount - 1; i >= 0; i--)
                    {
                        if (Utility.IsTradeTime(TrigerTimes[i]) == null)
                        {
                            TrigerTimes.RemoveAt(i);
                        }
                    }
                    // The end time and count follow the trimmed list. If every trigger was
                    // dropped, Last() throws.
                    TradeSetings.TriggerEndTime = TrigerTimes.Last();
                    TradeSetings.SliceCount = TrigerTimes.Count;
                    CorrectSliceIndex();
                    break;
            }
            OrderAfterSuspend();
            try
            {
                if (CanOrder())
                {

                    log.AddLog(string.Format("{0} 重启计算TWAP触发时刻，下一次委托时刻 {1}", this.ID, TrigerTimes[TradeSetings.SliceIndex]), TORREBEX.Log.HSLogLevel.Info);
                    // Uses the same key as OnStart. An out-of-range SliceIndex after trimming
                    // throws and ends in the catch below.
                    SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], new Amib.Threading.Action(ProcessSingle), this.ID + "TimerDispose", null);
                }
                else
                {
                    log.AddLog(string.Format("超出 委托时间段 当前时间{0}", DateTime.Now), TORREBEX.Log.HSLogLevel.Error);
                }
            }
            catch
            {
                log.AddLog(string.Format("超出 委托时间段 当前时间{0}", DateTime.Now), TORREBEX.Log.HSLogLevel.Error);
            };

        }

        /// <summary>
        /// Rebuilds the settings from a new TWAP setting while keeping the triggers already used.
        /// When given, tradeMonitor is the monitor whose trigger prefix and responses are copied;
        /// otherwise this monitor is its own source.
        /// </summary>
        public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {
            base.ModifyParam(algoSetting, stockcode, tradeMonitor);


            tradeMonitor = tradeMonitor == null ? this : tradeMonitor;

            // oldTradeSetting comes from the source monitor and supplies the SliceIndex for the
            // kept prefix. oldAlgoSetting comes from this monitor and supplies the begin time.
            var oldTradeSetting = tradeMonitor.TradeSetings;
            var oldAlgoSetting = this.TradeSetings;
            TradeSetting = (AlgoTwapSetting)algoSetting;
            TradeSetings = new AlgorithmSetting();
            // The begin time is kept, so a changed StartTime in the new setting has no effect;
            // only the end time is re-derived.
            TradeSetings.TriggerBeginTime = oldAlgoSetting.TriggerBeginTime;
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
            TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
            TradeSetings.AlgorithmicType = AlgorithmicType.TWAP;
            TradeSetings.EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell;
            TradeSetings.Handicap = TradeSetting.Handicap;
            TradeSetings.NeedStop = false;
            TradeSetings.Offset = TradeSetting.OffsetAmount;
            TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
            // This count is provisional, as in Init; ModifyTriggerTime sets the real one.
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
            TradeSetings.TradeStatus = AlgoTradeStatus.TradeChange;
            // Copies the first SliceIndex triggers into a new list. A SliceIndex of -1 makes
            // GetRange throw.
            TrigerTimes = ((AlgoStepTimerTradeMonitor)tradeMonitor).TrigerTimes.GetRange(0, oldTradeSetting.SliceIndex).ToList();
            // Appends new grid points after the kept prefix and leaves the index at -1, which
            // CorrectSliceIndex then re-aligns.
            ModifyTriggerTime();
            CorrectSliceIndex();
            foreach (var item in this.MonitorItems.Values)
            {
                item.EndTime = TradeSetings.TriggerEndTime;
                item.ID = ID.ToString();
                item.CompareObject.RefType = algoSetting.CompRef;
                item.StarteTime = TradeSetings.TriggerBeginTime;
                item.EndTime = TradeSetings.TriggerEndTime;
                item.TradeStatus = AlgoTradeStatus.TradeChange;
                foreach (var entrust in item.EntrusDetail)
                {
                    if (entrust.Status == AlgoTradeStatus.TradeRuning || entrust.Status == AlgoTradeStatus.TradeChange)
                    {
                        entrust.Status = AlgoTradeStatus.Withdraw;
                    }
                    // Each entrust, including those not withdrawn, gets a stop time recalculated
                    // from the new TrigerTimes and SliceCount.
                    GetEntrustInfoStopTime(entrust);
                }
            }

            // Called last, after the new schedule and items are in place.
            CloneResponse(tradeMonitor);

        }

        /// <summary>
        /// Rebuilds the grid from the begin time like InitTriggerTime but keeps the existing
        /// prefix. With a kept last trigger of 10:05:07 and Step 300, the cutoff is 10:07:37, so
        /// 10:05 is skipped and 10:10 onward are added.
        /// </summary>
        protected void ModifyTriggerTime()
        {
            TradeSetings.SliceIndex = -1;
            DateTime beginTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            var offset = 0;
            beginTime = Utility.AddTradeSeconds(beginTime, TradeSetings.Step * (offset + 1));
            Random random = new Random();
            var kept = TrigerTimes.Count;
            while (beginTime <= TradeSetings.TriggerEndTime)
            {
                // Grid points earlier than half a step after the last kept time are not added
                // again, so the old times are not duplicated.
                if (
                    (beginTime > TradeSetings.TriggerBeginTime && TrigerTimes.Count == 0)
                    || beginTime >= Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step / 2.0))
                {
                    TrigerTimes.Add(beginTime);
                }
                beginTime = Utility.AddTradeSeconds(beginTime, TradeSetings.Step);
            }
            // Jitter is applied only to times added after the kept prefix, starting at kept.
            for (int i = kept; i < TrigerTimes.Count; i++)
            {
                var rangTime = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                // As in InitTriggerTime, the final new trigger may only move earlier. If no times
                // were added, no jitter is applied and the prefix stays as it was.
                if (i == TrigerTimes.Count - 1)
                {
                    rangTime =
                        rangTime > 0 ? 0
                        : rangTime;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], rangTime);
            }

            TradeSetings.SliceCount = TrigerTimes.Count;
        }




        /// <summary>
        /// Sets when an entrust stops. One from a slice before the last stops at the next slice's
        /// trigger, one from the last slice one Step after the last trigger, and one from the slice
        /// after that two Steps after it, each jittered; other indices use the base rule.
        /// </summary>
        protected override void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        {
            if (entrustInfo.SliceIndex + 1 < TradeSetings.SliceCount)
            {
                entrustInfo.StopTime = TrigerTimes[entrustInfo.SliceIndex + 1];
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount)
            {
                // With Step 60 and a last trigger of 14:55, this stop time is 14:56 before jitter,
                // if AddTradeSeconds adds plain seconds.
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step);
                Random random = new Random();
                // Unlike the last trigger in InitTriggerTime, this jitter may move the stop time
                // later as well as earlier.
                var rangTime = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, rangTime);
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount + 1)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step * 2);
                Random random = new Random();
                // Both the distance and the jitter range are doubled, so the spread is up to twice
                // the random span factor times Step.
                var rangTime = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step * 2;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, rangTime);
            }
            else
                base.GetEntrustInfoStopTime(entrustInfo);
        }
    }
}
