namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Exchange types whose orders and deals are kept apart (the Hong Kong connect markets, "G" and
    /// "H" as the rest of the part splits them).
    /// </summary>
    internal static class AssetEnum
    {
        public const string EXCHANGE_TYPE_TH = "G";
        public const string EXCHANGE_TYPE_YS = "H";
    }
}
