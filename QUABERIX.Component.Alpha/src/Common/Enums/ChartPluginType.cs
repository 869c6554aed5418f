/*
 * Kinds of chart panel, each with a Description attribute holding its Chinese label. The values
 * are implicit, running from 0 (SimRateLine) to 11 (单因子检验), so inserting a member shifts every
 * later value.
 */
using TORREBEX.WPF.Controls;
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum ChartPluginType
    {
        /// <summary>
        /// 纯因子收益曲线
        /// </summary>
        [Description("纯因子收益曲线")]
        SimRateLine,
        /// <summary>
        /// 组合统计收益
        /// </summary>
        [Description("组合统计收益")]
        Statistics,

        /// <summary>
        /// 风格因子暴露
        /// </summary>
        [Description("风格因子暴露")]
        StyleExpose,
        /// <summary>
        /// 行业因子暴露
        /// </summary>
        [Description("行业因子暴露")]
        IndusExpose,
        /// <summary>
        /// 风格因子收益率
        /// </summary>
        [Description("风格因子收益率")]
        StyleRate,
        /// <summary>
        /// 行业因子收益率
        /// </summary>
        [Description("行业因子收益率")]
        IndusRate,
        /// <summary>
        /// 分析面板
        /// </summary>
        [Description("分析面板")]
        Panel,
        /// <summary>
        /// From here on, each member name is the Chinese label itself, identical to its
        /// Description, so its ToString output equals the description.
        /// </summary>
        [Description("类别分布")]
        类别分布,
        [Description("相关性分析热力图")]
        相关性分析热力图,
        [Description("T检验热力图")]
        T检验热力图,
        [Description("单因子分析热图")]
        单因子分析热图,
        [Description("单因子检验")]
        单因子检验
    }
}
