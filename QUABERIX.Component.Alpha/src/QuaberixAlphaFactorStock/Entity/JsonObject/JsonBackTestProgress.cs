/*
 * Plain data classes for a backtest-progress reply: the root carries an error number, error text
 * and a list of progress entries, each keyed by user, batch and backtest IDs.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 模型回测进度回测结果、根节点
    /// </summary>
    internal class JsonBackTestProgressData
    {
        public double backtest_progress { get; set; }
        public string user_id { get; set; }
        public string batch_id { get; set; }
        public string backtest_id { get; set; }
    }

    internal class JsonBackTestProgressRoot
    {
        public int error_no { get; set; }
        public List<JsonBackTestProgressData> data { get; set; }
        public string error_info { get; set; }
    }
}
