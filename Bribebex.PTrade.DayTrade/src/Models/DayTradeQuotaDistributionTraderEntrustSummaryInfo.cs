/*
 * Holds one row of a per-trader summary for quota-distribution entrusts. Each row has a trader
 * number and name, a stock code and name, and buy, sell and position amounts. Every value is
 * stored through the BindableBase GetValue/SetValue pair, keyed by the property expression. No
 * setter passes a callback, so setting a value runs no extra action here. All setters are public,
 * so the code that builds the summary fills in each field directly.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using System;
    using Bribebex.WPF.Core;

    public class DayTradeQuotaDistributionTraderEntrustSummaryInfo : BindableBase
    {
        /// <summary>
        /// Trader identifiers are kept as strings, so they are compared as text, not as numbers.
        /// </summary>
        public string TraderNo
        {
            get
            {
                return this.GetValue<string>(() => this.TraderNo);
            }
            set
            {
                this.SetValue<string>(() => this.TraderNo, value, (Action) null);
            }
        }

        public string TraderName
        {
            get
            {
                return this.GetValue<string>(() => this.TraderName);
            }
            set
            {
                this.SetValue<string>(() => this.TraderName, value, (Action) null);
            }
        }

        /// <summary>
        /// The stock is kept by code and by name; nothing in this class checks that the two match.
        /// </summary>
        public string StockCode
        {
            get
            {
                return this.GetValue<string>(() => this.StockCode);
            }
            set
            {
                this.SetValue<string>(() => this.StockCode, value, (Action) null);
            }
        }

        public string StockName
        {
            get
            {
                return this.GetValue<string>(() => this.StockName);
            }
            set
            {
                this.SetValue<string>(() => this.StockName, value, (Action) null);
            }
        }

        /// <summary>
        /// The three amounts are int, so each is limited to the int range and holds whole
        /// quantities only.
        /// </summary>
        public int BuyAmount
        {
            get
            {
                return this.GetValue<int>(() => this.BuyAmount);
            }
            set
            {
                this.SetValue<int>(() => this.BuyAmount, value, (Action) null);
            }
        }

        public int SellAmount
        {
            get
            {
                return this.GetValue<int>(() => this.SellAmount);
            }
            set
            {
                this.SetValue<int>(() => this.SellAmount, value, (Action) null);
            }
        }

        /// <summary>
        /// Held beside the buy and sell totals; this class does not derive it from them, so the
        /// caller keeps the three consistent.
        /// </summary>
        public int PositionAmount
        {
            get
            {
                return this.GetValue<int>(() => this.PositionAmount);
            }
            set
            {
                this.SetValue<int>(() => this.PositionAmount, value, (Action) null);
            }
        }

        public DayTradeQuotaDistributionTraderEntrustSummaryInfo()
        {
        }
    }
}
