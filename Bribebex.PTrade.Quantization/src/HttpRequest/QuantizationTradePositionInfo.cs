/*
 * One holding record from the position list of a securities position query response; numeric
 * fields are nullable, so absent amounts stay null.
 */
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 【1业务消息】【查询证券持仓】position节点
    /// </summary>
    public class QuantizationTradePositionInfo
    {
        /// <summary>
        /// 证券标的的成本价格
        /// </summary>
        public decimal? cost_price { get; set; }

        /// <summary>
        /// 持仓份数
        /// </summary>
        public decimal? share { get; set; }

        /// <summary>
        /// 总持仓数量（不考虑任何是否冻结或可用的情况）
        /// </summary>
        public decimal? hold_amount { get; set; }

        /// <summary>
        /// Kept apart from hold_amount and sellableAmount; nothing here derives one from another.
        /// </summary>
        public decimal? enable_amount { get; set; }

        public decimal? sellableAmount { get; set; }

        public string stock { get; set; }

        public decimal? unrealized { get; set; }

        public decimal? price { get; set; }

        public decimal? value { get; set; }
    }
}
