using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// Stock position result. position is a public field rather than a property, but Json.NET still
    /// fills it. cash and totalValue stay null when the server omits them.
    /// </summary>
    public class QuantizationTradePositionInfos
    {
        /// <summary>
        /// 持仓查询数据
        /// </summary>
        public List<QuantizationTradePositionInfo> position;

        /// <summary>
        /// 可用资金
        /// </summary>
        public decimal? cash { get; set; }

        /// <summary>
        /// 总权益
        /// </summary>
        public decimal? totalValue { get; set; }
    }

    /// <summary>
    /// 量化持仓查询信息
    /// </summary>
    public class QuantizationTradePositionInfo
    {
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? cost_price { get; set; }

        /// <summary>
        /// 持仓
        /// </summary>
        public decimal? share { get; set; }

        /// <summary>
        /// 持仓数量
        /// </summary>
        public decimal? hold_amount { get; set; }

        /// <summary>
        /// 股份可用
        /// </summary>
        public decimal? enable_amount { get; set; }

        /// <summary>
        /// 可售数量
        /// </summary>
        public decimal? sellableAmount { get; set; }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string stock { get; set; }

        /// <summary>
        /// 浮动盈亏
        /// </summary>
        public decimal? unrealized { get; set; }

        /// <summary>
        /// 当前价格
        /// </summary>
        public decimal? price { get; set; }

        /// <summary>
        /// 市值
        /// </summary>
        public decimal? value { get; set; }
    }
}
