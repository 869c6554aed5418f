using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Lifecycle of a monitor strategy. Completed means it has triggered, as the description says.
    /// </summary>
    public enum MarketMonitorStrategyStatus
    {
        /// <summary>
        /// 策略未启用
        /// </summary>
        [Description("未启用")]
        Disabled,
        /// <summary>
        /// 策略启用中
        /// </summary>
        [Description("正在监控")]
        Running,
        /// <summary>
        /// 策略完成
        /// </summary>
        [Description("已触发")]
        Completed,
        /// <summary>
        /// 策略等待中
        /// </summary>
        [Description("等待中")]
        Waiting
    }
}
