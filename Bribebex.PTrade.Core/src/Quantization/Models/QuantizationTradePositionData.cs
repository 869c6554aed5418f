/*
 * Holds one stock position row as a bindable object. Each property stores its value through the
 * base class's GetValue and SetValue, keyed by a lambda naming the property. The numeric figures
 * are nullable decimals that are set independently, with nothing computed here.
 */
namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class QuantizationTradePositionData : Bribebex.WPF.Core.BindableBase
    {
        public QuantizationTradePositionData()
        {

        }
        public string Stock
        {
            get { return GetValue(() => Stock); }
            set { SetValue(() => Stock, value); }
        }
        /// <summary>
        /// The three amount properties are separate nullable values. No ordering between them, such
        /// as one staying below another, is enforced.
        /// </summary>
        public decimal? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        public decimal? SellEnableAmount
        {
            get { return GetValue(() => SellEnableAmount); }
            set { SetValue(() => SellEnableAmount, value); }
        }
        public decimal? HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }
        public decimal? StockValue
        {
            get { return GetValue(() => StockValue); }
            set { SetValue(() => StockValue, value); }
        }

        public decimal? StockPrice
        {
            get { return GetValue(() => StockPrice); }
            set { SetValue(() => StockPrice, value); }
        }

        public decimal? CostPrice
        {
            get { return GetValue(() => CostPrice); }
            set { SetValue(() => CostPrice, value); }
        }
        /// <summary>
        /// Unrealized is stored as given. It is not derived from StockPrice, CostPrice and
        /// HoldAmount, so it changes only when a caller sets it.
        /// </summary>
        public decimal? Unrealized
        {
            get { return GetValue(() => Unrealized); }
            set { SetValue(() => Unrealized, value); }
        }

    }
}
