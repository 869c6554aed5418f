/*
 * Describes one stock by StockCode, StockMic and StockName, plus a checked flag, each stored
 * through BindableBase's GetValue/SetValue for binding.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class WQuantOptionStockData:BindableBase
    {
        /// <summary>
        /// No constructor sets these properties, so each returns whatever GetValue yields until its
        /// first SetValue.
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set
            {
                SetValue(() => IsChecked, value);
            }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        public string StockMic
        {
            get { return GetValue(() => StockMic); }
            set
            {
                SetValue(() => StockMic, value);
            }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set
            {
                SetValue(() => StockName, value);
            }
        }
    }
}
