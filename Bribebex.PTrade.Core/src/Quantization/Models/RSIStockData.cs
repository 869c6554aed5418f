/*
 * Represents one stock candidate row as a bindable object. It has a selection flag, identifying
 * strings, and four non-nullable decimal figures, each stored through the base class's GetValue
 * and SetValue.
 */
namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class RSIStockData : Bribebex.WPF.Core.BindableBase
    {
        public RSIStockData()
        {

        }
        /// <summary>
        /// IsChecked is a plain bool that the class never sets itself.
        /// </summary>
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

        public string StockMic
        {
            get { return GetValue(() => StockMic); }
            set { SetValue(() => StockMic, value); }
        }
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// These figures are non-nullable decimals, unlike the position models. They cannot hold
        /// null, so a missing quote cannot be marked with null here.
        /// </summary>
        public decimal ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }
        public decimal LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
        public decimal CirculationValue
        {
            get { return GetValue(() => CirculationValue); }
            set { SetValue(() => CirculationValue, value); }
        }
        /// <summary>
        /// TotalBalance is stored independently and is not computed from LastPrice or
        /// CirculationValue.
        /// </summary>
        public decimal TotalBalance
        {
            get { return GetValue(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }
    }
}
