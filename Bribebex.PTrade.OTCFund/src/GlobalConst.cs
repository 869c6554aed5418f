namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// Format of the integer dates (yyyyMMdd) that the OTC queries send and read.
    /// </summary>
    internal static class GlobalConst
    {
        public const string DATE_FORMAT = "yyyyMMdd";
    }
}
