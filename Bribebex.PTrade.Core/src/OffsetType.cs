using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Offset applied as an absolute amount or as a percentage of the base.
    /// </summary>
    public enum OffsetType
    {
        /// <summary>
        /// value偏移
        /// </summary>
        [Description("绝对量偏移")]
        Value,

        /// <summary>
        /// percent偏移
        /// </summary>
        [Description("百分比偏移")]
        Percent,
        /// <summary>
        /// 不偏移
        /// </summary>
        None
    }
}
