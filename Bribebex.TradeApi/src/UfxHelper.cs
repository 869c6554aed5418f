namespace Bribebex.TradeApi
{
    /// <summary>
    /// The separator between an entrust number and its exchange type, as OptionPTradeApi's
    /// FormatEntrustNo writes it and TrimEntrustNoSuffix splits it ('&').
    /// </summary>
    internal static class UfxHelper
    {
        public const string UfxDefaultBatchNoSeparator = "&";
    }
}
