namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Exchange types whose orders and deals are kept apart (the Hong Kong connect markets), the
    /// same split that the order and deal queries make.
    /// </summary>
    internal static class AssetEnum
    {
        public const string EXCHANGE_TYPE_TH = "2";
        public const string EXCHANGE_TYPE_YS = "3";
    }
}
