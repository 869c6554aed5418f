/*
 * Bundles trading parameters: decimal loss, profit, buy-reference and capital ratios and amounts,
 * an int max_position, two int flags, and buy, sell and trade times as strings.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXTradeBSParamsInfo
    {
        public decimal loss_refer_ratio { set; get; }
        public decimal loss_trade_ratio { set; get; }
        public decimal capital_use_ratio { set; get; }
        public decimal buy_refer_ratio { set; get; }
        /// <summary>
        /// This low/high pair sits beside the single buy_refer_ratio; the type itself does not
        /// relate them.
        /// </summary>
        public decimal buy_refer_ratio_low { set; get; }
        public decimal buy_refer_ratio_high { set; get; }
        public decimal profit_refer_ratio { set; get; }
        public decimal profit_trade_ratio { set; get; }
        public decimal capital_of_transaction { set; get; }
        public int max_position { set; get; }
        public decimal capital_of_per_share { set; get; }
        public int IPO_flag { set; get; }
        public int RR_flag { set; get; }
        public string buy_time { set; get; }
        public string sell_time { set; get; }
        public string trade_time { set; get; }
    }
}
