namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 条件交易卖出对象
    /// </summary>
    public class WQuantConditionTradeSellInfo
    {
        /// <summary>
        /// 期间
        /// </summary>
        public int sell_period { get; set; }
        /// <summary>
        /// 天数
        /// </summary>
        public int hold_days { get; set; }
        /// <summary>
        /// 天数是否选择
        /// </summary>
        public string hold_days_flag { get; set; }
        /// <summary>
        /// 盈利比例
        /// </summary>
        public decimal profit_trade_ratio { get; set; }
        /// <summary>
        /// 盈利比例是否选择
        /// </summary>
        public string profit_trade_ratio_flag { get; set; }
        /// <summary>
        /// 亏损比例
        /// </summary>
        public decimal loss_trade_ratio { get; set; }
        /// <summary>
        /// 亏损比例是否选择
        /// </summary>
        public string loss_trade_ratio_flag { get; set; }
        /// <summary>
        /// 最大跌幅
        /// </summary>
        public decimal max_down { get; set; }
        /// <summary>
        /// 最大跌幅是否选择
        /// </summary>
        public string max_down_flag { get; set; }
    }
}
