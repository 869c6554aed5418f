/*
 * Declares plain data shapes with no logic for backtests, financial-analysis rankings, monitor
 * settings and account holdings. Property names are written in snake_case so that they equal the
 * keys Newtonsoft.Json reads and writes by default, with no attributes. Wrapper types carry lists
 * of record types: a detail wrapper holds backtest detail records, each with transaction and
 * position arrays; a list wrapper adds total_bars and total_page; the analysis, monitor and
 * holdings wrappers hold parallel lists. A key missing from the input leaves a non-nullable number
 * at 0 and a nullable one at null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// Pairs a backtest_id with content as two strings; nothing here parses or checks content, so
    /// it is passed on exactly as set.
    /// </summary>
    public class TemplateStrategyInfo
    {
        public string backtest_id { get; set; }
        public string content { get; set; }
    }

    /// <summary>
    /// tradeDays holds dates as Int32 rather than DateTime, so callers must convert them
    /// themselves; when the key is absent the array is null, not empty.
    /// </summary>
    public class TemplateBackTestIdInfo
    {
        public string backtest_id { get; set; }

        //历史交易日期
        public Int32[] tradeDays { get; set; }

        //策略文件地址
        public string user_code_path { get; set; }
    }

    /// <summary>
    /// Wraps a batch of BackTestDetailInfo records with an offset string; factor_info_list is null
    /// rather than empty when the key is absent, so check it before iterating.
    /// </summary>
    public class TemplateBackTestDetailInfo
    {
        public List<BackTestDetailInfo> factor_info_list { get; set; }
        public string offset { get; set; }
    }

    /// <summary>
    /// A reduced summary: it shares the ids, period returns, algo_volatility, max_drawdown and
    /// annualized_return with BackTestSummaryInfo, adds end_date as a string, and has none of the
    /// cash, exposure or ratio fields.
    /// </summary>
    public class TemplateBackTestSummaryInfo
    {
        public string user_id { get; set; }
        public string backtest_id { get; set; }
        public string strategy_id { get; set; }
        public decimal algo_volatility { get; set; }
        public decimal algorithm_period_return { get; set; }
        public string end_date { get; set; }
        public decimal benchmark_period_return { get; set; }
        public decimal max_drawdown { get; set; }
        public decimal annualized_return { get; set; }
    }

    /// <summary>
    /// Full summary for one backtest; every metric is a non-nullable decimal, so an absent key
    /// reads back as 0 and cannot be told apart from a real zero.
    /// </summary>
    public class BackTestSummaryInfo
    {
        public string user_id { get; set; }
        public string backtest_id { get; set; }
        public string strategy_id { get; set; }
        public decimal algo_volatility { get; set; }
        public decimal algorithm_period_return { get; set; }
        public decimal benchmark_volatility { get; set; }
        public decimal benchmark_period_return { get; set; }
        public decimal starting_cash { get; set; }
        public decimal starting_exposure { get; set; }
        public decimal capital_used { get; set; }
        public decimal ending_cash { get; set; }
        public decimal ending_exposure { get; set; }
        public decimal net_leverage { get; set; }
        public decimal pnl { get; set; }
        public decimal portfolio_value { get; set; }
        public decimal alpha { get; set; }
        public decimal beta { get; set; }
        public decimal sharpe { get; set; }
        public decimal sortino { get; set; }
        public decimal returns { get; set; }
        public decimal max_drawdown { get; set; }
        public decimal annualized_return { get; set; }
    }

    /// <summary>
    /// Holds the same metrics as BackTestSummaryInfo plus publish_time, number_of_transactions and
    /// the transactions and positions arrays; number_of_transactions is a separate field and
    /// nothing here ties it to transactions.Length.
    /// </summary>
    public class BackTestDetailInfo
    {
        public string user_id { get; set; }
        public string backtest_id { get; set; }
        public DateTime publish_time { get; set; }
        public decimal algo_volatility { get; set; }
        public decimal algorithm_period_return { get; set; }
        public decimal benchmark_volatility { get; set; }
        public decimal benchmark_period_return { get; set; }
        public decimal starting_cash { get; set; }
        public decimal starting_exposure { get; set; }
        public decimal capital_used { get; set; }
        public decimal ending_cash { get; set; }
        public decimal ending_exposure { get; set; }
        public decimal net_leverage { get; set; }
        public decimal pnl { get; set; }
        public decimal portfolio_value { get; set; }
        public decimal alpha { get; set; }
        public decimal beta { get; set; }
        public decimal sharpe { get; set; }
        public decimal sortino { get; set; }
        public decimal returns { get; set; }
        public decimal max_drawdown { get; set; }
        public int number_of_transactions { get; set; }
        public decimal annualized_return { get; set; }
        public BackTestTransactions[] transactions { get; set; }
        public BackTestPositions[] positions { get; set; }
    }

    /// <summary>
    /// Order record with order_direction, order_amount and order_price plus order_status as free
    /// text; BackTestTransactions shares order_id, create_time, stock_code and commission but uses
    /// business_* fields and adds tax_cost.
    /// </summary>
    public class BackTestOrdersInfo
    {
        public string order_id { get; set; }
        public DateTime create_time { get; set; }
        public string stock_code { get; set; }
        public string order_direction { get; set; }
        public long order_amount { get; set; }
        public decimal order_price { get; set; }
        public decimal commission { get; set; }
        public string order_status { get; set; }
    }

    public class BackTestTransactions
    {
        public string order_id { get; set; }
        public DateTime create_time { get; set; }
        public string stock_code { get; set; }
        public string business_direction { get; set; }
        public long business_amount { get; set; }
        public decimal business_price { get; set; }
        public decimal commission { get; set; }
        public decimal tax_cost { get; set; }
    }

    /// <summary>
    /// enable_amount and hold_amount are separate long counts, and nothing here enforces any
    /// relation between them or between cost_basis and last_price.
    /// </summary>
    public class BackTestPositions
    {
        public string stock_code { get; set; }
        public long enable_amount { get; set; }
        public long hold_amount { get; set; }
        public decimal cost_basis { get; set; }
        public decimal last_price { get; set; }
    }

    /// <summary>
    /// backtest_list carries entries while total_bars and total_page are separate counts, so this
    /// type does not tie backtest_list.Count to either.
    /// </summary>
    public class TemplateBackTestListInfo
    {
        public List<BackTestInfo> backtest_list { get; set; }
        public int total_bars { get; set; }
        public int total_page { get; set; }
    }

    /// <summary>
    /// baseCapital, startTime, endTime and time are strings, kept as received and not parsed; only
    /// max_drawdown, algorithm_period_return and speed_of_progress are decimals.
    /// </summary>
    public class BackTestInfo
    {
        public string backtest_id { get; set; }
        public string frequency { get; set; }
        public decimal max_drawdown { get; set; }
        public string baseCapital { get; set; }
        public string startTime { get; set; }
        public decimal algorithm_period_return { get; set; }
        public string time { get; set; }
        public string name { get; set; }
        public string endTime { get; set; }
        public decimal speed_of_progress { get; set; }
    }

    /// <summary>
    /// log_content is one string, so any splitting into lines falls to the caller; offset travels
    /// beside it as a string, as in TemplateBackTestDetailInfo.
    /// </summary>
    public class BackTestLogInfo
    {
        public string log_content { get; set; }
        public string offset { get; set; }
    }

    /// <summary>
    /// The analysis types use double rather than the decimal of the backtest types, so their values
    /// are binary floating point and may not hold decimal fractions exactly. publ_rate appears both
    /// here and on each FinanceAnalysisPublInfo entry, at two different levels.
    /// </summary>
    public class FinanceAnalysisInfos
    {
        public List<FinanceAnalysisPublInfo> publ_info { get; set; }
        public List<FinanceAnalysisFactInfo> fact_info { get; set; }
        public List<FinanceAnalysisFactRank> fact_rank { get; set; }
        public string YQ { get; set; }
        public double publ_rate { get; set; }
    }

    /// <summary>
    /// stocks and unpubl_stocks are two separate StockList lists for one Q and Y pair; nothing here
    /// keeps them disjoint or checks publ_rate against their counts.
    /// </summary>
    public class FinanceAnalysisPublInfo
    {
        public string Q { get; set; }
        public string Y { get; set; }
        public List<StockList> stocks { get; set; }
        public List<StockList> unpubl_stocks { get; set; }
        public double publ_rate { get; set; }
    }

    public class StockList
    {
        public string code { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Eight metrics (naps, cash_flow, roe, operating_revenue, operating_revenue_grow, net_profit,
    /// net_profit_grow, naps_grow) each repeat the same eight suffixes: current, pre, current_rank,
    /// real_current_rank, pre_rank, real_pre_rank, rank_dif and real_rank_dif, giving 64 fields,
    /// plus two *_grow_last fields. Adding a metric means adding all eight names, each spelled to
    /// match its key.
    /// </summary>
    public class FinanceAnalysisFactInfo
    {
        public string stock_code { get; set; }
        public string stock_name { get; set; }
        public double naps_current { get; set; }
        public double naps_pre { get; set; }
        public double naps_current_rank { get; set; }
        public double naps_real_current_rank { get; set; }
        public double naps_pre_rank { get; set; }
        public double naps_real_pre_rank { get; set; }
        public double naps_rank_dif { get; set; }
        public double naps_real_rank_dif { get; set; }
        public double cash_flow_current { get; set; }
        public double cash_flow_pre { get; set; }
        public double cash_flow_current_rank { get; set; }
        public double cash_flow_real_current_rank { get; set; }
        public double cash_flow_pre_rank { get; set; }
        public double cash_flow_real_pre_rank { get; set; }
        public double cash_flow_rank_dif { get; set; }
        public double cash_flow_real_rank_dif { get; set; }
        public double roe_current { get; set; }
        public double roe_pre { get; set; }
        public double roe_current_rank { get; set; }
        public double roe_real_current_rank { get; set; }
        public double roe_pre_rank { get; set; }
        public double roe_real_pre_rank { get; set; }
        public double roe_rank_dif { get; set; }
        public double roe_real_rank_dif { get; set; }
        public double operating_revenue_current { get; set; }
        public double operating_revenue_pre { get; set; }
        public double operating_revenue_current_rank { get; set; }
        public double operating_revenue_real_current_rank { get; set; }
        public double operating_revenue_pre_rank { get; set; }
        public double operating_revenue_real_pre_rank { get; set; }
        public double operating_revenue_rank_dif { get; set; }
        public double operating_revenue_real_rank_dif { get; set; }
        public double operating_revenue_grow_current { get; set; }
        public double operating_revenue_grow_pre { get; set; }
        public double operating_revenue_grow_current_rank { get; set; }
        public double operating_revenue_grow_real_current_rank { get; set; }
        public double operating_revenue_grow_pre_rank { get; set; }
        public double operating_revenue_grow_real_pre_rank { get; set; }
        public double operating_revenue_grow_rank_dif { get; set; }
        public double operating_revenue_grow_real_rank_dif { get; set; }
        public double net_profit_current { get; set; }
        public double net_profit_pre { get; set; }
        public double net_profit_current_rank { get; set; }
        public double net_profit_real_current_rank { get; set; }
        public double net_profit_pre_rank { get; set; }
        public double net_profit_real_pre_rank { get; set; }
        public double net_profit_rank_dif { get; set; }
        public double net_profit_real_rank_dif { get; set; }
        public double net_profit_grow_current { get; set; }
        public double net_profit_grow_pre { get; set; }
        public double net_profit_grow_current_rank { get; set; }
        public double net_profit_grow_real_current_rank { get; set; }
        public double net_profit_grow_pre_rank { get; set; }
        public double net_profit_grow_real_pre_rank { get; set; }
        public double net_profit_grow_rank_dif { get; set; }
        public double net_profit_grow_real_rank_dif { get; set; }
        public double naps_grow_current { get; set; }
        public double naps_grow_pre { get; set; }
        public double naps_grow_current_rank { get; set; }
        public double naps_grow_real_current_rank { get; set; }
        public double naps_grow_pre_rank { get; set; }
        public double naps_grow_real_pre_rank { get; set; }
        public double naps_grow_rank_dif { get; set; }
        public double naps_grow_real_rank_dif { get; set; }
        public double operating_revenue_grow_last { get; set; }
        public double net_profit_grow_last { get; set; }
    }

    /// <summary>
    /// One row holding a percent and one double per metric; it includes net_profit_ratio, which has
    /// no counterpart in FinanceAnalysisFactInfo.
    /// </summary>
    public class FinanceAnalysisFactRank
    {
        public double percent { get; set; }
        public double cash_flow { get; set; }
        public double operating_revenue { get; set; }
        public double operating_revenue_grow { get; set; }
        public double net_profit { get; set; }
        public double net_profit_grow { get; set; }
        public double roe { get; set; }
        public double net_profit_ratio { get; set; }
        public double naps { get; set; }
        public double naps_grow { get; set; }
    }

    /// <summary>
    /// Groups five independent lists; the only shared fields between them here are stock and
    /// ob_status, carried by both QuareLioMonitorMaStock and QuareLioMonitorMASellParams.
    /// </summary>
    public class QuareLioMonitorInfo
    {
        public List<QuareLioMonitorMaStock> ma_stock_list { get; set; }
        public List<QuareLioMonitorMASellParams> ma_sell_params_list { get; set; }
        public List<MonitorChoseStockParams> params_chose_stock_list { get; set; }
        public List<MonitorChoseStrategyParams> params_chose_strategy_list { get; set; }
        public List<QuareLioMonitorJHJJSellParams> jhjj_sell_params_list { get; set; }
    }

    /// <summary>
    /// Every numeric field is nullable, so an absent or null value stays null; readers must check
    /// HasValue or use ?? rather than assume 0. Status fields and create_time are plain strings.
    /// </summary>
    public class QuareLioMonitorMaStock
    {
        public string id { get; set; }
        public string stock { get; set; }
        public string stock_name { get; set; }
        public double? spread_rate { get; set; }
        public double? premium_price { get; set; }
        public double? order_balance { get; set; }
        public string order_status { get; set; }
        public string ob_status { get; set; }
        public string level_type { get; set; }
        public string trade_ob { get; set; }
        public double? position_ratio { get; set; }
        public int? limit_dif_count { get; set; }
        public int? max_count { get; set; }
        public string create_time { get; set; }
    }

    /// <summary>
    /// Gain and loss settings form parallel sets (rate_by_low, rate_by_cost, amount_rate,
    /// order_type, premium_price), and only gain adds rate_by_mean and premium_price_by_mean; all
    /// numbers are nullable doubles.
    /// </summary>
    public class QuareLioMonitorMASellParams
    {
        public string stock { get; set; }
        public string ob_status { get; set; }
        public string status { get; set; }
        public double? gain_rate_by_low { get; set; }
        public double? gain_rate_by_cost { get; set; }
        public double? gain_rate_by_mean { get; set; }
        public double? premium_price_by_mean { get; set; }
        public double? gain_amount_rate { get; set; }
        public string gain_order_type { get; set; }
        public double? gain_premium_price { get; set; }
        public double? loss_rate_by_low { get; set; }
        public double? loss_rate_by_cost { get; set; }
        public double? loss_amount_rate { get; set; }
        public string loss_order_type { get; set; }
        public double? loss_premium_price { get; set; }
    }

    public class MonitorChoseStockParams
    {
        public string code { get; set; }
        public string name { get; set; }
    }

    public class MonitorChoseStrategyParams
    {
        public string strategy_id { get; set; }
        public string strategy_name { get; set; }
    }

    public class TemplateStrategyIdInfo
    {
        public string strategy_id { get; set; }
    }

    /// <summary>
    /// Id, status and name are all strings, so trade_status values are compared as text.
    /// </summary>
    public class TemplateTradeStatusInfo
    {
        public string trade_id { get; set; }
        public string trade_status { get; set; }
        public string trade_name { get; set; }
    }

    /// <summary>
    /// Both balances are nullable, so a missing value can be told apart from a zero balance.
    /// </summary>
    public class TemplateAccountFundInfo
    {
        public double? total_asset { get; set; }
        public double? enable_balance { get; set; }
    }

    /// <summary>
    /// ma_hold_list is null when the key is absent, so check it before iterating.
    /// </summary>
    public class TemplateAccountHoldInfos
    {
        public List<TemplateAccountHoldInfo> ma_hold_list { get; set; }
    }

    /// <summary>
    /// Every amount, price and ratio is a nullable double set as given; nothing here derives
    /// market_value, income_balance or profit_ratio from the other fields.
    /// </summary>
    public class TemplateAccountHoldInfo
    {
        public string stock_code { get; set; }
        public string stock_name { get; set; }
        public double? hold_amount { get; set; }
        public double? enable_amount { get; set; }
        public double? last_price { get; set; }
        public double? cost_price { get; set; }
        public double? income_balance { get; set; }
        public double? profit_ratio { get; set; }
        public double? market_value { get; set; }
    }
}
