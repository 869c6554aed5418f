/*
 * Three bindable record types for stock disclosure figures, with no logic of their own. Each
 * property's getter and setter pass a lambda naming that same property to the inherited GetValue
 * and SetValue, so the values live in the base class rather than in fields declared here.
 * DisclosureData carries every figure as text. DisclosureBasicData carries a smaller set of
 * similarly named figures as double, plus Percent and NetProfitRatio. CapitalData is a single name
 * and value pair, and no type here converts between the string and double forms.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Every member is a string, so each holds whatever text the caller assigned; nothing here
    /// parses, rounds or checks it, and any numeric comparison needs a parse first.
    /// </summary>
    public class DisclosureData : BindableBase
    {
        /// <summary>
        /// The constructor sets nothing, so each property starts with whatever the base GetValue
        /// yields for a name that has never been set.
        /// </summary>
        public DisclosureData()
        {
        }

        public string StockCode
        {
            // The lambda reads StockCode itself, so the base can only use it to identify the
            // property; evaluating it inside GetValue would call this getter again and recurse
            // without end.
            get { return GetValue(() => StockCode); }
            // The getter and setter reach the same stored value only because both lambdas name the
            // same property, so a copied accessor that still names another property would read or
            // write the wrong value.
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// CurrentNaps and PreNaps, like the other Pre-prefixed pairs below, are independent
        /// values; no setter updates its partner or any Grow field.
        /// </summary>
        public string CurrentNaps
        {
            get { return GetValue(() => CurrentNaps); }
            set { SetValue(() => CurrentNaps, value); }
        }

        public string PreNaps
        {
            get { return GetValue(() => PreNaps); }
            set { SetValue(() => PreNaps, value); }
        }

        /// <summary>
        /// The Grow strings are stored as given and are not computed from the values beside them,
        /// so they can disagree with those values if a caller sets one and not the other.
        /// </summary>
        public string CurrentNapsGrow
        {
            get { return GetValue(() => CurrentNapsGrow); }
            set { SetValue(() => CurrentNapsGrow, value); }
        }

        public string PreNapsGrow
        {
            get { return GetValue(() => PreNapsGrow); }
            set { SetValue(() => PreNapsGrow, value); }
        }



        public string CashFlow
        {
            get { return GetValue(() => CashFlow); }
            set { SetValue(() => CashFlow, value); }
        }

        public string PreCashFlow
        {
            get { return GetValue(() => PreCashFlow); }
            set { SetValue(() => PreCashFlow, value); }
        }

        public string ROE
        {
            get { return GetValue(() => ROE); }
            set { SetValue(() => ROE, value); }
        }

        public string PreROE
        {
            get { return GetValue(() => PreROE); }
            set { SetValue(() => PreROE, value); }
        }

        public string OperatingRevenue
        {
            get { return GetValue(() => OperatingRevenue); }
            set { SetValue(() => OperatingRevenue, value); }
        }

        public string PreOperatingRevenue
        {
            get { return GetValue(() => PreOperatingRevenue); }
            set { SetValue(() => PreOperatingRevenue, value); }
        }

        public string OperatingRevenueGrow
        {
            get { return GetValue(() => OperatingRevenueGrow); }
            set { SetValue(() => OperatingRevenueGrow, value); }
        }

        public string PreOperatingRevenueGrow
        {
            get { return GetValue(() => PreOperatingRevenueGrow); }
            set { SetValue(() => PreOperatingRevenueGrow, value); }
        }

        public string NetProfit
        {
            get { return GetValue(() => NetProfit); }
            set { SetValue(() => NetProfit, value); }
        }

        public string PreNetProfit
        {
            get { return GetValue(() => PreNetProfit); }
            set { SetValue(() => PreNetProfit, value); }
        }

        public string NetProfitGrow
        { 
            get { return GetValue(() => NetProfitGrow); } 
            set { SetValue(() => NetProfitGrow, value); }
        }

        public string PreNetProfitGrow
        {
            get { return GetValue(() => PreNetProfitGrow); }
            set { SetValue(() => PreNetProfitGrow, value); }
        }

        /// <summary>
        /// OperatingRevenueGrowLast and NetProfitGrowLast are further separate strings alongside
        /// the Grow and PreGrow pairs, and nothing here relates them.
        /// </summary>
        public string OperatingRevenueGrowLast
        {
            get { return GetValue(() => OperatingRevenueGrowLast); }
            set { SetValue(() => OperatingRevenueGrowLast, value); }
        }

        public string NetProfitGrowLast
        {
            get { return GetValue(() => NetProfitGrowLast); }
            set { SetValue(() => NetProfitGrowLast, value); }
        }


        /// <summary>
        /// Summary is free text with no link to the figures above it.
        /// </summary>
        public string Summary
        {
            get { return GetValue(() => Summary); }
            set { SetValue(() => Summary, value); }
        }
    }

    /// <summary>
    /// Uses the same storage pattern as DisclosureData, but the figures are double, so the type
    /// parameter of each GetValue and SetValue call is inferred as double from its lambda.
    /// </summary>
    public class DisclosureBasicData : BindableBase
    {
        public DisclosureBasicData()
        {
        }

        /// <summary>
        /// No range is enforced, so whether half is held as 0.5 or as 50 is decided by the code
        /// that sets it.
        /// </summary>
        public double Percent
        {
            get { return GetValue(() => Percent); }
            set { SetValue(() => Percent, value); }
        }

        public double CurrentNaps
        {
            get { return GetValue(() => CurrentNaps); }
            set { SetValue(() => CurrentNaps, value); }
        }

        public double CurrentNapsGrow
        {
            get { return GetValue(() => CurrentNapsGrow); }
            set { SetValue(() => CurrentNapsGrow, value); }
        }

        public double CashFlow
        {
            get { return GetValue(() => CashFlow); }
            set { SetValue(() => CashFlow, value); }
        }

        public double ROE
        {
            get { return GetValue(() => ROE); }
            set { SetValue(() => ROE, value); }
        }

        public double OperatingRevenue
        {
            get { return GetValue(() => OperatingRevenue); }
            set { SetValue(() => OperatingRevenue, value); }
        }


        public double OperatingRevenueGrow
        {
            get { return GetValue(() => OperatingRevenueGrow); }
            set { SetValue(() => OperatingRevenueGrow, value); }
        }

        public double NetProfit
        {
            get { return GetValue(() => NetProfit); }
            set { SetValue(() => NetProfit, value); }
        }

        public double NetProfitGrow
        {
            get { return GetValue(() => NetProfitGrow); }
            set { SetValue(() => NetProfitGrow, value); }
        }

        /// <summary>
        /// NetProfitRatio is set on its own and is not derived here from NetProfit or
        /// OperatingRevenue.
        /// </summary>
        public double NetProfitRatio
        {
            get { return GetValue(() => NetProfitRatio); }
            set { SetValue(() => NetProfitRatio, value); }
        }
    }

    /// <summary>
    /// Both name and value are strings, so entries of any kind fit in one list without conversion.
    /// </summary>
    public class CapitalData : BindableBase
    {
        public CapitalData()
        {
        }

        public string CapitalName
        {
            get { return GetValue(() => CapitalName); }
            set { SetValue(() => CapitalName, value); }
        }

        public string CapitalValue
        {
            get { return GetValue(() => CapitalValue); }
            set { SetValue(() => CapitalValue, value); }
        }
    }
}
