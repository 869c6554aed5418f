/*
 * Bindable model for one price level in a quote display. It holds the stock code and name, an
 * Index, the price and amount, a price comparison value, a buy/sell marker, optional entrusted buy
 * and sell amounts, and a last-price flag. Every value goes through the BindableBase
 * GetValue/SetValue pair, and no setter passes a callback.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using System;
    using Bribebex.WPF.Core;

    public class QuoteLevelInfo : BindableBase
    {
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
        /// An int, so it can hold any value in the int range; this class places no limit on it.
        /// </summary>
        public int Index
        {
            get
            {
                return this.GetValue<int>(() => this.Index);
            }
            set
            {
                this.SetValue<int>(() => this.Index, value, (Action) null);
            }
        }

        /// <summary>
        /// Nullable, so a level can exist with no price; TickDataModel.Price, by contrast, is not
        /// nullable.
        /// </summary>
        public Decimal? Price
        {
            get
            {
                return this.GetValue<Decimal?>(() => this.Price);
            }
            set
            {
                this.SetValue<Decimal?>(() => this.Price, value, (Action) null);
            }
        }

        /// <summary>
        /// A long, while the entrusted amounts below are int?, so the quoted amount can exceed what
        /// those fields can hold.
        /// </summary>
        public long Amount
        {
            get
            {
                return this.GetValue<long>(() => this.Amount);
            }
            set
            {
                this.SetValue<long>(() => this.Amount, value, (Action) null);
            }
        }

        /// <summary>
        /// An int whose values are set by the caller; this class does not compute it from Price.
        /// </summary>
        public int PriceCompare
        {
            get
            {
                return this.GetValue<int>(() => this.PriceCompare);
            }
            set
            {
                this.SetValue<int>(() => this.PriceCompare, value, (Action) null);
            }
        }

        /// <summary>
        /// A single char; this class does not check which characters are used.
        /// </summary>
        public char EntrustBS
        {
            get
            {
                return this.GetValue<char>(() => this.EntrustBS);
            }
            set
            {
                this.SetValue<char>(() => this.EntrustBS, value, (Action) null);
            }
        }

        /// <summary>
        /// Nullable, so "no entrusted amount" can be told apart from zero.
        /// </summary>
        public int? EntrustSellAmount
        {
            get
            {
                return this.GetValue<int?>(() => this.EntrustSellAmount);
            }
            set
            {
                this.SetValue<int?>(() => this.EntrustSellAmount, value, (Action) null);
            }
        }

        public int? EntrustBuyAmount
        {
            get
            {
                return this.GetValue<int?>(() => this.EntrustBuyAmount);
            }
            set
            {
                this.SetValue<int?>(() => this.EntrustBuyAmount, value, (Action) null);
            }
        }

        /// <summary>
        /// A plain flag set from outside; nothing in this class derives it from Price.
        /// </summary>
        public bool IsLastPrice
        {
            get
            {
                return this.GetValue<bool>(() => this.IsLastPrice);
            }
            set
            {
                this.SetValue<bool>(() => this.IsLastPrice, value, (Action) null);
            }
        }

        public QuoteLevelInfo()
        {
        }
    }
}
