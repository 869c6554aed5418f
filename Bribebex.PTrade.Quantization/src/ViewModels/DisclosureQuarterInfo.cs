using Bribebex.PTrade.Quantization.HttpRequest;
using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 公司数据发布季度信息
    /// </summary>
    public class DisclosureQuarterInfo
    {
        /// <summary>
        /// 年
        /// </summary>
        public string Year { get; set; }
        /// <summary>
        /// 季度
        /// </summary>
        public string Quarter { get; set; }
        /// <summary>
        /// 年+季度
        /// </summary>
        public string YQ { get; set; }
        /// <summary>
        /// 已发布公司列表
        /// </summary>
        public List<StockList> Stocks { get; set; }
        /// <summary>
        /// 未发布公司列表
        /// </summary>
        public List<StockList> UnpublStocks { get; set; }
        /// <summary>
        /// 公布率
        /// </summary>
        public string PublRate { get; set; }
    }
}
