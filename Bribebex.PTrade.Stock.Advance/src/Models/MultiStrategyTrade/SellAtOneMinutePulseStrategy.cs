/*
 * Returns true from Verify once the price falls DecliningPercent below the tracked high. It
 * chooses between two tracking rules by the direction of the first price change after monitoring
 * starts. The first tick fixes PrePrice, BasePrice, BaseTime and HighPrice. The first later tick
 * at a different price fixes Price, and comparing Price with PrePrice selects the branch for every
 * tick until Reset. After an upward move, the high is tracked at once; after a downward move, a
 * baseline window of about 60 seconds around the newest low must pass first. Zero in a price field
 * means unset.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// 冲高回调模型
    /// </summary>
    public class SellAtOneMinutePulseStrategy : Strategy
    {
        #region Parameters

        private System.DateTime _beginTime;

        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayName("开始时间"), DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override System.DateTime BeginTime
        {
            get => _beginTime;
            set => _beginTime = value;
        }

        private System.DateTime _endTime;

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("结束时间"), DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override System.DateTime EndTime
        {
            get => _endTime;
            set => _endTime = value;
        }

        /// <summary>
        /// Percent units: Verify divides it by 100, so the default 0.05 is a 0.05% drop from
        /// HighPrice.
        /// </summary>
        private double _decliningPercent;

        /// <summary>
        /// 回落比例
        /// 当价格比监控到高时价格下跌大于等于该比例时,就认为是急速下跌
        /// </summary>
        [DisplayName("回落比例"), Tooltip("监控启动后高点价格回落比例大于等于参数值"), MinValue(0d), Unit("%")]
        public double DecliningPercent
        {
            get => _decliningPercent;
            set => _decliningPercent = value;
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

        private double _basePrice;
        private System.DateTime? _baseTime;
        private double _highPrice;

        /// <summary>
        /// PrePrice is the first tick's price, and Price is the first differing price after it.
        /// Neither changes again until Reset, so together they fix which branch Verify takes.
        /// </summary>
        private double _price;
        private double _prePrice;

        [JsonIgnore]
        private double BasePrice
        {
            get => _basePrice;
            set => _basePrice = value;
        }

        [JsonIgnore]
        private System.DateTime? BaseTime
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
        private double PrePrice
        {
            get => _prePrice;
            set => _prePrice = value;
        }

        [JsonIgnore]
        private double Price
        {
            get => _price;
            set => _price = value;
        }

        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            StrategyType = StrategyType.SellAtOneMinutePulse;

            EntrustBS = '2';

            BeginTime = System.DateTime.Today.AddHours(9);

            EndTime = System.DateTime.Today.AddHours(15);

            EntrustHandicap = TriggerHandicap.BidPrice1;

            DecliningPercent = 0.05;
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        public override bool Verify(QuoteSnapshot snapshot)
        {
            var price = snapshot.LastPrice.CastTo(0.0);

            var baseTime = BaseTime ?? snapshot.DataTime;

            // First tick: seeds every tracking field from the current price and never signals.
            if (DoubleHelper.DoubleEquals(PrePrice, 0))
            {
                PrePrice = price;

                BaseTime = snapshot.DataTime;

                BasePrice = price;


                HighPrice = price;

                LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} Monitor start price {PrePrice}.");

                return false;
            }

            // Price is captured only while it is zero, so it keeps the first later price rather
            // than following each tick.
            if (DoubleHelper.DoubleEquals(Price, 0))
            {
                Price = price;
            }

            // An unchanged price is discarded by setting Price back to zero, so the next tick is
            // tried as the first move.
            if (DoubleHelper.DoubleEquals(Price, PrePrice))
            {
                Price = 0;
                LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price is UnChange.");

                return false;
            }

            // Up branch, taken on every call once the first move was upward; for example, PrePrice
            // 10.00 followed by a tick at 10.02.
            if (DoubleHelper.DoubleGreaterThan(Price, PrePrice))
            {
                if (DoubleHelper.DoubleGreaterThan(price, HighPrice))
                {
                    HighPrice = price;
                }

                // After the update above, this holds for any new or equal high, so only a price
                // below HighPrice reaches the drop test.
                if (DoubleHelper.DoubleGreaterThanEquals(price, HighPrice))
                {
                    LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price {price} == {HighPrice} ");

                    HighPrice = price;
                    return false;
                }
                

                // Example: HighPrice 10.05 and DecliningPercent 0.05 give 10.05 * 0.9995 =
                // 10.044975; a price of 10.04 triggers, while 10.045 does not.
                var condition = HighPrice * (1 - DecliningPercent / 100);

                if (DoubleHelper.DoubleGreaterThan(price, condition))
                {
                    LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price {price} <---> {HighPrice}, is not fail , {DecliningPercent}[{condition}].");

                    return false;
                }

                LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price[{snapshot.DataTime}] pre {PrePrice} now {Price} Prohibit selling stocks.highPrice {HighPrice} now {price},{DecliningPercent}[{condition}].");
                return true;
            }

            // Down branch: the window counts from the first tick's time unless a new low has since
            // moved BaseTime.
            var seconds = MultiStrategyTradeService.GetTotalSeconds(baseTime, snapshot.DataTime);

            if (DoubleHelper.DoubleLessThanEquals(seconds, 60)) // 刚开始时间小于1分钟记录最低点
            {
                if (DoubleHelper.DoubleEquals(BasePrice, 0) || DoubleHelper.DoubleLessThan(price, BasePrice)) // 还没有赋值
                {
                    BasePrice = price;
                    BaseTime = snapshot.DataTime;
                    // A new low discards the high seeded on the first tick, and moving BaseTime
                    // restarts the 60-second window.
                    HighPrice = 0;
                }
                else if (DoubleHelper.DoubleGreaterThan(price, HighPrice))
                {
                    HighPrice = price;
                }

                LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} {snapshot.DataTime} - {baseTime} = {seconds} not Fast PriceDecrease.");

                return false;
            }


            // After the window, a new or equal high only raises HighPrice, so a drop is measured
            // from a high recorded on an earlier tick.
            if (DoubleHelper.DoubleGreaterThanEquals(price, HighPrice))
            {
                LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price {price} == {HighPrice} ");

                HighPrice = price;
                return false;
            }
            

            // Uses the same threshold formula as the up branch, applied to the high tracked so
            // far.
            var highPriceCondition = HighPrice * (1 - DecliningPercent / 100);

            if (DoubleHelper.DoubleGreaterThan(price, highPriceCondition))
            {
                LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price {price} <---> {HighPrice}, is not fail , {DecliningPercent}[{highPriceCondition}].");

                return false;
            }

            LogAction?.Invoke($"MultiStrategyTradeViewModel {StrategyKey} price[{snapshot.DataTime}] {BasePrice}[{baseTime}] Prohibit selling stocks.highPrice {HighPrice} now {price},{DecliningPercent}[{highPriceCondition}].");

            // No state is cleared here, so later ticks keep returning true while the price stays
            // at or below the threshold.
            return true;
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        public override void Reset()
        {
            // Clearing PrePrice makes the next Verify act as a first tick again, which reseeds
            // every field and reselects the branch.
            BasePrice = 0;
            BaseTime = null;
            HighPrice = 0;
            PrePrice = 0;
            Price = 0;
        }


        public override object Clone()
        {
            // Copies only the parameters; the copy's tracking fields start at zero and null, which
            // Verify treats as a fresh start.
            return new SellAtOneMinutePulseStrategy()
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap,
                DecliningPercent = DecliningPercent
            };
        }
    }
}
