/*
 * Holds one stock position as bindable properties stored through the inherited GetValue and
 * SetValue, with no fields or logic of its own. The stock is identified by a string, and each
 * amount, value and price is a nullable decimal that can be left null when not known. No property
 * is computed from another, so Unrealized is only whatever was last assigned.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class QuantizationTradePositionData : BindableBase
    {
        public QuantizationTradePositionData()
        {
        }
        public string Stock
        {
            get { return this.GetValue<string>(() => this.Stock); }
            set { this.SetValue(() => this.Stock, value); }
        }

        public Decimal? EnableAmount
        {
            get { return this.GetValue<Decimal?>(() => this.EnableAmount); }
            set { this.SetValue(() => this.EnableAmount, value); }
        }
        /// <summary>
        /// Kept apart from EnableAmount; this class does nothing to keep the two consistent with
        /// each other or with HoldAmount.
        /// </summary>
        public Decimal? SellEnableAmount
        {
            get { return this.GetValue<Decimal?>(() => this.SellEnableAmount); }
            set { this.SetValue(() => this.SellEnableAmount, value); }
        }
        public Decimal? HoldAmount
        {
            get { return this.GetValue<Decimal?>(() => this.HoldAmount); }
            set { this.SetValue(() => this.HoldAmount, value); }
        }
        public Decimal? StockValue
        {
            get { return this.GetValue<Decimal?>(() => this.StockValue); }
            set { this.SetValue(() => this.StockValue, value); }
        }
        public Decimal? StockPrice
        {
            get { return this.GetValue<Decimal?>(() => this.StockPrice); }
            set { this.SetValue(() => this.StockPrice, value); }
        }
        public Decimal? CostPrice
        {
            get { return this.GetValue<Decimal?>(() => this.CostPrice); }
            set { this.SetValue(() => this.CostPrice, value); }
        }
        public Decimal? Unrealized
        {
            get { return this.GetValue<Decimal?>(() => this.Unrealized); }
            set { this.SetValue(() => this.Unrealized, value); }
        }
    }
}
