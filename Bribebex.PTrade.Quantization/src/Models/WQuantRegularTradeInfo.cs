namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 常规交易对象
    /// </summary>
    public class WQuantRegularTradeInfo
    {
        /// <summary>
        /// 日度多只：订仓周期选择:10,15,20,25,30,45,60
        /// </summary>
        public int period { get; set; }
        /// <summary>
        /// 调仓时间节选择：如：09:30-10:00
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 最大持仓只数：正整数（多选：1为单只，10只已内，15只已上）
        /// </summary>
        public int max_position { get; set; }
        /// <summary>
        /// 最大持仓方式
        /// </summary>
        public string weight_type { get; set; }
        /// <summary>
        /// 最大买入权重：正整数
        /// </summary>
        public decimal max_buy_weight { get; set; }
        /// <summary>
        /// 最大买入权重是否有：是、否
        /// </summary>
        public string max_buy_weight_flag { get; set; }
    }
}
