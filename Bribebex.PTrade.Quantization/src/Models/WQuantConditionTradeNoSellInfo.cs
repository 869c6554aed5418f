namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 条件交易不卖出对象
    /// </summary>
    public class WQuantConditionTradeNoSellInfo
    {
        /// <summary>
        /// 涨停状态
        /// </summary>
        public string up_limit_status { get; set; }
        /// <summary>
        /// 持有天数
        /// </summary>
        public int hold_days { get; set; }
        /// <summary>
        /// 持有天数是否选择
        /// </summary>
        public string hold_days_flag { get; set; }
    }
}
