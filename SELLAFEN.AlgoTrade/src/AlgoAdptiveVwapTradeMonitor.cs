/*
 * Runs an adaptive VWAP order schedule for a basket of stocks. Init, and ModifyParam when
 * parameters change, lays out randomly jittered trigger times and estimates each stock's
 * per-minute volume and price-spread volatility from a 60-column history of minute bars. It turns
 * the volume estimates into a per-slice VWAP plan and groups that plan into milestones. A timer
 * then calls ProcessSingle once per slice, which sizes each stock's order by scaling the
 * recomputed plan with the live spread, applies the milestone, remaining-amount, threshold and
 * per-slice caps, and passes the result to AutoOrder. TradeSetings.SliceIndex is the shared
 * cursor: it indexes TrigerTimes from 0 and is also the plan and milestone key. The per-stock
 * dictionaries are keyed by stock code and must be rebuilt in Init's order, because each step
 * reads what the previous one wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Amib.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

using QUABERIX.Common.Models;

using SELLAFEN.DataCenter;
using TORREBEX.Log;
using Action = Amib.Threading.Action;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// 算法下单-自适应-VWAP-监视器
    /// </summary>
    public class AlgoAdptiveVwapTradeMonitor : AlgoStepTimerTradeMonitor
    {
        /// <summary>
        /// Length of a milestone stage. It stays 240 from the constructor until
        /// GetVwapAdjustmentStageCal sets it from TimeRangeToAdjust. CalcOrderThreshold divides it
        /// by the slice's share of an hour to get the number of slices per milestone.
        /// </summary>
        [JsonProperty]
        private int vwapAdjustmentStageCals;

        /// <summary>
        /// Extra share above the VWAP plan entry that one slice may reach. The constructor's 1 only
        /// holds until the first slice, because CalculateStepAmount overwrites it before using it.
        /// </summary>
        [JsonProperty]
        private double orderThreshold;

        /// <summary>
        /// Minute index of the configured begin time, clamped to 0..239 by
        /// InitRelativeStartTimeIndex. Every CalcVwapPlanAmount call in a run passes it as the plan
        /// start.
        /// </summary>
        [JsonProperty]
        private int relativeStartTimeIndex;

        /// <summary>
        /// Minute index of the configured end time, not of the current clock, set by
        /// GetCurrentTimeIndex. CalcVwapPlanAmount treats it as an exclusive end, so the last
        /// minute it counts is curTimeIndex - 1.
        /// </summary>
        [JsonProperty]
        private int curTimeIndex;
        /// <summary>
        /// 交易设置
        /// </summary>
        [JsonProperty]
        public AlgoAdptiveVwapSetting TradeSetting
        {
            // Typed adaptive-VWAP settings, separate from the inherited TradeSetings schedule.
            // Init and ModifyParam fill it by casting the incoming AlgoSettingBase, and the cast
            // throws if the setting is of another type.
            get { return GetValue(() => TradeSetting); }
            set { SetValue(() => TradeSetting, value); }
        }
        /// <summary>
        /// 历史每分钟的平均交易量
        /// </summary>
        [JsonProperty]
        public Dictionary<string, double[]> TodayAmountEveryMinute
        {
            // Per stock, 240 estimated per-minute volumes built by CalcItemHistoryAmountAndSD.
            // GetDynamicDay reads it for every volume ratio and throws KeyNotFoundException for a
            // stock without an entry.
            get { return GetValue(() => TodayAmountEveryMinute); }
            set { SetValue(() => TodayAmountEveryMinute, value); }
        }
        /// <summary>
        /// VWAP计划交易量
        /// </summary>
        [JsonProperty]
        public Dictionary<string, SortedDictionary<int, double>> VwapPlanAmountDic
        {
            // Per stock, a map from slice number (1..SliceCount as it was at build time) to
            // planned amount, written once by InitVwapPlanAmountDic. CalculateStepAmount reads the
            // current slice's entry as the base of its threshold cap.
            get { return GetValue(() => VwapPlanAmountDic); }
            set { SetValue(() => VwapPlanAmountDic, value); }
        }
        /// <summary>
        /// 每阶段参与多少，1/Muti个时间轴下单，1纯vwap
        /// </summary>
        [JsonProperty]
        public double Multiplier
        {
            // Set by GetSliceMultiDependent to the step's share of an hour for sub-hour steps, or
            // to 1 for hourly steps. CalcVwapPlanAmount takes its whole-hour branch only when this
            // equals 1 exactly.
            get { return GetValue(() => Multiplier); }
            set { SetValue(() => Multiplier, value); }
        }
        /// <summary>
        /// 单笔下单参与了多少个时间轴，1纯vwap
        /// </summary>
        [JsonProperty]
        public int DependentSliceNum
        {
            // 1 for steps of an hour or less, 2 for H2 and 5 for H5. In the whole-hour branch of
            // CalcVwapPlanAmount it is the width, in history minutes, of each slice's window.
            get { return GetValue(() => DependentSliceNum); }
            set { SetValue(() => DependentSliceNum, value); }
        }
        /// <summary>
        /// 历史正常波动情况
        /// </summary>
        [JsonProperty]
        public Dictionary<string, double> HistorySD
        {
            // Population standard deviation of each stock's historical per-minute price spread.
            // CalcAllPriceSpread divides the live spread by it; a missing or non-positive entry
            // leaves the spread at 0.
            get { return GetValue(() => HistorySD); }
            set { SetValue(() => HistorySD, value); }
        }
        /// <summary>
        /// 历史正常价差
        /// </summary>
        [JsonProperty]
        public Dictionary<string, double> NormalPercentagePriceSpread
        {
            // Holds each stock's latest live spread expressed in HistorySD units.
            // CalcAllPriceSpread rewrites it every slice, and the two ratio steps that follow read
            // it.
            get { return GetValue(() => NormalPercentagePriceSpread); }
            set { SetValue(() => NormalPercentagePriceSpread, value); }
        }

        /// <summary>
        /// True when the live spread is zero or favours the trade direction, so CalculateStepAmount
        /// scales the plan up. False makes it shrink the plan.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, bool> IncreaseOrDecrease
        {
            get { return GetValue(() => IncreaseOrDecrease); }
            set { SetValue(() => IncreaseOrDecrease, value); }
        }

        /// <summary>
        /// Per-stock ratio from CalculateAdjustmentRatio: 0 while the spread stays within
        /// Threshold, otherwise a value derived from AdjustRateHigh. It is the additive factor when
        /// scaling up and the exponent when scaling down.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, double> Adjustmentratio
        {
            get { return GetValue(() => Adjustmentratio); }
            set { SetValue(() => Adjustmentratio, value); }
        }

        /// <summary>
        /// Minute index of the moment the plan was built, clamped to 0..239. CalcVwapPlanAmount
        /// never starts a window before it, and GetVwapAdjustmentStageCal measures the remaining
        /// span from it.
        /// </summary>
        [JsonProperty]
        private int StartPlanIndexIn240WhenInit
        {
            get => GetValue(() => StartPlanIndexIn240WhenInit);
            set => SetValue(() => StartPlanIndexIn240WhenInit, value);
        }

        /// <summary>
        /// Per stock, a map from milestone key to the planned amount of the slices grouped under
        /// it. Keys are slice numbers when CalcOrderThreshold builds it and minute indices when
        /// InitMileStoneIndexList builds it.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, SortedDictionary<int, double>> MileStoneIndexList
        {
            get { return GetValue(() => MileStoneIndexList); }
            set { SetValue(() => MileStoneIndexList, value); }
        }

        /// <summary>
        /// Same keys as MileStoneIndexList, holding what has been booked against each milestone.
        /// CalculateStepAmount indexes both with one key, so the two must be rebuilt together.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, SortedDictionary<int, double>> MileStoneEntrustedAmount
        {
            get { return GetValue(() => MileStoneEntrustedAmount); }
            set { SetValue(() => MileStoneEntrustedAmount, value); }
        }

        /// <summary>
        /// Only sets the two field defaults. The rest of the state stays empty until Init or
        /// ModifyParam builds it.
        /// </summary>
        public AlgoAdptiveVwapTradeMonitor()
        {
            vwapAdjustmentStageCals = 240;
            orderThreshold = 1;
        }

        /// <summary>
        /// Builds one monitor item per detail, keyed by stock code, so a repeated code makes
        /// Dictionary.Add throw. It then lays out the trigger schedule and rebuilds every plan
        /// structure in dependency order. When trading is allowed, it registers the first slice and
        /// the compare-object start on the shared timer.
        /// </summary>
        public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {
            MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
            this.TradeSetting = (AlgoAdptiveVwapSetting)algoSetting;
            // Begin and end are today's date plus the configured hour and minute, with seconds
            // dropped. The SliceCount set just below is only an estimate, which InitTriggerTime
            // replaces with the number of trigger times it actually generates.
            this.TradeSetings = new AlgorithmSetting
            {
                TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute),
                TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute),
                ContineOrderStep = TradeSetting.ContinuousCommissionTime,
                AlgorithmicType = AlgorithmicType.AlgoAdaptive_Vwap,
                EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell,
                Handicap = TradeSetting.Handicap,
                NeedStop = false,
                Offset = TradeSetting.OffsetAmount,
                Step = Utility.GetSliceSetp(TradeSetting.TimeStep),
                WithdrawSpan = TradeSetting.WithdrawalTime,
                TradeStatus = AlgoTradeStatus.Trading
            };
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            foreach (var item in details)
            {
                AlgoPortfolioMonitorItem monitorItem = new AlgoPortfolioMonitorItem();
                monitorItem.AlgorithmicType = AlgorithmicType.AlgoAdaptive_Vwap;
                monitorItem.EndTime = TradeSetings.TriggerEndTime;
                monitorItem.StarteTime = TradeSetings.TriggerBeginTime;
                monitorItem.StockCode = item.StockCode;
                monitorItem.StockMarket = item.MarketCode;
                monitorItem.StockName = item.StockName;
                monitorItem.TargetAmount = item.AimAmount;
                monitorItem.ID = ID.ToString();
                monitorItem.RemainAmount = item.AimAmount;
                monitorItem.EntrustBS = TradeSetings.EntrustBS;
                monitorItem.SetCompareObject(TradeSetting.CompRef, AlgorithmicType.AlgoAdaptive_Vwap);
                monitorItem.TradeStatus = AlgoTradeStatus.Trading;
                MonitorItems.Add(monitorItem.StockCode, monitorItem);
            }
            // InitTriggerTime resets SliceIndex to -1, so CorrectSliceIndex has to follow it
            // before anything indexes by SliceIndex.
            InitTriggerTime();
            CorrectSliceIndex();

            // The dictionaries are replaced rather than cleared, so each rebuild starts empty.
            // CalcItemHistoryAmountAndSD locks on these instances, so they must exist before
            // CalcHistoryAsyAmountAndSD runs.
            TodayAmountEveryMinute = new Dictionary<string, double[]>();
            HistorySD = new Dictionary<string, double>();
            NormalPercentagePriceSpread = new Dictionary<string, double>();
            IncreaseOrDecrease = new Dictionary<string, bool>();
            Adjustmentratio = new Dictionary<string, double>();
            MileStoneIndexList = new Dictionary<string, SortedDictionary<int, double>>();
            MileStoneEntrustedAmount = new Dictionary<string, SortedDictionary<int, double>>();
            VwapPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();

            // The order below matters. The three index methods set relativeStartTimeIndex,
            // StartPlanIndexIn240WhenInit and curTimeIndex, and the stage length needs the last
            // two. The plan needs the indexes, Multiplier, DependentSliceNum and the history
            // volumes. The milestones need the plan, and the entrusted amounts copy the milestone
            // keys.
            InitRelativeStartTimeIndex();
            GetOrderStartOrEndTimeIndex();
            GetCurrentTimeIndex();
            GetVwapAdjustmentStageCal();
            GetSliceMultiDependent();
            CalcHistoryAsyAmountAndSD();
            InitVwapPlanAmountDic();
            // This call builds MileStoneIndexList from the plan; the orderThreshold field is not
            // touched here.
            CalcOrderThreshold(VwapPlanAmountDic, vwapAdjustmentStageCals, Multiplier, DependentSliceNum);
            InitMileStoneEntrustedAmount();
            // When trading is not allowed now, no timer is registered, so no slice runs from Init.
            if (CanOrder())
            {
                log.AddLog(string.Format(Strings.StartAdaptiveTime, DateTime.Now), HSLogLevel.Info);
                if (TrigerTimes.Count > 0)
                {
                    // The first timer is registered at TrigerTimes[SliceIndex], so
                    // CorrectSliceIndex must run before this to leave SliceIndex within the list.
                    SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], new Action(ProcessSingle), ID + Strings.FlagWork);
                    // Calls StartOrderTimeSpan at the begin time, or at the current time if the
                    // first trigger has already passed.
                    SELLAFENContext.Timer.AddAction(DateTime.Now > TrigerTimes[0] ? DateTime.Now : TradeSetings.TriggerBeginTime, StartOrderTimeSpan, null, null);
                }
            }
            else
            {
                log.AddLog(string.Format(Strings.NotInTimeRangeTradeError, DateTime.Now), HSLogLevel.Warn);
            }
        }
        /// <summary>
        /// 初始化触发时间
        /// </summary>
        protected override void InitTriggerTime()
        {
            // Rebuilds the list from scratch. SliceIndex -1 marks that no slice has run yet.
            TrigerTimes = new List<DateTime>();
            TradeSetings.SliceIndex = -1;

            // Starts from the begin minute with seconds zeroed. The first trigger comes one step
            // later, so nothing fires at the begin time itself.
            DateTime temptime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            int sliceIndex = 0;
            // sliceIndex never changes, so Step*(sliceIndex+1) is always one Step and the times
            // are evenly spaced. For example, begin 9:30, end 10:30 and a 10-minute step give
            // triggers 9:40 through 10:30, six in all, when AddTradeSeconds adds plain time inside
            // the session.
            temptime = Utility.AddTradeSeconds(temptime, TradeSetings.Step * (sliceIndex + 1));
            // One Random instance serves the whole loop, so each trigger draws its own offset.
            Random random = new Random();
            while (temptime <= TradeSetings.TriggerEndTime)
            {
                TrigerTimes.Add(temptime);
                temptime = Utility.AddTradeSeconds(temptime, TradeSetings.Step * (sliceIndex + 1));
            }
            for (int i = 0; i < TrigerTimes.Count; i++)
            {
                // The factor (x-0.5)*2 lies in [-1,1) because NextDouble is in [0,1). Two
                // neighbouring times can only swap order if GetRandomTimeSpan of the setting
                // exceeds 0.5, since each may move by that share of a step.
                double offsetSeconds = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                // Random jitter is up to plus or minus the offset share of one step; the last
                // slice may only move earlier so it stays within the end time.
                if (i == TrigerTimes.Count - 1)//最后一次必须早于结束时间
                {
                    offsetSeconds = offsetSeconds > 0 ? 0 : offsetSeconds;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], offsetSeconds);
            }
            // The slice count becomes the number of generated triggers, replacing the
            // GetSliceCount estimate.
            TradeSetings.SliceCount = TrigerTimes.Count;
        }
        /// <summary>
        /// 执行一个片
        /// </summary>
        public override void ProcessSingle()
        {
            SELLAFENUserContext.Logger.LogDebug($"{ID}-process-{DateTime.Now}-{TradeSetings.SliceIndex}/{TradeSetings.SliceCount}");
            try
            {
                // Runs first so that TotalWithdraw, CanOrder and the sizing below all see the
                // corrected SliceIndex.
                CorrectSliceIndex();
                // Runs before the CanOrder check, so it still happens on a call that then stops.
                TotalWithdraw();
                if (!CanOrder())
                {
                    // Returning here registers no further slice, so the chain of ProcessSingle
                    // calls ends until something registers it again.
                    return;
                }
                // Read before sizing. This is TrigerTimes[SliceIndex], the time the next call is
                // registered for, or null once SliceIndex has reached SliceCount.
                var sliceTime = GetNextTriggerTime();
                foreach (var item in MonitorItems)
                {
                    // Same start call that StartOrderTimeSpan makes, repeated on every slice.
                    item.Value.CompareObject.StartOrEndTimeSpan(true);
                }

                // Sets each item's StepAmount for this slice before AutoOrder runs.
                CalculateStepAmount();
                SELLAFENUserContext.Logger.LogDebug($"{ID}-process-{DateTime.Now}-{TradeSetings.SliceIndex}/{TradeSetings.SliceCount}");
                //每个交易标的都订阅后，再挂单，这样结果才能保证一致
                //整个算法交易，绑定的是同一个时间点
                AutoOrder(sliceTime);
                // The next slice is scheduled only while slices remain; once the index reaches
                // SliceCount all items are marked finished.
                if (TradeSetings.SliceIndex < TradeSetings.SliceCount)
                    SELLAFENContext.Timer.AddAction(sliceTime.Value, new Action(ProcessSingle), ID + Strings.FlagWork);
                else
                {
                    foreach (var item in MonitorItems)
                    {
                        item.Value.TradeStatus = AlgoTradeStatus.Finished;
                    }
                }
                SELLAFENUserContext.Logger.LogDebug($"{ID}-orderAfter-{DateTime.Now}-{TradeSetings.SliceIndex}/{TradeSetings.SliceCount}");
            }
            catch (Exception ex)
            {
                // Any exception in the slice is logged here. No next slice is registered, because
                // the AddAction above is inside the try.
                log.AddLog(string.Format(Strings.WorkProcessError, ID, TradeSetings.SliceIndex), HSLogLevel.Error);
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }
        /// <summary>
        /// 能否交易
        /// </summary>
        /// <returns>能否交易</returns>
        protected override bool CanOrder()
        {
            // Adds no condition of its own; the override only forwards the base result.
            if (!base.CanOrder())
                return false;
            return true;
        }

        /// <summary>
        /// 初始化跌宕参数
        /// </summary>
        private void GetSliceMultiDependent()
        {
            // A TimeStep outside these seven cases leaves Multiplier and DependentSliceNum as they
            // were.
            switch (TradeSetting.TimeStep)
            {
                case AlgorithmicStepTpye.M5:
                    // Sub-hour steps use the step's share of an hour with one dependent slice, so
                    // M30 gives 0.5. Hourly steps keep Multiplier at 1 and widen the history
                    // window through DependentSliceNum instead.
                    Multiplier = 5 / 60d;
                    DependentSliceNum = 1;
                    break;
                case AlgorithmicStepTpye.M10:
                    Multiplier = 10 / 60d;
                    DependentSliceNum = 1;
                    break;
                case AlgorithmicStepTpye.M20:
                    Multiplier = 20 / 60d;
                    DependentSliceNum = 1;
                    break;
                case AlgorithmicStepTpye.M30:
                    Multiplier = 30 / 60d;
                    DependentSliceNum = 1;
                    break;
                case AlgorithmicStepTpye.H1:
                    Multiplier = 1;
                    DependentSliceNum = 1;
                    break;
                case AlgorithmicStepTpye.H2:
                    Multiplier = 1;
                    DependentSliceNum = 2;
                    break;
                case AlgorithmicStepTpye.H5:
                    Multiplier = 1;
                    DependentSliceNum = 5;
                    break;
            }
        }
        /// <summary>
        /// 按调整阶段合并VWAP计划量，生成各关口的计划量
        /// </summary>
        /// <param name="dic">VWAP计划交易量</param>
        /// <param name="adaptiveAdjustStage">调整阶段</param>
        /// <param name="sliceMulti">分片比例</param>
        /// <param name="sliceDependentSliceNum">依赖的片数</param>
        private void CalcOrderThreshold(Dictionary<string, SortedDictionary<int, double>> dic, int adaptiveAdjustStage, double sliceMulti, int sliceDependentSliceNum)
        {
            if (MileStoneIndexList == null)
            {
                MileStoneIndexList = new Dictionary<string, SortedDictionary<int, double>>();
            }
            // CutAmount is the share of an hour one slice covers times the slices it depends on,
            // e.g. M10 gives 1/6; serial is how many plan slices merge into one milestone.
            double CutAmount = sliceMulti * sliceDependentSliceNum;
            // The cast truncates. For example, a stage of 30 with H2 (CutAmount 2) gives 15 slices
            // per milestone, and with H1 it gives 30.
            int serial = (int)(adaptiveAdjustStage / CutAmount);
            // serial is 0 when the stage is shorter than CutAmount, including a stage of 0 when no
            // time is left.
            if (serial > 0)
            {
                foreach (KeyValuePair<string, SortedDictionary<int, double>> pair in dic)
                {
                    string code = pair.Key;
                    SortedDictionary<int, double> newPlan = new SortedDictionary<int, double>();
                    double tempKeyAmount = 0.0;
                    // Min and Max below need a non-empty plan, because they throw on an empty
                    // sequence.
                    int slicesInGroup = 0;
                    // Plan keys must be contiguous from min to max, since pair.Value[l] throws on
                    // a gap.
                    int min = pair.Value.Min(x => x.Key), max = pair.Value.Max(x => x.Key);                    for (int l = min; l < max + 1; ++l)
                    {
                        // Sums serial consecutive slices and stores the total under the last slice
                        // of the group, e.g. serial 3 over 1..7 gives keys 3 and 6.
                        if (slicesInGroup < serial)
                        {
                            tempKeyAmount += pair.Value[l];
                            slicesInGroup++;
                        }
                        else
                        {
                            // Reaching this branch means the group before l is full. Its total is
                            // stored under l-1, the last slice it covered, and l starts the next
                            // group with a count of 1.
                            if (!newPlan.ContainsKey(l - 1))
                            {
                                newPlan.Add(l - 1, tempKeyAmount);
                            }
                            else
                            {
                                newPlan[l - 1] = tempKeyAmount;
                            }
                            tempKeyAmount = pair.Value[l];
                            slicesInGroup = 1;
                        }
                    }
                    // The tail group that did not fill serial slices is stored under the last plan
                    // key as whatever the earlier milestones left, so milestones always sum to the
                    // whole plan.
                    if (pair.Value.LastOrDefault().Key > newPlan.LastOrDefault().Key)
                    {
                        // This branch also catches a final group that filled exactly serial
                        // slices: serial 3 over keys 1..6 stores the sum of 4..6 here under key 6.
                        // An empty newPlan reports key 0 from LastOrDefault, so the whole plan
                        // lands on the last key.
                        double total = pair.Value.Sum(x => x.Value);
                        double splits = newPlan.Sum(x => x.Value);
                        double reminder = total - splits;
                        if (newPlan.ContainsKey(pair.Value.LastOrDefault().Key))
                        {
                            newPlan[pair.Value.LastOrDefault().Key] = reminder;
                        }
                        else
                        {
                            newPlan.Add(pair.Value.LastOrDefault().Key, reminder);
                        }
                    }
                    // Each stock's milestones replace any earlier set, so a rebuild leaves no
                    // stale keys for that stock.
                    if (MileStoneIndexList.ContainsKey(code))
                    {
                        MileStoneIndexList[code] = newPlan;
                    }
                    else
                    {
                        MileStoneIndexList.Add(code, newPlan);
                    }
                }
            }
            else
            {
                // With serial 0 the whole plan becomes one milestone at the last slice.
                foreach (KeyValuePair<string, SortedDictionary<int, double>> pair in dic)
                {
                    string code = pair.Key;
                    SortedDictionary<int, double> newPlan = new SortedDictionary<int, double>();
                    // newPlan is still empty here, so splits is 0 and the single milestone holds
                    // the full plan total. An empty plan yields one milestone at key 0 with amount
                    // 0.
                    double total = pair.Value.Sum(x => x.Value);
                    double splits = newPlan.Sum(x => x.Value);
                    double reminder = total - splits;
                    if (newPlan.ContainsKey(pair.Value.LastOrDefault().Key))
                    {
                        newPlan[pair.Value.LastOrDefault().Key] = reminder;
                    }
                    else
                    {
                        newPlan.Add(pair.Value.LastOrDefault().Key, reminder);
                    }
                    if (MileStoneIndexList.ContainsKey(code))
                    {
                        MileStoneIndexList[code] = newPlan;
                    }
                    else
                    {
                        MileStoneIndexList.Add(code, newPlan);
                    }
                }
            }
        }

        /// <summary>
        /// 初始化当前时间在240分钟中的计划起始索引
        /// </summary>
        private void GetOrderStartOrEndTimeIndex()
        {
            // Compares times as HHmm integers, so 9:05 becomes 905 and 10:15 becomes 1015, which
            // orders correctly within a day. Seconds are ignored, so every moment inside a minute
            // maps to the same index.
            DateTime t_openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int now = int.Parse(DateTime.Now.ToString("HHmm"));
            int openTime = int.Parse(t_openTime.ToString("HHmm"));
            if (now < openTime)
            {
                StartPlanIndexIn240WhenInit = 0;
            }
            else
            {
                // Minutes since the 9:30 open as a 0..239 index into the per-minute history.
                StartPlanIndexIn240WhenInit = Utility.GetSeconds(openTime, now) / 60;
            }
            // Clamping keeps the index inside the 240-slot arrays that GetDynamicDay reads.
            if (StartPlanIndexIn240WhenInit < 0)
                StartPlanIndexIn240WhenInit = 0;

            if (StartPlanIndexIn240WhenInit > 239)
                StartPlanIndexIn240WhenInit = 239;
        }
        /// <summary>
        /// 初始化当前时间的index
        /// </summary>
        /// <param name="_now">时间</param>
        /// <returns>时间在240分钟中的索引</returns>
        private int GetRelativeStartTimeIndex(DateTime _now)
        {
            // Same HHmm conversion as GetOrderStartOrEndTimeIndex, applied to the given time. Only
            // the hour and minute of _now are used.
            int opentmp = 0;
            DateTime t_openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int now = int.Parse(_now.ToString("HHmm"));
            int openTime = int.Parse(t_openTime.ToString("HHmm"));
            if (now < openTime)
            {
                opentmp = 0;
            }
            else
            {
                opentmp = Utility.GetSeconds(openTime, now) / 60;
            }
            // These checks read StartPlanIndexIn240WhenInit, not opentmp, so opentmp itself is not
            // clamped here.
            if (StartPlanIndexIn240WhenInit < 0)
                opentmp = 0;

            if (StartPlanIndexIn240WhenInit > 239)
                opentmp = 239;
            return opentmp;
        }
        /// <summary>
        /// 初始化结束指针
        /// </summary>
        private void GetCurrentTimeIndex()
        {
            // Measured from the configured end time, not the current clock. An end before 9:30
            // gives 0.
            DateTime t_t_openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int openTime = int.Parse(t_t_openTime.ToString("HHmm"));
            int entrustStart = int.Parse(TradeSetings.TriggerEndTime.ToString("HHmm"));
            if (openTime > entrustStart)
            {
                curTimeIndex = 0;
            }
            else
            {
                curTimeIndex = Utility.GetSeconds(openTime, entrustStart) / 60;
            }
            if (curTimeIndex < 0)
                curTimeIndex = 0;
            // With curTimeIndex at its cap of 239, the last minute CalcVwapPlanAmount counts is
            // 238.
            if (curTimeIndex > 239)
                curTimeIndex = 239;
        }
        /// <summary>
        /// 初始化开始指针
        /// </summary>
        private void InitRelativeStartTimeIndex()
        {
            DateTime t_openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int openTime = int.Parse(t_openTime.ToString("HHmm"));
            // Uses the configured begin time. A begin before 9:30 maps to 0, so pre-open time adds
            // no history minutes.
            int entrustStart = int.Parse(TradeSetings.TriggerBeginTime.ToString("HHmm"));
            if (openTime > entrustStart)
            {
                relativeStartTimeIndex = 0;
            }
            else
            {
                relativeStartTimeIndex = Utility.GetSeconds(openTime, entrustStart) / 60;
            }
            if (relativeStartTimeIndex < 0)
                relativeStartTimeIndex = 0;
            if (relativeStartTimeIndex > 239)
                relativeStartTimeIndex = 239;
        }
        /// <summary>
        /// 初始化Vwap计划下单量字典
        /// </summary>
        public void InitVwapPlanAmountDic()
        {
            // Builds each stock's plan from its current RemainAmount, so after ModifyParam the
            // plan covers only what is still left.
            foreach (var monitor in MonitorItems.Values)
            {
                SortedDictionary<int, double> dayPlan = new SortedDictionary<int, double>();
                double amount = 0.0;
                // Slices are keyed 1..SliceCount; each slice is sized from what is left after the
                // earlier ones, so the sum tends toward RemainAmount but may differ by rounding.
                for (int i = TradeSetings.SliceIndex + 1; i < TradeSetings.SliceCount + 1; ++i)
                {
                    // Passing RemainAmount minus what earlier slices took makes each slice a share
                    // of the remainder. With four equal-volume minutes in the whole-hour branch,
                    // the slices take 1/4, then 1/3 of the rest, then 1/2, then all of it, which
                    // is four equal parts.
                    double a = CalcVwapPlanAmount(relativeStartTimeIndex, curTimeIndex, i, TradeSetings.SliceCount, Multiplier, DependentSliceNum, monitor.RemainAmount - amount, monitor.StockCode);
                    if (dayPlan.ContainsKey(i))
                    {
                        dayPlan[i] = a;
                    }
                    else
                    {
                        dayPlan.Add(i, a);
                    }
                    amount += a;
                }
                double tmpSum = 0.0;
                foreach (double tmp in dayPlan.Values)
                {
                    tmpSum += tmp;
                }
                // Only a debug trace. The comparison is exact, so rounding alone can trigger it,
                // and a plan that does not add up to RemainAmount is kept as it is.
                if (tmpSum != monitor.RemainAmount)
                {
                    SELLAFENUserContext.Logger.LogDebug("" + monitor.StockName);
                }
                if (VwapPlanAmountDic.ContainsKey(monitor.StockCode))
                {
                    VwapPlanAmountDic[monitor.StockCode] = dayPlan;
                }
                else
                {
                    VwapPlanAmountDic.Add(monitor.StockCode, dayPlan);
                }
            }
        }
        /// <summary>
        /// 计算Vwap计划交易量
        /// </summary>
        /// <param name="Plan_Strat_Index_In_240">当日计划开始的交易分钟索引，其值大于等于0，小于240</param>
        /// <param name="Plan_End_Index_In_240">当日计划结束的交易分钟索引，其值大于等于0，小于240</param>
        /// <param name="Index">计划的第几个片</param>
        /// <param name="TotalIndex">计划的总片数</param>
        /// <param name="Muti">分片比例</param>
        /// <param name="DependceNumber">依赖历史数据数量</param>
        /// <param name="Total_Plan_Amount">计划剩余总数量</param>
        /// <param name="stockcode">标的code</param>
        /// <returns>当日计划交易量</returns>
        public double CalcVwapPlanAmount(int Plan_Strat_Index_In_240, int Plan_End_Index_In_240, int Index, int TotalIndex, double Muti, int DependceNumber, double Total_Plan_Amount, string stockcode)
        {
            // The plan never looks at minutes before the monitor was started, even if the
            // configured start is earlier.
            int minIndex = Math.Max(Plan_Strat_Index_In_240, StartPlanIndexIn240WhenInit);
            double ret = 0;
            // Slice numbers start at 1. Zero, negatives and anything past TotalIndex are sized 0.
            if (Index <= 0 || Index > TotalIndex)
            {
                return 0;
            }
            // Multiplier 1 means each slice spans DependceNumber whole hourly-sized steps; the
            // slice gets its share of the remaining volume from down to the plan end.
            if (Muti == 1)
            {
                // Slice Index covers DependceNumber history minutes counted from the plan start.
                // For example, start 10, DependceNumber 2 and Index 3 give minutes 14..15.
                int up = Plan_Strat_Index_In_240 + Index * DependceNumber - 1;
                int down = Plan_Strat_Index_In_240 + (Index - 1) * DependceNumber;
                // Near the end the window stretches to the last planned minute so no tail minutes
                // are left unassigned.
                if (up + DependceNumber > Plan_End_Index_In_240 - 1)
                {
                    up = Plan_End_Index_In_240 - 1;
                }
                // After this, minIndex always equals down. The denominator therefore runs from
                // this window's start to the plan end, and the Math.Max value is not used in this
                // branch.
                if (down != minIndex)
                {
                    minIndex = down;
                }
                double volume = GetDynamicDay(stockcode, down, up, minIndex, Plan_End_Index_In_240 - 1);
                ret = Total_Plan_Amount * Muti * volume;
            }
            else
            {
                int up = Plan_End_Index_In_240 - 1;
                // Sub-hour slices: up steps back one minute per step slices still to come, e.g.
                // M10 (step 6) with 12 slices left moves up back 2.
                up -= (int)((TotalIndex - Index) / (1 / Muti));
                // step is the number of slices that share one history minute. For M30 it is 2,
                // giving the groups {last, last-1}, {last-2, last-3} and so on.
                int step = (int)(1 / Muti);
                // left counts this slice plus the later slices in its minute group. With step 2
                // and 5 slices to go including this one, left is 1; with 4 to go it is 2.
                int left = (TotalIndex - Index + 1) % step;
                if (left == 0)
                {
                    left = step;
                }
                if (up < minIndex)
                {
                    up = minIndex;
                }
                // GetSliceMultiDependent sets DependceNumber to 1 for every sub-hour step, so
                // minIndex becomes up and the window is a single minute measured against up..end.
                if (up - DependceNumber + 1 != minIndex)
                {
                    minIndex = up - DependceNumber + 1;
                }
                double volume = GetDynamicDay(stockcode, up - DependceNumber + 1, up, minIndex, Plan_End_Index_In_240 - 1);
                // volumeOfSlice reweights so the remaining left slices in this window share volume
                // evenly and the rest of the day keeps its weight; mutiNow is this slice's share
                // of what remains.
                double volumeOfSlice = (volume / step) * left + (1 - volume);
                // Example with volume 0.25 and step 2: at left 2 the slice gets 0.125/1, which is
                // 1/8 of remainder R. At left 1 it gets 0.125/0.875, which is 1/7 of the new
                // remainder 7R/8. Both slices therefore take R/8.
                double mutiNow = volume / step / volumeOfSlice;
                ret = Total_Plan_Amount * mutiNow;
            }
            return ret;
        }
        /// <summary>
        /// 计算区间历史交易量占计划区间历史交易量的比例
        /// </summary>
        /// <param name="stockcode">标的code</param>
        /// <param name="down">区间下界</param>
        /// <param name="up">区间上界</param>
        /// <param name="planStart">计划区间下界</param>
        /// <param name="planEnd">计划区间上界</param>
        /// <returns>比例</returns>
        private double GetDynamicDay(string stockcode, int down, int up, int planStart, int planEnd)
        {
            double ret = 0.0;
            double partAmount = 0.0;
            double totalAmount = 0.0;
            // The lookup happens before the range checks, so a stock missing from
            // TodayAmountEveryMinute throws even when the window would return 0.
            double[] amounts = TodayAmountEveryMinute[stockcode];
            // Any window outside 0..239 or reversed yields 0, making the slice size 0 rather than
            // throwing.
            if (!(down <= up && down <= 239 && down >= 0 && up <= 239) || up < 0)
            {
                return 0;
            }
            if (!(planStart <= planEnd && planStart <= 239 && planStart >= 0 && planEnd <= 239) || planEnd < 0)
            {
                return 0;
            }
            // Both sums include their end minute: the window adds down..up and the total adds
            // planStart..planEnd. The window need not lie inside the plan range, which is why the
            // ratio is capped below.
            for (int i = down; i < (up + 1 < 240 ? up + 1 : 240); i++)
            {
                partAmount += amounts[i];
            }
            for (int i = planStart; i < (planEnd + 1 < 240 ? planEnd + 1 : 240); i++)
            {
                totalAmount += amounts[i];
            }
            // A zero total, such as a plan range with no historical volume, returns 0.
            if (totalAmount != 0)
            {
                // Capped at 1 so one slice never takes more than the whole remaining amount.
                ret = partAmount < totalAmount ? partAmount / totalAmount : 1;
            }
            return ret;
        }
        /// <summary>
        /// 计算每片下单量
        /// </summary>
        protected override void CalculateStepAmount()
        {
            // The order is required. The spread comes first, then the direction flag and the
            // ratio, each reading the dictionary the previous step filled for every stock.
            CalcAllPriceSpread();
            CalculatePriceAdjantRatio();
            CalculateAdjustmentRatio();
            // Caps each slice at (1 + 2*AdjustRateHigh) times its VWAP plan, e.g. AdjustRateHigh
            // 0.5 allows at most twice the planned amount.
            orderThreshold = 2 * TradeSetting.AdjustRateHigh;
            foreach (AlgoPortfolioMonitorItem item in MonitorItems.Values)
            {
                // Fallback key, used only when the stock has no milestones; otherwise the loop
                // below sets it.
                int mileStone = TradeSetings.SliceCount;
                // Picks the first milestone at or after the current slice; if the slice is past
                // all of them the last milestone is used.
                foreach (KeyValuePair<int, double> pair in MileStoneIndexList[item.StockCode])
                {
                    mileStone = pair.Key;
                    if (TradeSetings.SliceIndex <= pair.Key)
                    {
                        break;
                    }
                }
                // Throws if SliceIndex is not a key of the plan, so SliceIndex must stay within
                // 1..SliceCount here.
                double vwapAmount = VwapPlanAmountDic[item.StockCode][TradeSetings.SliceIndex];
                // Recomputed from the item's current RemainAmount instead of the stored plan,
                // while vwapAmount stays the plan entry built at Init or ModifyParam.
                double planAmount = CalcVwapPlanAmount(relativeStartTimeIndex, curTimeIndex, TradeSetings.SliceIndex, TradeSetings.SliceCount, Multiplier, DependentSliceNum, item.RemainAmount, item.StockCode);
                SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:vwap计划量={2},当前计划量={3},片={4},关口={5},关口计划量={6},关口已委托量={7},剩余量={8},总片数={9}",
                    ID, item.StockName, vwapAmount, planAmount, TradeSetings.SliceIndex, mileStone, MileStoneIndexList[item.StockCode][mileStone], MileStoneEntrustedAmount[item.StockCode][mileStone], item.RemainAmount, TradeSetings.SliceCount));
                // A missing ratio counts as 0, but CalculateAdjustmentRatio has just written one
                // for each item.
                if (!Adjustmentratio.ContainsKey(item.StockCode))
                {
                    Adjustmentratio.Add(item.StockCode, 0);
                }
                // adjust is the fractional change, ratio when scaling up and 1-e^-ratio when
                // scaling down. It is only logged.
                double adjust = IncreaseOrDecrease[item.StockCode] ? 1 * Adjustmentratio[item.StockCode] : 1 * (1 - Math.Exp(-Adjustmentratio[item.StockCode]));
                SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:调整系数={2}", ID, item.StockName, adjust));
                bool increase = IncreaseOrDecrease[item.StockCode];
                // Favourable move scales up by 1+ratio; unfavourable shrinks by e^-ratio, e.g.
                // ratio 0.5 gives 1.5x or about 0.61x.
                double stepAmount = increase ? planAmount * (1 + Adjustmentratio[item.StockCode]) : planAmount * Math.Exp(-Adjustmentratio[item.StockCode]);
                SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:翘翘板={2},调整后下单量={3}", ID, item.StockName, increase.ToString(), stepAmount));
                // Both lookups use the same key, which InitMileStoneEntrustedAmount copied from
                // MileStoneIndexList, so neither throws while the two stay in step.
                double mileStoneAmount = MileStoneIndexList[item.StockCode][mileStone];
                double entrustedAmount = MileStoneEntrustedAmount[item.StockCode][mileStone];
                // Once a milestone's planned amount is used up, later slices up to that milestone
                // order nothing.
                if (mileStoneAmount - entrustedAmount >= 1e-08)
                {
                    double leftAmount = mileStoneAmount - entrustedAmount;
                    // Before the milestone, the sub-plan is computed only for the log. stepAmount
                    // keeps the adjusted VWAP size and is limited only by leftAmount below.
                    if (TradeSetings.SliceIndex < mileStone)
                    {
                        double mileStonePlan = CalcVwapPlanAmount(TradeSetings.SliceIndex, mileStone, TradeSetings.SliceIndex, mileStone, Multiplier, DependentSliceNum, leftAmount, item.StockCode);
                        SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:关口内计划量={2},下单量={3}", ID, item.StockName, mileStonePlan, stepAmount));
                    }
                    else if (TradeSetings.SliceIndex == mileStone)
                    {
                        // At the milestone slice, everything still unbooked for it is sent
                        // whatever the adjustment said. For example, 5000 planned with 3800 booked
                        // sends 1200.
                        stepAmount = leftAmount;
                        SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:到达关口，下单量={2}", ID, item.StockName, stepAmount));
                    }
                    else
                    {
                        SELLAFENUserContext.Logger.LogDebug("已超过关口");
                    }
                    if (stepAmount > leftAmount)
                    {
                        stepAmount = leftAmount;
                        SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:下单量超过关口剩余量，调整为{2}", ID, item.StockName, stepAmount));
                    }
                }
                else
                {
                    stepAmount = 0;
                    SELLAFENUserContext.Logger.LogDebug("关口计划量=" + mileStoneAmount.ToString() + ",关口已委托量=" + entrustedAmount.ToString());
                }
                if (stepAmount > item.RemainAmount)
                {
                    stepAmount = item.RemainAmount;
                    SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:下单量超过剩余量", ID, item.StockName));
                }
                // The final slice sends everything left, overriding the milestone and remainder
                // caps above, but still subject to the threshold and unit limits below.
                if (TradeSetings.SliceIndex >= TradeSetings.SliceCount)
                {
                    stepAmount = item.RemainAmount;
                    SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:最后一片，下单剩余量", ID, item.StockName));
                }
                if (vwapAmount * (1 + orderThreshold) < stepAmount)
                {
                    stepAmount = vwapAmount * (1 + orderThreshold);
                    SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}:下单量超过阈值", ID, item.StockName));
                }
                // The per-slice limit applies only when it is set and positive. It is checked
                // after the threshold, so it can only lower the amount further.
                if (TradeSetting.UnitCycleCommissionAmountLimit.HasValue && TradeSetting.UnitCycleCommissionAmountLimit.Value > 0 && TradeSetting.UnitCycleCommissionAmountLimit.Value < stepAmount)
                {
                    stepAmount = TradeSetting.UnitCycleCommissionAmountLimit.Value;
                }
                // Rounded to lots of 100; the rounded amount is what is booked against the
                // milestone so booked totals match what is ordered.
                item.StepAmount = Utility.Round(stepAmount, TradeSetting.RoundingMethod, 100);
                // Books the rounded amount against the first milestone at or after this slice.
                // When the slice is past every milestone, no key matches and nothing is booked.
                foreach (KeyValuePair<int, double> pair in MileStoneIndexList[item.StockCode])
                {
                    if (TradeSetings.SliceIndex <= pair.Key)
                    {
                        MileStoneEntrustedAmount[item.StockCode][pair.Key] += item.StepAmount;
                        break;
                    }
                }
                SELLAFENUserContext.Logger.LogDebug(string.Format("{0}-{1}-{2}-{3}/{4}:下单量={5},剩余量={6},比例={7}",
                    ID, item.StockName, DateTime.Now, TradeSetings.SliceIndex, TradeSetings.SliceCount, item.StepAmount, item.RemainAmount, Math.Round(item.StepAmount * 1d / item.RemainAmount, 2)));
            }
        }
        /// <summary>
        /// 获取下一次触发时间
        /// </summary>
        /// <returns>触发时间</returns>
        protected override DateTime? GetNextTriggerTime()
        {
            // Returns the trigger at SliceIndex, which ProcessSingle registers as the time of its
            // next call.
            if (TradeSetings.SliceIndex >= TradeSetings.SliceCount)
                return null;
            return TrigerTimes[TradeSetings.SliceIndex];
        }
        /// <summary>
        /// 获取委托价格，超出限价时不委托
        /// </summary>
        /// <param name="item">监控条目</param>
        /// <param name="limitPrice">限价</param>
        /// <returns>委托价格</returns>
        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            // A null base price means no order this slice, and the limit check is skipped.
            double? price = base.GetEntrustPrice(item, out limitPrice);
            if (!price.HasValue)
            {
                return null;
            }
            // The limit is computed from the current snapshot and the four limit settings. When it
            // is null, no limit applies and the base price goes out unchanged.
            limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket), TradeSetting.RelativeLimitPrice, TradeSetting.LimitForm, TradeSetting.LimitAmount, TradeSetting.LimitPrice);
            if (!limitPrice.HasValue)
            {
                return price;
            }
            if (TradeSetings.EntrustBS == EntrustBS.Buy)
            {
                // Buy orders go out only at or below the limit and sells only at or above;
                // otherwise no order this slice.
                price = limitPrice >= price ? price : null;
            }
            else
            {
                price = limitPrice <= price ? price : null;
            }
            return price;
        }
        /// <summary>
        /// 计算历史平均交易量及方差-代码复用
        /// </summary>
        private void CalcHistoryAsyAmountAndSD()
        {
            // HistorySD is replaced here but TodayAmountEveryMinute is not, so callers must create
            // that dictionary first; the per-item work locks on both.
            HistorySD = new Dictionary<string, double>();
            // Processes all items concurrently and returns only when every one is done, so the log
            // below sees complete data. An exception in any item surfaces here as an
            // AggregateException.
            Parallel.ForEach(MonitorItems.Values, CalcItemHistoryAmountAndSD);
            StringBuilder builder = new StringBuilder();
            // Logs one line per stock: its code followed by its 240 estimates.
            foreach (KeyValuePair<string, double[]> kvp in TodayAmountEveryMinute)
            {
                builder.AppendLine();
                builder.Append(kvp.Key + ",");
                foreach (double d in kvp.Value)
                {
                    builder.Append(d.ToString() + ",");
                }
            }
            SELLAFENUserContext.Logger.LogDebug(string.Format("ID" + ID + "平均交易量历史值[{0}]", builder.ToString()));
        }

        /// <summary>
        /// 按设置的估算方式计算历史值
        /// </summary>
        /// <param name="v">历史序列</param>
        /// <returns>估算值</returns>
        private double CalcHistoryAverageByType(double[] v)
        {
            double ret = 0.0;
            // VbAlgoHandled uses the median, Weighted uses the linear weighting, and MeanSD and
            // any unlisted method use the plain mean.
            switch (TradeSetting.TradeAMountEstimatedMethod)
            {
                case TradeAMountEstimatedMethodType.VbAlgoHandled:
                    ret = CalcHistoryMedian(v);
                    break;
                case TradeAMountEstimatedMethodType.MeanSD:
                    ret = CalcHistoryMean(v);
                    break;
                case TradeAMountEstimatedMethodType.Weighted:
                    ret = CalcHistoryWeighted(v);
                    break;
                default:
                    ret = CalcHistoryMean(v);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 简单算术平均
        /// </summary>
        /// <param name="values">历史序列</param>
        /// <returns>平均值</returns>
        private double CalcHistoryMean(double[] values)
        {
            double ret = 0;
            // An empty history gives 0 instead of letting Average throw on an empty sequence.
            if (values.Count() == 0)
            {
                return ret;
            }
            ret = values.Average();
            return ret;
        }
        /// <summary>
        /// 历史序列中位数
        /// </summary>
        /// <param name="values">历史序列</param>
        /// <returns>中位数</returns>
        private double CalcHistoryMedian(double[] values)
        {
            double ret = 0;
            if (values.Count() == 0)
            {
                return ret;
            }
            // Sorts the caller's array in place; the array is a fresh copy per minute, so nothing
            // else sees the reorder.
            Array.Sort(values);
            if (values.Count() % 2 == 0)
            {
                // An even count averages the two middle values, so 1,3,5,7 gives 4. An odd count
                // takes the middle value.
                ret = (values[values.Count() / 2] + values[values.Count() / 2 - 1]) / 2;
            }
            else
            {
                ret = values[(values.Count() - 1) / 2];
            }
            return ret;
        }
        /// <summary>
        /// 加权平均
        /// </summary>
        /// <param name="values">历史序列</param>
        /// <returns>加权平均值</returns>
        private double CalcHistoryWeighted(double[] values)
        {
            // An empty array returns 0, since neither loop runs.
            var avg = 0.0;
            var totalWeighted = 0.0;
            var total = values.Count();
            for (int i = 0; i < values.Count(); i++)
            {
                var index = values.Count() - i;
                // Weights rise linearly from 0.1 for the first element to 1 for the last, e.g.
                // three values get 0.1, 0.55, 1; a single value makes total-1 zero and the weight
                // NaN.
                var currentWeighted = 1 - (((index - 1) * 0.9) / (total - 1));
                totalWeighted += currentWeighted;
            }
            for (int i = 0; i < values.Count(); i++)
            {
                var index = values.Count() - i;
                var currentWeighted = 1 - (((index - 1) * 0.9) / (total - 1));
                // Dividing by totalWeighted normalises the weights. For example, 10,20,30 with
                // weights 0.1, 0.55 and 1 (sum 1.65) gives 42/1.65, about 25.45, pulled toward the
                // last value.
                avg += (currentWeighted * values[i])/ totalWeighted;
            }
            return avg;
        }
        /// <summary>
        /// 计算标的价差
        /// </summary>
        private void CalcAllPriceSpread()
        {
            foreach (AlgoPortfolioMonitorItem item in MonitorItems.Values)
            {

                // A missing quote stores 0 for the stock, while an unusable price further down
                // keeps the last stored value.
                double priceSpread = 0.0;
                double nowSpread = 0.0;

                QuoteSnapshot quote = QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket);
                if (quote == null)
                {
                    SELLAFENUserContext.Logger.LogDebug(string.Format("" + ID + "获取" + item.StockCode + "即时报价为空！"));
                    if (NormalPercentagePriceSpread.ContainsKey(item.StockCode))
                    {
                        NormalPercentagePriceSpread[item.StockCode] = priceSpread;
                    }
                    else
                    {
                        NormalPercentagePriceSpread.Add(item.StockCode, priceSpread);
                    }
                    // Skips only this stock; later stocks still get their spread this slice.
                    continue;
                }
                decimal wavp = quote.WAvgPrice;

                if (wavp > decimal.Zero && quote.LastPrice > decimal.Zero)
                {
                    // Relative distance of the last price from the weighted average price. For
                    // example, 10.2 against 10.0 is 0.02, which becomes 2 with a HistorySD of
                    // 0.01.
                    nowSpread = (double)((quote.LastPrice - wavp) / wavp);
                    if (HistorySD.ContainsKey(item.StockCode) && HistorySD[item.StockCode] > 0)
                    {
                        // Spread is expressed in historical standard deviations; a zero SD
                        // leaves it 0.
                        priceSpread = nowSpread / HistorySD[item.StockCode];
                    }
                }
                else
                {
                    // With no usable price, the previous value is reused, or 0 the first time.
                    if (NormalPercentagePriceSpread.ContainsKey(item.StockCode))
                    {
                        priceSpread = NormalPercentagePriceSpread[item.StockCode];
                    }
                    else
                    {
                        priceSpread = 0.0;
                    }
                }
                if (NormalPercentagePriceSpread.ContainsKey(item.StockCode))
                {
                    NormalPercentagePriceSpread[item.StockCode] = priceSpread;
                }
                else
                {
                    NormalPercentagePriceSpread.Add(item.StockCode, priceSpread);
                }
            }
        }
        /// <summary>
        /// 计算标的是否翘翘板
        /// </summary>
        private void CalculatePriceAdjantRatio()
        {
            // A spread of exactly 0 falls into the else branch and counts as favourable. Because
            // && binds tighter than ||, each side pairs one sign with one direction. Every stock
            // needs an entry in NormalPercentagePriceSpread, which CalcAllPriceSpread supplies.
            foreach (AlgoPortfolioMonitorItem item in MonitorItems.Values)
            {
                //(1)价差>0, 且交易方向为买；
                //(2)价差<0, 且交易方向为卖；
                //则IncreaseOrDecrease = False，否则为True
                if (NormalPercentagePriceSpread[item.StockCode] > 0 && TradeSetings.EntrustBS == EntrustBS.Buy || NormalPercentagePriceSpread[item.StockCode] < 0 && TradeSetings.EntrustBS == EntrustBS.Sell)
                {
                    if (IncreaseOrDecrease.ContainsKey(item.StockCode))
                    {
                        IncreaseOrDecrease[item.StockCode] = false;
                    }
                    else
                    {
                        IncreaseOrDecrease.Add(item.StockCode, false);
                    }
                    SELLAFENUserContext.Logger.LogDebug(string.Format("" + ID + "code=" + item.StockCode + "计算没有翘翘板"));
                }
                else
                {
                    if (IncreaseOrDecrease.ContainsKey(item.StockCode))
                    {
                        IncreaseOrDecrease[item.StockCode] = true;
                    }
                    else
                    {
                        IncreaseOrDecrease.Add(item.StockCode, true);
                    }
                    SELLAFENUserContext.Logger.LogDebug(string.Format("" + ID + "code=" + item.StockCode + "计算有翘翘板"));
                }
            }
        }
        /// <summary>
        /// 调整资金计算的比例
        /// </summary>
        private void CalculateAdjustmentRatio()
        {
            foreach (AlgoPortfolioMonitorItem item in MonitorItems.Values)
            {
                // Only the size of the spread matters here; its direction is already captured in
                // IncreaseOrDecrease.
                double priceSpread = System.Math.Abs(NormalPercentagePriceSpread[item.StockCode]);
                double ratio = 0.0;
                // With Threshold exactly 2, spreads of 2 or more take the first branch and no
                // spread can both exceed 2 and be below it. The division by 2 - Threshold is
                // therefore never reached with a zero divisor.
                if (TradeSetting.Threshold <= 2)
                {
                    if (priceSpread >= 2)
                    {
                        ratio = TradeSetting.AdjustRateHigh;
                    }
                    else if (priceSpread > TradeSetting.Threshold)
                    {
                        // Linear from 0.1 at the threshold up to AdjustRateHigh at 2 SD, e.g.
                        // threshold 1, high 0.5, spread 1.5 gives 0.3.
                        ratio = (System.Math.Abs(NormalPercentagePriceSpread[item.StockCode]) - TradeSetting.Threshold) * (TradeSetting.AdjustRateHigh - 0.1) / (2.0 - TradeSetting.Threshold) + 0.1;
                    }
                    else
                    {
                        ratio = 0.0;
                    }
                }
                else
                {
                    // Above a Threshold of 2 there is no ramp: the ratio jumps from 0 to
                    // AdjustRateHigh once the spread passes Threshold.
                    if (priceSpread > TradeSetting.Threshold)
                    {
                        ratio = TradeSetting.AdjustRateHigh;
                    }
                    else
                    {
                        ratio = 0.0;
                    }
                }
                if (Adjustmentratio.ContainsKey(item.StockCode))
                {
                    Adjustmentratio[item.StockCode] = ratio;
                }
                else
                {
                    Adjustmentratio.Add(item.StockCode, ratio);
                }
                SELLAFENUserContext.Logger.LogDebug(string.Format("" + ID + "code=" + item.StockCode + "计算资金比例=" + ratio));
            }
        }

        /// <summary>
        /// 计算参与起始index
        /// </summary>
        private void GetVwapAdjustmentStageCal()
        {
            // Minutes from start of monitoring to the end time; each adjustment setting caps the
            // milestone stage length at 5 to 30 minutes.
            int aa = curTimeIndex - StartPlanIndexIn240WhenInit;
            // aa is negative when the end time is before the moment of initialisation. It then
            // becomes 0, which sends CalcOrderThreshold down its single-milestone branch.
            if (aa < 0)
            {
                aa = 0;
            }
            switch (TradeSetting.TimeRangeToAdjust)
            {
                // Outset and unlisted values use the whole remaining span as one stage.
                // SustainAdjustment shares the 30 cap with Five.
                case TimeRangeToAdaptiveType.Outset:
                    vwapAdjustmentStageCals = aa;
                    break;
                case TimeRangeToAdaptiveType.One:
                    vwapAdjustmentStageCals = aa < 5 ? aa : 5;
                    break;
                case TimeRangeToAdaptiveType.Two:
                    vwapAdjustmentStageCals = aa < 10 ? aa : 10;
                    break;
                case TimeRangeToAdaptiveType.Three:
                    vwapAdjustmentStageCals = aa < 15 ? aa : 15;
                    break;
                case TimeRangeToAdaptiveType.Four:
                    vwapAdjustmentStageCals = aa < 20 ? aa : 20;
                    break;
                case TimeRangeToAdaptiveType.Five:
                    vwapAdjustmentStageCals = aa < 30 ? aa : 30;
                    break;
                case TimeRangeToAdaptiveType.SustainAdjustment:
                    vwapAdjustmentStageCals = aa < 30 ? aa : 30;
                    break;
                default:
                    vwapAdjustmentStageCals = aa;
                    break;
            }
        }
        /// <summary>
        /// 初始化所有标的序列-对应240分钟的关口
        /// </summary>
        private void InitMileStoneIndexList()
        {
            // With no time left after initialisation the plan runs to minute 238.
            int PlanEnd = curTimeIndex > StartPlanIndexIn240WhenInit ? curTimeIndex - 1 : 238;
            // PlanStart is the later of the configured begin and the moment of initialisation, so
            // minutes already past are not planned.
            int PlanStart = relativeStartTimeIndex > StartPlanIndexIn240WhenInit ? relativeStartTimeIndex : StartPlanIndexIn240WhenInit;
            int MileStoneStart = relativeStartTimeIndex > StartPlanIndexIn240WhenInit ? relativeStartTimeIndex + DependentSliceNum : StartPlanIndexIn240WhenInit + DependentSliceNum;
            int FirstMileStone = 1;
            // Number of stages covering the plan span, rounded up, e.g. 100 minutes with stage 30
            // gives 4.
            FirstMileStone = vwapAdjustmentStageCals <= 0 ? 1 : (int)Math.Ceiling((PlanEnd - PlanStart + 1) * 1.0 / vwapAdjustmentStageCals);
            if (!(FirstMileStone > 0))
            {
                FirstMileStone = 1;
            }
            MileStoneIndexList = new Dictionary<string, SortedDictionary<int, double>>();
            foreach (AlgoPortfolioMonitorItem item in MonitorItems.Values)
            {
                SortedDictionary<int, double> newPlan = new SortedDictionary<int, double>();
                // A span no longer than one stage becomes a single milestone holding the whole
                // remaining amount.
                if (PlanEnd <= PlanStart + vwapAdjustmentStageCals - 1)
                {
                    newPlan.Add(PlanEnd, item.RemainAmount);
                }
                else
                {
                    // Milestones here are keyed by the last minute of each stage. A plan of 0..99
                    // with stage 30 gives keys 29, 59, 89 and 99, with the last stage cut short at
                    // PlanEnd.
                    for (int i = 0; i < FirstMileStone; ++i)
                    {
                        int downedge = PlanStart + i * vwapAdjustmentStageCals;
                        int upedge = downedge + vwapAdjustmentStageCals - 1;
                        if (upedge > PlanEnd)
                        {
                            upedge = PlanEnd;
                        }
                        // A stage that starts at or past its clipped end collapses to that single
                        // minute.
                        if (downedge >= upedge)
                        {
                            downedge = upedge;
                        }
                        // Each stage gets RemainAmount times its share of the plan's historical
                        // volume, so the amounts add up to RemainAmount when the stages tile the
                        // plan without overlap.
                        double currentAmount = item.RemainAmount * GetDynamicDay(item.StockCode, downedge, upedge, PlanStart, PlanEnd);
                        newPlan.Add(upedge, currentAmount);
                    }
                }
                MileStoneIndexList.Add(item.StockCode, newPlan);
            }
        }
        /// <summary>
        /// 初始化所有标的已经参与到对应关口的量
        /// </summary>
        private void InitMileStoneEntrustedAmount()
        {
            // Rebuilt from MileStoneIndexList with every amount at 0. It must run after
            // CalcOrderThreshold, and it discards anything booked before.
            MileStoneEntrustedAmount = new Dictionary<string, SortedDictionary<int, double>>();
            foreach (var kvp in MileStoneIndexList)
            {
                var newdic = new SortedDictionary<int, double>();
                foreach (var kvp1 in kvp.Value)
                {
                    newdic.Add(kvp1.Key, 0);
                }
                if (MileStoneEntrustedAmount.ContainsKey(kvp.Key))
                {
                    MileStoneEntrustedAmount[kvp.Key] = newdic;
                }
                else
                {
                    MileStoneEntrustedAmount.Add(kvp.Key, newdic);
                }
            }
        }
        /// <summary>
        /// 暂停恢复执行后的操作
        /// </summary>
        protected override void SuspendToRuning()
        {
            // Now keeps the schedule and only corrects the index. Origin shifts every slice not
            // yet run by the paused time. Any other value changes nothing before
            // OrderAfterSuspend.
            switch (TradeSetting.ProcessAfterRestart)
            {
                case ProcessType.Now:
                    CorrectSliceIndex();
                    break;
                case ProcessType.Origin:
                    var suspendSeconds = 0;
                    // Only the time actually paused inside the trading window shifts the schedule.
                    if (!TradeSetings.LastSuspendTime.HasValue || DateTime.Now < TradeSetings.TriggerBeginTime)
                    {
                        suspendSeconds = 0;
                    }
                    else
                    {
                        if (TradeSetings.LastSuspendTime < TradeSetings.TriggerBeginTime)
                            TradeSetings.LastSuspendTime = TradeSetings.TriggerBeginTime;
                        // For example, a pause at 10:00 resumed at 10:05 shifts the end time and
                        // every remaining trigger by GetSeconds between the clamped pause time and
                        // now.
                        suspendSeconds = Utility.GetSeconds(TradeSetings.LastSuspendTime.Value, DateTime.Now);
                    }
                    TradeSetings.TriggerEndTime = Utility.AddTradeSeconds(TradeSetings.TriggerEndTime, suspendSeconds);
                    //触发时间全部延后
                    for (int i = TradeSetings.SliceIndex; i < TradeSetings.SliceCount; i++)
                    {
                        TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], suspendSeconds);
                    }
                    //移除执行时间为非交易时间段的片
                    for (int i = TradeSetings.SliceCount - 1; i >= 0; i--)
                    {
                        if (Utility.IsTradeTime(TrigerTimes[i]) == null)
                        {
                            TrigerTimes.RemoveAt(i);
                        }
                    }
                    // Throws if every slice falls outside trading time.
                    TradeSetings.TriggerEndTime = TrigerTimes.Last();
                    // Only the trigger times, end time and slice count change here.
                    // VwapPlanAmountDic and the milestones keep the keys they were built with.
                    TradeSetings.SliceCount = TrigerTimes.Count;
                    CorrectSliceIndex();
                    break;
            }
            OrderAfterSuspend();
            try
            {
                // Any exception here, including an index outside TrigerTimes, is logged with the
                // out-of-range message, and nothing is scheduled.
                if (CanOrder())
                {
                    log.AddLog(string.Format(Strings.RestartWork, ID, TrigerTimes[TradeSetings.SliceIndex]), HSLogLevel.Info);
                    SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], new Action(ProcessSingle), ID + Strings.FlagWork);
                }
                else
                {
                    log.AddLog(string.Format(Strings.NotInTimeRangeTradeError, DateTime.Now), HSLogLevel.Warn);
                }
            }
            catch
            {
                log.AddLog(string.Format(Strings.NotInTimeRangeTradeError, DateTime.Now), HSLogLevel.Warn);
            }
        }

        /// <summary>
        /// 修改委托参数
        /// </summary>
        /// <param name="algoSetting">算法参数设置</param>
        /// <param name="stockcode">标的code，"",说明修改所有标的，否则修改对应标的</param>
        /// <param name="tradeMonitor">引用类型的单个和修改无关，若为null，则默认使用当前类作为引用</param>
        public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {
            // The base method runs first, before this method replaces TradeSetings.
            base.ModifyParam(algoSetting, stockcode, tradeMonitor);
            tradeMonitor = tradeMonitor == null ? this : tradeMonitor;
            // Captured before TradeSetings is replaced. When tradeMonitor is this, oldsetting
            // still refers to the old object, whose SliceIndex says how many trigger times to
            // keep.
            AlgorithmSetting oldsetting = tradeMonitor.TradeSetings;
            TradeSetting = (AlgoAdptiveVwapSetting)algoSetting;
            this.TradeSetings = new AlgorithmSetting
            {
                TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute),
                ContineOrderStep = TradeSetting.ContinuousCommissionTime,
                AlgorithmicType = AlgorithmicType.AlgoAdaptive_Vwap,
                EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell,
                Handicap = TradeSetting.Handicap,
                NeedStop = false,
                Offset = TradeSetting.OffsetAmount,
                Step = Utility.GetSliceSetp(TradeSetting.TimeStep),
                WithdrawSpan = TradeSetting.WithdrawalTime,
                TradeStatus = AlgoTradeStatus.Suspended
            };
            // AdjustTaskTime sets both begin and end and recounts the slices, replacing this
            // count. The kept range below needs the old SliceIndex to be 0 or more, since GetRange
            // throws on a negative count, and tradeMonitor must be an AlgoStepTimerTradeMonitor.
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            // Slices already run are kept as they were; AdjustTaskTime adds only times after the
            // last kept one.
            TrigerTimes = ((AlgoStepTimerTradeMonitor)tradeMonitor).TrigerTimes.GetRange(0, oldsetting.SliceIndex).ToList();
            //计算触发时间
            AdjustTaskTime();
            CorrectSliceIndex();
            // All plan data is rebuilt from the current remaining amount; order matters because
            // each step reads fields set by the one before.
            TodayAmountEveryMinute = new Dictionary<string, double[]>();
            HistorySD = new Dictionary<string, double>();
            NormalPercentagePriceSpread = new Dictionary<string, double>();
            IncreaseOrDecrease = new Dictionary<string, bool>();
            Adjustmentratio = new Dictionary<string, double>();
            MileStoneIndexList = new Dictionary<string, SortedDictionary<int, double>>();
            MileStoneEntrustedAmount = new Dictionary<string, SortedDictionary<int, double>>();
            VwapPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();

            InitRelativeStartTimeIndex();
            GetOrderStartOrEndTimeIndex();
            GetCurrentTimeIndex();
            GetVwapAdjustmentStageCal();
            GetSliceMultiDependent();
            CalcHistoryAsyAmountAndSD();
            InitVwapPlanAmountDic();
            CalcOrderThreshold(VwapPlanAmountDic, vwapAdjustmentStageCals, Multiplier, DependentSliceNum);
            InitMileStoneEntrustedAmount();
            // Every item restarts suspended with the new times. RemainAmount and the entrust
            // history stay, so the rebuilt plan covers only what is left.
            foreach (var monitorItem in MonitorItems.Values)
            {
                monitorItem.EndTime = TradeSetings.TriggerEndTime;
                monitorItem.ID = ID.ToString();
                monitorItem.CompareObject.RefType = algoSetting.CompRef;
                monitorItem.StarteTime = TradeSetings.TriggerBeginTime;
                monitorItem.EndTime = TradeSetings.TriggerEndTime;
                monitorItem.TradeStatus = AlgoTradeStatus.Suspended;
                foreach (var entrustInfo in monitorItem.EntrusDetail)
                {
                    // Live entrusts are marked canceled since the monitor restarts suspended under
                    // new parameters.
                    if (entrustInfo.Status == AlgoTradeStatus.Trading || entrustInfo.Status == AlgoTradeStatus.Suspended)
                    {
                        entrustInfo.Status = AlgoTradeStatus.Canceled;
                    }
                    // Stop times are recomputed against the new trigger list for every entrust,
                    // whether canceled or not.
                    GetEntrustInfoStopTime(entrustInfo);
                }
            }
            CloneResponse(tradeMonitor);
        }
        /// <summary>
        /// 调整任务启停时间
        /// </summary>
        private void AdjustTaskTime()
        {
            // Works like InitTriggerTime but keeps the times already in TrigerTimes. The caller
            // corrects the -1 index afterwards.
            TradeSetings.SliceIndex = -1;

            TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);

            DateTime temptime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            int sliceIndex = 0;
            temptime = Utility.AddTradeSeconds(temptime, TradeSetings.Step * (sliceIndex + 1));
            Random random = new Random();
            var kept = TrigerTimes.Count;
            // Example with a 10-minute step and a last kept time of 10:00: candidates 9:40 to
            // 10:00 are skipped and 10:10 onward are added. Once one is added, the rest are a full
            // step apart and all pass.
            while (temptime <= TradeSetings.TriggerEndTime)
            {
                // Times earlier than half a step after the last kept one are skipped; random
                // offsets are applied only to the times added after the kept ones.
                if (TrigerTimes.Count == 0 || temptime >= Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step / 2.0))
                {
                    TrigerTimes.Add(temptime);
                }
                temptime = Utility.AddTradeSeconds(temptime, TradeSetings.Step);
            }
            for (int i = kept; i < TrigerTimes.Count; i++)
            {
                double offsetSeconds = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                if (i == TrigerTimes.Count - 1)//最后一次必须早于结束时间
                {
                    offsetSeconds = offsetSeconds > 0 ? 0 : offsetSeconds;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], offsetSeconds);
            }
            TradeSetings.SliceCount = TrigerTimes.Count;
        }
        /// <summary>
        /// 计算委托条目的截止时间
        /// </summary>
        /// <param name="entrustInfo">委托条目</param>
        protected override void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        {
            // A slice's order expires when the next slice fires; the last one expires one step
            // after the last trigger.
            if (entrustInfo.SliceIndex + 1 < TradeSetings.SliceCount)//每片结束时间为委托下一片开始时间
                entrustInfo.StopTime = TrigerTimes[entrustInfo.SliceIndex + 1];
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount)//每片结束时间为总结束时间+随机时间偏移
            {
                // The base expiry is jittered by up to the offset share of a step either way, so
                // it may land before or after one step past the final trigger.
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step);
                Random random = new Random();
                double offsetSeconds = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, offsetSeconds);
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount + 1)//每片结束时间为总结束时间+随机时间偏移
            {
                // An entrust numbered SliceCount, one past the last slice, gets two steps with
                // twice the jitter range. Higher numbers fall back to the base rule.
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step * 2);
                Random random = new Random();
                double offsetSeconds = (random.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step * 2;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, offsetSeconds);
            }
            else
                base.GetEntrustInfoStopTime(entrustInfo);
        }

        /// <summary>
        /// Parallel worker for one stock. It reduces the stock's minute bars to 240 per-minute
        /// volume estimates and one spread volatility, and writes both into shared dictionaries
        /// under locks.
        /// </summary>
        private void CalcItemHistoryAmountAndSD(AlgoPortfolioMonitorItem item)
        {
            List<List<KLineInfo>> lst = Utility.GetKLinesMinuteByDays(item.StockCode, item.StockMarket, 60);
            // Layout is [minute, day] so that one minute's history across days is contiguous for
            // the row copy below; each lst[i] must hold at least 240 minute bars.
            double[,] array = new double[240, 60];
            // lst may hold at most 60 day lists, the array's second dimension. Columns beyond
            // lst.Count stay 0 and are still among the 60 samples each minute's estimate sees.
            for (int index1 = 0; index1 < 240; ++index1)
            {
                int i = 0;
                while (i < lst.Count)
                {
                    array[index1, i] = lst[i][index1].Amount;
                    ++i;
                }
            }
            double[] values = new double[240];
            for (int index1 = 0; index1 < values.Length; index1++)
            {
                double[] newdouble = new double[60];
                int j = index1;
                // Each row of the 240x60 array is 60 doubles, so 480 bytes; row j starts at byte
                // 480*j, copying exactly the 60 daily samples for minute j.
                Buffer.BlockCopy(array, 480 * j, newdouble, 0, 480);
                values[index1] = CalcHistoryAverageByType(newdouble);
            }
            // If history sums to zero, every minute gets weight 1, so volume ratios become evenly
            // spaced time ratios instead of all returning 0.
            if (values.Count() == 0 || values.Sum() == 0)
            {
                for (int x = 0; x < values.Count(); x++)
                {
                    values[x] = 1;
                }
            }
            // Parallel.ForEach runs this per stock at once, so writes to the shared dictionaries
            // must be locked.
            lock (TodayAmountEveryMinute)
            {
                if (TodayAmountEveryMinute.Count() == 0 || !TodayAmountEveryMinute.ContainsKey(item.StockCode))
                {
                    TodayAmountEveryMinute.Add(item.StockCode, values);
                }
                else
                {
                    TodayAmountEveryMinute[item.StockCode] = values;
                }
            }
            List<double> allprice = new List<double>();
            int count = lst.Count;
            // Each day restarts its cumulative totals and its spread list, so the running average
            // and the carried-forward spread never cross days.
            for (int i = 0; i < count; ++i)
            {
                double total = 0.0;
                double totalZJ = 0.0;
                List<double> priceSpread = new List<double>();
                foreach (KLineInfo p in lst[i])
                {
                    double wAvgPrice = 0;
                    if (p.Amount > 0 && p.Balance > 0)
                    {
                        // Dividing balance by amount and by 100 treats amount as lots of 100
                        // shares; thisPrice and the running average are on the same scale, so the
                        // ratio is unaffected.
                        var thisPrice = p.Balance / p.Amount / 100;
                        total += p.Balance;
                        totalZJ += p.Amount;
                        var wavg = total / totalZJ / 100;
                        // Each minute's spread is its average price against the cumulative day
                        // average to that minute, e.g. 10.1 vs 10.0 gives 0.01.
                        wAvgPrice = (thisPrice - wavg) / wavg;
                    }
                    else
                    {
                        // A minute with no trades repeats the previous minute's spread for that
                        // day, or 0 at the start of the day.
                        wAvgPrice = priceSpread.Count == 0 ? 0 : priceSpread.LastOrDefault();
                    }
                    priceSpread.Add(wAvgPrice);
                    // allprice pools every minute of every day for the standard deviation below.
                    allprice.Add(wAvgPrice);
                }
            }
            StringBuilder priceDivAmount = new StringBuilder();
            foreach (var p in allprice)
            {
                priceDivAmount.Append(p.ToString() + ",");
            }

            SELLAFENUserContext.Logger.LogDebug(string.Format("" + ID + "code=" + item.StockCode + "价差[{0}]", priceDivAmount.ToString()));
            // With no bars at all the volatility stays 0, and CalcAllPriceSpread then leaves this
            // stock's spread at 0.
            double charUChen = 0.0;
            if (allprice.Count() > 0)
            {
                double v = allprice.Average();
                double SD = 0.0;

                foreach (var d in allprice)
                {
                    double sumTmp = Math.Pow(d - v, 2);
                    SD += sumTmp;
                }
                // Population standard deviation over every minute of every day; it scales the live
                // spread in CalcAllPriceSpread.
                charUChen = Math.Sqrt(SD / allprice.Count());
            }
            lock (HistorySD)
            {
                if (HistorySD.ContainsKey(item.StockCode))
                {
                    HistorySD[item.StockCode] = charUChen;
                }
                else
                {
                    HistorySD.Add(item.StockCode, charUChen);
                }
            }
            SELLAFENUserContext.Logger.LogDebug(string.Format("" + ID + "code=" + item.StockCode + "波动率[{0}]", charUChen));
        }

        /// <summary>
        /// Timer callback that Init registers at the begin time. It only starts the compare
        /// objects, the same call ProcessSingle repeats on each slice.
        /// </summary>
        private void StartOrderTimeSpan()
        {
            foreach (var item in MonitorItems)
            {
                item.Value.CompareObject.StartOrEndTimeSpan(true);
            }
        }
    }
}
