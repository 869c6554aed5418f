namespace Bribebex.PTrade.Core
{
    /// <summary>Market names a quick-sell parameter carries (read by name).</summary>
    public enum MarketType
    {
        SH,
        SZ,
        Market_SH,
        Market_SZ,
    }
}
