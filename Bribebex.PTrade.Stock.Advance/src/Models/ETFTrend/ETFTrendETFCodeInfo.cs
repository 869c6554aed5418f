/*
 * Holds the fields that describe one ETF code as a data object. The first six properties (the
 * codes, the name, the two profit figures and a flag) read and write through the base class's
 * GetValue and SetValue, each keyed by a lambda that names the property itself. Every property
 * from ExchangeType down is a plain auto-property. Nothing in the class derives one value from
 * another.
 */
using QUABERIX.Common.Models;
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models.ETFTrend
{
    /// <summary>
    /// Assignments to the auto-properties bypass SetValue, so whatever the base class does on
    /// SetValue never happens for them.
    /// </summary>
    public class ETFTrendETFCodeInfo : BindableBase
    {
        public string StockCode
        {
            // NoInlining stops the JIT from folding this accessor into its callers; every
            // base-backed getter and setter carries it, so a new property of this kind should get
            // it too.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => StockCode);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        public string FundCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => FundCode);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => FundCode, value);
            }
        }

        public string CodeName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => CodeName);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CodeName, value);
            }
        }

        public double PremiumProfit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => PremiumProfit);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => PremiumProfit, value);
            }
        }

        public double DiscountProfit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => DiscountProfit);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => DiscountProfit, value);
            }
        }

        public char PdSecuFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue(() => PdSecuFlag);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => PdSecuFlag, value);
            }
        }

        /// <summary>
        /// Unset auto-properties keep the language defaults: null for the strings, 0 for the
        /// numbers and '\0' for the chars. A 0 price or balance may therefore mean the field was
        /// never filled.
        /// </summary>
        public string ExchangeType { get; set; }
        public char ETFCodeType { get; set; }
        public string CapitalCode { get; set; }
        public string SubscribeCode { get; set; }
        public string SubscriptionCode { get; set; }
        public int ReportUnit { get; set; }
        public double CashBalance { get; set; }
        public double MaxCashRatio { get; set; }
        public char Status { get; set; }
        public double RecordNum { get; set; }
        public int TradingDay { get; set; }
        public QuoteSnapshot Snapshot { get; set; }
        public double LastPrice { get; set; }
        public double ETFBuyPrice { get; set; }
        public double ETFSellPrice { get; set; }
        public double IOPV { get; set; }
        public double BuyIOPV { get; set; }
        public double SellIOPV { get; set; }
        public string Direction { get; set; }
        /// <summary>
        /// The buy, sell and spread values are stored separately, and nothing here recomputes a
        /// spread when its buy or sell changes, so callers must set all three together.
        /// </summary>
        public double PremiumBuy { get; set; }
        public double PremiumSell { get; set; }
        public double PremiumSpread { get; set; }
        public double DiscountBuy { get; set; }
        public double DiscountSell { get; set; }
        public double DiscountSpread { get; set; }
        public double CalculateCostBalance { get; set; }
        public double BuyCostBalance { get; set; }
        public double SellCostBalance { get; set; }
        public double BuyReplaceBalance { get; set; }
        public double SellReplaceBalance { get; set; }
    }
}
