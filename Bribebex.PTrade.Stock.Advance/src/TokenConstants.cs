// Inert tokens (named in the README): compare-only constants that no file of the tree gives a
// value for. Each value is an opaque token made from the member's own name, so a comparison with
// a counter or configuration value never matches and the branch stays inert.
namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>Stock-type codes of the market-code lookup (inert tokens).</summary>
    internal static class StockType
    {
        internal const string 可转债 = "{StockType:可转债}";
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Entrust property that the multi-account secuprt order sends with its seat (inert token).</summary>
    internal static partial class TradeConst
    {
        internal const string PROP_ENTRUST_PROP = "{TradeConst:PROP_ENTRUST_PROP}";
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Entrust properties that the multi-account special-order query keeps (inert tokens).</summary>
    internal static class EnEntrustProp
    {
        internal const string IPO = "{EnEntrustProp:IPO}";
        internal const string AllotConfirm = "{EnEntrustProp:AllotConfirm}";
        internal const string DingGouCancel = "{EnEntrustProp:DingGouCancel}";
        internal const string PlacingShares = "{EnEntrustProp:PlacingShares}";
        internal const string RightExer = "{EnEntrustProp:RightExer}";
        internal const string DingGouEntrust = "{EnEntrustProp:DingGouEntrust}";
    }
}

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>Stock-type arguments of the handicap sweep's split lookup (inert tokens: no trade-parameter row
    /// matches them).</summary>
    internal static class EntrustRange
    {
        internal const string SH = "{EntrustRange:SH}";
        internal const string SZ = "{EntrustRange:SZ}";
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Real type of the deal returns that the handicap sweep follows (its implicit value, as a char
    /// '\0', matches no real type the counter sends).</summary>
    internal enum RealType
    {
        Added
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Exchange types that the major-shareholder screen's query tabs hide (inert tokens: no row is hidden).</summary>
    internal static class DicMarketCode
    {
        internal const string BSC = "{DicMarketCode:BSC}";
        internal const string DQ = "{DicMarketCode:DQ}";
    }

    /// <summary>Stock type of the major-shareholder screen's lot-step lookup (inert token: only the
    /// trade parameters' default rows match it).</summary>
    internal static class DicStockType
    {
        internal const string AStock = "{DicStockType:AStock}";
    }
}
