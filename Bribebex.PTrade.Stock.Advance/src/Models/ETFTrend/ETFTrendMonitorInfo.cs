namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// 指标监控触发信息
    /// </summary>
    public class ETFTrendMonitorInfo
    {
        /// <summary>
        /// 监控是否触发
        /// </summary>
        public bool IsTriggered { get; set; }

        /// <summary>
        /// 触发信息
        /// </summary>
        public string TriggerInfo { get; set; }
    }
}
