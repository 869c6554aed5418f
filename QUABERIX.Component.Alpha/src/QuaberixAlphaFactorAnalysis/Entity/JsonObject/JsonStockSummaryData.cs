/*
 * Models a batch's stock test summary. Each batch has main statistics rows plus per-bracket rows
 * grouped under an integer key.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    class JsonStockSummaryObject
    {
        //任务ID
        public string batch_id { get; set; }
        //主信息统计
        public List<JsonStockSummaryInfoObject> summary_info { get; set; }
        //分档信息统计
        public Dictionary<int, List<JsonStockSummaryBrackerInfoObject>> bracket_info { get; set; }
    }

    /// <summary>
    /// One main statistics row keyed by the datetime string. It includes bracket_order, the
    /// ordering of the groups as strings.
    /// </summary>
    class JsonStockSummaryInfoObject
    {
        //信息比率
        public double information_ratio { get; set; }
        //组合最大回撤
        public double long_short_max_drawdown { get; set; }
        //主键
        public string datetime { get; set; }
        //组合年化收益率
        public double long_short_annual_return { get; set; }
        //分组排序
        public List<string> bracket_order { get; set; }
    }
    /// <summary>
    /// One per-bracket row; the bracket it belongs to comes from its dictionary key in
    /// bracket_info, not from a field here.
    /// </summary>
    class JsonStockSummaryBrackerInfoObject
    {
        //年化超额收益
        public double annual_excess_return { get; set; }
        //超额最大回撤
        public double excess_max_drawdown { get; set; }
        //主键
        public string datetime { get; set; }
        //超额胜率
        public double excess_win_rate { get; set; }
    }
}
