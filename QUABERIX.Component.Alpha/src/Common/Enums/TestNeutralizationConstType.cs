/*
 * Factor neutralization by size, by industry, by both size and industry (ScInd), or by style,
 * valued 0 to 3.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// 因子中性化
    /// </summary>
    internal enum TestNeutralizationConstType
    {
        [Description("规模中性化")]
        Scale,
        [Description("行业中性化")]
        Industry,
        [Description("规模行业中性化")]
        ScInd,
        [Description("风格中性化")]
        Style
    }
}
