/*
 * Missing factor values are dropped, filled with zero, or filled with the industry mean, valued 0
 * to 2.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// 因子缺失处理
    /// </summary>
    internal enum TestValueConstType
    {
        [Description("丢弃")]
        Abandon,
        [Description("0值填充")]
        ZeroFill,
        [Description("行业均值填充")]
        AvgFill
    }
}
