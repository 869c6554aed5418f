namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the intention API names through OPSProperty, spelled from the constant names.
    /// </summary>
    public static class OPSProperty
    {
        public const string ASSET_PROP = "asset_prop";
        public const string BRANCH_NO = "branch_no";
        public const string BUSINESS_CODE = "business_code";
        public const string BUSINESS_STATUS = "business_status";
        public const string CLIENT_GUID = "client_guid";
        public const string CLIENT_ID = "client_id";
        public const string CLIENT_INFO = "client_info";
        public const string CLIENT_IP = "client_ip";
        public const string CLIENT_MAC = "client_mac";
        public const string CODE = "code";
        public const string CURRENCY_NO = "currency_no";
        public const string CUST_CODE = "cust_code";
        public const string ENTRUST_AMOUNT = "entrust_amount";
        public const string ENTRUST_RATE = "entrust_rate";
        public const string ENTRUST_TERM = "entrust_term";
        public const string EXCHANGE_TYPE = "exchange_type";
        public const string FUND_ACCOUNT = "fund_account";
        public const string HISTORY_FLAG = "history_flag";
        public const string INCREMENT_FLAG = "increment_flag";
        public const string INTENTION_BALANCE = "intention_balance";
        public const string INTENTION_CODE = "intention_code";
        public const string INTENTION_ENTRUST_CODE = "intention_entrust_code";
        public const string INTENTION_STOCK_ACCOUNT = "intention_stock_account";
        public const string LOG_NO = "log_no";
        public const string MOFIDY_DATE = "mofidy_date";
        public const string OP_ENTRUST_WAY = "op_entrust_way";
        public const string OP_STATION = "op_station";
        public const string ORDER_ID = "order_id";
        public const string ORDER_SIDE = "order_side";
        public const string ORIGINAL_BUSINESS_CODE = "original_business_code";
        public const string ORIGINAL_ORDER_ID = "original_order_id";
        public const string PASSWORD = "password";
        public const string PH_NO = "ph_no";
        public const string POSITION_STR = "position_str";
        public const string PT_ENTRUST_SRC = "pt_entrust_src";
        public const string QUERY_BEGIN_DATE = "query_begin_date";
        public const string QUERY_BEGIN_TIME = "query_begin_time";
        public const string QUERY_END_DATE = "query_end_date";
        public const string QUERY_MODE = "query_mode";
        public const string QUERY_START_DATE = "query_start_date";
        public const string REQUEST_NUM = "request_num";
        public const string SEAT_NO = "seat_no";
        public const string START_DATE = "start_date";
        public const string STOCK_ACCOUNT = "stock_account";
        public const string TRADE_TYPE = "trade_type";
        public const string USER_TOKEN = "user_token";
        public const string VALID_DATE = "valid_date";
        public const string VALIDITY_TERM = "validity_term";
    }
}
