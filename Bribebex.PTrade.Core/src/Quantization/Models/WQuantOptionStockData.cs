/*
 * Represents one selectable security in an option list, with a check flag and the security's code,
 * market and name, each stored through the bindable base and keyed by its own lambda.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class WQuantOptionStockData : BindableBase
    {
        /// <summary>
        /// Sets nothing, so IsChecked and the three strings wait for the caller to assign them, and
        /// nothing ties StockMic to StockCode.
        /// </summary>
        public WQuantOptionStockData()
        {
        }
        /// <summary>
        /// 选中标识
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 市场类型
        /// </summary>
        public string StockMic
        {
            get { return GetValue(() => StockMic); }
            set { SetValue(() => StockMic, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
    }
}
