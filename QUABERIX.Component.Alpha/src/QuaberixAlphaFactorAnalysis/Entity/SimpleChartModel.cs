/*
 * Describes one chart: its axis data as a serializable dictionary, its chart type, and one extra
 * parameter object. DataSource starts empty rather than null.
 */
using System.Xml.Serialization;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class SimpleChartModel
    {
        /// <summary>
        /// 数据源（横纵坐标）
        /// </summary>
        public SerializableSortedDictionary<object, object> DataSource { get; set; } = new SerializableSortedDictionary<object, object>();
        /// <summary>
        /// 图表类型
        /// </summary>
        public OxyChartType ChartType { get; set; }
        /// <summary>
        /// 其他参数
        /// </summary>
        public object Param { get; set; }
    }
}
