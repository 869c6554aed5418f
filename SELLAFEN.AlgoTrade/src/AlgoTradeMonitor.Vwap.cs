/*
 * Splits each stock's target amount into timed child-order slices whose sizes follow a predicted
 * intraday volume profile. Init turns the VWAP setting into an AlgorithmSetting and builds one
 * monitor item per stock. It then generates jittered trigger times, derives 240-minute indexes,
 * loads per-minute predicted amounts from 60 days of minute bars, and schedules ProcessSingle.
 * Each ProcessSingle run withdraws pending orders, sizes the slice through CalculateStepAmount,
 * CalcVwapPlanAmount and GetVWAPMaxValue, sends orders, and reschedules itself at the next trigger
 * until none remain. TrigerTimes, TradeSetings.SliceIndex and MaxDict are shared by all of these,
 * and SuspendToRuning and ModifyParam rebuild them when a run resumes or its settings change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SELLAFEN.DataCenter;
using Amib.Threading;
using Newtonsoft.Json;
using System.Xml.Serialization;
namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// VWAP算法
    /// </summary>
    public class AlgoVWAPTradeMonitor : AlgoStepTimerTradeMonitor
    {
        /// <summary>
        /// Per-stock predicted traded amount for each of the 240 session minutes, keyed by stock
        /// code. CalcStockMaxAmount fills it and GetVWAPMaxValue reads it; the indexer throws if a
        /// stock has no entry yet.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, double[]> MaxDict;//最大成交量字典，键值股票代码，值为估算交易量列表
        /// <summary>
        /// 交易参数设置
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AlgoVwapSetting tradeSetting;//交易参数设置
        /// <summary>
        /// Slice length as a fraction of a minute for sub-minute steps (5 s gives 5/60), otherwise
        /// 1. It is passed as Muti to CalcVwapPlanAmount, where exactly 1 selects the whole-minute
        /// branch.
        /// </summary>
        [JsonProperty]
        private double PointStep;
        /// <summary>
        /// Number of 240-minute points one slice covers (1, 2 or 5); passed as DependceNumber.
        /// </summary>
        [JsonProperty]
        private int MultiStep;
        [JsonProperty]
        private Dictionary<string, double> VwapValues;
        /// <summary>
        /// Minute index of the moment Init or ModifyParam ran, clamped to 0..239; stored through
        /// the base GetValue/SetValue pair rather than a plain field.
        /// </summary>
        [JsonProperty]
        private int StartPlanIndexIn240WhenInit
        {
            get { return base.GetValue<int>(() => StartPlanIndexIn240WhenInit); }
            set { base.SetValue<int>(() => StartPlanIndexIn240WhenInit, value); }
        }
        /// <summary>
        /// Minute index of TriggerEndTime; CalcVwapPlanAmount treats this index minus 1 as the last
        /// minute of the plan.
        /// </summary>
        [JsonProperty]
        private int EndPlanIndexIn240WhenInit;
        /// <summary>
        /// Minute index of TriggerBeginTime; the first slice window starts here.
        /// </summary>
        [JsonProperty]
        private int StartIndexIn240WhenInit;
        public AlgoVwapSetting TradeSetting { get => tradeSetting; set => tradeSetting = value;
        }

        /// <summary>
        /// Both dictionaries exist from construction, so CalcStockMaxAmount always has a MaxDict to
        /// lock on.
        /// </summary>
        public AlgoVWAPTradeMonitor()
        {
            MaxDict = new Dictionary<string, double[]>();
            VwapValues = new Dictionary<string, double>();
        }

        /// <summary>
        /// Order matters. TradeSetings must exist before InitStock and InitTriggerTime read its
        /// times and step, and TrigerTimes must exist before CorrectSliceIndex. MonitorItems and
        /// TradeSetting must be set before CalcMaxBid loads history per stock, and the index
        /// methods read TriggerBeginTime and TriggerEndTime.
        /// </summary>
        public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {
            SELLAFENUserContext.Logger.LogDebug(string.Format("启动VWAP算法，时间：{0}", DateTime.Now));
            //初始化参数
            InitTradeParam(algoSetting);
            InitStock(details);
            InitTriggerTime();
            CorrectSliceIndex();
            InitData();
            CalcMaxBid();
            InitEndPlanIndex();
            InitStartPlanIndex();
            InitStartIndex();

            //触发交易
            try
            {
                if (CanOrder())
                {
                    //下单记录到日志

                    SELLAFENUserContext.Logger.LogDebug(string.Format("启动VWAP算法，时间：{0}", DateTime.Now));
                    // Starts the self-rescheduling chain: ProcessSingle re-adds itself under the
                    // same ID + "_" key for every later trigger. The trigger used is the one
                    // CorrectSliceIndex selected.
                    SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], ProcessSingle, ID + "_");
                    // Runs at the current time if the first trigger has already passed, otherwise
                    // at the configured begin time, and calls StartOrEndTimeSpan(true) on every
                    // item's CompareObject.
                    SELLAFENContext.Timer.AddAction(
                            DateTime.Now > TrigerTimes[0] ? DateTime.Now : TradeSetings.TriggerBeginTime,
                            () =>
                            {
                                foreach (var item in this.MonitorItems)
                                {
                                    item.Value.CompareObject.StartOrEndTimeSpan(true);
                                }
                            });
                }
                else
                {
                    SELLAFENUserContext.Logger.LogDebug(string.Format("算法开关未打开。当前时间：{0}", DateTime.Now));
                }
            }
            catch (Exception ex)
            {
                // Any failure while scheduling, including a slice index outside TrigerTimes, is
                // logged here and Init returns normally without a scheduled run.
                SELLAFENUserContext.Logger.LogError(string.Format("算法：{0}，首次触发调度失败：{1}", ID, ex));
            }
        }

        /// <summary>
        /// Copies the VWAP setting into a fresh AlgorithmSetting; begin and end keep only the hour
        /// and minute of the configured times, placed on today's date. Any exception inside is
        /// swallowed, so later steps see only what was assigned before the failure.
        /// </summary>
        private void InitTradeParam(AlgoSettingBase algoSetting1)
        {
            #region 手工字段赋值
            try
            {
                MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
                // The cast requires an AlgoVwapSetting; if it fails, MonitorItems is already empty
                // and TradeSetings is not replaced.
                TradeSetting = (AlgoVwapSetting)algoSetting1;
                TradeSetings = new AlgorithmSetting();

                TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
                TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);

                TradeSetting.RoundingMethod = TradeSetting.RoundingMethod;
                TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
                TradeSetings.AlgorithmicType = AlgorithmicType.VWAP;

                TradeSetings.EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell;
                TradeSetings.Handicap = TradeSetting.Handicap;
                TradeSetings.NeedStop = false;
                TradeSetings.Offset = TradeSetting.OffsetAmount;
                // Step is the slice length in seconds as used by Utility.AddTradeSeconds.
                // SliceCount set below is provisional, because InitTriggerTime overwrites it with
                // the number of generated triggers.
                TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
                TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
                TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
                TradeSetings.TradeStatus = AlgoTradeStatus.INIT;
            }
            catch (Exception)
            {
            }
            #endregion
        }

        /// <summary>
        /// One monitor item per detail, keyed by StockCode. A duplicated code makes Dictionary.Add
        /// throw, and since Init only guards its scheduling step, the exception leaves Init.
        /// </summary>
        private void InitStock(IList<AlgoSecuritiesDetail> details)
        {
            foreach (var detail in details)
            {
                var amAlgoPortfolioMonitorItem = new AlgoPortfolioMonitorItem()
                {
                    AlgorithmicType = AlgorithmicType.VWAP,
                    EndTime = TradeSetings.TriggerEndTime,
                    StarteTime = TradeSetings.TriggerBeginTime,
                    StockCode = detail.StockCode,
                    StockMarket = detail.MarketCode,
                    StockName = detail.StockName,
                    TargetAmount = detail.AimAmount,
                    ID = ID.ToString(),
                    EntrustBS = TradeSetings.EntrustBS,
                    RemainAmount = detail.AimAmount,
                    TradeStatus = AlgoTradeStatus.INIT

                };
                amAlgoPortfolioMonitorItem.SetCompareObject(TradeSetting.CompRef, AlgorithmicType.VWAP);
                MonitorItems.Add(amAlgoPortfolioMonitorItem.StockCode, amAlgoPortfolioMonitorItem);
            }
        }

        /// <summary>
        /// Builds the trigger grid: the first trigger is one Step after the begin minute (seconds
        /// dropped), then triggers follow one Step apart while not past TriggerEndTime. With begin
        /// 09:30, end 10:00 and a 300-second step, if AddTradeSeconds adds plain seconds in that
        /// span, the grid is 09:35, 09:40 … 10:00, six triggers.
        /// </summary>
        protected override void InitTriggerTime()
        {

            TrigerTimes = new List<DateTime>();
            TradeSetings.SliceIndex = -1;
            DateTime StartTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            int iromveCount = 0;
            StartTime = Utility.AddTradeSeconds(StartTime, TradeSetings.Step * (iromveCount + 1));
            Random rod = new Random();
            while (StartTime <= TradeSetings.TriggerEndTime)
            {
                TrigerTimes.Add(StartTime);
                StartTime = Utility.AddTradeSeconds(StartTime, TradeSetings.Step * (iromveCount + 1));
            }

            for (int i = 0; i < TrigerTimes.Count; i++)
            {
                // Each trigger moves by a random factor in [-1, 1) times
                // GetRandomTimeSpan(CommissionTimeRandomOffset) times Step, so orders do not land
                // on exact grid times.
                double timespan = ((rod.NextDouble() - 0.5) * 2) * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                // The last trigger may only move earlier, so jitter never pushes it past
                // TriggerEndTime.
                if (i == TrigerTimes.Count - 1)
                {
                    timespan = timespan > 0 ? 0 : timespan;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], timespan);
            }
            // SliceCount now equals the real trigger count, which GetNextTriggerTime and
            // CalcVwapPlanAmount use as the slice total.
            TradeSetings.SliceCount = TrigerTimes.Count;
        }

        /// <summary>
        /// One slice: move the slice index to the current time, withdraw outstanding orders, size
        /// and send the new slice, then schedule the next run or mark every item Completed. If
        /// CanOrder is false or an exception is thrown, no next action is added and the chain
        /// stops.
        /// </summary>
        public override void ProcessSingle()
        {
            try
            {
                CorrectSliceIndex();//初始化当前时间，如果已经到了触发时间，时间下标自动增加

                TotalWithdraw();//时间切片开始时，检测当前在途单是否需要撤单
                //检测当前时间是否可以下单
                if (CanOrder())
                {
                    // Read before sizing so AutoOrder receives the start time of the next slice.
                    var nextTime = GetNextTriggerTime();
                    foreach (var item in this.MonitorItems)
                    {
                        item.Value.CompareObject.StartOrEndTimeSpan(true);
                    }

                    CalculateStepAmount();
                    AutoOrder(nextTime);
                    // null means SliceIndex has reached SliceCount, so no trigger remains.
                    if (nextTime != null)
                        SELLAFENContext.Timer.AddAction(nextTime.Value, new Amib.Threading.Action(ProcessSingle), ID + "_");
                    else
                        foreach (var item in MonitorItems)
                        {
                            item.Value.TradeStatus = AlgoTradeStatus.Completed;
                        }
                }
            }
            catch (Exception ex)
            {
                log.AddLog(string.Format("算法：{0}，切片下标：{1}，算法执行异常", ID, TradeSetings.SliceIndex), TORREBEX.Log.HSLogLevel.Error);
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// The result is exactly base.CanOrder().
        /// </summary>
        protected override bool CanOrder()
        {
            //检测父类设置的值
            if (!base.CanOrder())
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 根据时间步长设置每份占比和依赖点数
        /// </summary>
        private void InitData()
        {
            // A TimeStep not listed here leaves PointStep and MultiStep unchanged.
            switch (TradeSetting.TimeStep)
            {
                case AlgorithmicStepTpye.S5:
                    PointStep = 5.0 / 60;
                    MultiStep = 1;
                    break;
                case AlgorithmicStepTpye.S10:
                    PointStep = 10.0 / 60;
                    MultiStep = 1;
                    break;
                case AlgorithmicStepTpye.S20:
                    PointStep = 20.0 / 60;
                    MultiStep = 1;
                    break;
                case AlgorithmicStepTpye.S30:
                    PointStep = 30.0 / 60;
                    MultiStep = 1;
                    break;
                case AlgorithmicStepTpye.M1:
                    PointStep = 1;
                    MultiStep = 1;
                    break;
                case AlgorithmicStepTpye.M2:
                    PointStep = 1;
                    MultiStep = 2;
                    break;
                case AlgorithmicStepTpye.M5:
                    PointStep = 1;
                    MultiStep = 5;
                    break;
            }
        }

        /// <summary>
        /// 计算当前时间在全天240分钟中的下标(平滑计算起点)
        /// </summary>
        private void InitStartPlanIndex()
        {
            // The index is the Utility.GetSeconds result between the two HHmm integers divided by
            // 60, clamped to 0..239. Before 09:30 it is 0.
            DateTime openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int nowTime = int.Parse(DateTime.Now.ToString("HHmm"));
            int openHHmm = int.Parse(openTime.ToString("HHmm"));
            if (nowTime < openHHmm)
            {
                StartPlanIndexIn240WhenInit = 0;
            }
            else
            {
                // Integer division drops partial minutes; 150 seconds gives index 2.
                StartPlanIndexIn240WhenInit = Utility.GetSeconds(openHHmm, nowTime) / 60;
            }
            if (StartPlanIndexIn240WhenInit < 0)
            {
                StartPlanIndexIn240WhenInit = 0;
            }
            if (StartPlanIndexIn240WhenInit > 239)
            {
                StartPlanIndexIn240WhenInit = 239;
            }
        }

        /// <summary>
        /// 计算交易结束时间在全天240分钟中的下标
        /// </summary>
        private void InitEndPlanIndex()
        {
            // Same conversion for the end time; an end before 09:30 gives 0, and anything past 239
            // is clamped.
            DateTime openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int openHHmm = int.Parse(openTime.ToString("HHmm"));
            int endHHmm = int.Parse(TradeSetings.TriggerEndTime.ToString("HHmm"));
            if (openHHmm > endHHmm)
            {
                EndPlanIndexIn240WhenInit = 0;
            }
            else
            {
                EndPlanIndexIn240WhenInit = Utility.GetSeconds(openHHmm, endHHmm) / 60;
            }
            if (EndPlanIndexIn240WhenInit < 0)
            {
                EndPlanIndexIn240WhenInit = 0;
            }
            if (EndPlanIndexIn240WhenInit > 239)
            {
                EndPlanIndexIn240WhenInit = 239;
            }
        }

        /// <summary>
        /// 计算交易开始时间在全天240分钟中的下标
        /// </summary>
        private void InitStartIndex()
        {
            // Same conversion for the begin time; CalculateStepAmount passes this as the plan
            // start.
            DateTime openTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int openHHmm = int.Parse(openTime.ToString("HHmm"));
            int beginHHmm = int.Parse(TradeSetings.TriggerBeginTime.ToString("HHmm"));
            if (openHHmm > beginHHmm)
            {
                StartIndexIn240WhenInit = 0;
            }
            else
            {
                StartIndexIn240WhenInit = Utility.GetSeconds(openHHmm, beginHHmm) / 60;
            }
            if (StartIndexIn240WhenInit < 0)
            {
                StartIndexIn240WhenInit = 0;
            }
            if (StartIndexIn240WhenInit > 239)
            {
                StartIndexIn240WhenInit = 239;
            }
        }

        /// <summary>
        /// 计算vwap预算比重
        /// </summary>
        /// <param name="Plan_Strat_Index_In_240">平滑计算时间起点</param>
        /// <param name="Plan_End_Index_In_240">vwap计划计算成交额的时间终点</param>
        /// <param name="Index">计划的第几份</param>
        /// <param name="TotalIndex">总共分成几份</param>
        /// <param name="Muti">每份占比</param>
        /// <param name="DependceNumber">依赖点数</param>
        /// <param name="Total_Plan_Amount">总目标额</param>
        public double CalcVwapPlanAmount(int Plan_Strat_Index_In_240, int Plan_End_Index_In_240, int Index, int TotalIndex, double Muti, int DependceNumber, double Total_Plan_Amount, string stockcode)
        {
            // Only a default. The whole-minute branch replaces it with the window start, and the
            // other branch uses it as a floor for endIndex1 before replacing it.
            int dependStart = Math.Max(Plan_Strat_Index_In_240, this.StartPlanIndexIn240WhenInit);
            double plan_amount = 0;

            // Slice numbers outside 1..TotalIndex get no planned amount, so SliceIndex 0 yields 0.
            if (Index <= 0 || Index > TotalIndex)
            {  //===计算每个算法交易间隔周期的计划交易量，返回的是按设置的Muti(计划在全天时所有子订单的交易比重)。编号Index在1到Total_Num_Index之间。
                return 0;
            }

            // Whole-minute steps. The window is DependceNumber minutes wide from the plan start,
            // and the weight is its predicted amount over the amount from the window start to the
            // plan end, applied to the remaining quantity. E.g. start 0, 5-minute slices, Index 2,
            // end 60: window 5..9, flat profile, weight 5/55.
            if (Muti == 1)
            {   //===当为确定模式时(出发时间固定且算法指定好了每个点触发交易时的分配比重)。
                int endIndex = Plan_Strat_Index_In_240 + Index * DependceNumber - 1;   //===每个计划周期的最后时刻
                int startIndex = Plan_Strat_Index_In_240 + (Index - 1) * DependceNumber; //===每个计划周期的开始时刻
                // When the following window would not fit before the plan end, this window absorbs
                // all minutes up to Plan_End_Index_In_240 - 1, so the final slice covers the tail.
                if (endIndex + DependceNumber > Plan_End_Index_In_240 - 1)//===判断下单周期是否超出了每天的交易时间
                {
                    endIndex = Plan_End_Index_In_240 - 1; //计划在全天完成(demo：Plan_End_Index_In_240=58)
                }
                // This always leaves dependStart equal to startIndex, so the denominator starts at
                // the slice's own window.
                if (startIndex != dependStart)
                {
                    dependStart = startIndex;
                }
                double weight = GetVWAPMaxValue(stockcode, startIndex, endIndex, dependStart, Plan_End_Index_In_240-1);//===为了计算计划成交比重(实际交易比重和计划交易比重总和都是100%)
                plan_amount = Total_Plan_Amount * Muti * weight;
            }
            else//===当为非确定模式时(就是出发时间固定，但是触发比重不确定时算法会优化固定周期内的计划交易比重)。
            {
                int endIndex1 = Plan_End_Index_In_240 - 1;
                endIndex1 -= (int)((TotalIndex - Index) / (1 / Muti));  //==未来数字倍数越大，下一次计划比重会越大。判断出下一次交易最后的时刻。
                int replica = (int)(1 / Muti);
                int r_inline = (TotalIndex - Index + 1) % replica;
                if (r_inline == 0) r_inline = replica;
                // The planned minute is never earlier than the later of the plan start and the
                // init time.
                if (endIndex1 < dependStart) //===如果计划交易时刻低于算法开始时间。
                {
                    endIndex1 = dependStart;
                }
                if (endIndex1 - DependceNumber + 1 != dependStart)//===如果结束时刻减去需要的时刻不等于算法开始时刻。
                {
                    dependStart = endIndex1 - DependceNumber + 1;
                }
                double weight1 = GetVWAPMaxValue(stockcode, endIndex1 - DependceNumber + 1, endIndex1, dependStart, Plan_End_Index_In_240 - 1);
                // With 30-second steps, 60 slices and end index 30: slice 59 lands in minute 29
                // with r_inline 2 and weight1 1, so temp is 1 and temp1 0.5, half the remainder.
                // Slice 60 has r_inline 1, temp 0.5, temp1 1, the whole remainder.
                double temp = weight1 / replica * r_inline + (1 - weight1);
                double temp1 = weight1 / replica / temp;
                plan_amount = Total_Plan_Amount * temp1;
            }
            return plan_amount;
        }
        /// <summary>
        /// 根据vwap_max计算最大成交值
        /// </summary>
        /// <param name="stockcode">股票代码</param>
        /// <param name="start">预估计划交易时刻</param>
        /// <param name="end">预估计划交易时刻</param>
        /// <param name="depend_num">vwap平滑依赖时刻</param>
        /// <param name="end_time">当天交易时刻</param>
        private double GetVWAPMaxValue(string stockcode, int start, int end, int depend_num, int end_time)
        {

            double result = 0.0;
            double div = 0;
            double sum = 0;
            // Returns the predicted amount in minutes start..end over that in
            // depend_num..end_time, capped at 1. It returns 0 when a range is reversed or outside
            // 0..239, or when the denominator is 0. The lookup runs before the range checks, so a
            // stock without an entry throws even for an invalid range.
            double[] values = MaxDict[stockcode];
            if (
                !(start <= end && start <= 239 && start >= 0 && end <= 239) || end < 0
            )
            { return 0.0; }//预估计划起始时刻判断
            if (
           !(depend_num <= end_time && depend_num <= 239 && depend_num >= 0 && end_time <= 239) || end_time < 0

        )
            { return 0.0; }//平滑计算起始时间判断


            for (int i = start; i < ((end + 1 < 240) ? end + 1 : 240); i++)
            {
                sum += MaxDict[stockcode][i];//指定时间范围内的余量
            }
            for (int i = depend_num; i < ((end_time + 1 < 240) ? end_time + 1 : 240); i++)
            {
                div += MaxDict[stockcode][i];
            }
            if (div == 0)
            { return 0.0; }
            // The cap keeps the weight at most 1 when the numerator range reaches outside the
            // denominator range.
            result = sum < div ? sum / div : 1;
            return result;
        }

        /// <summary>
        /// Returns the trigger at the current slice index, or null once the index reaches
        /// SliceCount, which ProcessSingle treats as the end of the run.
        /// </summary>
        protected override DateTime? GetNextTriggerTime()
        {
            if (TradeSetings.SliceIndex < TradeSetings.SliceCount)
            {
                SELLAFENUserContext.Logger.LogDebug("交易时间片：" + TrigerTimes[TradeSetings.SliceIndex].ToString());
                return TrigerTimes[TradeSetings.SliceIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sizes each item's slice from its remaining amount rather than its target, so shortfalls
        /// from earlier slices spread over later ones.
        /// </summary>
        protected override void CalculateStepAmount()
        {

            // Reloads history when the profile is empty, before any plan amount is read from it.
            if (MaxDict.Count() == 0 || MaxDict == null)
            {
                CalcMaxBid();
            }

            foreach (var item in MonitorItems.Values)
            {
                // Plan start is the begin-time index, the slice number is SliceIndex, and
                // PointStep and MultiStep act as Muti and DependceNumber.
                double planAmount = CalcVwapPlanAmount(StartIndexIn240WhenInit, EndPlanIndexIn240WhenInit, TradeSetings.SliceIndex, TradeSetings.SliceCount, PointStep, MultiStep, item.RemainAmount, item.StockCode);
                double stepAmount = planAmount;
                // Caps are applied in order: never more than remains, the whole remainder once
                // SliceIndex reaches SliceCount, then the per-cycle limit when set and positive.
                // Because the limit comes last, it also trims that final remainder.
                if (stepAmount > item.RemainAmount) stepAmount = item.RemainAmount;
                SELLAFENUserContext.Logger.LogDebug("开始计算VWAP切片委托量");
                SELLAFENUserContext.Logger.LogDebug("计划结束下标：" + EndPlanIndexIn240WhenInit.ToString());
                SELLAFENUserContext.Logger.LogDebug(string.Format("算法：{0}，股票：{1}，时间：{2}，切片：{3}/{4}，计划委托量：{5}，剩余量：{6}",
                    ID, item.StockName, DateTime.Now, TradeSetings.SliceIndex, TradeSetings.SliceCount, stepAmount, item.RemainAmount));
                if (TradeSetings.SliceIndex >= TradeSetings.SliceCount)
                {
                    stepAmount = item.RemainAmount;
                    SELLAFENUserContext.Logger.LogDebug(string.Format("算法：{0}，股票：{1}，时间：{2}，最后切片委托全部剩余量", ID, item.StockName, DateTime.Now));
                }
                //单位周期委托量上限
                if (TradeSetting.UnitCycleCommissionAmountLimit.HasValue
                    && TradeSetting.UnitCycleCommissionAmountLimit.Value > 0
                    && TradeSetting.UnitCycleCommissionAmountLimit.Value < stepAmount)
                {
                    stepAmount = TradeSetting.UnitCycleCommissionAmountLimit.Value;
                }
                // Rounded to a multiple of 100 by the configured method; a result below 100 is
                // only reported via Debug.Print and is still stored.
                item.StepAmount = Utility.Round(stepAmount, TradeSetting.RoundingMethod, 100);
                if (item.StepAmount < 100)
                {
                    Debug.Print("委托量不足100");
                }
                SELLAFENUserContext.Logger.LogDebug(string.Format("算法：{0}，股票：{1}，时间：{2}，切片：{3}/{4}，本次委托量：{5}，剩余量：{6}",
                    ID, item.StockName, DateTime.Now, TradeSetings.SliceIndex, TradeSetings.SliceCount, item.StepAmount, item.RemainAmount));
            }
        }

        /// <summary>
        /// The base price comes first, and a configured limit can veto it: a buy passes only at or
        /// below the limit, a sell only at or above it. Otherwise null is returned while limitPrice
        /// keeps the computed limit. E.g. a buy at 10.05 with limit 10.00 returns null.
        /// </summary>
        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            double? actPrice = base.GetEntrustPrice(item, out limitPrice);
            if (actPrice == null)
            {
                return null;
            }
            double? actLimitPrice;
            limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket), TradeSetting.RelativeLimitPrice,
                TradeSetting.LimitForm, TradeSetting.LimitAmount, TradeSetting.LimitPrice);
            actLimitPrice = limitPrice;
            if (limitPrice == null)
            {
                return actPrice;
            }
            if (TradeSetings.EntrustBS == EntrustBS.Buy)
            {
                actPrice = actLimitPrice >= actPrice ? actPrice : null;
            }
            else
            {
                actPrice = actLimitPrice <= actPrice ? actPrice : null;
            }
            return actPrice;
        }
        /// <summary>
        /// 根据历史分钟线计算各股票每分钟的预估成交额
        /// </summary>
        private void CalcMaxBid()
        {
            // Loads every stock in parallel; CalcStockMaxAmount locks MaxDict around its write
            // because Dictionary is not thread-safe. The whole profile is then logged at debug
            // level, separated by ";".
            Parallel.ForEach(MonitorItems.Values, CalcStockMaxAmount);
            StringBuilder mylog = new StringBuilder();
            foreach (var item in MaxDict)
            {
                mylog.AppendLine();
                mylog.Append(item.Key + "；");
                foreach (var item1 in item.Value)
                {
                    mylog.Append(item1.ToString() + "；");
                }
            }
            SELLAFENUserContext.Logger.LogDebug(string.Format("算法" + ID + "VWAP_MAX数据{0}", mylog.ToString()));
        }

        /// <summary>
        /// 按60天分钟线计算单只股票每分钟的预估成交额
        /// </summary>
        /// <param name="stock">股票</param>
        private void CalcStockMaxAmount(AlgoPortfolioMonitorItem stock)
        {
            // amounts is indexed minute by day. Each returned day must hold at least 240 minute
            // bars, and days beyond the number returned stay 0 and still enter the estimate.
            List<List<QUABERIX.Common.Models.KLineInfo>> kline1 = Utility.GetKLinesMinuteByDays(stock.StockCode, stock.StockMarket, 60);
            double[,] amounts = new double[240, 60];
            for (int minute = 0; minute < 240; minute++)
            {
                for (int day = 0; day < kline1.Count; day++)
                {
                    amounts[minute, day] = kline1[day][minute].Amount;
                }
            }
            double[] maxValues = new double[240];
            for (int minute = 0; minute < maxValues.Length; minute++)
            {
                double[] dayAmounts = new double[60];
                // In a row-major double[240,60] the 60 days of one minute are contiguous, so
                // BlockCopy at byte offset minute*60*8 extracts that minute's row.
                Buffer.BlockCopy(amounts, minute * 60 * sizeof(double), dayAmounts, 0, 60 * sizeof(double));
                maxValues[minute] = CalcPredictedTradeAMount(dayAmounts);
            }
            // An all-zero profile becomes all ones, so weights fall back to plain minute counts
            // instead of a zero denominator.
            if (maxValues.Count() == 0 || maxValues.Sum() == 0)
            {
                for (int i = 0; i < maxValues.Count(); i++)
                {
                    maxValues[i] = 1;
                }
            }
            lock (MaxDict)
            {
                // An existing entry is replaced, so a rerun from ModifyParam refreshes the
                // profile.
                if (MaxDict.Count() == 0 || !MaxDict.ContainsKey(stock.StockCode))
                {
                    MaxDict.Add(stock.StockCode, maxValues);
                }
                else
                {
                    MaxDict[stock.StockCode] = maxValues;
                }
            }
        }

        /// <summary>
        /// 按设置的估算方式计算预估成交额
        /// </summary>
        /// <param name="data"></param>
        private double CalcPredictedTradeAMount(double[] data)
        {
            // Median and Weight are explicit choices; any other value uses the plain mean.
            double result = 0;
            switch (TradeSetting.TradeAMountEstimatedMethod)
            {
                case TradeAMountEstimatedMethodType.Median:
                    result = GetMedianValue(data);
                    break;
                case TradeAMountEstimatedMethodType.Weight:
                    result = GetWeightValue(data);
                    break;
                default:
                    result = GetAverageAmount(data);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 计算平均值
        /// </summary>
        private double GetAverageAmount(double[] data)
        {
            double result = 0;
            if (data.Count() == 0)
            {
                return result;
            }
            result = data.Average();
            return result;
        }

        /// <summary>
        /// 计算中数方法
        /// </summary>
        private double GetMedianValue(double[] data)
        {
            // Sorts the array in place. With 60 values the median is the mean of data[29] and
            // data[30].
            double result = 0;
            if (data.Count() == 0)
            {
                return result;
            }
            Array.Sort(data);
            if (data.Count() % 2 == 0)
            {
                result = (data[(data.Count() / 2)] + data[data.Count() / 2 - 1]) / 2;
            }
            else
            {
                result = data[(data.Count() - 1) / 2];
            }
            return result;
        }
        /// <summary>
        /// 计算加权平均值
        /// </summary>
        private double GetWeightValue(double[] data)
        {
            // Linear weights run from 0.1 at index 0 to 1 at the last index and are normalized to
            // sum to 1. With 60 values, index 30 weighs 1 - 0.9*29/59 ≈ 0.558, so later array
            // positions count more.
            double result = 0;
            double total_weight = 0;
            double count = data.Count();
            for (int i = 0; i < data.Count(); i++)
            {
                double num = data.Count() - i;
                double weight = 1 - 0.9 * (num - 1) / (count - 1);
                total_weight += weight;
            }
            for (int i = 0; i < data.Count(); i++)
            {
                double num = data.Count() - i;
                double weight = 1 - 0.9 * (num - 1) / (count - 1);
                result += weight * data[i] / total_weight;
            }
            return result;
        }


        /// <summary>
        /// 开始执行
        /// </summary>
        protected override void SuspendToRuning()
        {
            #region "单边中止后恢复"
            // Resume handling. MoreSpecified keeps the schedule and only moves the slice index to
            // the current time. AutoExtendOrMove shifts the end time and the unused triggers later
            // by the time spent suspended, then drops triggers that Utility.IsTradeTime rejects.
            switch (TradeSetting.ProcessAfterRestart)
            {
                case ProcessType.MoreSpecified:
                    //初始化当前时间，如果已经到了触发时间，时间下标自动增加
                    CorrectSliceIndex();
                    break;
                case ProcessType.AutoExtendOrMove:
                    {
                        //切片结束时间自动向后延长
                        int addSeconds = 0;
                        // No shift happens without a recorded suspend time or when resuming before
                        // the start. A suspend time before the start counts as the start, and a
                        // failing GetSeconds means no shift.
                        if (TradeSetings.LastSuspendTime == null || DateTime.Now < TradeSetings.TriggerBeginTime)
                        {
                            addSeconds = 0;
                        }
                        else
                        {
                            //如果没设置最后停止时间，则默认为交易开始时间
                            if (TradeSetings.LastSuspendTime < TradeSetings.TriggerBeginTime) TradeSetings.LastSuspendTime = TradeSetings.TriggerBeginTime;
                            try
                            {
                                addSeconds = Utility.GetSeconds(TradeSetings.LastSuspendTime.Value, DateTime.Now);
                            }
                            catch { addSeconds = 0; }
                        }

                        //计算剩余时间
                        TradeSetings.TriggerEndTime = Utility.AddTradeSeconds(TradeSetings.TriggerEndTime, addSeconds);
                        // Only triggers from the current slice index onward move; earlier ones
                        // have already fired.
                        for (int i = TradeSetings.SliceIndex; i < TradeSetings.SliceCount; i++)
                        {
                            TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], addSeconds);
                        }
                        // Walks backwards so RemoveAt never shifts entries not yet visited. The
                        // end time and SliceCount are then taken from the triggers that remain.
                        for (int i = TradeSetings.SliceCount - 1; i >= 0; i--)
                        {
                            if (Utility.IsTradeTime(TrigerTimes[i]) == null)
                            {
                                TrigerTimes.RemoveAt(i);
                            }
                        }
                        TradeSetings.TriggerEndTime = TrigerTimes.Last();
                        TradeSetings.SliceCount = TrigerTimes.Count;
                        CorrectSliceIndex();
                        break;
                    }
            }
            // Catches up on ordering first, then schedules ProcessSingle at the current slice's
            // trigger.
            OrderAfterSuspend();// 下单
            #endregion "单边中止后恢复"

            try
            {
                if (CanOrder())
                {
                    //下单记录到日志
                    SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], ProcessSingle, ID + "_");
                    log.AddLog(string.Format("算法{0}开始执行.下次执行时间{1}", ID, TrigerTimes[TradeSetings.SliceIndex]), TORREBEX.Log.HSLogLevel.Debug);
                }
                else
                {
                    log.AddLog(string.Format("算法开关未打开。当前时间：{0}", DateTime.Now), TORREBEX.Log.HSLogLevel.Warning);
                }
            }
            catch
            {
                log.AddLog(string.Format("算法开关未打开。当前时间：{0}", DateTime.Now), TORREBEX.Log.HSLogLevel.Warning);
            }
        }

        /// <summary>
        /// Rebuilds the schedule after a parameter change. The triggers already passed in the
        /// source monitor (its first SliceIndex entries) are kept, StartTradeLimitTime appends new
        /// ones from the new settings, and the slice index is derived again. tradeMonitor defaults
        /// to this instance.
        /// </summary>
        public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {
            base.ModifyParam(algoSetting, stockcode, tradeMonitor);
            tradeMonitor = tradeMonitor == null ? this : tradeMonitor;
            var oldSetting = tradeMonitor.TradeSetings;
            TradeSetting = (AlgoVwapSetting)algoSetting;
            TradeSetings = new AlgorithmSetting();

            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);

            TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
            TradeSetings.AlgorithmicType = AlgorithmicType.VWAP;

            TradeSetings.EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell;
            TradeSetings.Handicap = TradeSetting.Handicap;
            TradeSetings.NeedStop = false;
            TradeSetings.Offset = TradeSetting.OffsetAmount;
            TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
            // Provisional: StartTradeLimitTime sets begin and end again and replaces SliceCount
            // with the real trigger count.
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
            TradeSetings.TradeStatus = AlgoTradeStatus.TouchedModify;

            // GetRange copies the first SliceIndex entries, so that index must be at least 0.
            TrigerTimes = ((AlgoStepTimerTradeMonitor)tradeMonitor).TrigerTimes.GetRange(0, oldSetting.SliceIndex).ToList();
            StartTradeLimitTime();
            CorrectSliceIndex();

            #region "修改发送时间调整"
            // Runs after the new triggers and slice index exist, because GetEntrustInfoStopTime
            // reads them. Pending or modified entrusts become ModifyCompleted, and every entrust
            // gets a fresh stop time.
            foreach (var item in MonitorItems.Values)
            {
                item.EndTime = TradeSetings.TriggerEndTime;
                item.ID = ID.ToString();
                item.CompareObject.RefType = algoSetting.CompRef;
                item.StarteTime = TradeSetings.TriggerBeginTime;
                item.EndTime = TradeSetings.TriggerEndTime;
                item.TradeStatus = AlgoTradeStatus.TouchedModify;
                //修改委托
                foreach (var entrust in item.EntrusDetail)
                {
                    if (entrust.Status == AlgoTradeStatus.INIT || entrust.Status == AlgoTradeStatus.TouchedModify)
                    {
                        entrust.Status = AlgoTradeStatus.ModifyCompleted;
                    }
                    GetEntrustInfoStopTime(entrust);
                }

            }
            #endregion
            // Profile and indexes are recomputed for the new settings; StartPlanIndexIn240WhenInit
            // now reflects the time of the change.
            InitData();
            CalcMaxBid();
            InitEndPlanIndex();
            InitStartPlanIndex();
            InitStartIndex();
            CloneResponse(tradeMonitor);

        }
        /// <summary>
        /// 开始交易时间
        /// </summary>
        private void StartTradeLimitTime()
        {
            //==计算trigertimes
            TradeSetings.SliceIndex = -1;
            // Works like InitTriggerTime, but appends to the existing TrigerTimes instead of
            // replacing it.
            TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
            DateTime StartTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            int iromveCount = 0;
            StartTime = Utility.AddTradeSeconds(StartTime, TradeSetings.Step * (iromveCount + 1));
            Random rod = new Random();
            var kept = TrigerTimes.Count;
            //==计算trigertimes
            while (StartTime <= TradeSetings.TriggerEndTime)
            {
                // New triggers are appended only from half a step after the last kept one.
                if (TrigerTimes.Count == 0
                   || StartTime >= Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step / 2.0))
                {
                    // With a kept last trigger T and step S, a grid point at T + 0.4S is skipped
                    // and one at T + 0.5S or later is added, so new slices never crowd the last
                    // kept trigger.
                    TrigerTimes.Add(StartTime);
                }
                StartTime = Utility.AddTradeSeconds(StartTime, TradeSetings.Step);
            }


            // Only the triggers added after the kept ones receive jitter.
            for (int i = kept; i < TrigerTimes.Count; i++)
            {
                // Same jitter as InitTriggerTime, applied only to appended entries so kept
                // triggers stay as they were; the final one may only move earlier.
                double timespan = ((rod.NextDouble() - 0.5) * 2) * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                if (i == TrigerTimes.Count - 1)
                {
                    timespan = timespan > 0 ? 0 : timespan;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], timespan);
            }
            TradeSetings.SliceCount = TrigerTimes.Count;
        }
        /// <summary>
        /// 获取委托撤单截止时间
        /// </summary>
        /// <param name="entrustInfo">委托信息</param>
        protected override void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        {
            // Sets when a pending order is withdrawn. If both the order's slice and the current
            // slice have a next slice, it is the trigger after the current slice. An order from
            // the last slice gets one Step past the final trigger and one from the slice after
            // that gets two, each jittered both ways (doubled for two). Any other case uses the
            // base rule.
            if (entrustInfo.SliceIndex + 1 < TradeSetings.SliceCount && TradeSetings.SliceIndex + 1 < TradeSetings.SliceCount)
            {
                entrustInfo.StopTime = TrigerTimes[TradeSetings.SliceIndex + 1];
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step);

                Random rand = new Random();
                var margin = ((rand.NextDouble() - 0.5) * 2) * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, margin);
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount + 1)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step * 2);

                Random rand = new Random();
                var margin = ((rand.NextDouble() - 0.5) * 2) * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step * 2;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, margin);
            }
            else
                base.GetEntrustInfoStopTime(entrustInfo);
        }
    }
}
