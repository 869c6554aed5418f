using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names (and the field types packed with them) that the trade API names through
    /// T2SRVDEF, spelled from the constant names.
    /// </summary>
    public static class T2SRVDEF
    {
        public const string ASSET_PROP = "asset_prop";
        public const string BEGIN_DATE = "begin_date";
        public const string BRANCH_NO = "branch_no";
        public const string BUSINESS_AMOUNT = "business_amount";
        public const string BUSINESS_BALANCE = "business_balance";
        public const string BUSINESS_COUNT = "business_count";
        public const string BUSINESS_FLAG = "business_flag";
        public const string BUSINESS_ID = "business_id";
        public const string BUSINESS_NAME = "business_name";
        public const string BUSINESS_NO = "business_no";
        public const string BUSINESS_PRICE = "business_price";
        public const string BUSINESS_TIME = "business_time";
        public const string BUSINESS_TYPE = "business_type";
        public const string CLEAR_AMOUNT = "clear_amount";
        public const string CLEAR_BALANCE = "clear_balance";
        public const string CLEAR_FARE0 = "clear_fare0";
        public const string CLIENT_GUID = "client_guid";
        public const string CLIENT_ID = "client_id";
        public const string CLIENT_INFO = "client_info";
        public const string CLIENT_IP = "client_ip";
        public const string CLIENT_MAC = "client_mac";
        public const string COMMISION = "commision";
        public const string DATE_BACK = "date_back";
        public const string END_DATE = "end_date";
        public const string ENTRUST_AMOUNT = "entrust_amount";
        public const string ENTRUST_BS = "entrust_bs";
        public const string ENTRUST_DATE = "entrust_date";
        public const string ENTRUST_NO = "entrust_no";
        public const string ENTRUST_PRICE = "entrust_price";
        public const string ENTRUST_PROP = "entrust_prop";
        public const string ENTRUST_STATUS = "entrust_status";
        public const string ENTRUST_TIME = "entrust_time";
        public const string EXCHANGE_FARE = "exchange_fare";
        public const string EXCHANGE_FARE0 = "exchange_fare0";
        public const string EXCHANGE_FARE1 = "exchange_fare1";
        public const string EXCHANGE_FARE2 = "exchange_fare2";
        public const string EXCHANGE_FARE3 = "exchange_fare3";
        public const string EXCHANGE_FARE4 = "exchange_fare4";
        public const string EXCHANGE_FARE6 = "exchange_fare6";
        public const string EXCHANGE_TYPE = "exchange_type";
        public const string FARE0 = "fare0";
        public const string FARE1 = "fare1";
        public const string FARE2 = "fare2";
        public const string FARE3 = "fare3";
        public const string FARE_CODE = "fare_code";
        public const string FARE_TYPE = "fare_type";
        public const string FAREX = "farex";
        public const string FUND_ACCOUNT = "fund_account";
        public const string INIT_DATE = "init_date";
        public const string INTEREST_BALANCE = "interest_balance";
        public const string MARGIN_RATE = "margin_rate";
        public const string MARK = "mark";
        public const string MONEY_TYPE = "money_type";
        public const string MORE = "more";
        public const string OCCUR_AMOUNT = "occur_amount";
        public const string OCCUR_BALANCE = "occur_balance";
        public const string OCCUR_DATE = "occur_date";
        public const string OCCUR_TIME = "occur_time";
        public const string OP_BRANCH_NO = "op_branch_no";
        public const string OP_ENTRUST_WAY = "op_entrust_way";
        public const string OP_STATION = "op_station";
        public const string OPERATOR_NO = "operator_no";
        public const string ORDER_TYPE = "order_type";
        public const string OTHER_FARE = "other_fare";
        public const string OTHER_SERIAL_NO = "other_serial_no";
        public const string PASSWORD = "password";
        public const string POSITION_STR = "position_str";
        public const string POST_AMOUNT = "post_amount";
        public const string POST_BALANCE = "post_balance";
        public const string POST_ENABLE_BALANCE = "post_enable_balance";
        public const string POST_FROZE_BALANCE = "post_froze_balance";
        public const string QUERY_DIRECTION = "query_direction";
        public const string QUERY_FLAG = "query_flag";
        public const string QUERY_REQUEST_NUM = "query_request_num";
        public const string QUERY_TYPE = "query_type";
        public const string REMARK = "remark";
        public const string REPORT_TIME = "report_time";
        public const string SERIAL_NO = "serial_no";
        public const string STANDARD_FARE0 = "standard_fare0";
        public const string STOCK_ACCOUNT = "stock_account";
        public const string STOCK_CODE = "stock_code";
        public const string STOCK_NAME = "stock_name";
        public const string USER_TOKEN = "user_token";
    }
}
