namespace SELLAFEN.ETFArbitrage
{
    /// <summary>
    /// Market codes read by number. Their content is not in this program: each number gives an
    /// opaque token made from it, the same one each time.
    /// </summary>
    internal static class MarketCodeResolver
    {
        public static string GetMarketCode(int index)
        {
            return "MKT#" + index;
        }
    }
}
