/*
 * Holds identifiers, quantities and prices for one instrument within a spread strategy, as a
 * view-model object. No backing fields are declared; every property reads and writes through the
 * base class's GetValue and SetValue, passing a lambda that names the property itself. Clone
 * builds a new instance and copies each property across through the same public setters, so
 * callers get a separate object they can edit without touching the source.
 */
using System;
using System.Runtime.CompilerServices;
using TORREBEX.WPF.Core;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// Implementing ICloneable means callers receive the copy typed as object and must cast it back
    /// to FutureSpreadItemDetail before using its properties.
    /// </summary>
    public class FutureSpreadItemDetail : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Every property follows this pattern: an expression lambda, not a string literal,
        /// identifies the property to the base class, so a rename done through refactoring updates
        /// the getter and setter together.
        /// </summary>
        public int StrategyId
        {
            // NoInlining keeps each accessor as its own call when the JIT compiles the caller,
            // instead of being folded into it.
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<int>(() => this.StrategyId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<int>(() => this.StrategyId, value); }
        }

        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<string>(() => this.StockCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<string>(() => this.StockCode, value); }
        }

        public string StockName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<string>(() => this.StockName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<string>(() => this.StockName, value); }
        }

        public string MarketNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<string>(() => this.MarketNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<string>(() => this.MarketNo, value); }
        }

        public int Multiple
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<int>(() => this.Multiple); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<int>(() => this.Multiple, value); }
        }

        public string Leg
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<string>(() => this.Leg); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<string>(() => this.Leg, value); }
        }

        /// <summary>
        /// Quantities here (Number, FirstBuyNumber, FirstSellNumber) are double while every price
        /// is Decimal, so any arithmetic mixing the two needs an explicit conversion in C#.
        /// </summary>
        public double Number
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<double>(() => this.Number); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<double>(() => this.Number, value); }
        }

        public string TypeDefId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<string>(() => this.TypeDefId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<string>(() => this.TypeDefId, value); }
        }

        /// <summary>
        /// None of the setters validates its value, so a zero or negative price is stored exactly
        /// as given.
        /// </summary>
        public Decimal FirstBuyPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.FirstBuyPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.FirstBuyPrice, value); }
        }

        public double FirstBuyNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<double>(() => this.FirstBuyNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<double>(() => this.FirstBuyNumber, value); }
        }

        public Decimal FirstSellPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.FirstSellPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.FirstSellPrice, value); }
        }

        public double FirstSellNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<double>(() => this.FirstSellNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<double>(() => this.FirstSellNumber, value); }
        }

        public Decimal UpPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.UpPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.UpPrice, value); }
        }

        public Decimal DownPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.DownPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.DownPrice, value); }
        }

        public Decimal LatestPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.LatestPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.LatestPrice, value); }
        }

        public Decimal PreClosePrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.PreClosePrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.PreClosePrice, value); }
        }

        public Decimal OpenPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.OpenPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.OpenPrice, value); }
        }

        public Decimal SettlementPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.SettlementPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.SettlementPrice, value); }
        }

        public Decimal AvgPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<Decimal>(() => this.AvgPrice); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<Decimal>(() => this.AvgPrice, value); }
        }

        /// <summary>
        /// ExpireDate is an int rather than a DateTime, so any comparison or formatting of it
        /// happens in callers on the raw number.
        /// </summary>
        public int ExpireDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
             get { return this.GetValue<int>(() => this.ExpireDate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
             set { this.SetValue<int>(() => this.ExpireDate, value); }
        }

        /// <summary>
        /// Makes a member-by-member copy. Every property is either a value type or a string, so
        /// through these properties the result shares no mutable state with the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // The copy starts from the parameterless constructor, so whatever ViewModelBase sets
            // up on construction applies to the clone before any values are copied in.
            FutureSpreadItemDetail clone = new FutureSpreadItemDetail();
            // Values go through the public setters, so the clone records each one the same way an
            // ordinary assignment would. Strings are shared by reference; because .NET strings are
            // immutable, setting StockCode on one object later replaces its reference without
            // changing the other's.
            clone.StrategyId = this.StrategyId;
            clone.StockCode = this.StockCode;
            clone.StockName = this.StockName;
            clone.MarketNo = this.MarketNo;
            clone.Multiple = this.Multiple;
            clone.Leg = this.Leg;
            clone.Number = this.Number;
            clone.TypeDefId = this.TypeDefId;
            clone.FirstBuyPrice = this.FirstBuyPrice;
            clone.FirstBuyNumber = this.FirstBuyNumber;
            clone.FirstSellPrice = this.FirstSellPrice;
            clone.FirstSellNumber = this.FirstSellNumber;
            clone.UpPrice = this.UpPrice;
            clone.DownPrice = this.DownPrice;
            clone.LatestPrice = this.LatestPrice;
            clone.PreClosePrice = this.PreClosePrice;
            clone.OpenPrice = this.OpenPrice;
            clone.SettlementPrice = this.SettlementPrice;
            clone.AvgPrice = this.AvgPrice;
            // ExpireDate is the last of the twenty properties the class declares. A property added
            // to the class keeps its default value in the clone unless a matching line is added
            // here.
            clone.ExpireDate = this.ExpireDate;
            return clone;
        }
    }
}
