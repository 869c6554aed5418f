namespace QUABERIX.Common.Models
{
    /// <summary>
    /// Market identifier codes (MIC) that quote snapshots carry in Mic.
    /// </summary>
    public static class DataTableName
    {
        public const string XSHG = "XSHG";
        public const string XSHE = "XSHE";
        public const string NASD = "NASD";
    }
}
