namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the order and deal callbacks read, named after their fields.
    /// </summary>
    public static class CommConstants
    {
        public const string T2_AccountCode = "account_code";
        public const string T2_ArchivesNo = "archives_no";
        public const string T2_Archives_EntrustNo = "archives_entrust_no";
        public const string T2_AssetNo = "asset_no";
        public const string T2_BatchNo = "batch_no";
        public const string T2_BatchStockCode = "batch_stock_code";
        public const string T2_BusinessAmount = "business_amount";
        public const string T2_BusinessBalance = "business_balance";
        public const string T2_BusinessPrice = "business_price";
        public const string T2_CashGroupProp = "cash_group_prop";
        public const string T2_CoveredFlag = "covered_flag";
        public const string T2_CreateDate = "create_date";
        public const string T2_CreateTime = "create_time";
        public const string T2_EntrustAmount = "entrust_amount";
        public const string T2_EntrustBS = "entrust_bs";
        public const string T2_EntrustContent = "entrust_content";
        public const string T2_EntrustNo = "entrust_no";
        public const string T2_EntrustNoPrefix = "entrust_no_prefix";
        public const string T2_EntrustOC = "entrust_oc";
        public const string T2_EntrustPrice = "entrust_price";
        public const string T2_EntrustPriceOut = "entrust_price_out";
        public const string T2_EntrustProp = "entrust_prop";
        public const string T2_EntrustStatus = "entrust_status";
        public const string T2_EntrustTime = "entrust_time";
        public const string T2_EntrustType = "entrust_type";
        public const string T2_Error_Info = "error_info";
        public const string T2_Error_No = "error_no";
        public const string T2_ExchangeType = "exchange_type";
        public const string T2_FundAccount = "fund_account";
        public const string T2_FundId = "fund_id";
        public const string T2_FutureEntrustNo = "future_entrust_no";
        public const string T2_Future_StockCode = "future_stock_code";
        public const string T2_HedgeType = "hedge_type";
        public const string T2_InitDate = "init_date";
        public const string T2_MaxPriceLevels = "max_price_levels";
        public const string T2_PrefixEntrustNo = "prefix_entrust_no";
        public const string T2_PrefixWithdrawNo = "prefix_withdraw_no";
        public const string T2_QuoteNo = "quote_no";
        public const string T2_Reserved = "reserved";
        public const string T2_RiskeFlag = "riske_flag";
        public const string T2_RiskeLevel = "riske_level";
        public const string T2_RiskerWarn = "risker_warn";
        public const string T2_SchemeCode = "scheme_code";
        public const string T2_StockCode = "stock_code";
        public const string T2_StockCodeXML = "stock_code_xml";
        public const string T2_WithdrawAmount = "withdraw_amount";
        public const string T2_WithdrawNo = "withdraw_no";
        public const string T2_ZT_EntrustNo = "zt_entrust_no";
    }

    public static class StringConstants
    {
        /// <summary>
        /// Time of day as digits only, so it parses as an int: 93005 for 09:30:05.
        /// </summary>
        public const string TimeFormat = "HHmmss";
    }
}
