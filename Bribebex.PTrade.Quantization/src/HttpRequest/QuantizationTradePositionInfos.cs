using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 【1业务消息】【查询证券持仓】返回Json内容
    /// </summary>
    public class QuantizationTradePositionInfos
    {

        /// <summary>
        /// 证券的持仓列表数据。列表中每个对象是一个标的的持仓记录
        /// </summary>
        public List<QuantizationTradePositionInfo> position;

        /// <summary>
        /// 当前可用资金
        /// </summary>
        public decimal? cash { get; set; }

        /// <summary>
        /// 总资产（现金和证券的总和）
        /// </summary>
        public decimal? totalValue { get; set; }
    }
}
