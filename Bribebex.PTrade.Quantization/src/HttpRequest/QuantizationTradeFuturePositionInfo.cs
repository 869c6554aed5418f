/*
 * One entry of the position list in a futures long/short position query response; numeric fields
 * are nullable decimals, so an amount missing from the JSON stays null instead of becoming zero.
 */
using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 【1业务消息】【查询期货多空持仓】position节点
    /// </summary>
    public class QuantizationTradeFuturePositionInfo
    {
        /// <summary>
        /// 标的代码
        /// </summary>
        public string future_code { get; set; }

        /// <summary>
        /// 持仓方向
        /// </summary>
        public string position_direction { get; set; }

        public decimal? begin_amount { get; set; }

        public decimal? enable_amount { get; set; }

        public decimal? hold_margin { get; set; }

        public decimal? average_price { get; set; }

        public decimal? real_current_amount { get; set; }

        public decimal? old_current_amount { get; set; }

        public decimal? hold_income_float { get; set; }

        public decimal? hold_income { get; set; }

        public decimal? futu_last_price { get; set; }

        /// <summary>
        /// Exchange is kept as a raw string, with no parsing or checking here.
        /// </summary>
        public string exchange { get; set; }
    }
}
