/*
 * Holds one blacklisted stock as a bindable row: a selection flag, the stock code, exchange and
 * name, and a separate combined code-and-name text. Each property reads and writes through the
 * BindableBase GetValue and SetValue helpers, passing a lambda that names the property itself.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 黑名单股票数据
    /// </summary>
    public class BlackStockData : BindableBase
    {
        /// <summary>
        /// 初始化<see cref="BlackStockData"/>的新实例。
        /// </summary>
        public BlackStockData()
        {

        }

        /// <summary>
        /// 选择
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 股票代码及简称
        /// </summary>
        public string StockCodeEx
        {
            // Nothing here builds this text from StockCode and StockName, so code that changes
            // either of those must set this value too, or the two will disagree.
            get { return GetValue(() => StockCodeEx); }
            set { SetValue(() => StockCodeEx, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 交易所
        /// </summary>
        public string StockMic
        {
            get { return GetValue(() => StockMic); }
            set { SetValue(() => StockMic, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
    }
}
