/*
 * Chart kinds Line, Column and HeatMap, with implicit values 0, 1 and 2.
 */
namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum OxyChartType
    {
        Line, Column, HeatMap
    }
}
