/*
 * Holds one stock line of a portfolio: its code, name, market code and integer amount, each read
 * and written through the base class's GetValue and SetValue.
 */
using TORREBEX.WPF.Core;
using System;

namespace SELLAFEN.FutureSpreadAnalysis
{
    public class FutureSpreadPortfolioDetail : ViewModelBase, ICloneable
    {
        public String StockCode
        {
            get => GetValue(() => StockCode);
            set => SetValue(() => StockCode, value);
        }

        public String StockName
        {
            get => GetValue(() => StockName);
            set => SetValue(() => StockName, value);
        }

        public String MarketCode
        {
            get => GetValue(() => MarketCode);
            set => SetValue(() => MarketCode, value);
        }

        public int Amount
        {
            get => GetValue(() => Amount);
            set => SetValue(() => Amount, value);
        }

        /// <summary>
        /// Copies all four values into a new instance, so editing the copy leaves the original
        /// detail untouched.
        /// </summary>
        public object Clone()
        {
            FutureSpreadPortfolioDetail DetailClone = new FutureSpreadPortfolioDetail();
            DetailClone.StockCode = this.StockCode;
            DetailClone.StockName = this.StockName;
            DetailClone.MarketCode = this.MarketCode;
            DetailClone.Amount = this.Amount;
            return DetailClone;
        }
    }
}
