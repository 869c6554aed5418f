namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// User-config names of the cached AGW account that the login sends when scrambling is on.
    /// </summary>
    internal static class ConstData
    {
        public static class TradeGroupConfig
        {
            public const string STR_CACHED_AGW_ACCOUNT = "TradeGroup/CachedAGWAccount";
            public const string STR_AGW_ID = "AGWId";
            public const string STR_ENCRYCONFIG_ITEM_GROUP_AGW_PASS = "AGWPassword";
        }
    }
}
