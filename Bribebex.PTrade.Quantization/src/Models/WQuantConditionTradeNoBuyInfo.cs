namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 条件交易不买入对象
    /// </summary>
    public class WQuantConditionTradeNoBuyInfo
    {
        /// <summary>
        /// 跌停状态
        /// </summary>
        public string down_limit_status { get; set; }
    }
}
