/*
 * Runs an adaptive TWAP (time-weighted) order schedule for a basket of stocks over one trading
 * day, with every stock on the same buy or sell side. Init, and ModifyParam after a settings
 * change, build a jittered list of trigger times and split each stock's remaining amount evenly
 * over the remaining slices. They then group those slices into comparison-window buckets and
 * measure each stock's historical spread of minute VWAP deviation. Each timer round in
 * ProcessSingle compares the live price with the day's weighted average, normalises that by the
 * spread, and scales the even 1/n share up when the price favours the side and down when it does
 * not. The result is capped by the bucket, the remaining amount, a multiple of the planned slice
 * and an optional per-cycle limit, then rounded and ordered. The round reschedules itself until
 * the last slice, and the per-stock dictionaries keyed by stock code carry the state between the
 * setup methods and the rounds.
 */
using Amib.Threading;
using SELLAFEN;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// Extends the step-timer monitor: TrigerTimes, TradeSetings, MonitorItems, CorrectSliceIndex,
    /// TotalWithdraw and AutoOrder are inherited, while this class supplies the amount sizing, the
    /// price filter, the trigger schedule and the restart handling.
    /// </summary>
    public class AlgoAdptiveTwapTradeMonitor : AlgoStepTimerTradeMonitor
    {

        /// <summary>
        /// UI-level settings. InitTradeSetting and ModifyParam translate them into TradeSetings,
        /// and each round reads AdjustRateHigh, Threshold, RoundingMethod and the per-cycle limit
        /// directly from here.
        /// </summary>
        private AlgoAdptiveTwapSetting _TradeSetting;
        [JsonProperty]
        Dictionary<string, double> _VolDic;
        /// <summary>
        /// 分片采样个数
        /// </summary>
        [JsonProperty]
        int stepMinCounts;
        /// <summary>
        /// 交易结束时间在日内240分钟中的索引
        /// </summary>
        [JsonProperty]
        int endPlanIndexIn240;
        /// <summary>
        /// 交易开始时间在日内240分钟中的索引
        /// </summary>
        [JsonProperty]
        int beginPlanIndexIn240;

        /// <summary>
        /// Per stock code: population standard deviation of historical minute VWAP deviation,
        /// written by CalculateSingleVol and used to normalise today's deviation.
        /// </summary>
        [JsonProperty]
        Dictionary<string, double> _LimitData;
        /// <summary>
        /// Per stock code: today's price deviation divided by that spread. It is refreshed every
        /// round and falls back to 1.0, or to the previous value, when quote data is unusable.
        /// </summary>
        [JsonProperty]
        Dictionary<string, double> _DevLimitData;
        /// <summary>
        /// Per stock code: true when the price position favours the trade side and false when it
        /// works against it; this chooses between speeding up and slowing down the 1/n share.
        /// </summary>
        [JsonProperty]
        Dictionary<string, bool> _DevLimitDataPositiveJudgementDic;
        /// <summary>
        /// Per stock code: adjust rate from CalculateNewAdjustRate, which is 0 while |dev| stays
        /// within Threshold.
        /// </summary>
        [JsonProperty]
        Dictionary<string, double> _NewAdjustRateDic;
        /// <summary>
        /// 顶档偏移率
        /// </summary>
        [JsonProperty]
        double _OffsetRate;
        /// <summary>
        /// Bucket window length in minutes, passed to Cut as timeSpan.
        /// </summary>
        [JsonProperty]
        int _ComparisonRange;
        /// <summary>
        /// Per stock code and bucket key: the amount already ordered in that bucket. It starts at 0
        /// in ReCallOreDayExectPlanDetail and grows by each round's StepAmount.
        /// </summary>
        [JsonProperty]
        Dictionary<string, SortedDictionary<int, double>> twapMixedPlanAmountDic;
        /// <summary>
        /// Per stock code and bucket key (the last slice index of the bucket): the planned amount
        /// of that bucket, produced by Cut from the even plan.
        /// </summary>
        [JsonProperty]
        Dictionary<string, SortedDictionary<int, double>> _exectDetailDic;
        /// <summary>
        /// 时间（分钟）在交易算法分片作用下进行等效切割的分钟数
        /// </summary>
        [JsonProperty]
        double step1MinPerTickForLimit;

        /// <summary>
        /// Gives the dictionaries non-null starting values, and gives the offset and window their
        /// defaults (240 minutes, matching the 0–239 minute-index range). A monitor created through
        /// the parameterless constructor, for example by the JSON deserializer, therefore has
        /// usable state before Init or deserialized values replace it.
        /// </summary>
        public AlgoAdptiveTwapTradeMonitor()
        {
            _LimitData = new Dictionary<string, double>();
            _DevLimitData = new Dictionary<string, double>();
            _DevLimitDataPositiveJudgementDic = new Dictionary<string, bool>();
            _NewAdjustRateDic = new Dictionary<string, double>();
            _OffsetRate = 1;
            _ComparisonRange = 240;
        }

        /// <summary>
        /// 交易界面参数
        /// </summary>
        public AlgoAdptiveTwapSetting TradeSetting
        {
            get { return this._TradeSetting; }
            set { this._TradeSetting = value; }
        }

        /// <summary>
        /// Per stock code, the even plan mapping slice index to planned amount.
        /// InitTwapPlanAmountDic builds it, Cut reads it to form buckets, and CalculateStepAmount
        /// reads it as ThisPeriodAmount.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, SortedDictionary<int, double>> TwapPlanAmountDic { get => GetValue(() => TwapPlanAmountDic); set => SetValue(() => TwapPlanAmountDic, value); }

        /// <summary>
        /// 在初始化算法时的分片起始索引
        /// </summary>
        [JsonProperty]
        private int StartPlanIndexIn240WhenInit { get => GetValue(() => StartPlanIndexIn240WhenInit); set => SetValue(() => StartPlanIndexIn240WhenInit, value); }

        /// <summary>
        /// Builds the whole day's schedule, and the steps depend on one another. CorrectSliceIndex
        /// must place SliceIndex before the plan starts at SliceIndex + 1. Both minute indices feed
        /// CalculateComparisonRange, the step fields and the window feed Cut, and Cut's buckets
        /// define the keys of the zeroed order record.
        /// </summary>
        public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
        {
            // The setting must be an AlgoAdptiveTwapSetting, because as gives null for any other
            // type and InitTradeSetting dereferences TradeSetting straight away.
            TradeSetting = algoSetting as AlgoAdptiveTwapSetting;
            _VolDic = new Dictionary<string, double>();
            _LimitData = new Dictionary<string, double>();
            _DevLimitData = new Dictionary<string, double>();
            _DevLimitDataPositiveJudgementDic = new Dictionary<string, bool>();
            _NewAdjustRateDic = new Dictionary<string, double>();
            //根据TradeSetting设置初始化算法交易设置
            InitTradeSetting();
            //初始化监控项目
            InitMonitorList(details);
            //初始化分片时间表和时间偏移
            InitTriggerTime();
            // Positions SliceIndex on the freshly built schedule before anything is planned, since
            // the plan only covers slices after SliceIndex.
            CorrectSliceIndex();

            // Fresh per-stock state for this schedule, so no bucket, cumulative order or direction
            // from an earlier plan carries over.
            _LimitData = new Dictionary<string, double>();
            _DevLimitData = new Dictionary<string, double>();
            _DevLimitDataPositiveJudgementDic = new Dictionary<string, bool>();
            _NewAdjustRateDic = new Dictionary<string, double>();
            _exectDetailDic = new Dictionary<string, SortedDictionary<int, double>>();
            twapMixedPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();
            TwapPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();
            //计算交易开始时间在日内的分钟偏移
            CalculateBeginOffsetInDay();
            //计算交易结束时间在日内的分钟偏移
            Calculate1MinPlanOffsetInDay();
            //计算当前时间在日内的分钟偏移
            CalculatePlanOffsetInDay();
            //计算分片偏移和步长
            CalculateTwapStepOffset();
            //计算目标股票历史分钟级BIAS(VWAP)标准差
            CalculateVol();
            //计算调整时间范围
            CalculateComparisonRange();
            //初始化TWAP交易标的交易计划
            InitTwapPlanAmountDic();
            //计算切片数组
            Cut(TwapPlanAmountDic, _ComparisonRange, step1MinPerTickForLimit, stepMinCounts);
            //初始化切片执行记录字典
            ReCallOreDayExectPlanDetail();

            // When CanOrder fails, no timer is added here and the log records that the task is
            // dropped.
            if (CanOrder())
            {
                log.AddLog($"[{DateTime.Now}]二次筹码交易算法静态交易计划创建完毕，等待当前时间，设定定时任务", HSLogLevel.Success);
                // The first round fires at the trigger time at the corrected SliceIndex. The timer
                // key ID + "Timer" is the same key that every later reschedule uses.
                SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], ProcessSingle, this.ID + "Timer", null);
                foreach (var s in this.MonitorItems)
                {
                    s.Value.CompareObject.StartOrEndTimeSpan(true);
                }
            }
            else
            {
                log.AddLog($"[{DateTime.Now}]二次筹码交易算法:当前时间不在交易时间范围内，删除任务！", HSLogLevel.Warning);
            }
        }

        /// <summary>
        /// One timer round, in this order: correct the slice, withdraw the previous round's
        /// leftovers, stop without rescheduling if CanOrder fails, read the next trigger time, size
        /// and send orders, then either reschedule or finish.
        /// </summary>
        public override void ProcessSingle()
        {
            // Declared outside the try so that the catch can still reschedule when the failure
            // happens after the next time has been read.
            DateTime? NextTriggerTime = null;
            try
            {
                //校正分片
                CorrectSliceIndex();
                //撤销上轮残余积压委托、统计算法报单总数量
                TotalWithdraw();
                if (!CanOrder())
                {
                    // Returning here sets no timer, so a round that fails CanOrder ends the chain
                    // of rounds.
                    return;
                }
                foreach (var s in this.MonitorItems)
                {
                    s.Value.CompareObject.StartOrEndTimeSpan(true);
                }
                //计算NextTriggerTime，写在CalculateStepAmount之前防止网络时延影响定时任务下次执行
                NextTriggerTime = GetNextTriggerTime();
                //汇总监控的所有标的，计算每只标的当前交易的股数
                CalculateStepAmount();
                //计算股数完成，生成委托单，发送订单
                AutoOrder(NextTriggerTime);
                // Uses the same bound as GetNextTriggerTime, so NextTriggerTime is non-null
                // whenever .Value is read here. Once SliceIndex reaches SliceCount, every item is
                // marked FINISHED and no timer is set.
                if (TradeSetings.SliceIndex < TradeSetings.SliceCount)
                    SELLAFENContext.Timer.AddAction(NextTriggerTime.Value, ProcessSingle, this.ID + "Timer", null);
                else
                {
                    foreach (var s in this.MonitorItems)
                    {
                        s.Value.TradeStatus = AlgoTradeStatus.FINISHED;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed round still schedules the next trigger when its time is known.
                log.AddLog($"二次筹码交易算法{ID}第{TradeSetings.SliceIndex}次触发出现异常，将在下一次触发时继续。", HSLogLevel.Exception);
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                // A failure in CorrectSliceIndex, TotalWithdraw or CanOrder leaves the time null,
                // and then no new timer is set.
                if (NextTriggerTime.HasValue)
                    SELLAFENContext.Timer.AddAction(NextTriggerTime.Value, ProcessSingle, this.ID + "Timer", null);
            }
        }


        /// <summary>
        /// 判断算法执行条件是否符合
        /// </summary>
        /// <returns></returns>
        protected override bool CanOrder()
        {
            // Adds no condition of its own; the base class decides.
            return base.CanOrder();
        }
        /// <summary>
        /// 计算订单数量
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CalculateStepAmount()
        {
            //计算偏离率
            CalculateDeviationRate();
            //判断交易方向
            JudgePositive();
            //计算顶档调整率
            CalculateNewAdjustRate();

            //顶档偏移率
            _OffsetRate = 2 * TradeSetting.AdjustRateHigh;

            // At this point the three calls above have filled the deviation, favourability and
            // adjust-rate dictionaries for every item. _OffsetRate = 2 × AdjustRateHigh sets the
            // cap used further down, so AdjustRateHigh 0.5 lets an order reach twice the planned
            // slice amount.
            foreach (var item in MonitorItems.Values)
            {
                // planOffset becomes the key of the first bucket that ends at or after SliceIndex.
                // If every bucket ends earlier, the loop leaves it on the last key. For buckets
                // {5, 8, 10}, SliceIndex 6 gives 8 and SliceIndex 11 gives 10. The SliceCount
                // start value survives only when the bucket dictionary is empty.
                int planOffset = TradeSetings.SliceCount;
                foreach (var iterm in _exectDetailDic[item.StockCode])
                {
                    planOffset = iterm.Key;
                    if (TradeSetings.SliceIndex <= iterm.Key)
                    {
                        break;
                    }
                }

                SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}，i={TradeSetings.SliceIndex}时，当日总计划为{planOffset}份，累计交易{_exectDetailDic[item.StockCode][planOffset]}量。");
                SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}，i={TradeSetings.SliceIndex}时，当日混合采样总计划为{planOffset}份，累计交易{twapMixedPlanAmountDic[item.StockCode][planOffset]}量。");

                //下单质量计算值（如果以下量计算出来的下单手数大于当前时段计划的份额，则进行平滑操作）
                var ThisPeriodAmount = TwapPlanAmountDic[item.StockCode][TradeSetings.SliceIndex];//今日
                // Counts the slices left, including the current one: SliceCount 10 and SliceIndex
                // 7 give 4, so OUTmount is a quarter of RemainAmount, the plain 1/n share.
                // ThisPeriodAmount above expects the plan to hold a key for the current
                // SliceIndex.
                var RemainCounts = TradeSetings.SliceCount + 1 - TradeSetings.SliceIndex;
                var OUTmount = (1.0 / RemainCounts) * item.RemainAmount;
                SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}，本次下单规划为{ThisPeriodAmount}手" + $"\n" +
                     $"等时段理想情况为{OUTmount}手，筹码因子值={TradeSetings.SliceIndex}时，当日总计划为{planOffset}份，累计交易{_exectDetailDic[item.StockCode][planOffset]}量。" + $"\n" +
                     $"混合采样累计交易{twapMixedPlanAmountDic[item.StockCode][planOffset]}量。" +
                     $"\n剩余量为{item.RemainAmount}手，总计划为{TradeSetings.SliceCount}份");

                //顶档偏移值
                if (!_DevLimitDataPositiveJudgementDic.ContainsKey(item.StockCode))
                {
                    // JudgePositive and CalculateNewAdjustRate already store entries for every
                    // item, so these defaults only apply to an item that lacks them. A rate of 0
                    // makes both branches below return OUTmount unchanged, because 1 + 0 and e^0
                    // are both 1.
                    _DevLimitDataPositiveJudgementDic.Add(item.StockCode, true);
                }

                if (!_NewAdjustRateDic.ContainsKey(item.StockCode))
                {
                    _NewAdjustRateDic.Add(item.StockCode, 0);
                }


                // vol only feeds the log line that follows; the order amount does not use it.
                var vol = _DevLimitDataPositiveJudgementDic[item.StockCode] ? 1.0 * _NewAdjustRateDic[item.StockCode] : 1.0 * (1 - Math.Exp(-_NewAdjustRateDic[item.StockCode]));
                SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}本次顶档计算随机率{vol}。");
                //加入顶档算法计算偏移值
                var IN_amout = _DevLimitDataPositiveJudgementDic[item.StockCode] ? OUTmount * (1 + _NewAdjustRateDic[item.StockCode]) : OUTmount * (Math.Exp(-_NewAdjustRateDic[item.StockCode]));

                // IN_amout above scales the 1/n share: a favourable price multiplies it by 1 +
                // rate, an unfavourable one by e^(−rate). With OUTmount 1000 and rate 0.3 that
                // gives 1300 versus about 741, so the stock speeds up when the price helps the
                // side and slows down when it hurts.
                SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}顶档方向{_DevLimitDataPositiveJudgementDic[item.StockCode].ToString()}，本次顶档算法+1/n算法量={IN_amout}");
                //计划可采样量
                var NowDayCanExectAmount = _exectDetailDic[item.StockCode][planOffset];
                //累计下单量
                var NowDayExectedAmount = twapMixedPlanAmountDic[item.StockCode][planOffset];

                // Bucket cap: orders within the bucket ending at planOffset may not add up to more
                // than the even plan assigned to that bucket. The 1e-08 tolerance treats floating
                // leftovers from the summed shares as nothing left.
                if (NowDayCanExectAmount - NowDayExectedAmount >= 1e-08)
                {
                    //计划可采样量-累计下单量
                    var remainingVol = NowDayCanExectAmount - NowDayExectedAmount;
                    //计算模型平滑值
                    if (TradeSetings.SliceIndex < planOffset)
                    {
                        // This smoothed estimate is only logged and does not change IN_amout. It
                        // spreads the bucket's remaining amount over the slices left in the bucket
                        // and multiplies by the slice length in minutes: 1500 left, planOffset 8,
                        // SliceIndex 6 and 1-minute slices give 500.
                        double estimatedIN_amout = remainingVol / (planOffset + 1 - TradeSetings.SliceIndex) * step1MinPerTickForLimit * stepMinCounts;
                        SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}的筹码量下单模型量{estimatedIN_amout}，本轮下单量{IN_amout}");
                    }
                    //倒数第二次时候,顶档摸底算法重置筹码下单量
                    else if (TradeSetings.SliceIndex == planOffset)
                    {
                        // On the bucket's last slice, the whole unordered remainder of the bucket
                        // is taken, whatever the price factor gave, so each bucket is flushed at
                        // its end before the later caps apply.
                        IN_amout = remainingVol;
                        SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}[倒数第二次]本轮的筹码量下单模型量{IN_amout}");
                    }
                    //最后一次
                    else
                    {
                        // Reached only when SliceIndex is past every bucket key, that is, when
                        // planOffset fell back to the last key.
                        SELLAFENUserContext.Logger.LogDebug("二次筹码-DEBUG>>[最后一次]本轮的筹码量下单模型量保持不变");
                    }

                    if (IN_amout > remainingVol)
                    {
                        IN_amout = remainingVol;
                        SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}当前混合计划采样量已经无法满足采样量要求，本轮按照混合计划{IN_amout}进行下单。");
                    }
                }
                else
                {
                    // The bucket is already fully ordered, so this round orders nothing, except
                    // that the final-slice rule below can still replace this zero.
                    IN_amout = 0;
                    SELLAFENUserContext.Logger.LogDebug("二次筹码-DEBUG>>当前计划可采样量已全部下单，计划可采样量" + NowDayCanExectAmount.ToString() + "，累计下单量" + NowDayExectedAmount.ToString());
                }


                // Caps the amount at what the stock still has outstanding.
                if (IN_amout > item.RemainAmount)
                {
                    IN_amout = item.RemainAmount;
                    SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName}当前剩余量以低于应该下单的计算量，已经通过调整，以最后的剩余量落单");
                }

                //最后一次下单完整交易
                if (!(TradeSetings.SliceIndex < TradeSetings.SliceCount))
                {
                    // On the final slice (SliceIndex ≥ SliceCount), the entire remaining amount
                    // replaces the earlier result, including a zero from a used-up bucket. The
                    // ceiling that follows can still reduce it.
                    IN_amout = item.RemainAmount;
                    SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName},本轮的筹码量下单模型量[最后一次下单更新]");
                }
                //与第1/n计算比较进行修正
                if (ThisPeriodAmount * (1 + _OffsetRate) < IN_amout)
                {
                    // The ceiling of (1 + _OffsetRate) × the planned slice amount also applies
                    // after the final-slice rule. A planned 1000 with AdjustRateHigh 0.5 is capped
                    // at 2000.
                    IN_amout = ThisPeriodAmount * (1 + _OffsetRate);
                    SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockName},本轮的筹码量下单模型量[比较1/n算法大于设定的1/n边界,更新]");
                }

                //根据设定单笔委托量限制
                double j = (TradeSetting.UnitCycleCommissionAmountLimit.HasValue && TradeSetting.UnitCycleCommissionAmountLimit.Value > 0 && TradeSetting.UnitCycleCommissionAmountLimit.Value < IN_amout) ? TradeSetting.UnitCycleCommissionAmountLimit.Value : IN_amout;

                // j applies the per-cycle limit only when it is set, positive and smaller than the
                // current amount. A null or zero limit leaves IN_amout unchanged.
                IN_amout = j;
                // The next line overwrites this truncated value with the rounded one.
                item.StepAmount = (int)IN_amout;
                //确认下单量    
                var roundMethod = this.TradeSetting.RoundingMethod;
                // The rounding direction comes from the configured RoundingMethod.
                item.StepAmount = Utility.Round(IN_amout, roundMethod, 100);//取整至100的倍数
                int sliceIndex = planOffset;
                // Books the rounded amount into the cumulative record of the first bucket ending
                // at or after SliceIndex, which is the bucket the caps above read. If no bucket
                // ends that late, the loop finishes without break and nothing is booked, unlike
                // planOffset, which falls back to the last key.
                foreach (var iterm in _exectDetailDic[item.StockCode])
                {
                    sliceIndex = iterm.Key;
                    if (TradeSetings.SliceIndex <= iterm.Key)
                    {
                        twapMixedPlanAmountDic[item.StockCode][sliceIndex] += item.StepAmount;
                        break;
                    }
                }

                SELLAFENUserContext.Logger.LogDebug($"二次筹码-INFO>>交易算法{ID}  股票：{item.StockName}  触发时间：{DateTime.Now}  当前片数：{TradeSetings.SliceIndex}  当日总片数：{TradeSetings.SliceCount}  交易量：{item.StepAmount}  剩余量：{item.RemainAmount}  进度：{Math.Round((double)item.StepAmount / item.RemainAmount, 2)}");
            }
        }


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override DateTime? GetNextTriggerTime()
        {
            // Returns null once SliceIndex has reached SliceCount; otherwise it returns the
            // trigger time stored at the current SliceIndex.
            if (!(TradeSetings.SliceIndex < TradeSetings.SliceCount))
                return null;
            SELLAFENUserContext.Logger.LogDebug("二次筹码-DEBUG>>交易算法下一次下单时间" + TrigerTimes[TradeSetings.SliceIndex].ToString());
            return TrigerTimes[TradeSetings.SliceIndex];
        }

        /// <summary>
        /// Splits each stock's RemainAmount evenly over slices SliceIndex + 1 through SliceCount
        /// inclusive. SliceCount 10 and SliceIndex 2 give keys 3–10, eight shares of RemainAmount /
        /// 8 each. When SliceIndex is already at SliceCount or beyond, the loop adds nothing and
        /// that stock's plan is empty.
        /// </summary>
        public void InitTwapPlanAmountDic()
        {
            foreach (var item in MonitorItems.Values)
            {
                SortedDictionary<int, double> planAmounts = new SortedDictionary<int, double>();//片数，数量
                int startIndex = TradeSetings.SliceIndex + 1;
                double planRate = 1.0 / (TradeSetings.SliceCount + 1 - startIndex);
                for (int i = startIndex; i < TradeSetings.SliceCount + 1; i++)
                {
                    var planAmount = planRate * item.RemainAmount;
                    if (planAmounts.ContainsKey(i))
                    {
                        planAmounts[i] = planAmount;
                    }
                    else
                    {
                        planAmounts.Add(i, planAmount);
                    }
                }
                var SumRemainAmount = 0.0;
                foreach (var item1 in planAmounts.Values)
                {
                    SumRemainAmount += item1;
                }
                // This check only logs. The shares are summed and truncated to int, so a floating
                // sum just below RemainAmount (999.9999 for 1000) also triggers the message, and
                // the plan is kept either way.
                if ((int)SumRemainAmount != item.RemainAmount)
                {
                    SELLAFENUserContext.Logger.LogDebug("二次筹码-ERROR>>全市场TWAP交易剩余份额不能保证一致性，股票代码" + item.StockName);
                }
                // A re-run replaces a stock's earlier plan instead of merging with it.
                if (TwapPlanAmountDic.ContainsKey(item.StockCode))
                {
                    TwapPlanAmountDic[item.StockCode] = planAmounts;
                }
                else
                {
                    TwapPlanAmountDic.Add(item.StockCode, planAmounts);
                }
            }
        }

        /// <summary>
        /// Takes the base price and then applies the user's limit. A buy is dropped (price null)
        /// when the base price is above the limit, and a sell when it is below. Buying with limit
        /// 10.00 against a base of 10.05 returns null. When GetLimitPrice yields null, the base
        /// price stands.
        /// </summary>
        protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
        {
            var entrustPrice = base.GetEntrustPrice(item, out limitPrice);
            if (!entrustPrice.HasValue)
            {
                return null;
            }
            //买卖限价
            limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket), TradeSetting.RelativeLimitPrice, TradeSetting.LimitForm, TradeSetting.LimitAmount, TradeSetting.LimitPrice);
            if (!limitPrice.HasValue)
            {
                return entrustPrice;
            }
            if (TradeSetings.EntrustBS == EntrustBS.B)
            {
                entrustPrice = limitPrice >= entrustPrice ? entrustPrice : null;
            }
            else
            {
                entrustPrice = limitPrice <= entrustPrice ? entrustPrice : null;
            }
            return entrustPrice;
        }

        /// <summary>
        /// 计算分片时长和偏移
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateTwapStepOffset()
        {
            // The product step1MinPerTickForLimit × stepMinCounts is the slice length in minutes:
            // 5 seconds gives 5/60 ≈ 0.083 × 1 and 2 minutes gives 1 × 2. A TimeStep outside these
            // cases leaves both fields as they were.
            switch (TradeSetting.TimeStep)
            {
                case AlgorithmicStepTpye.C_5SECOND:
                    step1MinPerTickForLimit = (double)5 / 60;
                    stepMinCounts = 1;
                    break;
                case AlgorithmicStepTpye.S_10SECOND:
                    step1MinPerTickForLimit = (double)10 / 60;
                    stepMinCounts = 1;
                    break;
                case AlgorithmicStepTpye.S_20SECOND:
                    step1MinPerTickForLimit = (double)20 / 60;
                    stepMinCounts = 1;
                    break;
                case AlgorithmicStepTpye.S_30SECOND:
                    step1MinPerTickForLimit = (double)30 / 60;
                    stepMinCounts = 1;
                    break;
                case AlgorithmicStepTpye.M_1:
                    step1MinPerTickForLimit = 1;
                    stepMinCounts = 1;
                    break;
                case AlgorithmicStepTpye.M_2:
                    step1MinPerTickForLimit = 1;
                    stepMinCounts = 2;
                    break;
                case AlgorithmicStepTpye.M_5:
                    step1MinPerTickForLimit = 1;
                    stepMinCounts = 5;
                    break;
            }
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitTradeSetting()
        {
            //各类参数设置
            TradeSetings = new AlgorithmSetting();
            // Start and end become today's date at the chosen hour and minute, with seconds
            // dropped. TransactionStatus true means buy. The SliceCount set below is provisional,
            // because InitTriggerTime replaces it with the length of the built schedule.
            TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
            TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
            TradeSetings.AlgorithmicType = AlgorithmicType.AdptionSmooth;
            TradeSetings.EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.B : EntrustBS.S;
            TradeSetings.Handicap = TradeSetting.Handicap;
            TradeSetings.NeedStop = false;
            TradeSetings.Offset = TradeSetting.OffsetAmount;
            TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
            TradeSetings.TradeStatus = AlgoTradeStatus.RUNING;
        }
        /// <summary>
        /// 初始化监控项目
        /// </summary>
        /// <param name="securities"></param>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitMonitorList(IList<AlgoSecuritiesDetail> securities)
        {
            // Without TradeSetings, no item list is created at all.
            if (TradeSetings == null)
                return;
            // Each stock starts with RemainAmount equal to its target. A stock code listed twice
            // makes Dictionary.Add throw, so codes must be unique.
            MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
            foreach (var s in securities)
            {
                var monitorItem = new AlgoPortfolioMonitorItem();
                monitorItem.AlgorithmicType = AlgorithmicType.AdptionSmooth;
                monitorItem.EndTime = TradeSetings.TriggerEndTime;
                monitorItem.StarteTime = TradeSetings.TriggerBeginTime;
                monitorItem.StockCode = s.StockCode;
                monitorItem.StockMarket = s.MarketCode;
                monitorItem.StockName = s.StockName;
                monitorItem.TargetAmount = s.AimAmount;
                monitorItem.EntrustBS = TradeSetings.EntrustBS;
                monitorItem.ID = this.ID ?? "";
                monitorItem.RemainAmount = s.AimAmount;
                monitorItem.TradeStatus = AlgoTradeStatus.RUNING;
                monitorItem.SetCompareObject(TradeSetting.CompRef, AlgorithmicType.AdptionSmooth);

                MonitorItems.Add(monitorItem.StockCode, monitorItem);
            }
        }
        /// <summary>
        /// 根据调整时间范围计算切片的时间跨度
        /// </summary>
        private void CalculateComparisonRange()
        {
            // Window in minutes used to bucket the plan: the minutes from the current minute index
            // to the end index, capped at the chosen length. End 120 and now 100 give a span of
            // 20, so MIN_30 yields 20 and MIN_10 yields 10. If now is past the end, the span is
            // negative, and Cut then puts the whole plan into one bucket.
            int span = endPlanIndexIn240 - StartPlanIndexIn240WhenInit;
            switch (TradeSetting.TimeRangeToAdjust)
            {
                case TimeRangeToAdaptiveType.WHOLE_DAY:
                    _ComparisonRange = span;
                    break;
                case TimeRangeToAdaptiveType.MIN_5:
                    _ComparisonRange = span < 5 ? span : 5;
                    break;
                case TimeRangeToAdaptiveType.MIN_10:
                    _ComparisonRange = span < 10 ? span : 10;
                    break;
                case TimeRangeToAdaptiveType.MIN_15:
                    _ComparisonRange = span < 15 ? span : 15;
                    break;
                case TimeRangeToAdaptiveType.MIN_20:
                    _ComparisonRange = span < 20 ? span : 20;
                    break;
                case TimeRangeToAdaptiveType.MIN_30:
                    _ComparisonRange = span < 30 ? span : 30;
                    break;
                case TimeRangeToAdaptiveType.MIN_60:
                    _ComparisonRange = span < 60 ? span : 60;
                    break;
                default:
                    _ComparisonRange = span;
                    break;
            }
        }
        /// <summary>
        /// 计算目标股票历史分钟级BIAS(VWAP)标准差
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateVol()
        {
            // Replaced before the parallel run so that every worker locks and writes the same new
            // dictionary.
            _LimitData = new Dictionary<string, double>();
            // Stocks are processed in parallel, which is why CalculateSingleVol writes to
            // _LimitData only under a lock.
            Parallel.ForEach(MonitorItems.Values, CalculateSingleVol);
        }
        /// <summary>
        /// 计算单只股票历史分钟级BIAS(VWAP)标准差
        /// </summary>
        private void CalculateSingleVol(AlgoPortfolioMonitorItem item)
        {
            // The loop treats the result as one list of minute bars per day.
            List<List<KLineInfo>> minutes = Utility.GetKLinesMinuteByDays(item.StockCode, item.StockMarket, 60);
            List<double> singleVol = new List<double>();
            var days = minutes.Count();
            for (int j = 0; j < days; j++)
            {
                double avgBalance = 0.0;
                double avgAmount = 0.0;
                List<double> avgPriceMinutes = new List<double>();
                foreach (KLineInfo m in minutes[j])
                {
                    //前1分钟增量均价R(t|1)
                    double minAvgRand = 0.0;
                    // A minute with no volume or turnover repeats the day's previous value (0 for
                    // the day's first minute) instead of being skipped, so every bar still adds
                    // one sample.
                    if (m.Amount <= 0 || m.Balance <= 0)
                    {
                        //丢弃该数据
                        minAvgRand = avgPriceMinutes.Count == 0 ? 0 : avgPriceMinutes.LastOrDefault();
                    }
                    else
                    {
                        //插值Vwap
                        double r_t_0 = (double)m.Balance / m.Amount / 100;
                        // Running sums give the day's cumulative VWAP up to and including this
                        // minute. The /100 factor appears in both prices and cancels out in the
                        // ratio.
                        avgBalance += m.Balance;
                        avgAmount += m.Amount;
                        //全局Vwap
                        double r_t_m_1 = avgBalance / avgAmount / 100;
                        // The relative gap between the minute VWAP and the cumulative VWAP: a
                        // minute price of 10.2 against a cumulative 10.0 gives 0.02. A day's first
                        // traded minute always gives 0, because both prices are then equal.
                        minAvgRand = (r_t_0 - r_t_m_1) / r_t_m_1;
                    }

                    avgPriceMinutes.Add(minAvgRand);
                    singleVol.Add(minAvgRand);
                }
            }

            StringBuilder volSb = new StringBuilder();
            foreach (double v in singleVol)
            {
                volSb.Append(v.ToString() + ",");
            }
            SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockCode}的BIAS(VWAP)序列:{volSb.ToString()}");

            double vol = 0.0;
            if (singleVol.Count() > 0)
            {
                double avg = singleVol.Average();
                double sumSquare = 0.0;
                foreach (double v in singleVol)
                {
                    sumSquare += Math.Pow(v - avg, 2);
                }
                // Population standard deviation, dividing by N. With no bars, vol stays 0, and
                // CalculateDeviationRate then skips normalising for this stock.
                vol = Math.Sqrt(sumSquare / singleVol.Count());
            }

            // Dictionary is not thread-safe, so the lock serialises the parallel writers.
            lock (_LimitData)
            {
                if (_LimitData.ContainsKey(item.StockCode))
                {
                    _LimitData[item.StockCode] = vol;
                }
                else
                {
                    _LimitData.Add(item.StockCode, vol);
                }
            }

            SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockCode}的历史分钟级BIAS(VWAP)标准差为{vol}");
        }
        /// <summary>
        /// 动态定位整体股票交易方向
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateDeviationRate()
        {
            // For each stock, dev = (last price − the day's weighted average price) / average,
            // then divided by the historical spread. A last price of 10.10 against an average of
            // 10.00 gives 0.01, and with a spread of 0.005 dev becomes 2. When the spread is 0 or
            // missing, dev stays at 1.0.
            foreach (var item in MonitorItems.Values)
            {
                double dev_signle = 1.0;
                double limit = 0.0;
                var snapShot = QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket);

                if (snapShot != null)
                {
                    decimal avgPriceInThisDay = snapShot.WAvgPrice;

                    if (avgPriceInThisDay > decimal.Zero && snapShot.LastPrice > decimal.Zero)
                    {
                        //计算偏离率
                        limit = (double)((snapShot.LastPrice - avgPriceInThisDay) / avgPriceInThisDay);
                        if (_LimitData.ContainsKey(item.StockCode) && _LimitData[item.StockCode] > 0)
                        {
                            dev_signle = limit / _LimitData[item.StockCode];
                        }
                    }
                    else
                    {
                        // Non-positive prices in the snapshot keep the previous round's dev when
                        // there is one, and 1.0 otherwise.
                        if (_DevLimitData.ContainsKey(item.StockCode))
                        {
                            dev_signle = _DevLimitData[item.StockCode];
                        }
                    }

                    if (_DevLimitData.ContainsKey(item.StockCode))
                    {
                        _DevLimitData[item.StockCode] = dev_signle;
                    }
                    else
                    {
                        _DevLimitData.Add(item.StockCode, dev_signle);
                    }
                }
                else
                {
                    SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockCode}当前无法获取行情快照");
                    // With no snapshot at all, dev is reset to 1.0 instead of keeping the previous
                    // value.
                    if (_DevLimitData.ContainsKey(item.StockCode))
                    {
                        _DevLimitData[item.StockCode] = dev_signle;
                    }
                    else
                    {
                        _DevLimitData.Add(item.StockCode, dev_signle);
                    }
                    continue;
                }
            }
        }
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void JudgePositive()
        {
            // && binds tighter than ||, so the test is (dev > 0 and buying) or (dev < 0 and
            // selling): the price is above average for a buyer or below it for a seller, which is
            // stored as false. A dev of exactly 0 counts as favourable. The default dev of 1.0
            // makes a buyer unfavourable and a seller favourable. The indexer needs
            // CalculateDeviationRate to have stored every item first.
            foreach (var item in MonitorItems.Values)
            {
                if (_DevLimitData[item.StockCode] > 0 && TradeSetings.EntrustBS == EntrustBS.B || (_DevLimitData[item.StockCode] < 0 && TradeSetings.EntrustBS == EntrustBS.S))
                {
                    if (_DevLimitDataPositiveJudgementDic.ContainsKey(item.StockCode))
                    {
                        _DevLimitDataPositiveJudgementDic[item.StockCode] = false;
                    }
                    else
                    {
                        _DevLimitDataPositiveJudgementDic.Add(item.StockCode, false);
                    }

                }
                else
                {
                    if (_DevLimitDataPositiveJudgementDic.ContainsKey(item.StockCode))
                    {
                        _DevLimitDataPositiveJudgementDic[item.StockCode] = true;
                    }
                    else
                    {
                        _DevLimitDataPositiveJudgementDic.Add(item.StockCode, true);
                    }
                }
            }
        }
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculateNewAdjustRate()
        {
            // Maps |dev| to a rate. With Threshold ≤ 2, the rate is 0 up to Threshold, rises
            // linearly from 0.1 just above Threshold to AdjustRateHigh at 2, and stays there
            // beyond 2. For example, Threshold 1, AdjustRateHigh 0.5 and |dev| 1.5 give 0.5 × 0.4
            // / 1 + 0.1 = 0.3. With Threshold above 2, the rate jumps from 0 to AdjustRateHigh
            // once |dev| exceeds Threshold.
            foreach (var item in MonitorItems.Values)
            {
                var dev = Math.Abs(_DevLimitData[item.StockCode]);
                double newAdjustRate = 0.0;

                //添加顶档突出
                if (TradeSetting.Threshold <= 2)
                {
                    // Checked first so that the division below never runs with 2 − Threshold equal
                    // to 0.
                    if (dev >= 2)
                    {
                        newAdjustRate = TradeSetting.AdjustRateHigh;
                    }
                    else if (dev > TradeSetting.Threshold)
                    {
                        newAdjustRate = (dev - TradeSetting.Threshold) * (TradeSetting.AdjustRateHigh - 0.1) / (2 - TradeSetting.Threshold) + 0.1;
                    }
                    else
                    {
                        newAdjustRate = 0.0;
                    }
                }
                else
                {
                    if (dev > TradeSetting.Threshold)
                    {
                        newAdjustRate = TradeSetting.AdjustRateHigh;
                    }
                    else
                    {
                        newAdjustRate = 0.0;
                    }
                }

                if (_NewAdjustRateDic.ContainsKey(item.StockCode))
                {
                    _NewAdjustRateDic[item.StockCode] = newAdjustRate;
                }
                else
                {
                    _NewAdjustRateDic.Add(item.StockCode, newAdjustRate);
                }
                SELLAFENUserContext.Logger.LogDebug($"二次筹码-DEBUG>>交易算法{ID}，股票{item.StockCode},当前顶档调整率{newAdjustRate}。");
            }
        }


        /// <summary>
        /// 挂单中断后重启算法
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void SuspendToRuning()
        {
            // Resumes after a suspension. MOVE_BEHIND only re-corrects SliceIndex against the
            // existing schedule, while PUSH_FURTHER shifts the remaining schedule later by the
            // trading time spent suspended. In either case, leftover orders are handled before the
            // next timer is set.
            switch (TradeSetting.ProcessAfterRestart)
            {
                case ProcessType.MOVE_BEHIND:
                    //方式一：顺延
                    CorrectSliceIndex();
                    break;
                case ProcessType.PUSH_FURTHER:
                    //方式二：推迟
                    {
                        //获取旧的挂起时间到当前时间的秒数
                        int span = 0;
                        // There is no shift when no suspension time is recorded or when the
                        // session has not started yet. A suspension that began before the start
                        // time only counts from the start.
                        if (!TradeSetings.LastSuspendTime.HasValue ||
                            DateTime.Now < TradeSetings.TriggerBeginTime)
                        {
                            span = 0;
                        }
                        else
                        {
                            if (TradeSetings.LastSuspendTime < TradeSetings.TriggerBeginTime)
                                TradeSetings.LastSuspendTime = TradeSetings.TriggerBeginTime;
                            span = Utility.GetSeconds(TradeSetings.LastSuspendTime.Value, DateTime.Now);
                        }
                        //主交易中的一些时间改动由算法自身完成，但AlgorithmSetting中的数据由于时间冗余不会自动更新
                        TradeSetings.TriggerEndTime = Utility.AddTradeSeconds(TradeSetings.TriggerEndTime, span);
                        //修改默认分片对应的触发时间
                        for (int i = TradeSetings.SliceIndex; i < TradeSetings.SliceCount; i++)
                        {
                            // Only slices that have not run yet are moved, each by the same number
                            // of trading seconds.
                            TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], span);
                        }
                        //删除因推后而可能跑出交易时间段的分片
                        for (int i = TradeSetings.SliceCount - 1; i >= 0; i--)
                        {
                            // The loop walks backwards so that RemoveAt does not shift entries
                            // still to be checked. Any trigger time that IsTradeTime rejects with
                            // null is removed, including ones that have already run.
                            if (Utility.IsTradeTime(TrigerTimes[i]) == null)
                            {
                                TrigerTimes.RemoveAt(i);
                            }
                        }
                        //修改交易截止时间和分片总数
                        TradeSetings.TriggerEndTime = TrigerTimes.Last();
                        // The end time and slice count follow the trimmed list, and
                        // CorrectSliceIndex then re-positions SliceIndex within it.
                        TradeSetings.SliceCount = TrigerTimes.Count;
                        CorrectSliceIndex();
                    }
                    break;
                default:
                    break;
            }
            //挂起后再启动算法首先执行残余订单操作
            OrderAfterSuspend();
            // Any exception from CanOrder or from indexing TrigerTimes (such as SliceIndex equal
            // to the list length) lands in the catch, which logs the same out-of-hours message and
            // sets no timer.
            try
            {
                if (CanOrder())
                {
                    log.AddLog($"算法:{ID}重启，设定定时，启动时间：{TrigerTimes[TradeSetings.SliceIndex]}任务", HSLogLevel.Success);
                    SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], ProcessSingle, this.ID + "Timer", null);
                }
                else
                {
                    log.AddLog($"[{DateTime.Now}]二次筹码交易算法:当前时间不在交易时间范围内，删除任务！", HSLogLevel.Warning);
                }
            }
            catch
            {
                log.AddLog($"[{DateTime.Now}]二次筹码交易算法:当前时间不在交易时间范围内，删除任务！", HSLogLevel.Warning);
            }
        }
        /// <summary>
        /// 根据N份采样间距和当日执行计划确定当日实际切分份数
        /// </summary>
        /// <param name="TwapPlanAmountDic"></param> 执行计划
        /// <param name="timeSpan"></param> 时间跨度
        /// <param name="step1MinPerTickForLimit"></param> 时间（分钟）在交易算法分片作用下进行等效切割的分钟数
        /// <param name="stepMinCounts"></param> 分片采样个数
        private void Cut(Dictionary<string, SortedDictionary<int, double>> TwapPlanAmountDic, int timeSpan, double step1MinPerTickForLimit, int stepMinCounts)
        {
            // Groups the even plan into buckets of stepCounts consecutive slices, each keyed by
            // its last slice index and holding their sum. Plan keys 3–10 at 500 each with
            // stepCounts 3 give {5: 1500, 8: 1500, 10: 1000}. The loop writes a bucket only when
            // the next one starts, so the last bucket is added afterwards as the total minus the
            // buckets already written.
            if (_exectDetailDic == null)
            {
                _exectDetailDic = new Dictionary<string, SortedDictionary<int, double>>();
            }
            double step = step1MinPerTickForLimit * stepMinCounts;
            // stepCounts is the number of slices per window: a 10-minute window with 30-second
            // slices (0.5 minutes) gives 20.
            int stepCounts = (int)(timeSpan / step);
            if (stepCounts > 0)
            {
                foreach (var iterm in TwapPlanAmountDic)
                {
                    string stockCode = iterm.Key;
                    SortedDictionary<int, double> newPalnTwapAmounts = new SortedDictionary<int, double>();
                    double sumAmounts = 0;
                    int countSpanTimes = 0;
                    // The plan keys must run without gaps from Min to Max, since each index in
                    // between is read directly. An empty plan makes Min throw.
                    int startIndex = iterm.Value.Min(x => x.Key);
                    int endtIndex = iterm.Value.Max(x => x.Key);
                    for (int i = startIndex; i < endtIndex + 1; i++)
                    {
                        if (countSpanTimes < stepCounts)
                        {
                            sumAmounts += iterm.Value[i];
                            countSpanTimes += 1;
                        }
                        else
                        {
                            if (!newPalnTwapAmounts.ContainsKey(i - 1))
                            {
                                newPalnTwapAmounts.Add(i - 1, sumAmounts);
                            }
                            else
                            {
                                newPalnTwapAmounts[i - 1] = sumAmounts;
                            }
                            sumAmounts = iterm.Value[i];
                            countSpanTimes = 1;
                        }
                    }

                    // LastOrDefault on an empty result yields key 0, so a plan that fits into a
                    // single bucket still gets its total at its last key.
                    if (iterm.Value.LastOrDefault().Key > newPalnTwapAmounts.LastOrDefault().Key)
                    {
                        double  sumValue = iterm.Value.Sum(x => x.Value);
                        double sumNewValue = newPalnTwapAmounts.Sum(x => x.Value);
                        double getValue = sumValue - sumNewValue;
                        if (newPalnTwapAmounts.ContainsKey(iterm.Value.LastOrDefault().Key))
                        {
                            newPalnTwapAmounts[iterm.Value.LastOrDefault().Key] = getValue;
                        }
                        else
                        {
                            newPalnTwapAmounts.Add(iterm.Value.LastOrDefault().Key, getValue);
                        }
                    }

                    if (_exectDetailDic.ContainsKey(stockCode))
                    {
                        _exectDetailDic[stockCode] = newPalnTwapAmounts;
                    }
                    else
                    {
                        _exectDetailDic.Add(stockCode, newPalnTwapAmounts);
                    }
                }
            }
            else
            {
                // When the window is shorter than one slice, or negative, the whole plan becomes
                // one bucket at its last key. Because newPalnTwapAmounts is still empty, that
                // bucket holds the full total.
                foreach (var iterm in TwapPlanAmountDic)
                {
                    string stockCode = iterm.Key;
                    SortedDictionary<int, double> newPalnTwapAmounts = new SortedDictionary<int, double>();
                    double sumValue = iterm.Value.Sum(x => x.Value);
                    double sumNewValue = newPalnTwapAmounts.Sum(x => x.Value);
                    double getValue = sumValue - sumNewValue;
                    if (newPalnTwapAmounts.ContainsKey(iterm.Value.LastOrDefault().Key))
                    {
                        newPalnTwapAmounts[iterm.Value.LastOrDefault().Key] = getValue;
                    }
                    else
                    {
                        newPalnTwapAmounts.Add(iterm.Value.LastOrDefault().Key, getValue);
                    }

                    if (_exectDetailDic.ContainsKey(stockCode))
                    {
                        _exectDetailDic[stockCode] = newPalnTwapAmounts;
                    }
                    else
                    {
                        _exectDetailDic.Add(stockCode, newPalnTwapAmounts);
                    }
                }
            }
        }


        /// <summary>
        /// 修改算法参数
        /// </summary>
        /// <param name="algoSetting">修改后的算法参数</param>
        /// <param name="stockcode">修改股票(一次只能一只)</param>
        /// <param name="tradeMonitor">原算法</param>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
        {
            // Rebuilds the schedule after a settings change while keeping the trigger times the
            // old monitor already used; the old monitor is tradeMonitor, or this one when it is
            // null. ResetTriggerTime appends a new grid after the copied times. The plan, buckets
            // and deviation state are then rebuilt as in Init, from each item's current
            // RemainAmount.
            base.ModifyParam(algoSetting, stockcode, tradeMonitor);
            tradeMonitor = tradeMonitor == null ? this : tradeMonitor;
            AlgorithmSetting oldTradeSetting = tradeMonitor.TradeSetings;   //原参数设置
            TradeSetting = algoSetting as AlgoAdptiveTwapSetting;           //交易界面参数
            TradeSetings = new AlgorithmSetting();                          //交易设置
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
            TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
            TradeSetings.AlgorithmicType = AlgorithmicType.AdptionSmooth;
            TradeSetings.EntrustBS = TradeSetting.TransactionStatus ? EntrustBS.B : EntrustBS.S;
            TradeSetings.Handicap = TradeSetting.Handicap;
            TradeSetings.NeedStop = false;
            TradeSetings.Offset = TradeSetting.OffsetAmount;
            TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
            // Provisional: ResetTriggerTime later sets TriggerBeginTime and replaces SliceCount
            // with the length of the rebuilt list.
            TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
            TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
            TradeSetings.TradeStatus = AlgoTradeStatus.TRADESETTING;     //特别标记为修改参数
            // Keeps the first SliceIndex entries of the old schedule. The cast requires the old
            // monitor to be an AlgoStepTimerTradeMonitor.
            TrigerTimes = ((AlgoStepTimerTradeMonitor)tradeMonitor).TrigerTimes.GetRange(0, oldTradeSetting.SliceIndex).ToList();
            ResetTriggerTime();
            CorrectSliceIndex();

            _LimitData = new Dictionary<string, double>();
            _DevLimitData = new Dictionary<string, double>();
            _DevLimitDataPositiveJudgementDic = new Dictionary<string, bool>();
            _NewAdjustRateDic = new Dictionary<string, double>();
            _exectDetailDic = new Dictionary<string, SortedDictionary<int, double>>();
            twapMixedPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();
            TwapPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();
            //计算交易开始时间在日内的分钟偏移
            CalculateBeginOffsetInDay();
            //计算交易结束时间在日内的分钟偏移
            Calculate1MinPlanOffsetInDay();
            //计算当前时间在日内的分钟偏移
            CalculatePlanOffsetInDay();
            //计算分片偏移和步长
            CalculateTwapStepOffset();
            //计算目标股票历史分钟级BIAS(VWAP)标准差
            CalculateVol();
            //计算调整时间范围
            CalculateComparisonRange();
            //初始化TWAP交易标的交易计划
            InitTwapPlanAmountDic();
            //计算切片数组
            Cut(TwapPlanAmountDic, _ComparisonRange, step1MinPerTickForLimit, stepMinCounts);
            //初始化切片执行记录字典
            ReCallOreDayExectPlanDetail();

            // Existing items are updated in place, not recreated. Entrust records still RUNING or
            // TRADESETTING become MODIFIED, the others keep their status, and every record gets a
            // stop time from the new schedule.
            foreach (var item in MonitorItems.Values)
            {
                item.EndTime = TradeSetings.TriggerEndTime;
                item.ID = this.ID.ToString();
                item.CompareObject.RefType = algoSetting.CompRef;
                item.StarteTime = TradeSetings.TriggerBeginTime;
                item.EndTime = TradeSetings.TriggerEndTime;
                item.TradeStatus = AlgoTradeStatus.TRADESETTING;
                //修改委托单状态和停止时间
                foreach (var kv in item.EntrusDetail)
                {
                    //[注意已经完成的不能再修改成成修改状态]
                    if ((kv.Status == AlgoTradeStatus.RUNING) || (kv.Status == AlgoTradeStatus.TRADESETTING))
                        kv.Status = AlgoTradeStatus.MODIFIED;
                    GetEntrustInfoStopTime(kv);
                }
            }

            CloneResponse(tradeMonitor);
        }

        /// <summary>
        /// 修改参数后重建剩余分片的触发时间
        /// </summary>
        private void ResetTriggerTime()
        {
            TradeSetings.SliceIndex = -1;
            TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
            TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
            // The grid starts one Step after the start time, with seconds zeroed, and advances in
            // trading time.
            DateTime dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            dt = Utility.AddTradeSeconds(dt, TradeSetings.Step);

            Random rnd = new Random();
            // kept marks where the new entries begin, and only those get jitter. For example, with
            // kept 09:31 and 09:32 and Step 60, the grid points 09:31 and 09:32 fall before
            // 09:32:30 and are skipped, while 09:33 is added.
            var kept = TrigerTimes.Count;
            for (; dt <= TradeSetings.TriggerEndTime; dt = Utility.AddTradeSeconds(dt, TradeSetings.Step))
            {
                // Grid points earlier than half a step after the last kept time are skipped.
                if (TrigerTimes.Count == 0 || dt >= Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step / 2.0))
                {
                    TrigerTimes.Add(dt);
                }
            }
            //新增分片加扰动，最后一片不晚于结束时间
            for (int i = kept; i < TrigerTimes.Count; i++)
            {
                // Jitter is uniform within ±r × Step, where r comes from GetRandomTimeSpan of the
                // setting. The last entry may only move earlier, so it stays at or before its grid
                // point, which the loop above never placed after the end time.
                double offset = (rnd.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                if (i == TrigerTimes.Count - 1)
                {
                    offset = offset > 0 ? 0 : offset;
                }
                TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], offset);
            }

            // SliceCount covers both kept and new entries. SliceIndex is left at −1 for
            // CorrectSliceIndex to position.
            TradeSetings.SliceCount = TrigerTimes.Count;
        }

        /// <summary>
        /// 计算委托单的停止时间
        /// </summary>
        protected override void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
        {
            // An order normally expires at the next slice's trigger time. An order from the last
            // slice expires one Step after the last trigger, and an order one past it expires two
            // Steps after, with jitter of ±r and ±2r Steps respectively. Any other slice index
            // defers to the base class.
            if (entrustInfo.SliceIndex + 1 < TradeSetings.SliceCount)
            {
                entrustInfo.StopTime = TrigerTimes[entrustInfo.SliceIndex + 1];
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step);
                Random rnd = new Random();
                double offset = (rnd.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, offset);
            }
            else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount + 1)
            {
                entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step * 2);
                Random rnd = new Random();
                double offset = (rnd.NextDouble() - 0.5) * 2 * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step * 2;
                entrustInfo.StopTime = Utility.AddTradeSeconds(entrustInfo.StopTime.Value, offset);
            }
            else
            {
                base.GetEntrustInfoStopTime(entrustInfo);
            }
        }


        /// <summary>
        /// 初始化
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitTriggerTime()
        {

            //创建交易时间表
            TrigerTimes = new List<DateTime>();
            // The grid runs from the start time (seconds zeroed) plus one Step, in Step
            // increments, while the grid point is not after the end time. i stays 0, so each
            // increase is exactly one Step: begin 09:30, end 10:00 and Step 60 give 30 grid points
            // from 09:31 to 10:00 within one session.
            TradeSetings.SliceIndex = -1;
            DateTime dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
            int i = 0;
            dt = Utility.AddTradeSeconds(dt, TradeSetings.Step * (i + 1));

            Random rnd = new Random();
            while (dt <= TradeSetings.TriggerEndTime)
            {
                // Jitter within ±r × Step, truncated to a whole number by the int cast. Only the
                // stored time is jittered, not the grid point itself, so the jitter does not
                // accumulate from one slice to the next.
                int offset = (int)(((rnd.NextDouble() - 0.5) * 2) * Utility.GetRandomTimeSpan(TradeSetting.CommissionTimeRandomOffset) * TradeSetings.Step);
                TrigerTimes.Add(Utility.AddTradeSeconds(dt, offset));//加扰动
                dt = Utility.AddTradeSeconds(dt, TradeSetings.Step * (i + 1));
            }
            //应结束时间<总执行设定时间(截断尾部数据)
            if (TrigerTimes.Count > 0 && TrigerTimes.Last() > TradeSetings.TriggerEndTime)
            {
                // A positive jitter can push the last time past the end, so it is pulled back to
                // the end time. Earlier entries are not clamped.
                TrigerTimes[TrigerTimes.Count - 1] = TradeSetings.TriggerEndTime;
            }

            // SliceCount becomes the length of the built list, replacing the value set in
            // InitTradeSetting.
            TradeSetings.SliceCount = TrigerTimes.Count;
        }


        /// <summary>
        /// 计算当前时间在日内240分钟中的索引
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalculatePlanOffsetInDay()
        {
            // Computes the current minute index from 09:30. Both times become HHmmss integers, and
            // the seconds that Utility.GetSeconds returns between them are divided by 60 with
            // truncation (2740 seconds gives 45). The index is 0 before 09:30 and is clamped to
            // 0–239.
            System.DateTime currentData = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            int now = int.Parse(System.DateTime.Now.ToString("HHmmss"));
            int start = int.Parse(currentData.ToString("HHmmss"));
            if (now < start)
            {
                StartPlanIndexIn240WhenInit = 0;
            }
            else
            {
                StartPlanIndexIn240WhenInit = Utility.GetSeconds(start, now) / 60;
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
        /// 计算交易结束时间在日内240分钟中的索引
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Calculate1MinPlanOffsetInDay()
        {
            System.DateTime currentData = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            // Here now holds the fixed 09:30 reference. The end index is the number of minutes
            // from 09:30 to TriggerEndTime, 0 when the end is before 09:30, clamped to 0–239.
            int now = int.Parse(currentData.ToString("HHmmss"));
            int end = int.Parse(TradeSetings.TriggerEndTime.ToString("HHmmss"));
            if (now > end)
            {
                endPlanIndexIn240 = 0;
            }
            else
            {
                endPlanIndexIn240 = Utility.GetSeconds(now, end) / 60;
            }

            if (endPlanIndexIn240 < 0)
            {
                endPlanIndexIn240 = 0;
            }

            if (endPlanIndexIn240 > 239)
            {
                endPlanIndexIn240 = 239;
            }
        }
        /// <summary>
        /// 计算交易开始时间在日内240分钟中的索引
        /// </summary>
        private void CalculateBeginOffsetInDay()
        {
            System.DateTime currentData = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
            // The same calculation as the end index, applied to TriggerBeginTime; now is again the
            // 09:30 reference.
            int now = int.Parse(currentData.ToString("HHmmss"));
            int begin = int.Parse(TradeSetings.TriggerBeginTime.ToString("HHmmss"));
            if (now > begin)
            {
                beginPlanIndexIn240 = 0;
            }
            else
            {
                beginPlanIndexIn240 = Utility.GetSeconds(now, begin) / 60;
            }

            if (beginPlanIndexIn240 < 0)
            {
                beginPlanIndexIn240 = 0;
            }

            if (beginPlanIndexIn240 > 239)
            {
                beginPlanIndexIn240 = 239;
            }
        }
        /// <summary>
        /// 按切片计划初始化累计下单记录
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReCallOreDayExectPlanDetail()
        {
            // Creates a zeroed cumulative-order record with exactly the bucket keys from Cut, so
            // CalculateStepAmount can read and add at any bucket key. It must run after Cut, and
            // running it again discards every booked amount.
            twapMixedPlanAmountDic = new Dictionary<string, SortedDictionary<int, double>>();
            foreach (var item in _exectDetailDic)
            {
                SortedDictionary<int, double> exectDetail = new SortedDictionary<int, double>();
                foreach (var iterm in item.Value)
                {
                    exectDetail.Add(iterm.Key, 0);
                }
                if (twapMixedPlanAmountDic.ContainsKey(item.Key))
                {
                    twapMixedPlanAmountDic[item.Key] = exectDetail;
                }
                else
                {
                    twapMixedPlanAmountDic.Add(item.Key, exectDetail);
                }
            }
        }
    }
}
