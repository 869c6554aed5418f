using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// Plain settings holder with no validation, so every property starts at its type default: zero
    /// times, both switches off, and null code, exchange and key strings. Consumers must check
    /// IsMonitor before relying on the monitor fields, since those stay null or zero unless set.
    /// </summary>
    public class ETFTrendTradeSettingInfo
    {
        /// <summary>
        /// 自动撤单时间
        /// </summary>
        public int AutoWithdrawTime { get; set; }
        /// <summary>
        /// 是否检查ETF交易日
        /// </summary>
        public bool IsCheckETFTradeDay { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public int BeginTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public int EndTime { get; set; }
        /// <summary>
        /// 是否监控开关
        /// </summary>
        public bool IsMonitor { get; set; }
        /// <summary>
        /// 监控ETF代码
        /// </summary>
        public string MonitorETFCode { get; set; }
        /// <summary>
        /// 监控ETF代码交易所
        /// </summary>
        public string MonitorETFExchangeType { get; set; }
        /// <summary>
        /// 监控标的
        /// </summary>
        public string MonitorTypeKey { get; set; }
        /// <summary>
        /// 监控操作符
        /// </summary>
        public TriggerOperator MonitorTriggerOperator { get; set; }
        /// <summary>
        /// 监控值
        /// </summary>
        public double MonitorValue { get; set; }
    }
}
