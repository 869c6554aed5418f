namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 条件交易买入对象
    /// </summary>
    public class WQuantConditionTradeBuyInfo
    {
        /// <summary>
        /// 多期选股期间：10,15,20,25,30
        /// </summary>
        public int pick_period { get; set; }
        /// <summary>
        /// 买入期间：10,15,20,25,30
        /// </summary>
        public int buy_period { get; set; }
        /// <summary>
        /// 时间：如：09:30-10:00
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 时间是否选择
        /// </summary>
        public string time_flag { get; set; }
        /// <summary>
        /// 最大持仓只数
        /// </summary>
        public int max_position { get; set; }
        /// <summary>
        /// 最大持仓只数是否选择
        /// </summary>
        public string max_position_flag { get; set; }
        /// <summary>
        /// 最大持仓方式
        /// </summary>
        public string weight_type { get; set; }
        /// <summary>
        /// 最大持股权重：正整数
        /// </summary>
        public decimal max_hold_weight { get; set; }
        /// <summary>
        /// 最大持股权重是否选择
        /// </summary>
        public string max_hold_weight_flag { get; set; }
        /// <summary>
        /// 最小买入权重：正整数
        /// </summary>
        public decimal min_buy_weight { get; set; }
        /// <summary>
        /// 最小买入权重是否选择
        /// </summary>
        public string min_buy_weight_flag { get; set; }
    }
}
