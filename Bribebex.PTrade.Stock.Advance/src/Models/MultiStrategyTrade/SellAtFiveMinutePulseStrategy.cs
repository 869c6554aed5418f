/*
 * Decides, one tick at a time, when a price pattern has completed: a pullback from a high, then a
 * rebound, then a further drop from the rebound peak. Verify returns true at the point of that
 * final drop. Verify works as a state machine over private fields that persist between calls.
 * First, a baseline window of about 60 seconds tracks the lowest price and the high above it.
 * Next, a rising phase tracks the high and the pullback low. Last, a rebound phase tracks the
 * rebound peak in SecondLowPrice. Zero in a price field means unset, and only Reset clears that
 * state. Initialize supplies the default parameters, and Clone copies only the parameters.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class SellAtFiveMinutePulseStrategy : Strategy
    {
        #region Parameters

        private DateTime _beginTime;

        /// <summary>
        /// 开始时间 
        /// </summary>
        [DisplayName("开始时间"), DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime
        {
            get => _beginTime;
            set => _beginTime = value;
        }

        private DateTime _endTime;

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("结束时间"), DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime
        {
            get => _endTime;
            set => _endTime = value;
        }

        /// <summary>
        /// Stored in percent units: Verify divides it by 100, so the default 0.05 means a 0.05%
        /// pullback from HighPrice.
        /// </summary>
        private double _decliningPercent;

        /// <summary>
        /// 回落比例
        /// 当价格比监控启动之后的最高价格下跌大于等于该比例时,就认为是下跌
        /// </summary>
        [DisplayName("回落比例"), Tooltip("监控启动后高点价格回落比例大于等于参数值"), MinValue(0d), Unit("%")]
        public double DecliningPercent
        {
            get => _decliningPercent;
            set => _decliningPercent = value;
        }

        /// <summary>
        /// Also in percent units; it measures the final drop from the rebound peak held in
        /// SecondLowPrice.
        /// </summary>
        private double _secondDecliningPercent;

        /// <summary>
        /// 上涨后回落比例
        /// </summary>
        [DisplayName("上涨后回落比例"), Tooltip("上涨后再回落比例大于等于参数值"), MinValue(0d), Unit("%")]
        public double SecondDecliningPercent
        {
            get => _secondDecliningPercent;
            set => _secondDecliningPercent = value;
        }

        private TriggerHandicap _entrustHandicap;

        /// <summary>
        /// 委托价格：默认买一
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap
        {
            get => _entrustHandicap;
            set => _entrustHandicap = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Tracking state carried between Verify calls and cleared by Reset; zero, or null for the
        /// time, means not yet set.
        /// </summary>
        private double _basePrice;
        private DateTime? _baseTime;
        private double _highPrice;
        private double _lowPrice;
        /// <summary>
        /// Despite its name, this holds the highest price seen after the pullback, that is the
        /// rebound peak; once non-zero, Verify skips the rising phase, so HighPrice and LowPrice
        /// stop changing.
        /// </summary>
        private double _secondLowPrice;

        [JsonIgnore]
        private double BasePrice
        {
            get => _basePrice;
            set => _basePrice = value;
        }

        [JsonIgnore]
        private DateTime? BaseTime
        {
            get => _baseTime;
            set => _baseTime = value;
        }

        [JsonIgnore]
        private double HighPrice
        {
            get => _highPrice;
            set => _highPrice = value;
        }

        [JsonIgnore]
        private double LowPrice
        {
            get => _lowPrice;
            set => _lowPrice = value;
        }

        [JsonIgnore]
        private double SecondLowPrice
        {
            get => _secondLowPrice;
            set => _secondLowPrice = value;
        }

        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtFiveMinutePulse;

            EntrustBS = '2';

            // The default window runs from 09:00 to 15:00 of the current day.
            BeginTime = System.DateTime.Today.AddHours(9);

            EndTime = System.DateTime.Today.AddHours(15);

            EntrustHandicap = TriggerHandicap.BidPrice1;

            DecliningPercent = 0.05;

            SecondDecliningPercent = 0.01;
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            var price = snapshot.LastPrice.CastTo(0.0);

            // On the first tick BaseTime is null, so the tick's own time becomes the baseline.
            var baseTime = _baseTime ?? snapshot.DataTime;

            var seconds = MultiStrategyTradeService.GetTotalSeconds(baseTime, snapshot.DataTime);

            // A new low moves BaseTime forward, so this window restarts at every new low and ends
            // only after 60 seconds pass without one.
            if (DoubleHelper.DoubleLessThanEquals(seconds, 60)) // 刚开始时间小于1分钟记录最低点
            {
                if (DoubleHelper.DoubleEquals(BasePrice, 0) || DoubleHelper.DoubleLessThan(price, BasePrice)) // 还没有赋值
                {
                    BasePrice = price;
                    BaseTime = snapshot.DataTime;
                    // The high is measured only from the newest low, so any earlier high is
                    // discarded.
                    HighPrice = 0;
                }
                else if (DoubleHelper.DoubleGreaterThan(price, HighPrice))
                {
                    HighPrice = price;
                }

                LogAction?.Invoke($"SellAtFiveMinutePulseStrategy {StrategyKey} 当前tick时间{snapshot.DataTime},基线时间{baseTime},{seconds}秒,还未进入判断3");
                return false;
            }

            // 上涨过程用HighPrice 判断是否达到最高价
            if (DoubleHelper.DoubleEquals(SecondLowPrice, 0))
            {
                // Rising phase, while SecondLowPrice is still zero: a new or equal high restarts
                // pullback tracking by clearing LowPrice.
                if (DoubleHelper.DoubleGreaterThanEquals(price, HighPrice))
                {
                    LogAction?.Invoke($"SellAtFiveMinutePulseStrategy {StrategyKey}  上涨过程中 {price} >= {HighPrice}");

                    HighPrice = price;
                    LowPrice = 0;
                    return false;
                }

                // 往回走判断
                if (DoubleHelper.DoubleEquals(LowPrice, 0) || DoubleHelper.DoubleLessThanEquals(price, LowPrice))
                {
                    // A falling tick records the pullback low. A tick above LowPrice but below
                    // HighPrice skips this and falls through as the start of a rebound.
                    LogAction?.Invoke($"SellAtFiveMinutePulseStrategy {StrategyKey}  上涨过程中 往回走  => {price}  比起始低点价格 {(DoubleHelper.DoubleEquals(LowPrice, 0) ? price : LowPrice)} 跌了");
                    LowPrice = price;
                    return false;
                }
            }


            // Example: HighPrice 10.00 with DecliningPercent 0.05 gives 10.00 * (1 - 0.0005) =
            // 9.995.
            var decliningPrice = HighPrice * (1 - DecliningPercent / 100);

            // The pullback was not deep enough: with the numbers above, a LowPrice of 9.996
            // returns false, while 9.99 continues.
            if (DoubleHelper.DoubleGreaterThan(LowPrice, decliningPrice))
            {
                LogAction?.Invoke(
                    $"SellAtFiveMinutePulseStrategy {StrategyKey} price {LowPrice}[{HighPrice}] is not decline，DecliningPercent{DecliningPercent}，Condition {decliningPrice}");

                return false;
            }

            // 跌转涨
            if (DoubleHelper.DoubleGreaterThanEquals(price, SecondLowPrice))
            {
                // Rebound phase: the first tick here always sets SecondLowPrice, since it starts
                // at zero, and each later tick at or above it raises the peak.
                LogAction?.Invoke($"SellAtFiveMinutePulseStrategy {StrategyKey}  跌转涨过程中 {price} >= {SecondLowPrice}");

                SecondLowPrice = price;
                return false;
            }

            // Example: a rebound peak of 10.00 with SecondDecliningPercent 0.01 gives 9.999, so a
            // price of 9.999 or lower triggers.
            var secondDecliningPrice = SecondLowPrice * (1 - SecondDecliningPercent / 100);

            if (DoubleHelper.DoubleGreaterThan(price, secondDecliningPrice))
            {
                LogAction?.Invoke(
                    $"SellAtFiveMinutePulseStrategy {StrategyKey} price {price}[{SecondLowPrice}] is not decline，DecliningPercent{SecondDecliningPercent}，Condition {secondDecliningPrice}");

                return false;
            }


            LogAction?.Invoke(
                $"SellAtFiveMinutePulseStrategy {StrategyKey} -- price {snapshot.DataTime} baseTime {BasePrice}[{baseTime}] high {LowPrice}[{HighPrice}],DecliningPercent {DecliningPercent},decliningPrice {decliningPrice} ,  low {price}[{SecondLowPrice}],DecliningPercent {SecondDecliningPercent},decliningPrice {secondDecliningPrice}");

            // No state is cleared here, so later ticks keep returning true while the price stays
            // below the peak and at or below this threshold.
            return true;
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        public override void Reset()
        {
            // Clears only the tracking state and keeps the parameters; the next Verify starts a
            // new baseline window.
            BasePrice = 0;
            BaseTime = null;
            HighPrice = 0;
            LowPrice = 0;
            SecondLowPrice = 0;
        }


        public override object Clone()
        {
            // Copies the four parameters only; the copy's tracking fields start at their defaults
            // of zero and null.
            return new SellAtFiveMinutePulseStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap,
                DecliningPercent = DecliningPercent,
                SecondDecliningPercent = SecondDecliningPercent
            };
        }
    }
}
