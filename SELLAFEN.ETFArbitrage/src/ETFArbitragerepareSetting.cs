/*
 * Holds the user-editable parameters of one ETF arbitrage setup: the trade amount, the premium and
 * discount trigger percentages, and a price level, limit type and offset for each of the ETF and
 * stock legs, plus two timing values. Each property is stored and read through the base class's
 * GetValue and SetValue, keyed by the property expression. The constructor seeds a few defaults.
 * Clone builds a separate settings object, so assigning properties on the copy leaves the
 * original's properties unchanged.
 */
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFArbitragerepareSetting : ViewModelBase
    {
        public int TradeAmount
        {
            get { return GetValue(() => TradeAmount); }
            set { SetValue(() => TradeAmount, value); }
        }

        public double PremiumTriggerProfitPercent
        {
            get { return GetValue(() => PremiumTriggerProfitPercent); }
            set { SetValue(() => PremiumTriggerProfitPercent, value); }
        }

        public double DiscountTriggerProfitPercent
        {
            get { return GetValue(() => DiscountTriggerProfitPercent); }
            set { SetValue(() => DiscountTriggerProfitPercent, value); }
        }

        public Handicap ETFHandicap
        {
            get { return GetValue(() => ETFHandicap); }
            set { SetValue(() => ETFHandicap, value); }
        }

        public Handicap StockHandicap
        {
            get { return GetValue(() => StockHandicap); }
            set { SetValue(() => StockHandicap, value); }
        }

        public int ETFOffset
        {
            get { return GetValue(() => ETFOffset); }
            set { SetValue(() => ETFOffset, value); }
        }

        public LimitFormType StockLimitType
        {
            get { return GetValue(() => StockLimitType); }
            set { SetValue(() => StockLimitType, value); }
        }

        public LimitFormType ETFLimitType
        {
            get { return GetValue(() => ETFLimitType); }
            set { SetValue(() => ETFLimitType, value); }
        }

        public int StockOffset
        {
            get { return GetValue(() => StockOffset); }
            set { SetValue(() => StockOffset, value); }
        }

        public int WithdrawTime
        {
            get { return GetValue(() => WithdrawTime); }
            set { SetValue(() => WithdrawTime, value); }
        }

        public int OrderTime
        {
            get { return GetValue(() => OrderTime); }
            set { SetValue(() => OrderTime, value); }
        }

        public ETFArbitragerepareSetting()
        {
            // Only these four properties get explicit starting values. StockHandicap, both limit
            // types, both offsets and both trigger percentages keep their type's default value, so
            // the trigger percentages start at 0.0.
            TradeAmount = 1;
            ETFHandicap = Handicap.Handicap1;
            WithdrawTime = 10000;
            OrderTime = 10000;
        }

        /// <summary>
        /// Builds a new instance and assigns each setting from this one. That includes
        /// UnsubscribeWhenViewClosed, which this class does not declare. The constructor's defaults
        /// run first and are then overwritten, so the copy matches the source even where the source
        /// has changed a default, for example a TradeAmount of 5.
        /// </summary>
        public ETFArbitragerepareSetting Clone()
        {
            var setting = new ETFArbitragerepareSetting
            {
                DiscountTriggerProfitPercent = DiscountTriggerProfitPercent,
                ETFHandicap = ETFHandicap,
                ETFLimitType = ETFLimitType,
                ETFOffset = ETFOffset,
                OrderTime = OrderTime,
                PremiumTriggerProfitPercent = PremiumTriggerProfitPercent,
                StockHandicap = StockHandicap,
                StockLimitType = StockLimitType,
                StockOffset = StockOffset,
                TradeAmount = TradeAmount,
                UnsubscribeWhenViewClosed = UnsubscribeWhenViewClosed,
                WithdrawTime = WithdrawTime
            };
            return setting;
        }
    }
}
