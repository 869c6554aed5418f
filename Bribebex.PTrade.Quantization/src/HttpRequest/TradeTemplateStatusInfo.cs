/*
 * Holds a trade's id, status and name, each kept as a string.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class TradeTemplateStatusInfo
    {
        public string trade_id { get; set; }

        public string trade_status { get; set; }
        /// <summary>
        /// 交易名称
        /// </summary>
        public string trade_name { get; set; }
    }
}
