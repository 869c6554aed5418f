/*
 * Holds one row of quote display data: an index, a market type, price and volume as strings, a
 * numeric change value and a display string for the price change.
 */
using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Every member except AmountDiff is stored through the base class's GetValue/SetValue.
    /// AmountDiff is a plain auto-property and the only numeric member. Price and Amount are
    /// strings, so any number formatting happens before they are assigned.
    /// </summary>
    public class StockMarketModel: WPF.Core.BindableBase
    {
        /// <summary>
        /// 价格或成交量
        /// </summary>
        public string Index { get => GetValue<string>(() => Index); set => SetValue(() => Index, value); }

        /// <summary>
        /// 价格或成交量
        /// </summary>
        public StockMarktType StockMarktType { get => GetValue(() => StockMarktType); set => SetValue(() => StockMarktType, value); }

        /// <summary>
        /// 价格
        /// </summary>
        public string Price { get => GetValue<string>(() => Price); set => SetValue(() => Price, value); }
        /// <summary>
        /// 成交量
        /// </summary>
        public string Amount { get => GetValue<string>(() => Amount); set => SetValue(() => Amount, value); }
        /// <summary>
        /// 价格变动
        /// </summary>
        public long AmountDiff { get; set; }
        /// <summary>
        /// 价格圆圈显示
        /// </summary>
        public string PriceAmountDiff { get => GetValue<string>(() => PriceAmountDiff); set => SetValue(() => PriceAmountDiff, value); }
    }
}
