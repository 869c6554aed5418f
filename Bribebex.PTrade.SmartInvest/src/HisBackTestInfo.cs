namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 已完成的回测列表
    /// </summary>
    public class HisBackTestInfo
    {
        /// <summary>
        /// 回测策略ID
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 回测频率，day：天，week：周，month：月
        /// </summary>
        public string frequency { get; set; }
        /// <summary>
        /// 最大回撤
        /// </summary>
        public decimal max_drawdown { get; set; }
        /// <summary>
        /// 初始资金
        /// </summary>
        public string baseCapital { get; set; }
        /// <summary>
        /// 回测开始时间，例如: 2020-01-01
        /// </summary>
        public string startTime { get; set; }
        /// <summary>
        /// 算法总收益
        /// </summary>
        public decimal algorithm_period_return { get; set; }
        /// <summary>
        /// 回测策略创建时间，格式：2020-01-01 12:00:00
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 策略名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 回测结束日期，例如：2020-01-01
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        /// 运行进度
        /// </summary>
        public decimal speed_of_progress { get; set; }
    }
}
