using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Rounding mode used when a computed value is snapped, for example to a lot size.
    /// </summary>
    public enum RoundType
    {
        /// <summary>
        /// 四舍五入
        /// </summary>
        [Description("四舍五入")]
        Round,

        /// <summary>
        /// 向上圆整
        /// </summary>
        [Description("向上圆整")]
        Ceiling,

        /// <summary>
        /// 向下圆整
        /// </summary>
        [Description("向下圆整")]
        Floor,
        /// <summary>
        /// 向下圆整（Floor 的别名）
        /// </summary>
        [Description("向下圆整")]
        Down = Floor
    }
}
