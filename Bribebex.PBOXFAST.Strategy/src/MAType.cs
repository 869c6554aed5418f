/*
 * Moving-average periods with display descriptions; values are implicit and count 0 to 3 in order.
 */
using System;
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 均线计算类型
    /// </summary>
    [Flags]
    public enum MAType
    {
        [Description("日均线")]
        MA1,
        [Description("5日均线")]
        MA5,
        [Description("10日均线")]
        MA10,
        [Description("20日均线")]
        MA20
    }
}
