namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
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
