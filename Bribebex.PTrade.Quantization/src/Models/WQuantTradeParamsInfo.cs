namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 交易参数
    /// </summary>
    public class WQuantTradeParamsInfo
    {
        /// <summary>
        /// 常规交易参数
        /// </summary>
        public WQuantRegularTradeInfo regular_trade { get; set; }
        /// <summary>
        /// 常规交易启用
        /// </summary>
        public string regular_trade_flag { get; set; }
        /// <summary>
        /// 条件单交易参数
        /// </summary>
        public WQuantConditionTradeInfo condition_trade { get; set; }
        /// <summary>
        /// 条件单交易启用
        /// </summary>
        public string condition_trade_flag { get; set; }


    }
}
