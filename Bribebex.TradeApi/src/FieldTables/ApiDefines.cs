namespace Bribebex.TradeApi
{
    /// <summary>
    /// Default values that the trade API reads records with.
    /// </summary>
    internal static class ApiDefines
    {
        /// <summary>Stock type of A shares, the one the other parts test as "0".</summary>
        public const string PSTR_STOCK_TYPE_AG = "0";
    }
}
