using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Comparison applied as the market value against the target. The Description holds the symbol
    /// shown to the user.
    /// </summary>
    public enum TriggerOperator
    {
        /// <summary>
        /// 大于
        /// </summary>
        [Description(">")]
        Great,

        /// <summary>
        /// 大于等于
        /// </summary>
        [Description(">=")]
        GreatEqual,

        /// <summary>
        /// 小于
        /// </summary>
        [Description("<")]
        Less,

        /// <summary>
        /// 小于等于
        /// </summary>
        [Description("<=")]
        LessEqual,

        /// <summary>
        /// 等于
        /// </summary>
        [Description("=")]
        Equal,
        /// <summary>
        /// 小于等于（LessEqual 的别名）
        /// </summary>
        [Description("<=")]
        LessOrEqual = LessEqual,
        /// <summary>
        /// 大于（Great 的别名）
        /// </summary>
        [Description(">")]
        More = Great,
        /// <summary>
        /// 大于等于（GreatEqual 的别名）
        /// </summary>
        [Description(">=")]
        MoreOrEqual = GreatEqual,

        /// <summary>无（未设置触发条件；018 新 ETF 趋势关闭监控时写入）</summary>
        None = -1
    }
}
