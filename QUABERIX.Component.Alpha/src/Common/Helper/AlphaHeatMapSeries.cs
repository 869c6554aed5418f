using OxyPlot.Series;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// The heat map series of the alpha charts; HeatMapUC finds it in a model by this type.
    /// </summary>
    public class AlphaHeatMapSeries : HeatMapSeries
    {
    }
}
