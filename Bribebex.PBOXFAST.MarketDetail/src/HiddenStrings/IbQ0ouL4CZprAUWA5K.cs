namespace Bribebex.PBOXFAST.MarketDetail
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; swu6KjibSf gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class IbQ0ouL4CZprAUWA5K
    {
        internal static class BWNe9yjpV4mZ8nh2C9
        {
            public static string swu6KjibSf(int key)
            {
                return "{IbQ0ouL4CZprAUWA5K:" + key + "}";
            }
        }
    }
}
