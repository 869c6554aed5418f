namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// Captions of the OTC fund screens.
    /// </summary>
    internal static class OTCResource
    {
        public const string QueryOTCProdCodeViewModelTitle = "产品代码";
    }
}
