using System.ComponentModel;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>
    /// AddMonitorWindow窗口的打开方式
    /// </summary>
    public enum AddMonitorWindowType
    {
        /// <summary>
        /// 新增
        /// </summary>
        [Description("新增")]
        Add,
        /// <summary>
        /// 修改
        /// </summary>
        [Description("修改")]
        Update,
        /// <summary>
        /// 复制
        /// </summary>
        [Description("复制")]
        Copy
    }
}
