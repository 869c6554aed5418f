using System;
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 涨跌计算方式
    /// </summary>
    [Flags]
    public enum DrawdownType
    {
        /// <summary>
        /// 数值
        /// </summary>
        [Description("数值")]
        Number = 0,
        /// <summary>
        /// 百分比
        /// </summary>
        [Description("百分比")]
        Percent = 1
    }
}
