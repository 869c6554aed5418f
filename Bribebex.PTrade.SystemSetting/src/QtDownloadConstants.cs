namespace Bribebex.PTrade.SystemSetting
{
    /// <summary>
    /// Names of the download settings. The three file names are those that 028 QtDownloadService
    /// reads back from the same folder; KLineTypes and SHFE are keys into the program's own
    /// settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    public static class QtDownloadConstants
    {
        public const string Varieties = @"{0}/CheckedMarkets.json";

        public const string UserDefinedCodes = @"{0}/UserDefineCodes.json";

        public const string KlineTypes = @"{0}/CheckedKlineTypes.json";

        public const string KLineTypes = "{0}/KLineTypes";

        public const string SHFE = "SHFE";
    }
}
