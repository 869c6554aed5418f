// Inert tokens (named in the README): compare-only constants of tables that no file of the tree
// holds. Each value is an opaque token made from the member's own name (nothing guessed), so a
// comparison with a counter, quote or shortcut value never matches and the branch stays inert.
namespace Bribebex.PTrade.Stock
{
    /// <summary>Stock-type codes of the code lookup (inert tokens).</summary>
    internal static class RoutedStockType
    {
        internal const string JJ = "{RoutedStockType:JJ}";
    }

    /// <summary>Shortcut keys of the stock order screen (inert tokens).</summary>
    internal static class HotKeys
    {
        internal const string EntrustClear = "{HotKeys:EntrustClear}";
    }
}

namespace Bribebex.PTrade.Stock
{
    /// <summary>Market-code suffix of the HK futures quotes (inert token).</summary>
    internal static class MarketCode
    {
        internal const string HKFuture = "{MarketCode:HKFuture}";
    }

    /// <summary>Shortcut keys of the exercise screen (inert tokens).</summary>
    internal static class ShKeys
    {
        internal const string EXPORT = "{ShKeys:EXPORT}";
    }

    /// <summary>Stock-type and exchange-type arguments of the ETF order panel's minimum-step
    /// lookup in the trade parameters (inert tokens: no row matches them).</summary>
    internal static partial class SettingKeys
    {
        internal const string CONFIG_OTHER_FIELD_VALUE = "{SettingKeys:CONFIG_OTHER_FIELD_VALUE}";
    }

    internal static class FunctionKeys
    {
        internal const string FIELD_VALUE_MIN_TRADE_AMOUNT = "{FunctionKeys:FIELD_VALUE_MIN_TRADE_AMOUNT}";
    }

    /// <summary>Settle-type filters of the bond order panels (matched against the keys of the
    /// settle types in the system settings) and the bond trade type looked for in the code
    /// lookup's trade types (inert tokens).</summary>
    internal static class PArgus
    {
        internal const string BondSettleTypes = "{PArgus:BondSettleTypes}";
        internal const string BondBoundSettleTypes = "{PArgus:BondBoundSettleTypes}";
        internal const string BondTrade = "{PArgus:BondTrade}";
    }
}

namespace Bribebex.PTrade.Stock
{
    /// <summary>Purchased-function id that the consult-trade screen looks for in the licence's
    /// purchased list (inert token; the licence stand-in lists none).</summary>
    internal static class FunNanos
    {
        internal const string Ptrade_Stock_ConsultTrade = "{FunNanos:Ptrade_Stock_ConsultTrade}";
    }
}
