namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Market-code prefixes that 018's special grid screen tests a quote's market code against to pick
    /// the stock class, and the HK futures exchange type of 074's HK price query (compare-only tokens:
    /// no file gives the codes, so nothing matches).
    /// </summary>
    public static class MarketExchangeType
    {
        public const string ShangHai = "{MarketExchangeType:ShangHai}";
        public const string ShangHai_B = "{MarketExchangeType:ShangHai_B}";
        public const string ShenZhen = "{MarketExchangeType:ShenZhen}";
        public const string ShenZhen_B = "{MarketExchangeType:ShenZhen_B}";
        public const string HKFuture = "{MarketExchangeType:HKFuture}";
    }
}
