/*
 * Plain data holders for a strategy's trade results: return and benchmark series, Sharpe and
 * drawdown series, trade identity and status, paged holdings, and a factor query with limits.
 * Every member is an auto-property with a public getter and setter, and no class here has methods
 * or validation, so callers fill and read them directly. Each series type pairs a list of long
 * times with a list of values by index; nothing keeps the two lengths equal, and lists start as
 * null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Groups three return series; any of them stays null if never set.
    /// </summary>
    public class StrategyTradeResultInfo
    {
        public benchmark_info benchmark { get; set; }  //基准信息

        public overallReturn_info overallReturn { get; set; }  // 算法收益信息

        public year_algorithm_period_return_info year_algorithm_period_return { get; set; }  //按年统计收益信息

    }
    /// <summary>
    /// Unlike the return series, these series use nullable values, so a point can be missing.
    /// </summary>
    public class StrategyTradeStatInfo
    {
        public sharpe_info sharpe { get; set; }  //夏普比率

        public max_drawdown_info max_drawdown { get; set; }  //算法最大回撤
    }
    /// <summary>
    /// 基准信息
    /// </summary>
    public class benchmark_info
    {
        public List<long> time { get; set; }  // 时间

        public List<decimal> value { get; set; }   // 收益率值
    }
    /// <summary>
    /// 算法收益信息
    /// </summary>
    public class overallReturn_info
    {
        public List<long> time { get; set; }  // 时间

        public List<decimal> value { get; set; }   // 收益率值
    }
    /// <summary>
    /// 按年统计收益信息
    /// </summary>
    public class year_algorithm_period_return_info
    {
        public List<long> time { get; set; }  // 时间

        public List<decimal> value { get; set; }   // 收益率值
    }
    /// <summary>
    /// 夏普比率
    /// </summary>
    public class sharpe_info
    {
        public List<long> time { get; set; }  // 时间

        /// <summary>
        /// A null entry still fills its slot, keeping the index aligned with the matching time.
        /// </summary>
        public List<decimal?> value { get; set; }   // 夏普比率
    }
    /// <summary>
    /// 算法最大回撤
    /// </summary>
    public class max_drawdown_info
    {
        public List<long> time { get; set; }  // 时间

        public List<decimal?> value { get; set; }   // 最大回撤率
    }
    /// <summary>
    /// 交易标识
    /// </summary>
    public class StrategyTradeIdInfo
    {
        public string user_id { get; set; } //用户标识
        public string trade_id { get; set; } // 交易标识
    }

    /// <summary>
    /// 策略交易信息
    /// </summary>
    public class StrategyTradeInfo
    {
        public string trade_id { get; set; } //交易标识
        public string trade_name { get; set; } //交易名字
        public string strategy_id { get; set; } //策略标识
        /// <summary>
        /// When never set, this holds the enum's zero value.
        /// </summary>
        public StrategyTradeStatus trade_status { get; set; } //交易状态
        /// <summary>
        /// When never set, this is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime start_date { get; set; } //开始交易时间
        public string frequency { get; set; } //交易回测频率
    }
    /// <summary>
    /// 策略交易持仓列表
    /// </summary>
    public class StrategyTradePositionListInfo
    {
        public List<StrategyTradePositionInfo> positions { get; set; }
        /// <summary>
        /// The three paging counters are plain ints with no checks; totalpage is not derived from
        /// total_business here.
        /// </summary>
        public int total_business { get; set; } //记录总数
        public int offset { get; set; } // 分页序号
        public int totalpage { get; set; } //总页数
    }
    /// <summary>
    /// 策略交易持仓
    /// </summary>
    public class StrategyTradePositionInfo
    {
        public DateTime position_time { get; set; } //持仓时间
        public string stock_code { get; set; } //股票代码
        public string stock_name { get; set; } //股票名字
        public long current_amount { get; set; } //当前持仓数量
        public long enable_amount { get; set; } //当前可用数量
        /// <summary>
        /// The three amounts are stored independently; nothing here links current, enable and hold.
        /// </summary>
        public long hold_amount { get; set; } //冻结数量

        public decimal cost_basis { get; set; } //成本价
        public decimal last_price { get; set; } //最新价
        public decimal income_balance { get; set; } //持仓盈亏
        /// <summary>
        /// Both figures are stored as given, not computed from cost_basis and last_price.
        /// </summary>
        public decimal market_value { get; set; } //持仓市值
    }

    public class TradeFactorInfoQuery
    {
        /// <summary>
        /// Factor ids and names are held as single strings, not collections, and are not parsed
        /// here.
        /// </summary>
        public string factor_id_list { get; set; }
        public string factor_name_list { get; set; }
        public string strategy_name { get; set; }
        public string factor_type { get; set; }

        /// <summary>
        /// Both limit objects are held by reference and start as null.
        /// </summary>
        public StrategyRiskDetailInfo risk { get; set; } //操作限制
        public StrategyEntrustDetailInfo entrust { get; set; } //交易限制
    }
}
