/*
 * Represents one order placed by a quantized trade, for display in a selectable list. It holds the
 * order number and time, the stock, the direction, the ordered and filled price and amount, a
 * stock price and a status. Values go through the BindableBase GetValue and SetValue helpers,
 * keyed by a lambda that names each property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 量化交易委托数据
    /// </summary>
    public class QuantizationTradeEntrustData:BindableBase
    {
        /// <summary>
        /// 初始化<see cref="QuantizationTradeEntrustData"/>的新实例。
        /// </summary>
        public QuantizationTradeEntrustData()
        {

        }

        /// <summary>
        /// 选中标志
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 是否允许撤单
        /// </summary>
        public bool IsCanWithDraw
        {
            // Whether the order can be withdrawn is a stored flag, not worked out from Status, so
            // it must be set alongside any status change.
            get { return GetValue(() => IsCanWithDraw); }
            set { SetValue(() => IsCanWithDraw, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string EntrustTime
        {
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 委托代码
        /// </summary>
        public string Stock
        {
            get { return GetValue(() => Stock); }
            set { SetValue(() => Stock, value); }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public string EntrustBS
        {
            // The direction is a string, so its buy and sell values are whatever the source
            // supplies.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal? EntrustPrice
        {
            // Prices and amounts are nullable decimals, so a missing figure is null rather than 0.
            // An unfilled order can hold either null or 0 in BusinessPrice and BusinessAmount,
            // depending on what the caller sets.
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public decimal? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public decimal? BusinessPrice
        {
            // Nothing here checks that BusinessAmount stays at or below EntrustAmount, or computes
            // a fill ratio from them.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public decimal? BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 股票价格
        /// </summary>
        public decimal? StockPrice
        {
            get { return GetValue(() => StockPrice); }
            set { SetValue(() => StockPrice, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public string Status
        {
            // The status is free text, and no set of allowed values is enforced here.
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }
    }
}
