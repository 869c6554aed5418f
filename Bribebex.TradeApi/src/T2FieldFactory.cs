namespace Bribebex.TradeApi
{
    /// <summary>
    /// The T2 fields that the fund pieces of UFTApi pack and read, each under its T2 name.
    /// </summary>
    public static class T2FieldFactory
    {
        public static readonly T2Field FIELD_ALLOT_NO = new T2Field("allot_no");
        public static readonly T2Field FIELD_BALANCE = new T2Field("balance");
        public static readonly T2Field FIELD_BRANCH_NO = new T2Field("branch_no");
        public static readonly T2Field FIELD_BUSINESS_FLAG = new T2Field("business_flag");
        public static readonly T2Field FIELD_BUSINESS_NAME = new T2Field("business_name");
        public static readonly T2Field FIELD_CLIENT_ID = new T2Field("client_id");
        public static readonly T2Field FIELD_CURR_DATE = new T2Field("curr_date");
        public static readonly T2Field FIELD_CURR_TIME = new T2Field("curr_time");
        public static readonly T2Field FIELD_DISCOUNT = new T2Field("discount");
        public static readonly T2Field FIELD_ENABLE_AMOUNT = new T2Field("enable_amount");
        public static readonly T2Field FIELD_ENTRUST_AMOUNT = new T2Field("entrust_amount");
        public static readonly T2Field FIELD_ENTRUST_NO = new T2Field("entrust_no");
        public static readonly T2Field FIELD_ENTRUST_STATUS = new T2Field("entrust_status");
        public static readonly T2Field FIELD_EXCHANGE_TYPE = new T2Field("exchange_type");
        public static readonly T2Field FIELD_FARE = new T2Field("fare");
        public static readonly T2Field FIELD_FUND_ACCOUNT = new T2Field("fund_account");
        public static readonly T2Field FIELD_MERGE_AMOUNT = new T2Field("merge_amount");
        public static readonly T2Field FIELD_OP_ENTRUST_WAY = new T2Field("op_entrust_way");
        public static readonly T2Field FIELD_OP_STATION = new T2Field("op_station");
        public static readonly T2Field FIELD_ORDER_TYPE = new T2Field("order_type");
        public static readonly T2Field FIELD_PASSWORD = new T2Field("password");
        public static readonly T2Field FIELD_POSITION_STR = new T2Field("position_str");
        public static readonly T2Field FIELD_REPORT_TIME = new T2Field("report_time");
        public static readonly T2Field FIELD_REQUEST_NUM = new T2Field("request_num");
        public static readonly T2Field FIELD_RETURN_CODE = new T2Field("return_code");
        public static readonly T2Field FIELD_RETURN_INFO = new T2Field("return_info");
        public static readonly T2Field FIELD_SPLIT_AMOUNT = new T2Field("split_amount");
        public static readonly T2Field FIELD_STOCK_ACCOUNT = new T2Field("stock_account");
        public static readonly T2Field FIELD_STOCK_CODE = new T2Field("stock_code");
        public static readonly T2Field FIELD_STOCK_NAME = new T2Field("stock_name");
        public static readonly T2Field FIELD_TRANS_CODE = new T2Field("trans_code");
    }
}
