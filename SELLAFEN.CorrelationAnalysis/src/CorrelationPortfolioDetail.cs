/*
 * Represents one holding in a portfolio: stock code, stock name, market code and share count, each
 * kept in the ViewModelBase value store. Clone copies all four fields into a new instance and
 * raises any share count below 1 up to 1.
 */
using System;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 關聯性分析投資組合明細
    /// </summary>
    public class CorrelationPortfolioDetail : TORREBEX.WPF.Core.ViewModelBase, ICloneable
    {
        /// <summary>
        /// 股票代號
        /// </summary>
        public string StockCode
        {
            get { return this.GetValue(() => this.StockCode); }
            set { this.SetValue(() => this.StockCode, value); }
        }
        /// <summary>
        /// 股票名稱
        /// </summary>
        public string StockName
        {
            get { return this.GetValue(() => this.StockName); }
            set { this.SetValue(() => this.StockName, value); }
        }
        /// <summary>
        /// 市場代號
        /// </summary>
        public string MarketCode
        {
            get { return this.GetValue(() => this.MarketCode); }
            set { this.SetValue(() => this.MarketCode, value); }
        }
        /// <summary>
        /// 股票股數
        /// </summary>
        public int? Amount
        {
            get { return this.GetValue(() => this.Amount); }
            set { this.SetValue(() => this.Amount, value); }
        }

        /// <summary>
        /// 克隆副本
        /// </summary>
        public object Clone()
        {
            CorrelationPortfolioDetail newPortfolioDetail = new CorrelationPortfolioDetail();
            newPortfolioDetail.StockCode = this.StockCode;
            newPortfolioDetail.StockName = this.StockName;
            newPortfolioDetail.MarketCode = this.MarketCode;
            // A count below 1 is raised to 1, e.g. 0 or -5 becomes 1. A null count compares as not
            // less than 1, so it stays null.
            newPortfolioDetail.Amount = this.Amount < 1 ? 1 : this.Amount;
            return newPortfolioDetail;
        }
    }
}
