using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 财务数据列表
    /// </summary>
    public class FinanceAnalysisInfos
    {
        /// <summary>
        /// 预披露数据
        /// </summary>
        public List<FinanceAnalysisPublInfo> publ_info { get; set; }
        /// <summary>
        /// 实际披露数据
        /// </summary>
        public List<FinanceAnalysisFactInfo> fact_info { get; set; }
        /// <summary>
        /// 延迟披露排名数据
        /// </summary>
        public List<FinanceAnalysisFactRank> fact_rank { get; set; }
        /// <summary>
        /// 季度
        /// </summary>
        public string YQ { get; set; }
        /// <summary>
        /// 预披露比例
        /// </summary>
        public double publ_rate { get; set; }
    }

    /// <summary>
    /// 预披露数据
    /// </summary>
    public class FinanceAnalysisPublInfo
    {
        /// <summary>
        /// Q is a string like Y, so Newtonsoft.Json binds it exactly as the JSON sends it. No
        /// numeric parsing or range check happens here. If the field is absent, Q stays null, so
        /// callers that use Q with Y must handle null.
        /// </summary>
        public string Q { get; set; }
        /// <summary>
        /// 财年
        /// </summary>
        public string Y { get; set; }
        /// <summary>
        /// 已披露股票列表
        /// </summary>
        public List<StockList> stocks { get; set; }
        /// <summary>
        /// 未披露股票列表
        /// </summary>
        public List<StockList> unpubl_stocks { get; set; }
        /// <summary>
        /// 预披露比例
        /// </summary>
        public double publ_rate { get; set; }
    }
}
