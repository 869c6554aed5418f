using System;
using System.Linq;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Summary of one backtest as sent by the web service. Property names are kept in lower snake
    /// case, so they line up with the field names in the response. Renaming one would leave it at
    /// its default after reading, with no error raised.
    /// </summary>
    public class BackTestSummaryInfo
    {
        /// <summary>
        /// 用户PBOX ID
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 回测ID
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 策略ID
        /// </summary>
        public string strategy_id { get; set; }
        /// <summary>
        /// Volatility of the algorithm's returns, the counterpart of benchmark_volatility. Nothing
        /// here fixes the scale, so it is kept exactly as received.
        /// </summary>
        public decimal algo_volatility { get; set; }
        /// <summary>
        /// Percentage amount by which the 
        /// algorithm beat the benchmark.
        /// </summary>
        public decimal algorithm_period_return { get; set; }
        /// <summary>
        /// Logarithmic variance of the 
        /// benchmark’s daily returns.
        /// </summary>
        public decimal benchmark_volatility { get; set; }
        /// <summary>
        /// Percentage amount by which the 
        /// benchmark beat the algorithm.
        /// </summary>
        public decimal benchmark_period_return { get; set; }
        /// <summary>
        /// The basis for all monetary values.
        /// All transactions move or deploy some of
        /// this capital.  Denominated in dollars.
        /// </summary>
        public decimal starting_cash { get; set; }
        /// <summary>
        /// Exposure held at the start of the backtest, set beside starting_cash. A missing value
        /// reads as 0, which cannot be told apart from a true zero.
        /// </summary>
        public decimal starting_exposure { get; set; }
        /// <summary>
        /// The cash that was used for the backtest.
        /// </summary>
        public decimal capital_used { get; set; }
        /// <summary>
        /// The cash the algorithm ended with.
        /// </summary>
        public decimal ending_cash { get; set; }
        /// <summary>
        /// Exposure held at the end of the backtest, the closing counterpart of starting_exposure.
        /// </summary>
        public decimal ending_exposure { get; set; }
        /// <summary>
        /// Ratio of the long cash spent on opening positions
        /// vs the long cost on closing positions minus the
        /// shorting profit or cost on short sales.
        /// </summary>
        public decimal net_leverage { get; set; }
        /// <summary>
        /// Profit and loss as reported for the backtest, carried in decimal so money amounts keep
        /// their exact digits.
        /// </summary>
        public decimal pnl { get; set; }
        /// <summary>
        /// The sum of all long and short positions, 
        /// plus the total cash spent.
        /// </summary>
        public decimal portfolio_value { get; set; }
        /// <summary>
        /// The ratio of total return to 
        /// benchmark return.
        /// </summary>
        public decimal alpha { get; set; }
        /// <summary>
        /// Algorithm’s relative risk as 
        /// compared to the benchmark.
        /// </summary>
        public decimal beta { get; set; }
        /// <summary>
        /// Risk-adjusted return over the 
        /// lifetime of this algorithm.
        /// </summary>
        public decimal sharpe { get; set; }
        /// <summary>
        /// Similar to Sharpe but 
        /// penalizes volatility more
        /// and does not count above
        /// the mean.
        /// </summary>
        public decimal sortino { get; set; }
        /// <summary>
        /// Ratio of the current portfolio 
        /// (price * share) to the starting portfolio.
        /// </summary>
        public decimal returns { get; set; }
        /// <summary>
        /// The greatest percentage drawdown experienced
        /// over any backtest: a drawdown is the loss suffered
        /// by a portfolio measured from peak to trough.
        /// </summary>
        public decimal max_drawdown { get; set; }
        /// <summary>
        /// Average returns normalized to a portfolio of a year.
        /// </summary>
        public decimal annualized_return { get; set; }
    }

    /// <summary>
    /// Detailed backtest record. It repeats the summary's return, risk and cash fields rather than
    /// deriving from BackTestSummaryInfo, so a field added to or renamed in one class must be
    /// changed in the other by hand, or the two records will stop matching for the same backtest.
    /// It has no strategy_id, and adds publish time, a transaction count and the trade and holding
    /// lists.
    /// </summary>
    public class BackTestDetailInfo
    {
        /// <summary>
        /// 用户PBOX ID
        /// </summary>
        public string user_id { get; set; }
        /// <summary>
        /// 回测ID
        /// </summary>
        public string backtest_id { get; set; }
        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime publish_time { get; set; }
        /// <summary>
        /// Volatility of the algorithm's returns, the counterpart of benchmark_volatility. Nothing
        /// here fixes the scale, so it is kept exactly as received.
        /// </summary>
        public decimal algo_volatility { get; set; }
        /// <summary>
        /// Percentage amount by which the 
        /// algorithm beat the benchmark.
        /// </summary>
        public decimal algorithm_period_return { get; set; }
        /// <summary>
        /// Logarithmic variance of the 
        /// benchmark’s daily returns.
        /// </summary>
        public decimal benchmark_volatility { get; set; }
        /// <summary>
        /// Percentage amount by which the 
        /// benchmark beat the algorithm.
        /// </summary>
        public decimal benchmark_period_return { get; set; }
        /// <summary>
        /// The basis for all monetary values.
        /// All transactions move or deploy some of 
        /// this capital.  Denominated in dollars.
        /// </summary>
        public decimal starting_cash { get; set; }
        /// <summary>
        /// Exposure held at the start of the backtest, set beside starting_cash. A missing value
        /// reads as 0, which cannot be told apart from a true zero.
        /// </summary>
        public decimal starting_exposure { get; set; }
        /// <summary>
        /// The cash that was used for the backtest
        /// </summary>
        public decimal capital_used { get; set; }
        /// <summary>
        /// The cash the algorithm ended with.
        /// </summary>
        public decimal ending_cash { get; set; }
        /// <summary>
        /// Exposure held at the end of the backtest, the closing counterpart of starting_exposure.
        /// </summary>
        public decimal ending_exposure { get; set; }
        /// <summary>
        /// Ratio of the long cash spent on opening positions
        /// vs the long cost on closing positions minus the
        /// shorting profit or cost on short sales.
        /// </summary>
        public decimal net_leverage { get; set; }
        /// <summary>
        /// Profit and loss as reported for the backtest, carried in decimal so money amounts keep
        /// their exact digits.
        /// </summary>
        public decimal pnl { get; set; }
        /// <summary>
        /// The sum of all long and short positions, 
        /// plus the total cash spent.
        /// </summary>
        public decimal portfolio_value { get; set; }
        /// <summary>
        /// The ratio of total return to 
        /// benchmark return.
        /// </summary>
        public decimal alpha { get; set; }
        /// <summary>
        /// Algorithm’s relative risk as 
        /// compared to the benchmark.
        /// </summary>
        public decimal beta { get; set; }
        /// <summary>
        /// Risk-adjusted return over the 
        /// lifetime of this algorithm.
        /// </summary>
        public decimal sharpe { get; set; }
        /// <summary>
        /// Similar to Sharpe but 
        /// penalizes volatility more 
        /// and does not count above 
        /// the mean.
        /// </summary>
        public decimal sortino { get; set; }
        /// <summary>
        /// Ratio of the current portfolio 
        /// (price * share) to the starting portfolio.
        /// </summary>
        public decimal returns { get; set; }
        /// <summary>
        /// The greatest percentage drawdown experienced
        /// over any backtest: a drawdown is the loss suffered
        /// by a portfolio measured from peak to trough.
        /// </summary>
        public decimal max_drawdown { get; set; }
        /// <summary>
        /// The number of transactions that occur within
        /// dataframe
        /// </summary>
        public int number_of_transactions { get; set; }
        /// <summary>
        /// Average returns normalized to a portfolio of a year
        /// </summary>
        public decimal annualized_return { get; set; }
        /// <summary>
        /// 回测单的交易记录
        /// </summary>
        public BackTestTransactions[] transactions { get; set; }
        /// <summary>
        /// 回测单的持仓记录
        /// </summary>
        public BackTestPositions[] positions { get; set; }
    }
}
