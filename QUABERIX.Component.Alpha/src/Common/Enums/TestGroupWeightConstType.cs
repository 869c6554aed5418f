/*
 * Weighting choices for test groups are equal, free-float market value or inverse volatility,
 * valued 0 to 2.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// 权重分组
    /// </summary>
    internal enum TestGroupWeightConstType
    {
        [Description("等权重")]
        Equal,
        [Description("流通市值权重")]
        Market,
        [Description("波动倒数权重")]
        Fluctuation
    }
}
