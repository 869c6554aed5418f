namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the hidden string table read by the ETF auto-arbitrage screen: nothing is
    /// decoded; qrkIsRDIS gives an opaque token made from its argument, the same one each time.
    /// </summary>
    internal static class RDIS
    {
        internal static string qrkIsRDIS(string key)
        {
            return "[RDIS:" + key + "]";
        }
    }
}
