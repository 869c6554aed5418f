/*
 * Holds one day's figures for an analysis run: buy and sell amounts and balances, holdings at the
 * start and end of the day, fees, the day's profit and the cumulative profit, plus return and
 * drawdown figures. Every property except InitDate reads and writes through the base class's
 * GetValue/SetValue, keyed by a lambda naming the property. InitDate is a plain auto-property
 * instead. CsvHelper's Ignore attribute keeps the five return and drawdown properties out of CSV
 * mapping. So only the date, trade, holding, fee and profit columns are read or written as CSV.
 */
using CsvHelper.Configuration.Attributes;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 分析记录
    /// </summary>
    public class AnalysisRecord : BindableBase
    {
        /// <summary>
        /// 日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 买入数量
        /// </summary>
        public int BuyBusinessAmount { get { return GetValue(() => BuyBusinessAmount); }set { SetValue(() => BuyBusinessAmount, value); } }

        /// <summary>
        /// 卖出数量
        /// </summary>
        public int SellBusinessAmount { get { return GetValue(() => SellBusinessAmount); } set { SetValue(() => SellBusinessAmount, value); } }

        /// <summary>
        /// 买入金额
        /// </summary>
        public double BuyBusinessBalance { get { return GetValue(() => BuyBusinessBalance); } set { SetValue(() => BuyBusinessBalance, value); } }

        /// <summary>
        /// 卖出金额
        /// </summary>
        public double SellBusinessBalance { get { return GetValue(() => SellBusinessBalance); } set { SetValue(() => SellBusinessBalance, value); }  }

        /// <summary>
        /// 初始持仓数量
        /// </summary>
        public int BeginHoldAmount { get { return GetValue(() => BeginHoldAmount); } set { SetValue(() => BeginHoldAmount, value); } }

        /// <summary>
        /// 结束持仓数量
        /// </summary>
        public int EndHoldAmount { get { return GetValue(() => EndHoldAmount); } set { SetValue(() => EndHoldAmount, value);} }

        /// <summary>
        /// 初始持仓金额
        /// </summary>
        public double BeginHoldBalance { get { return GetValue(() => BeginHoldBalance); } set { SetValue(() => BeginHoldBalance, value); } }

        /// <summary>
        /// 结束持仓金额
        /// </summary>
        public double EndHoldBalance { get { return GetValue(() => EndHoldBalance); } set { SetValue(() => EndHoldBalance, value); } }

        /// <summary>
        /// 手续费
        /// </summary>
        public double Fare{ get { return GetValue(() => Fare); } set { SetValue(() => Fare, value); } }

        /// <summary>
        /// 日收益
        /// </summary>
        public double Profit { get { return GetValue(() => Profit); } set { SetValue(() => Profit, value); } }

        /// <summary>
        /// 累计收益
        /// </summary>
        public double HisProfit { get { return GetValue(() => HisProfit); } set { SetValue(() => HisProfit, value); } }

        /// <summary>
        /// 当日Return
        /// </summary>
        [Ignore]
        public double DayReturn { get { return GetValue(() => DayReturn); } set { SetValue(() => DayReturn, value); } }

        /// <summary>
        /// 比较基准当日Return
        /// </summary>
        [Ignore]
        public double BenchmarkDayReturn { get { return GetValue(() => BenchmarkDayReturn); } set { SetValue(() => BenchmarkDayReturn, value); } }

        /// <summary>
        /// Return has no summary of its own. Like the other Ignore-marked figures, it is left out
        /// of CSV mapping, so a record read from CSV gets no value for it from the file.
        /// </summary>
        [Ignore]
        public double Return { get { return GetValue(() => Return); } set { SetValue(() => Return, value); } }

        /// <summary>
        /// 比较基准Return
        /// </summary>
        [Ignore]
        public double BenchmarkReturn { get { return GetValue(() => BenchmarkReturn); } set { SetValue(() => BenchmarkReturn, value);} }

        /// <summary>
        /// 回撤
        /// </summary>
        [Ignore]
        public double DD { get { return GetValue(() => DD); } set { SetValue(() => DD, value); } }
    }
}
