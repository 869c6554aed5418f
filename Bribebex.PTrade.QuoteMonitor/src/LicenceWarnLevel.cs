using System.ComponentModel;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 许可警告等级
    /// </summary>
    public enum LicenceWarnLevel
    {
        /// <summary>
        /// 正常
        /// </summary>
        [Description("安全")]
        Save,

        /// <summary>
        /// 警告
        /// </summary>
        [Description("警告")]
        Warn,
    }
}
