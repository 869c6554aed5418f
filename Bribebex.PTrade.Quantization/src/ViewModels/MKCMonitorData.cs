/*
 * Holds one row of monitoring data: a check flag, a request id, a creation time, the stock code
 * and name, a buy/sell code, a price, an amount and remarks. No property has a backing field. Each
 * one reads and writes through the BindableBase GetValue and SetValue helpers, passing a lambda
 * that names the property itself. The constructor does nothing, so a new instance starts with
 * nothing assigned.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels {
    /// <summary>
    /// MKC监控数据
    /// </summary>
    public class MKCMonitorData : BindableBase {
        public MKCMonitorData() {
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool M_IsChecked {
            // The base-class store is keyed by the lambda, so both accessors must name this same
            // property. If a property is copied and only one lambda is renamed, the getter and
            // setter will use different entries.
            get { return GetValue(() => M_IsChecked); }
            set { SetValue(() => M_IsChecked, value); }
        }

        /// <summary>
        /// 请求ID
        /// </summary>
        public int RequestId {
            get { return GetValue(() => RequestId); }
            set { SetValue(() => RequestId, value); }
        }

        /// <summary>
        /// 委托日期
        /// </summary>
        public string M_CreateTime {
            get { return GetValue(() => M_CreateTime); }
            set { SetValue(() => M_CreateTime, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string M_StockCode {
            get { return GetValue(() => M_StockCode); }
            set { SetValue(() => M_StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string M_StockName {
            get { return GetValue(() => M_StockName); }
            set { SetValue(() => M_StockName, value); }
        }

        /// <summary>
        /// 委托类别
        /// </summary>
        public char M_EntrustBS {
            // This is a single char rather than an enum, so the setter accepts any char value
            // without checking it.
            get { return GetValue(() => M_EntrustBS); }
            set { SetValue(() => M_EntrustBS, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double M_EntrustPrice {
            get { return GetValue(() => M_EntrustPrice); }
            set { SetValue(() => M_EntrustPrice, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double M_EntrustAmount {
            get { return GetValue(() => M_EntrustAmount); }
            set { SetValue(() => M_EntrustAmount, value); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string M_ReMarks {
            get { return GetValue(() => M_ReMarks); }
            set { SetValue(() => M_ReMarks, value); }
        }

    }
}
