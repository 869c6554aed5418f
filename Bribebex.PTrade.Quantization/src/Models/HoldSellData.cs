/*
 * Holds one row of a list of held stocks to sell, as a bindable object: a selection flag, the
 * stock, its available and held amounts, and the order price and amount. No property has a field
 * of its own. Each one reads and writes through the base class's GetValue and SetValue, passing a
 * lambda that names the property itself.
 */
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class HoldSellData : BindableBase
    {
        /// <summary>
        /// Sets no defaults, so every property starts however the base class leaves unset values.
        /// </summary>
        public HoldSellData()
        {
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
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

        /// <summary>
        /// The amounts are nullable, so a missing value stays distinct from zero.
        /// </summary>
        public double? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        public double? HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }

        /// <summary>
        /// EntrustPriceStr and the numeric EntrustPrice are stored separately, and nothing in this
        /// class converts one into the other. A caller that sets one must keep the other
        /// consistent.
        /// </summary>
        public string EntrustPriceStr
        {
            get { return GetValue(() => EntrustPriceStr); }
            set { SetValue(() => EntrustPriceStr, value); }
        }

        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }
        public int? EntrustPriceOffset
        {
            get { return GetValue(() => EntrustPriceOffset); }
            set { SetValue(() => EntrustPriceOffset, value); }
        }

        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }
    }
}
