namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.AlgoEntrust.cs names through FieldName, spelled from the constant names.
    /// </summary>
    internal static class FieldName
    {
        public const string ALGO_ORDID = "algo_ordid";
        public const string ALLOT_NO = "allot_no";
        public const string ASSET_PROP = "asset_prop";
        public const string AULTP_FLAG = "aultp_flag";
        public const string DEAL_AMOUNT = "deal_amount";
        public const string DEAL_BALANCE = "deal_balance";
        public const string ENTRUST_AMOUNT = "entrust_amount";
        public const string ENTRUST_BS = "entrust_bs";
        public const string ENTRUST_DATE = "entrust_date";
        public const string ENTRUST_DIRECTION = "entrust_direction";
        public const string ENTRUST_NO = "entrust_no";
        public const string ENTRUST_NO_S = "entrust_no_s";
        public const string ENTRUST_POSITION = "entrust_position";
        public const string ENTRUST_PRICE = "entrust_price";
        public const string ENTRUST_STATUS = "entrust_status";
        public const string ENTRUST_TIME = "entrust_time";
        public const string ERRORS = "errors";
        public const string EXCHANGE_TYPE = "exchange_type";
        public const string FUND_ACCOUNT = "fund_account";
        public const string HIS_QUERY_FLAG = "his_query_flag";
        public const string MARKET_NO = "market_no";
        public const string OP_STATION = "op_station";
        public const string ORIGIN_ALGO_ORDID = "origin_algo_ordid";
        public const string PAGE_NO = "page_no";
        public const string PAGE_SIZE = "page_size";
        public const string PASSWORD = "password";
        public const string REPORTSERIALNO_BRANCH = "reportserialno_branch";
        public const string REQUEST_NUM = "request_num";
        public const string REVOKE_CAUSE = "revoke_cause";
        public const string SCHEME_CODE = "scheme_code";
        public const string SCHEME_ID = "scheme_id";
        public const string SCHEME_INS_SERIAL_NO = "scheme_ins_serial_no";
        public const string SORT_FIELD = "sort_field";
        public const string STOCK_CODE = "stock_code";
        public const string STOCK_NAME = "stock_name";
        public const string STRATEGY_ID = "strategy_id";
        public const string STRATEGY_NAME = "strategy_name";
        public const string USER_BUF = "user_buf";
        public const string WITHDRAW_AMOUNT = "withdraw_amount";
    }
}
