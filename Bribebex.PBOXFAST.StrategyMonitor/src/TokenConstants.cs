// Inert tokens (named in the README): compare-only constants that no file of the tree gives a
// value for. Each value is an opaque token made from the member's own name (nothing guessed), so a
// comparison with a quote value never matches and the branch stays inert.
namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    /// <summary>Quote market codes that the monitor import accepts (inert tokens).</summary>
    internal static class MarketCode
    {
        internal const string SH1 = "{MarketCode:SH1}";
        internal const string SH10 = "{MarketCode:SH10}";
        internal const string SH12 = "{MarketCode:SH12}";
        internal const string SH20 = "{MarketCode:SH20}";
        internal const string SZ10 = "{MarketCode:SZ10}";
        internal const string CF = "{MarketCode:CF}";
    }

    /// <summary>
    /// Default field values of the monitor's orders.
    /// </summary>
    internal static class Default
    {
        /// <summary>An empty entrust property: the order takes the counter's default.</summary>
        internal const string NULL_STRING = "";
    }
}
