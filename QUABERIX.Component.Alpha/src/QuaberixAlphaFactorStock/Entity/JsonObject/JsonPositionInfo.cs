using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 持仓数据信息
    /// </summary>
    public class JsonPositionInfoData
    {
        public string datetime { get; set; }
        public string batch_id { get; set; }
        public string user_id { get; set; }

        /// <summary>
        /// 建议买入和卖出的股票代码,键：0-强烈买入 1-买入 2-保持 3-卖出 4-强烈卖出
        /// </summary>
        public Dictionary<int, List<string>> score_info { get; set; }

        /// <summary>
        /// 前述股票代码在持仓中的比例,键：0-强烈买入 1-买入 2-保持 3-卖出 4-强烈卖出
        /// </summary>
        public Dictionary<int, List<double>> weight_info { get; set; }
    }

    /// <summary>
    /// 持仓数据信息根节点
    /// </summary>
    public class JsonPositionInfoRoot
    {
        public int error_no { get; set; }
        public string error_info { get; set; }
        public List<JsonPositionInfoData> data { get; set; }
    }
}
