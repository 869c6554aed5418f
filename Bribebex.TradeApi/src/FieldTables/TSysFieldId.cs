namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that OptionApi.EntrustDealQry.cs names through TSysFieldId, spelled from the constant names.
    /// </summary>
    internal static class TSysFieldId
    {
        public const string SF_ASSET_PROP = "asset_prop";
        public const string SF_BATCH_NO = "batch_no";
        public const string SF_BRANCH_NO = "branch_no";
        public const string SF_BUSINESS_AMOUNT = "business_amount";
        public const string SF_BUSINESS_BALANCE = "business_balance";
        public const string SF_BUSINESS_ID = "business_id";
        public const string SF_BUSINESS_PRICE = "business_price";
        public const string SF_BUSINESS_TIME = "business_time";
        public const string SF_CANCEL_INFO = "cancel_info";
        public const string SF_CLIENT_ID = "client_id";
        public const string SF_CONTRACT_ID = "contract_id";
        public const string SF_COVERED_FLAG = "covered_flag";
        public const string SF_ENTRUST_AMOUNT = "entrust_amount";
        public const string SF_ENTRUST_BS = "entrust_bs";
        public const string SF_ENTRUST_DATE = "entrust_date";
        public const string SF_ENTRUST_NO = "entrust_no";
        public const string SF_ENTRUST_OC = "entrust_oc";
        public const string SF_ENTRUST_PRICE = "entrust_price";
        public const string SF_ENTRUST_PROP = "entrust_prop";
        public const string SF_ENTRUST_STATUS = "entrust_status";
        public const string SF_ENTRUST_TIME = "entrust_time";
        public const string SF_ENTRUST_TYPE = "entrust_type";
        public const string SF_EXCHANGE_TYPE = "exchange_type";
        public const string SF_FUND_ACCOUNT = "fund_account";
        public const string SF_INIT_DATE = "init_date";
        public const string SF_OPTION_ACCOUNT = "option_account";
        public const string SF_OPTION_CODE = "option_code";
        public const string SF_OPTION_NAME = "option_name";
        public const string SF_OP_BRANCH_NO = "op_branch_no";
        public const string SF_OP_ENTRUST_WAY = "op_entrust_way";
        public const string SF_OP_STATION = "op_station";
        public const string SF_PASSWORD = "password";
        public const string SF_PASSWORD_TYPE = "password_type";
        public const string SF_POSITION_STR = "position_str";
        public const string SF_QUERY_MODE = "query_mode";
        public const string SF_QUERY_REQUEST_NUM = "query_request_num";
        public const string SF_QUERY_TYPE = "query_type";
        public const string SF_REAL_STATUS = "real_status";
        public const string SF_REAL_TYPE = "real_type";
        public const string SF_REPORT_NO = "report_no";
        public const string SF_REPORT_TIME = "report_time";
        public const string SF_SORT_DIRECTION = "sort_direction";
        public const string SF_STOCK_CODE = "stock_code";
        public const string SF_USER_TOKEN = "user_token";
        public const string SF_WITHDRAW_AMOUNT = "withdraw_amount";
    }
}
