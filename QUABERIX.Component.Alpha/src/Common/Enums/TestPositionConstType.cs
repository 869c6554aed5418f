/*
 * Holding periods whose descriptions fix trading-day counts (week 5, month 21, quarter 63, half
 * year 126, year 252); Month is 0 and Week is 1.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// 持仓周期
    /// </summary>
    internal enum TestPositionConstType
    {
        [Description("每月调仓(持仓21天)")]
        Month,
        [Description("每周调仓(持仓5天)")]
        Week,
        [Description("每季度调仓(持仓63天)")]
        QuarterYear,
        [Description("半年调仓(持仓126天)")]
        HalfYear,
        [Description("年度调仓(持仓252天)")]
        Year,
    }
}
