namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    public static class ReqNo
    {
        public const string NOTICE_SCHEME_STATUS = "ReqNo/NOTICE_SCHEME_STATUS";
        public const string NOTICE_H5STRATEGY_STATUS = "ReqNo/NOTICE_H5STRATEGY_STATUS";
        public const string NOTICE_SCHEME_INFO = "ReqNo/NOTICE_SCHEME_INFO";
        public const string NOTICE_SCHEME_INS_STATUS = "ReqNo/NOTICE_SCHEME_INS_STATUS";
        public const string QUERY_ALGO_INFO_PUSH = "ReqNo/QUERY_ALGO_INFO_PUSH";
        public const string QUERY_H5STRATEGY_INFO_PUSH = "ReqNo/QUERY_H5STRATEGY_INFO_PUSH";
        public const string QUERY_RESEARCH_INFO_PUSH = "ReqNo/QUERY_RESEARCH_INFO_PUSH";
        public const string QUERY_SCHEMESTOCK_INFO_PUSH = "ReqNo/QUERY_SCHEMESTOCK_INFO_PUSH";
        public const string QUERY_ORGMODEL_INFO_PUSH = "ReqNo/QUERY_ORGMODEL_INFO_PUSH";
        public const string QUERY_ORGMODELSTOCK_INFO_PUSH = "ReqNo/QUERY_ORGMODELSTOCK_INFO_PUSH";
        public const string QUERY_ALGO_FUND_DEAL_INFO_PUSH = "ReqNo/QUERY_ALGO_FUND_DEAL_INFO_PUSH";
    }

    /// <summary>
    /// Keys into the program's own settings: the topics of the algo data center's pushes (server.registry's CommTopic).
    /// </summary>
    public static class CommTopic
    {
        public const string ALGO_PROJECT_MODIFY_NEW = "CommTopic/ALGO_PROJECT_MODIFY_NEW";
        public const string ALGO_STRATEGY_MODIFY_NEW = "CommTopic/ALGO_STRATEGY_MODIFY_NEW";
        public const string ALGO_DETAIL_MODIFY_NEW = "CommTopic/ALGO_DETAIL_MODIFY_NEW";
        public const string ALGO_INS_MODIFY_NEW = "CommTopic/ALGO_INS_MODIFY_NEW";
        public const string ALGO_ENTRUST_MODIFY_NEW = "CommTopic/ALGO_ENTRUST_MODIFY_NEW";
        public const string ALGO_ENTRUST_COMMOND_MODIFY_NEW = "CommTopic/ALGO_ENTRUST_COMMOND_MODIFY_NEW";
        public const string ALGO_DEAL_MODIFY_NEW = "CommTopic/ALGO_DEAL_MODIFY_NEW";
        public const string ALGO_DEAL_COMMOND_MODIFY_NEW = "CommTopic/ALGO_DEAL_COMMOND_MODIFY_NEW";
        public const string ALGO_EXTRA1_MODIFY_NEW = "CommTopic/ALGO_EXTRA1_MODIFY_NEW";
        public const string ALGO_EXTRA2_MODIFY_NEW = "CommTopic/ALGO_EXTRA2_MODIFY_NEW";
    }

    /// <summary>
    /// System-config items of the algo settings, under the keys that AlgoDataCenter.InitAlgoConfigInfo reads the same settings by.
    /// </summary>
    public static class ConfigKey
    {
        public const string Algo_StrategyList = "0830AdCustAttr";
        public const string Algo_StrategyProviderId = "01";
        public const string Algo_IsSingleton = "02";
        public const string Algo_IsAutoDrop = "03";
        public const string Algo_EnableRecoverAndPause = "2869051";
        public const string Algo_EnableStockType = "2883727";
        public const string IsAlgoIntegration = "2870405";
        public const string AlgoIntegrationURL = "2870406";
        public const string Algo_AdviceStockEntrustAmount = "2881678";
        public const string Algo_IsExcludeST = "2881679";
        public const string Algo_WhiteListMode = "2881797";
        public const string Algo_AuthBalancePercent = "3129164";
    }

    /// <summary>
    /// Fields of the algo pushes, under the names that AlgoDataCenter's own parsers of the same messages read them by.
    /// </summary>
    public static class Field
    {
        public const string FIELD_SCHEME_CODE = "scheme_code";
        public const string FIELD_SCHEME_INS_CODE = "scheme_ins_code";
        public const string FIELD_REPORT_CODE = "report_code";
        public const string FIELD_MARKET_NO = "market_no";
        public const string FIELD_STOCK_CODE = Bribebex.PBOXFAST.Infrastructure.Constant.FIELD_STOCK_CODE;
        public const string FIELD_ENTRUST_NO = Bribebex.PBOXFAST.Infrastructure.Constant.FIELD_ENTRUST_NO;
    }

    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    public static class EC
    {
        public const string SIGNALFlOAT = "EC/SIGNALFlOAT";
    }

    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    public static class AK
    {
        public const string GROUP = "AK/GROUP";
    }
}
