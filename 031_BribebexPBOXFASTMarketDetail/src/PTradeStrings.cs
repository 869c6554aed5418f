// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
namespace Bribebex.PTrade
{
    /// <summary>
    /// Category key of the market-detail quote board's default column layout.
    /// </summary>
    internal static class PTradeStrings
    {
        internal const string MarketDetailCategoryQuote = "MarketDetailCategoryQuote";
    }
}
