namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 表示交易时间段。
    /// </summary>
    public class TradeTimePeriod
    {
        /// <summary>
        /// 获取或设置起始时间。
        /// </summary>
        public int BeginTime { get; set; }

        /// <summary>
        /// 获取或设置终止时间结束。
        /// </summary>
        public int EndTime { get; set; }
    }
}
