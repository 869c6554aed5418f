namespace Bribebex.PBOXFAST.Login
{
    /// <summary>
    /// Settings of the program's start that the login's quote start reads.
    /// </summary>
    public static class SystemHelper
    {
        /// <summary>
        /// The quote adapter's settings (AdapterConfig), shipped beside the program under the name that the quote
        /// station page loads them by (QuoteStationConfigViewModel).
        /// </summary>
        public const string AdapterSettingPath = "Quote.xml";
    }
}
