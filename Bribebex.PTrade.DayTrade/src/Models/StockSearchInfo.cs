/*
 * Bindable model for one stock search result. It holds the stock code and name, an exchange type,
 * a QUABERIX QuoteCode object, an Acronymy string and an int HodiernalQuota. Every value is stored
 * through the BindableBase GetValue/SetValue pair, and no setter passes a callback. The setters
 * are public, so whatever builds the search list fills in each field directly.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using System;
    using Bribebex.WPF.Core;

    public class StockSearchInfo : BindableBase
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
        /// Kept as a string, not as an enum, so this class does not check its value.
        /// </summary>
        public string ExchangeType
        {
            get
            {
                return this.GetValue<string>(() => this.ExchangeType);
            }
            set
            {
                this.SetValue<string>(() => this.ExchangeType, value, (Action) null);
            }
        }

        /// <summary>
        /// Stored beside StockCode and ExchangeType; nothing here keeps it consistent with them.
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode QuoteCode
        {
            get
            {
                return this.GetValue<QUABERIX.Common.Models.QuoteCode>(() => this.QuoteCode);
            }
            set
            {
                this.SetValue<QUABERIX.Common.Models.QuoteCode>(() => this.QuoteCode, value, (Action) null);
            }
        }

        /// <summary>
        /// A separate string from StockName, so each can be searched or shown on its own.
        /// </summary>
        public string Acronymy
        {
            get
            {
                return this.GetValue<string>(() => this.Acronymy);
            }
            set
            {
                this.SetValue<string>(() => this.Acronymy, value, (Action) null);
            }
        }

        /// <summary>
        /// An int with no range check here, so negative values can be stored.
        /// </summary>
        public int HodiernalQuota
        {
            get
            {
                return this.GetValue<int>(() => this.HodiernalQuota);
            }
            set
            {
                this.SetValue<int>(() => this.HodiernalQuota, value, (Action) null);
            }
        }

        public StockSearchInfo()
        {
        }
    }
}
