/*
 * Plain data classes for a backtest detail reply. The root holds error fields and a list of
 * records. Each record nests a summary, the strategy portfolio, a benchmark portfolio and a stock
 * account beside its IDs, timestamp and progress. Member names serve directly as JSON keys, since
 * none carries a JsonProperty rename.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 模型回测结果记录详情
    ///[
    ///   {
    ///       "user_id": "test_user",
    ///       "batch_id":"3bdc256c96e211e78ce90242ac110003",
    ///       "datetime": "2015-01-02 00:00:00",
    ///       "backtest_id": "test_backtest_02",
    ///       "backtest_progress":1,
    ///       "summary":{"total_value": 1, "unit_net_value": 1.2, "start_date": "2014-12-30", "end_date":"2015-01-02", "runtype":"backtest", "current_cash_balance": 1e6, "daily_pnl":1e3, "total_return":1.2},
    ///       "portfolio":{"total_value": 1, "unit_net_value": 1.2, "static_unit_value":1},
    ///       "benchmark_portfolio":{"total_value": 1, "unit_net_value": 1.2, "static_unit_value":1},
    ///       "stock_account":{"cash": 1e6, "market_value": 1e6, "total_value": 2e6},
    ///       "profitability":{"alpha":1.2, "beta":1.2, "sharpe":1.2, "max_drawdown":1.2, "information_ratio":1.2, "sortino":1.2, "annual_return":1.2, "daily_win_ratio":0.5, "trade_win_ratio":0.5, "profit_loss_ratio":2, "algorithm_volatility":1.2, "benchmark_annual_return":1.1, "benchmark_volatility":1.1 }
    ///   }
    ///]

    /// </summary>
    public class Summary
    {
        /// <summary>
        /// Start and end dates stay strings, while the enclosing record's datetime is a DateTime,
        /// so the two need different handling when compared.
        /// </summary>
        public string end_date { get; set; }
        public double unit_net_value { get; set; }
        public double daily_pnl { get; set; }
        public double cash { get; set; }
        public double units { get; set; }
        public string run_type { get; set; }
        public string start_date { get; set; }
        public string benchmark { get; set; }
        public double benchmark_total_value { get; set; }
        public double benchmark_total_returns { get; set; }
        public double total_value { get; set; }
        public double total_returns { get; set; }
        public double STOCK { get; set; }
    }

    /// <summary>
    /// Has the same six members as Benchmark_portfolio, but the two are separate types, so a field
    /// added to one does not appear in the other.
    /// </summary>
    public class PortfolioItem
    {
        public double units { get; set; }
        public double total_value { get; set; }
        public double unit_net_value { get; set; }
        public double market_value { get; set; }
        public double cash { get; set; }
        public double static_unit_net_value { get; set; }
    }

    public class Benchmark_portfolio
    {
        public double units { get; set; }
        public double total_value { get; set; }
        public double unit_net_value { get; set; }
        public double market_value { get; set; }
        public double cash { get; set; }
        public double static_unit_net_value { get; set; }
    }

    public class JsonBacktestDetails
    {
        /// <summary>
        /// With Newtonsoft's default case-insensitive name matching, this member binds a lowercase
        /// stock_account key like the one in the sample above.
        /// </summary>
        public STOCK_account STOCK_account { get; set; }
        public Summary summary { get; set; }
        public string batch_id { get; set; }
        public string backtest_id { get; set; }
        public PortfolioItem portfolio { get; set; }
        public string user_id { get; set; }
        public Benchmark_portfolio benchmark_portfolio { get; set; }
        /// <summary>
        /// As a DateTime, the timestamp text must parse during deserialization. An unparsable value
        /// fails the read instead of surviving as a string, unlike the string datetime in the risk
        /// classes.
        /// </summary>
        public DateTime datetime { get; set; }
        public double backtest_progress { get; set; }
    }

    public class STOCK_account
    {
        public double cash { get; set; }
        public double total_value { get; set; }
        public double transaction_cost { get; set; }
        public double market_value { get; set; }
    }

    /// <summary>
    /// 回测结果，根节点
    /// </summary>
    public class JsonBacktestRoot
    {
        /// <summary>
        /// data is a list even when one record is expected, matching the array shape in the sample
        /// above.
        /// </summary>
        public int error_no { get; set; }
        public string error_info { get; set; }
        public List<JsonBacktestDetails> data { get; set; }
    }
}
