/*
 * Stock weighting: equal weights (0) or mean-variance weights (1).
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum StockWeightType
    {
        [Description("等比例权重")]
        EqualW = 0,
        [Description("均值方差权重")]
        AvgW = 1
    }
}
