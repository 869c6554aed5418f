/*
 * Holds one row of market alert settings for a security: a checked flag, its quote and stock
 * identity, and seven alert groups, each made of an enable flag, a decimal threshold and a
 * triggered flag. Every property is read and written through the base class's GetValue/SetValue,
 * passing the property itself as a lambda, so no backing fields are declared here. Nothing in the
 * class compares quotes with thresholds or sets the triggered flags; that state is only stored for
 * whichever code evaluates and displays the alerts.
 */
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 行情预警信息
    /// </summary>
    public class MarketWarnInfo : BindableBase
    {
        /// <summary>
        /// Selection state of this row, independent of whether any alert group is enabled.
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// QuoteCode and the StockCode, StockName and ExchangeType strings are set separately, and
        /// the class does nothing to keep them in sync.
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        /// Each alert group follows this pattern: the Enable flag turns the check on, the decimal
        /// holds the threshold, and the Triggered flag records the outcome; turning the flag off
        /// does not clear the threshold.
        /// </summary>
        public bool IsEnableLastPriceWarnValue
        {
            get { return GetValue(() => IsEnableLastPriceWarnValue); }
            set { SetValue(() => IsEnableLastPriceWarnValue, value); }
        }
        public decimal LastPriceWarnValue
        {
            get { return GetValue(() => LastPriceWarnValue); }
            set { SetValue(() => LastPriceWarnValue, value); }
        }

        public bool IsLastPriceWarnValueTriggered
        {
            get { return GetValue(() => IsLastPriceWarnValueTriggered); }
            set { SetValue(() => IsLastPriceWarnValueTriggered, value); }
        }

        /// <summary>
        /// The Less group has its own enable flag, threshold and triggered flag, so both LastPrice
        /// alerts can be active at once with different values.
        /// </summary>
        public bool IsEnableLastPriceLessWarnValue
        {
            get { return GetValue(() => IsEnableLastPriceLessWarnValue); }
            set { SetValue(() => IsEnableLastPriceLessWarnValue, value); }
        }
        public decimal LastPriceLessWarnValue
        {
            get { return GetValue(() => LastPriceLessWarnValue); }
            set { SetValue(() => LastPriceLessWarnValue, value); }
        }

        /// <summary>
        /// Triggered flags are plain stored values; changing a threshold or an enable flag here
        /// does not reset them.
        /// </summary>
        public bool IsLastPriceLessWarnValueTriggered
        {
            get { return GetValue(() => IsLastPriceLessWarnValueTriggered); }
            set { SetValue(() => IsLastPriceLessWarnValueTriggered, value); }
        }

        public bool IsEnableWAvgPriceWarnValue
        {
            get { return GetValue(() => IsEnableWAvgPriceWarnValue); }
            set { SetValue(() => IsEnableWAvgPriceWarnValue, value); }
        }
        public decimal WAvgPriceWarnValue
        {
            get { return GetValue(() => WAvgPriceWarnValue); }
            set { SetValue(() => WAvgPriceWarnValue, value); }
        }
        public bool IsWAvgPriceWarnValueTriggered
        {
            get { return GetValue(() => IsWAvgPriceWarnValueTriggered); }
            set { SetValue(() => IsWAvgPriceWarnValueTriggered, value); }
        }

        public bool IsEnableChangePctWarnValue
        {
            get { return GetValue(() => IsEnableChangePctWarnValue); }
            set { SetValue(() => IsEnableChangePctWarnValue, value); }
        }
        /// <summary>
        /// ChangePctWarnValue is a decimal with no range check, so any sign or magnitude is
        /// accepted as entered.
        /// </summary>
        public decimal ChangePctWarnValue
        {
            get { return GetValue(() => ChangePctWarnValue); }
            set { SetValue(() => ChangePctWarnValue, value); }
        }

        public bool IsChangePctWarnValueTriggered
        {
            get { return GetValue(() => IsChangePctWarnValueTriggered); }
            set { SetValue(() => IsChangePctWarnValueTriggered, value); }
        }

        /// <summary>
        /// TotalAmount and TotalBalance are separate groups with independent thresholds and
        /// triggered flags.
        /// </summary>
        public bool IsEnableTotalAmountWarnValue
        {
            get { return GetValue(() => IsEnableTotalAmountWarnValue); }
            set { SetValue(() => IsEnableTotalAmountWarnValue, value); }
        }
        public decimal TotalAmountWarnValue
        {
            get { return GetValue(() => TotalAmountWarnValue); }
            set { SetValue(() => TotalAmountWarnValue, value); }
        }
        public bool IsTotalAmountWarnValueTriggered
        {
            get { return GetValue(() => IsTotalAmountWarnValueTriggered); }
            set { SetValue(() => IsTotalAmountWarnValueTriggered, value); }
        }

        public bool IsEnableTotalBalanceWarnValue
        {
            get { return GetValue(() => IsEnableTotalBalanceWarnValue); }
            set { SetValue(() => IsEnableTotalBalanceWarnValue, value); }
        }
        public decimal TotalBalanceWarnValue
        {
            get { return GetValue(() => TotalBalanceWarnValue); }
            set { SetValue(() => TotalBalanceWarnValue, value); }
        }

        public bool IsTotalBalanceWarnValueTriggered
        {
            get { return GetValue(() => IsTotalBalanceWarnValueTriggered); }
            set { SetValue(() => IsTotalBalanceWarnValueTriggered, value); }
        }

        /// <summary>
        /// TurnoverRatio is the last of the seven groups; a new group would need all three
        /// properties written in the same style.
        /// </summary>
        public bool IsEnableTurnoverRatioWarnValue
        {
            get { return GetValue(() => IsEnableTurnoverRatioWarnValue); }
            set { SetValue(() => IsEnableTurnoverRatioWarnValue, value); }
        }
        public decimal TurnoverRatioWarnValue
        {
            get { return GetValue(() => TurnoverRatioWarnValue); }
            set { SetValue(() => TurnoverRatioWarnValue, value); }
        }

        public bool IsTurnoverRatioWarnValueTriggered
        {
            get { return GetValue(() => IsTurnoverRatioWarnValueTriggered); }
            set { SetValue(() => IsTurnoverRatioWarnValueTriggered, value); }
        }
    }
}
