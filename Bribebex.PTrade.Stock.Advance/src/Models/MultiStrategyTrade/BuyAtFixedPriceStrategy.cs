/*
 * Defines a buy strategy that checks each quote snapshot against a fixed price and fires only
 * after the price rebounds from its lowest point by a set percentage. Verify is called once per
 * snapshot and keeps state in private fields between calls: the first non-zero price seen, the
 * lowest price so far, and a flag showing that a price at or below the fixed price has appeared.
 * Reset zeroes that state, and Clone copies only the configured settings. Initialize sets the
 * defaults, including a window from 09:00 to 15:00 today and a 0.5 percent rebound.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class BuyAtFixedPriceStrategy : Strategy
    {
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        [DisplayName("定价")]
        [Unit("元")]
        [MinValue(0)]
        [Tooltip("最新价小于等于定价满足观察价。")]
        public double FixedPrice { get; set; }

        [DisplayName("拐点上涨比例")]
        [Unit("%")]
        [MinValue(0)]
        [Tooltip("最新价大于等于拐点上涨比例价格。")]
        public double SwerveFloatingPercent { get; set; }

        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// Lowest last price seen so far. A value of 0 means none has been recorded yet, so the
        /// first non-zero price always becomes the bottom.
        /// </summary>
        [JsonIgnore]
        private double BottomPrice { get; set; }

        /// <summary>
        /// First non-zero last price seen after a reset. It decides which branch Verify takes until
        /// the next Reset.
        /// </summary>
        [JsonIgnore]
        private double WatchPrice { get; set; }

        /// <summary>
        /// Set once a price at or below FixedPrice appears in the branch where WatchPrice started
        /// at or above FixedPrice. No bottom is tracked before it is set.
        /// </summary>
        [JsonIgnore]
        private bool IsWatch { get; set; }

        [JsonIgnore]
        private double WatchPreviousPrice { get; set; }

        protected override void Initialize()
        {
            StrategyType = StrategyType.BuyAtFixedPrice;
            this.EntrustBS = '1';
            this.BeginTime = DateTime.Today.AddHours(9);
            this.EndTime = DateTime.Today.AddHours(15);
            this.FixedPrice = 0;
            this.SwerveFloatingPercent = 0.5;
            EntrustHandicap = TriggerHandicap.OfferPrice1;
        }

        public override bool Verify(QuoteSnapshot snapshot)
        {
            // A missing or zero price is rejected before any state changes, which keeps zero free
            // to mean "unset" in the fields.
            double lastPrice = ObjectHelper.CastTo(snapshot.LastPrice, 0d);
            if (DoubleHelper.DoubleEquals(lastPrice, 0))
            {
                LogAction?.Invoke(string.Format("BuyAtFixedPriceStrategy:{0}-最新价{1}，不满足", StrategyKey, lastPrice));
                return false;
            }
            if (DoubleHelper.DoubleEquals(WatchPrice, 0))
            {
                WatchPrice = lastPrice;
            }
            // The watch price started below FixedPrice, so only the rebound test applies.
            if (DoubleHelper.DoubleLessThan(WatchPrice, FixedPrice))
            {
                if (DoubleHelper.DoubleEquals(BottomPrice, 0) || DoubleHelper.DoubleLessThan(lastPrice, BottomPrice))
                {
                    BottomPrice = lastPrice;
                }
                // For example, a BottomPrice of 10.00 with SwerveFloatingPercent 0.5 gives 10.05:
                // a last price of 10.04 fails and 10.05 passes. With the percent at 0, any price
                // not below the bottom passes, including the very first one.
                double triggPrice = BottomPrice * (1 + SwerveFloatingPercent / 100);
                if (DoubleHelper.DoubleLessThan(lastPrice, triggPrice))
                {
                    LogAction?.Invoke(string.Format("BuyAtFixedPriceStrategy:{0}-触发价格{1}-触发阶段最低价{2}-拐点上涨比例{3}-上涨{4}，不满足拐点条件", StrategyKey, lastPrice, BottomPrice, SwerveFloatingPercent, triggPrice));
                    return false;
                }
                LogAction?.Invoke(string.Format("BuyAtFixedPriceStrategy:{0}-观察价{1}-定价{2}-触发价格{3}-触发阶段最低价{4}-拐点上涨比例{5}-上涨{6}，满足条件，尝试委托", StrategyKey, WatchPrice, FixedPrice, lastPrice, BottomPrice, SwerveFloatingPercent, triggPrice));
                return true;
            }
            else
            {
                // Until a price at or below FixedPrice arrives, each snapshot returns false here
                // and the flag stays clear, so this check repeats on every call.
                if (!IsWatch)
                {
                    WatchPreviousPrice = ObjectHelper.CastTo(snapshot.LastPrice, 0d);
                    if (DoubleHelper.DoubleGreaterThan(WatchPreviousPrice, FixedPrice))
                    {
                        LogAction?.Invoke(string.Format("BuyAtFixedPriceStrategy:{0}-观察价格{1}-高于定价{2}，不满足", StrategyKey, WatchPreviousPrice, FixedPrice));
                        return false;
                    }
                    else
                    {
                        IsWatch = true;
                    }
                }
                // The first bottom recorded here is at or below FixedPrice, and only lower prices
                // replace it, so the bottom never exceeds FixedPrice.
                if (DoubleHelper.DoubleEquals(BottomPrice, 0) || DoubleHelper.DoubleLessThan(lastPrice, BottomPrice))
                {
                    BottomPrice = lastPrice;
                }
                double triggPrice = BottomPrice * (1 + SwerveFloatingPercent / 100);
                if (DoubleHelper.DoubleLessThan(lastPrice, triggPrice))
                {
                    LogAction?.Invoke(string.Format("BuyAtFixedPriceStrategy:{0}-触发价格{1}-触发阶段最低价{2}-拐点上涨比例{3}-上涨{4}，不满足拐点条件", StrategyKey, lastPrice, BottomPrice, SwerveFloatingPercent, triggPrice));
                    return false;
                }
                LogAction?.Invoke(string.Format("BuyAtFixedPriceStrategy:{0}-观察价{1}-定价{2}-观察阶段价格{3}-定价{4}-触发价格{5}-触发阶段最低价{6}-拐点上涨比例{7}-上涨{8}，满足条件，尝试委托", StrategyKey, WatchPrice, FixedPrice, WatchPreviousPrice, FixedPrice, lastPrice, BottomPrice, SwerveFloatingPercent, triggPrice));
                return true;
            }
        }

        /// <summary>
        /// Only the settings are copied. The watch-state fields stay at their defaults, so the copy
        /// starts out as if just reset.
        /// </summary>
        public override object Clone()
        {
            return new BuyAtFixedPriceStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                FixedPrice = FixedPrice,
                SwerveFloatingPercent = SwerveFloatingPercent,
                EntrustHandicap = EntrustHandicap
            };
        }

        /// <summary>
        /// Zeroing the fields returns Verify to its first-call behaviour: the next non-zero price
        /// is latched as WatchPrice and bottom tracking starts again.
        /// </summary>
        public override void Reset()
        {
            BottomPrice = 0;
            WatchPrice = 0;
            IsWatch = false;
            WatchPreviousPrice = 0;
        }
    }
}
