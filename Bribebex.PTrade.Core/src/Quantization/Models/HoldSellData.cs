/*
 * Holds one holding row for a sell order entry: the stock, its available and held quantities, and
 * the order price and quantity. Every property reads and writes its value through the GetValue and
 * SetValue helpers of BindableBase, keyed by the property named in the lambda, so no backing field
 * is declared here.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class HoldSellData:BindableBase
    {
        public HoldSellData() { }

        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }

        /// <summary>
        /// 可用
        /// </summary>
        public double? EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }

        /// <summary>
        /// 持有
        /// </summary>
        public double? HoldAmount { get { return GetValue(() => HoldAmount); } set { SetValue(() => HoldAmount, value); } }

        /// <summary>
        /// 委托价
        /// </summary>
        public string EntrustPriceStr { get { return GetValue(() => EntrustPriceStr); } set { SetValue(() => EntrustPriceStr, value); } }
        /// <summary>
        /// Stored separately from EntrustPriceStr, and nothing here converts one into the other, so
        /// a caller that reads both must set both.
        /// </summary>
        public double? EntrustPrice { get { return GetValue(() => EntrustPrice); } set { SetValue(() => EntrustPrice, value); } }
        /// <summary>
        /// Whole-number offset kept beside the price; this class does not apply it to EntrustPrice.
        /// </summary>
        public int? EntrustPriceOffset { get { return GetValue(() => EntrustPriceOffset); } set { SetValue(() => EntrustPriceOffset, value); } }
        /// <summary>
        /// 委托量：
        /// </summary>
        public int? EntrustAmount { get { return GetValue(() => EntrustAmount); } set { SetValue(() => EntrustAmount, value); } }
    }
}
