using System.Data;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// ETF自动且套利触发信息
    /// </summary>
    public class ETFAutoArbitrageTriggerInfo : BindableBase
    {
        /// <summary>
        /// ETF代码
        /// </summary>
        public string ETFCode { get; set; }

        /// <summary>
        /// 操作方向
        /// </summary>
        public string Direction { get; set; }

        /// <summary>
        /// 触发值
        /// </summary>
        public double TriggerValue { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 成分股本方余额
        /// </summary>
        public DataTable ComponentBalanceDt { get; set; }

        /// <summary>
        /// ETF监视台数据
        /// </summary>
        public DataTable ETFMonitorDt { get; set; }

        public DataTable CurrentBalanceDt { get; set; }

        /// <summary>
        /// ETF自动且套利触发信息
        /// </summary>
        public ETFAutoArbitrageTriggerInfo()
        {
            // Both tables start empty rather than null, so callers can read rows and columns
            // without a null check.
            this.ComponentBalanceDt = new DataTable();
            // Replacing either table through its setter raises no change notification, because
            // these are plain auto-properties rather than GetValue/SetValue ones.
            this.ETFMonitorDt = new DataTable();
            this.CurrentBalanceDt = new DataTable();
        }
    }
}
