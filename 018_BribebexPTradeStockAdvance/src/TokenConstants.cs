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
