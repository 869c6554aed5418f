namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 量化交易策略结果类
    /// </summary>
    public class QuantizationTradeResultInfos
    {
        /// <summary>
        /// 策略结果
        /// </summary>
        public TradeResult result { get; set; }

        /// <summary>
        /// 策略收益率数据条数
        /// </summary>
        public int count { get; set; }
    }

    /// <summary>
    /// 量化交易策略结果类
    /// </summary>
    public class QuantizationTradeStatInfos
    {
        /// <summary>
        /// 策略统计结果
        /// </summary>
        public TradeStat stat { get; set; }

        /// <summary>
        /// 策略统计数据条数
        /// </summary>
        public int count { get; set; }
    }

    /// <summary>
    /// 策略收益结果
    /// </summary>
    public class TradeResult
    {
        /// <summary>
        /// 策略收益
        /// </summary>
        public TradeTimeToValue overallReturn { get; set; }

        /// <summary>
        /// 基准收益
        /// </summary>
        public TradeTimeToValue benchmark { get; set; }

        /// <summary>
        /// 策略年化收益率
        /// </summary>
        public TradeTimeToValue year_algorithm_period_return { get; set; }
    }

    /// <summary>
    /// 策略统计结果
    /// </summary>
    public class TradeStat
    {
        /// <summary>
        /// 索提诺比率
        /// </summary>
        public TradeTimeToValue sortino { get; set; }

        /// <summary>
        /// 夏普比率
        /// </summary>
        public TradeTimeToValue sharpe { get; set; }

        /// <summary>
        /// 贝塔值
        /// </summary>
        public TradeTimeToValue beta { get; set; }

        /// <summary>
        /// Alpha
        /// </summary>
        public TradeTimeToValue alpha { get; set; }

        /// <summary>
        /// 最大回撤
        /// </summary>
        public TradeTimeToValue max_drawdown { get; set; }

        /// <summary>
        /// 策略收益率
        /// </summary>
        public TradeTimeToValue algorithm_return { get; set; }

        /// <summary>
        /// 基准收益率
        /// </summary>
        public TradeTimeToValue benchmark_return { get; set; }

        /// <summary>
        /// 策略年化收益率
        /// </summary>
        public TradeTimeToValue annual_return { get; set; }

        /// <summary>
        /// 基准年化收益率
        /// </summary>
        public TradeTimeToValue benchmark_annual_return { get; set; }

        /// <summary>
        /// 超额收益
        /// </summary>
        public TradeTimeToValue excess_return { get; set; }

        /// <summary>
        /// 超额收益年化率
        /// </summary>
        public TradeTimeToValue excess_annual_return { get; set; }

        /// <summary>
        /// 每日胜率
        /// </summary>
        public TradeTimeToValue daily_win_ratio { get; set; }

        /// <summary>
        /// 交易胜率
        /// </summary>
        public TradeTimeToValue trade_win_ratio { get; set; }

        /// <summary>
        /// 盈亏比
        /// </summary>
        public TradeTimeToValue profit_loss_ratio { get; set; }

        /// <summary>
        /// 盈利时间占比
        /// </summary>
        public TradeTimeToValue win_time { get; set; }

        /// <summary>
        /// 亏损时间占比
        /// </summary>
        public TradeTimeToValue lost_time { get; set; }

        /// <summary>
        /// 信息比率
        /// </summary>
        public TradeTimeToValue information { get; set; }
    }

    /// <summary>
    /// 策略数据结果集合
    /// </summary>
    public class TradeTimeToValue
    {
        /// <summary>
        /// 策略数据时间
        /// </summary>
        public double?[] time { get; set; }

        /// <summary>
        /// 策略数据值
        /// </summary>
        public double?[] value { get; set; }
    }
}
