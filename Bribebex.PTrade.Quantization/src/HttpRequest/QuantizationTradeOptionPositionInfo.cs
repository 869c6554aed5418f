using System.Collections.Generic;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 持仓信息
    /// </summary>
    public class QuantizationTradeOptionPositionInfo
    {
        /// <summary>
        /// 期权合约ID
        /// </summary>
        public string option_code { get; set; }

        /// <summary>
        /// 期权合约名称
        /// </summary>
        public string option_name { get; set; }

        /// <summary>
        /// 标的合约ID
        /// </summary>
        public string stock_code { get; set; }

        /// <summary>
        /// 卖出(below)、买入 (above)、备兑(gou)
        /// </summary>
        public string position_direction { get; set; }

        /// <summary>
        /// 认购(call)、认沽(put)
        /// </summary>
        public string option_type { get; set; }

        /// <summary>
        /// 可用余额
        /// </summary>
        public decimal? enable_amount { get; set; }

        /// <summary>
        /// 冻结数量
        /// </summary>
        public decimal? hold_margin { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? average_price { get; set; }

        /// <summary>
        /// 当前合约张数
        /// </summary>
        public decimal? current_amount { get; set; }

        /// <summary>
        /// 参考收益
        /// </summary>
        public decimal? income_balance { get; set; }

        /// <summary>
        /// 行权盈亏
        /// </summary>
        public decimal? exercise_income { get; set; }

        /// <summary>
        /// 市价
        /// </summary>
        public decimal? last_price { get; set; }

        /// <summary>
        /// 行权价
        /// </summary>
        public decimal? exercise_price { get; set; }

        /// <summary>
        /// 行权日
        /// </summary>
        public string exercise_date { get; set; }

        /// <summary>
        /// 市场
        /// </summary>
        public string exchange { get; set; }
    }

    /// <summary>
    /// Wraps one result object together with a count. The count is a separate field and is not
    /// derived from the length of any series.
    /// </summary>
    public class QuantizationTradeResultInfos
    {
        public TradeResult result { get; set; }
        public int count { get; set; }
    }
    /// <summary>
    /// Same shape as the result wrapper: the statistics object plus its own count.
    /// </summary>
    public class QuantizationTradeStatInfos
    {
        public TradeStat stat { get; set; }
        public int count { get; set; }
    }

    /// <summary>
    /// Each member is a separate series, so the strategy return can be plotted against the
    /// benchmark return.
    /// </summary>
    public class TradeResult
    {
        public TradeTimeToValue overallReturn { get; set; }
        public TradeTimeToValue benchmark { get; set; }
        public TradeTimeToValue year_algorithm_period_return { get; set; }
    }

    /// <summary>
    /// Every statistic is carried as a time/value series rather than a single number. Any member
    /// may be null when it is absent from the received data.
    /// </summary>
    public class TradeStat
    {
        /// <summary>
        /// 损益比
        /// </summary>
        public TradeTimeToValue sortino { get; set; }
        public TradeTimeToValue sharpe { get; set; }
        public TradeTimeToValue beta { get; set; }
        /// <summary>
        /// 策略阿尔法值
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
        /// 超额回收率
        /// </summary>
        public TradeTimeToValue excess_return { get; set; }
        /// <summary>
        /// 超额年化回收率
        /// </summary>
        public TradeTimeToValue excess_annual_return { get; set; }
        /// <summary>
        /// 日胜率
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
        /// 盈利总时间
        /// </summary>
        public TradeTimeToValue win_time { get; set; }
        /// <summary>
        /// 亏损总时间
        /// </summary>
        public TradeTimeToValue lost_time { get; set; }
        public TradeTimeToValue information { get; set; }
    }

    /// <summary>
    /// Holds one series as two parallel arrays, with time[i] paired with value[i]. Nothing here
    /// keeps the two lengths equal or either array non-null.
    /// </summary>
    public class TradeTimeToValue
    {
        /// <summary>
        /// Nullable elements let a point carry no reading; any consumer must check each element for
        /// null before using it.
        /// </summary>
        public double?[] time { get; set; }
        public double?[] value { get; set; }
    }
    /// <summary>
    /// Groups the trading units under one account type; resp_result may be null or empty.
    /// </summary>
    public class QuantizationTradeUnitListInfo
    {
        /// <summary>
        /// Names in this file follow the service's field names, so renaming a member changes which
        /// field it binds to.
        /// </summary>
        public string account_type { get; set; }
        public List<TradeUnitResult> resp_result { get; set; }
    }
}
