namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 条件单交易参数
    /// </summary>
    public class WQuantConditionTradeInfo
    {
        /// <summary>
        /// 买入条件
        /// </summary>
        public WQuantConditionTradeBuyInfo buy { get; set; }
        /// <summary>
        /// 卖出条件
        /// </summary>
        public WQuantConditionTradeSellInfo sell { get; set; }
        /// <summary>
        /// 不买入条件
        /// </summary>
        public WQuantConditionTradeNoBuyInfo not_buy { get; set; }
        /// <summary>
        /// 不卖出条件
        /// </summary>
        public WQuantConditionTradeNoSellInfo not_sell { get; set; }


    }
}
