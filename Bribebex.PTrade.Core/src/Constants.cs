namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
        /// <summary>The "yes" of a system-config flag (as the shell compares FZ_AI, FZ_XC).</summary>
        public const string SYS_YES = "YES";

        /// <summary>HK exchange types that 018's HK deal tab keeps: Hongkong is the trade API's HK code; HKOption a compare-only token (no file gives its code).</summary>
        public static class ExchangeType
        {
            public const string Hongkong = Bribebex.TradeApi.ExchangeType.HKEx;
            public const string HKOption = "{ExchangeType:HKOption}";
        }

        /// <summary>Process status and withdraw-message type that 018's new ETF trend compares (compare-only tokens made
        /// from their names: no file gives the values).</summary>
        public const string PROCESS = "PROCESS";
        public const string WITHDRAW_TYPE = "WITHDRAW_TYPE";

        /// <summary>The separator of 018's fast-trade batch order strings (the '|' its batch reply is split by).</summary>
        public const string CurrencyTradeCnDivide = "|";

        /// <summary>The market order properties whose price the fast-trade panel replaces by the default price, and
        /// whose price check it skips (the "QRSTUV" of MultiEntrustPanel's same rules).</summary>
        public const string EntrustPropListPerBlock = "QRSTUV";

        /// <summary>Those of them that a registration account sends with its price on the Shanghai exchange (the "QRSU"
        /// of MultiEntrustPanel's same rules).</summary>
        public const string EntrustPropListPerISCM = "QRSU";

        /// <summary>The market that 033's urgent-trade panel sets as its exchange type (a token: no file gives its code).</summary>
        public const string ChinaMarket = "{Constants:ChinaMarket}";

        // The day's order queries 019's simple basket shows (InitPlugins): the exports of 074's stock,
        // 033's margin and 023's option order queries.
        public const string QueryStockEntrust = Bribebex.PBOXFAST.Infrastructure.Constant.PLUGIN_QUERY_STOCK_ENTRUST;
        public const string QueryCreditEntrust = "QueryMarginEntrustViewModel";
        public const string QueryOptiEntrust = "QueryOptionEntrustViewModel";

        // 025's ZALBELIX and KSAI screens: the quant server's table, template and column names and
        // the exchange, market and MIC codes they send or compare, which no file gives, are opaque
        // tokens made from their names (the quant server's stand-in answers as it is asked; no
        // position row or quote market matches them), and so are their message-box captions. The
        // stock pool's code suffixes are the MICs its own refresh parses ("XSHE", "XSHG").
        public const string MSG_BOX_ERR_TITLE = "{Constants:MSG_BOX_ERR_TITLE}";
        public const string MSG_BOX_INFO_TITLE = "{Constants:MSG_BOX_INFO_TITLE}";
        public const string KSAITRADE_TDGG_ALL_TABLENAME = "{Constants:KSAITRADE_TDGG_ALL_TABLENAME}";
        public const string KSAITRADE_TDGG_STOCK_POOL_TABLENAME = "{Constants:KSAITRADE_TDGG_STOCK_POOL_TABLENAME}";
        public const string KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO = "{Constants:KSAITRADE_TDGG_GLOBAL_SAVE_TEMPLATE_NO}";
        public const string KSAITRADE_TEMPLATE_NO = "{Constants:KSAITRADE_TEMPLATE_NO}";
        public const string KSAITRADE_STOCK_COLUMN_NAME = "{Constants:KSAITRADE_STOCK_COLUMN_NAME}";
        public const string MIC_SZ = "{Constants:MIC_SZ}";
        public const string MIC_SH = "{Constants:MIC_SH}";
        public const string MIC_SZ_TRADE = "XSHE";
        public const string MIC_SH_TRADE = "XSHG";
        public const string MARK_HGTGG = "{Constants:MARK_HGTGG}";
        public const string MARK_XY = "{Constants:MARK_XY}";
        public const string MARK_SZGG = "{Constants:MARK_SZGG}";
        public const string StandardKsExchType = "{Constants:StandardKsExchType}";
        public const string CreditKsExchType = "{Constants:CreditKsExchType}";
        public const string H_SEHK_MIC_CODE = "{Constants:H_SEHK_MIC_CODE}";
    }
}
