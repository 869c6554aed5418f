namespace QUABERIX.Component.Information
{
    /// <summary>
    /// 市场资讯的栏目编码，按栏目向资讯接口取新闻列表（GetMarketNewsList）。
    /// </summary>
    internal static class ConstValue
    {
        public const string Base_SGMarketCategoryCode = "SGMarket";
        public const string Base_GGMarketCategoryCode = "GGMarket";
        public const string Base_XSSFCategoryCode = "XSSF";
        public const string Base_OnShoreRMBCategoryCode = "OnShoreRMB";
        public const string Base_RMBFXCategoryCodeEX = "RMBFX";
        public const string Base_Bond = "Bond";
        public const string Base_Future = "Future";
        public const string Base_Global = "Global";
        public const string Base_GlobalFuture = "GlobalFuture";
        public const string Base_FXFutureEX = "FXFuture";
        public const string Base_OffShoreRMB = "OffShoreRMB";
        public const string Base_FXNews = "FXNews";
        public const string Base_CentralBankEX = "CentralBank";
        public const string Base_MacroEX = "Macro";
    }
}
