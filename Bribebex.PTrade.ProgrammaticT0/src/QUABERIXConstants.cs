namespace Bribebex.PTrade.ProgrammaticT0
{
    /// <summary>
    /// Keys of the T+0 push topics in the settings and field names of the pushed strategy records.
    /// </summary>
    internal static class QUABERIXConstants
    {
        public const string SCHEMEENTRUSTSETTINGFILENAME = "SchemeEntrustTopic";
        public const string SCHEMEDEALSETTINGFILENAME = "SchemeDealTopic";
        public const string SCHEMESTATUSSETTINGFILENAME = "SchemeStatusTopic";
        public const string SCHEMEDETAILSETTINGFILENAME = "SchemeDetailTopic";
        public const string SCHEMEFUNDSETTINGFILENAME = "SchemeFundTopic";
        public const string SCHEMEHOLDSETTINGFILENAME = "SchemeHoldTopic";
        public const string SCHEMETRADEDAYINCOMESETTINGFILENAME = "SchemeTradeDayIncomeTopic";

        public const string FUNDID = "fund_account";
        public const string INITDATE = "init_date";
        public const string SCHEMENO = "scheme_no";
        public const string SCHEMESTATUS = "scheme_status";
        public const string SCHEMEDETAILNO = "scheme_detail_no";
        public const string SCHEMEDETAILSTATUS = "scheme_detail_status";
        public const string STRATEGYNO = "strategy_no";
        public const string JINRIFY = "jinrify";
        public const string JINRISY = "jinrisy";
        public const string LEIJIMAICHU = "leijimaichu";
        public const string LEIJIMAIRU = "leijimairu";
        public const string LEIJISHOUYI = "leijishouyi";
        public const string MAICHUZJE = "maichuzje";
        public const string MAIRUZJE = "mairuzje";
        public const string CHIPANRU = "chipanru";
        public const string CHIPANSL = "chipansl";
    }
}
