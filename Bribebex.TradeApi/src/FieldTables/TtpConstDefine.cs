namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the OTC API names through TtpConstDefine, spelled from the constant names.
    /// </summary>
    public static class TtpConstDefine
    {
        public const string ACCOUNT_CODE = "account_code";
        public const string ALLOT_NO = "allot_no";
        public const string ASSET_NO = "asset_no";
        public const string ASSET_PRICE = "asset_price";
        public const string BRANCH_NO = "branch_no";
        public const string CLIENT_GUID = "client_guid";
        public const string CLIENT_ID = "client_id";
        public const string CLIENT_INFO = "client_info";
        public const string CLIENT_IP = "client_ip";
        public const string CLIENT_MAC = "client_mac";
        public const string CLIENT_NAME = "client_name";
        public const string CLOSE_PRICE = "close_price";
        public const string COST_PRICE = "cost_price";
        public const string CURRENT_AMOUNT = "current_amount";
        public const string DIVIDEND_WAY = "dividend_way";
        public const string ENABLE_AMOUNT = "enable_amount";
        public const string ENTRUST_WAY = "entrust_way";
        public const string FUND_ACCOUNT = "fund_account";
        public const string INCOME_BALANCE = "income_balance";
        public const string INCOME_RATIO = "income_ratio";
        public const string LAST_PRICE = "last_price";
        public const string MARKET_VALUE = "market_value";
        public const string NAV = "nav";
        public const string OP_STATION = "op_station";
        public const string OPEN_DATE = "open_date";
        public const string PASSWORD = "password";
        public const string POSITION_STR = "position_str";
        public const string PROD_CODE = "prod_code";
        public const string PROD_NAME = "prod_name";
        public const string PRODHOLDER_KIND = "prodholder_kind";
        public const string PRODHOLDER_STATUS = "prodholder_status";
        public const string PRODTA_NO = "prodta_no";
        public const string QUERY_MODE = "query_mode";
        public const string QUERY_REQUEST_NUM = "query_request_num";
        public const string SECUM_ACCOUNT = "secum_account";
        public const string TRANS_ACCOUNT = "trans_account";
        public const string USER_TOKEN = "user_token";
    }
}
