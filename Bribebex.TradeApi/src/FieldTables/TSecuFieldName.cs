namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.AccountQuery.cs names through TSecuFieldName, spelled from the constant names.
    /// </summary>
    internal static class TSecuFieldName
    {
        public const string ASSET_PROP = "asset_prop";
        public const string BEGIN_EXCH_DATE = "begin_exch_date";
        public const string CLIENT_ID = "client_id";
        public const string COMPANY_NAME = "company_name";
        public const string CONTENT_TYPE = "content_type";
        public const string ERRORWARN = "errorwarn";
        public const string EXCHANGE_TYPE = "exchange_type";
        public const string FINANCE_TYPE = "finance_type";
        public const string FORCEWARN = "forcewarn";
        public const string FUND_ACCOUNT = "fund_account";
        public const string FUND_COMPANY_CODE = "fund_company_code";
        public const string HOLDER_NAME = "holder_name";
        public const string HOLDER_STATUS = "holder_status";
        public const string ID_NO = "id_no";
        public const string INIT_DATE = "init_date";
        public const string MAIN_FLAG = "main_flag";
        public const string POSITION_STR = "position_str";
        public const string QUERY_REQUEST_NUM = "query_request_num";
        public const string SEAT_NO = "seat_no";
        public const string STOCK_ACCOUNT = "stock_account";
        public const string SYSTEM_ID = "system_id";
        public const string TERMINAL_TYPE = "terminal_type";
    }
}
