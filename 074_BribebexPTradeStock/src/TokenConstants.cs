// Stand-in: constants of tables that no file of the tree holds. Each value is an opaque token made
// from the member's own name (nothing guessed), so a comparison with a counter or config value
// never matches and the branch it guards stays inert, as with the hidden-string stand-ins.
namespace Bribebex.PTrade.Stock
{
    /// <summary>Stock-type codes of the code lookup (stand-in tokens).</summary>
    internal static class RoutedStockType
    {
        internal const string JJ = "{RoutedStockType:JJ}";
    }

    /// <summary>Shortcut keys of the stock order screen (stand-in tokens).</summary>
    internal static class HotKeys
    {
        internal const string EntrustClear = "{HotKeys:EntrustClear}";
    }
}
