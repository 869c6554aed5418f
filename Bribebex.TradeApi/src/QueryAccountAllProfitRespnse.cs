
/*
 * Holds the account-wide profit query result: an error number and text, today's profit, last
 * income, total profit and a total-profit calculation string.
 */
namespace Bribebex.TradeApi
{
    public class QueryAccountAllProfitRespnse : Response
    {
        #region Constructors
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryAccountAllProfitRespnse()
            : base()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///错误号
        /// </summary>
        public string ErrorNo
        {
            // Each read and write goes through the inherited GetValue/SetValue and passes a lambda
            // that names this property. No backing field is declared in this class.
            get => GetValue<string>(() => this.ErrorNo);
            set => SetValue<string>(() => this.ErrorNo, value);
        }
        /// <summary>
        ///错误原因
        /// </summary>
        public string ErrorInfo
        {
            get => GetValue<string>(() => this.ErrorInfo);
            set => SetValue<string>(() => this.ErrorInfo, value);
        }

        /// <summary>
        /// The profit figures here are decimal, while QueryAccountProfitResponse holds its amounts
        /// as double.
        /// </summary>
        public decimal TodayProfit
        {
            get => GetValue<decimal>(() => this.TodayProfit);
            set => SetValue<decimal>(() => this.TodayProfit, value);
        }

        public decimal LastIncome
        {
            get => GetValue<decimal>(() => this.LastIncome);
            set => SetValue<decimal>(() => this.LastIncome, value);
        }

        public decimal TotalProfit
        {
            get => GetValue<decimal>(() => this.TotalProfit);
            set => SetValue<decimal>(() => this.TotalProfit, value);
        }

        /// <summary>
        /// This value is kept as a string, not a number, and nothing in this class parses or checks
        /// it.
        /// </summary>
        public string TotalProfitCalc
        {
            get => GetValue<string>(() => this.TotalProfitCalc);
            set => SetValue<string>(() => this.TotalProfitCalc, value);
        }
        #endregion
    }
}
