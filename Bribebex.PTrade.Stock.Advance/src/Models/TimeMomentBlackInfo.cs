/*
 * One row of a checkable blacklist: a stock code, its exchange and name, and a check flag. Every
 * property goes through the base class's GetValue/SetValue, keyed by a lambda naming it.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 时间动量黑名单数据
    /// </summary>
    public class TimeMomentBlackInfo : BindableBase
    {
        /// <summary>
        /// IsChecked holds the row's selection state, kept apart from the stock data the row
        /// describes.
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value);}
        }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value);}
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value);}
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value);}
        }
    }
}
