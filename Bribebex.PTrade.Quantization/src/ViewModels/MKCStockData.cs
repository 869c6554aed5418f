/*
 * Holds one stock row for a selectable list: a check flag, the code, the market id, the name, the
 * change, the last price, the circulating market value and the day's turnover. Like
 * MKCMonitorData, every property is stored through BindableBase GetValue and SetValue, keyed by a
 * lambda that names the property. The numeric members here are decimal, while MKCMonitorData uses
 * double for its price and amount. Moving a value between the two types therefore needs an
 * explicit cast.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels {
    /// <summary>
    /// MKC股票序列数据
    /// </summary>
    public class MKCStockData : BindableBase {
        public MKCStockData() {
        }
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsChecked {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode {
            // These members have no M_ prefix, unlike those in MKCMonitorData. Code that copies
            // between the two row types must pair members by meaning, not by name.
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 市场ID
        /// </summary>
        public string StockMic {
            get { return GetValue(() => StockMic); }
            set { SetValue(() => StockMic, value); }
        }
        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public decimal ChangePct {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public decimal LastPrice {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 当日流通市值
        /// </summary>
        public decimal CirculationValue {
            get { return GetValue(() => CirculationValue); }
            set { SetValue(() => CirculationValue, value); }
        }

        /// <summary>
        /// 当日成交额
        /// </summary>
        public decimal TotalBalance {
            get { return GetValue(() => TotalBalance); }
            set { SetValue(() => TotalBalance, value); }
        }

    }
}
