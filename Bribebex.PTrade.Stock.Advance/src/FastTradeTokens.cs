// Inert tokens (named in the README) of 018's fast-trade panel and grab-trade screen: values that no file of the tree
// gives. Each is an opaque token made from the member's own name, so a comparison never matches; settings keys are
// own-name keys (a key no settings file holds reads its default).
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Security types that the fast-trade panel compares (tokens: no ETF or institution type matches).</summary>
    internal static class ConstList
    {
        internal static class SecurityType
        {
            internal const string 促进机构 = "{ConstList.SecurityType:促进机构}";
            internal const string 封闭式基金_ETF = "{ConstList.SecurityType:封闭式基金_ETF}";
            internal const string 开放式基金_ETF = "{ConstList.SecurityType:开放式基金_ETF}";
        }
    }

    /// <summary>The currency-trade codes and fund properties of the fast-trade panel's buyable-amount query (tokens).</summary>
    internal static class CurrencyTrade
    {
        internal const string FundPropCash = "{CurrencyTrade:FundPropCash}";
        internal const string FundPropMoneyFund = "{CurrencyTrade:FundPropMoneyFund}";
        internal const string USDStockCode = "{CurrencyTrade:USDStockCode}";
        internal const string HKDStockCode = "{CurrencyTrade:HKDStockCode}";
    }

    /// <summary>Settings keys of the fast-trade panel's default price and amount (own-name keys).</summary>
    internal static class SystemFeature
    {
        internal const string BuyFixedPriceHandicap = "BuyFixedPriceHandicap";
        internal const string SellFixedPriceHandicap = "SellFixedPriceHandicap";
        internal const string TriBuyAmountUseMax = "TriBuyAmountUseMax";
        internal const string SmartBuyAmountPreAutoFiteCash = "SmartBuyAmountPreAutoFiteCash";
        internal const string BuyAmountAdvanced = "BuyAmountAdvanced";
        internal const string SellAmountAdvanced = "SellAmountAdvanced";
    }
}
