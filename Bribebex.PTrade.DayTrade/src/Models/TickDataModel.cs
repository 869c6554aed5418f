/*
 * Bindable model for one tick: a time, a price, an amount and two int comparison values. Each
 * value is stored through the BindableBase GetValue/SetValue pair, and no setter passes a
 * callback.
 */
namespace Bribebex.PTrade.DayTrade.Models
{
    using System;
    using Bribebex.WPF.Core;

    public class TickDataModel : BindableBase
    {
        /// <summary>
        /// Kept as a string, so ordering ticks by this value is text ordering, not time ordering.
        /// </summary>
        public string Time
        {
            get
            {
                return this.GetValue<string>(() => this.Time);
            }
            set
            {
                this.SetValue<string>(() => this.Time, value, (Action) null);
            }
        }

        /// <summary>
        /// Not nullable, unlike QuoteLevelInfo.Price, so every tick has a price.
        /// </summary>
        public Decimal Price
        {
            get
            {
                return this.GetValue<Decimal>(() => this.Price);
            }
            set
            {
                this.SetValue<Decimal>(() => this.Price, value, (Action) null);
            }
        }

        public int Amount
        {
            get
            {
                return this.GetValue<int>(() => this.Amount);
            }
            set
            {
                this.SetValue<int>(() => this.Amount, value, (Action) null);
            }
        }

        /// <summary>
        /// Both comparison values are supplied by the caller; this class computes neither from
        /// Price.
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

        public int CloseCompare
        {
            get
            {
                return this.GetValue<int>(() => this.CloseCompare);
            }
            set
            {
                this.SetValue<int>(() => this.CloseCompare, value, (Action) null);
            }
        }

        public TickDataModel()
        {
        }
    }
}
