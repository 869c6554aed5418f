/*
 * Holds one row of stock data for binding: a check flag plus the StockCodeEx, StockCode, StockMic
 * and StockName strings. Every property reads and writes through the inherited GetValue and
 * SetValue, passing a lambda that names the property itself.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class BlackStockData : BindableBase
    {
        /// <summary>
        /// The empty constructor sets nothing, so each value stays with the base class until its
        /// setter runs.
        /// </summary>
        public BlackStockData()
        {
        }

        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string StockCodeEx
        {
            get { return GetValue(() => StockCodeEx); }
            set { SetValue(() => StockCodeEx, value); }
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
    }
}
