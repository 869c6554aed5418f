using System.ComponentModel;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// 监控状态
    /// </summary>
    public enum MonitorStatus
    {
        /// <summary>
        /// 未启用
        /// </summary>
        [Description("未启用")]
        Disabled,

        /// <summary>
        /// 正在监控
        /// </summary>
        [Description("正在监控")]
        Running,

        /// <summary>
        /// 已触发
        /// </summary>
        [Description("已触发")]
        Completed
    }
}
