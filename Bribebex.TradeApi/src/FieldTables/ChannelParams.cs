namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that OptionPTradeApi names through ChannelParams, spelled from the constant names.
    /// </summary>
    internal static class ChannelParams
    {
        public const string C_ASSET_PROP = "asset_prop";
        public const string C_COMPARETYPE = "comparetype";
        public const string C_PASSWORD_TYPE = "password_type";
        public const string N_BATCH_NO = "batch_no";
        public const string N_BRANCH_NO = "branch_no";
        public const string N_BUSINESS_AMOUNT = "business_amount";
        public const string N_COMB_BAIL_BALANCE = "comb_bail_balance";
        public const string N_DATE = "date";
        public const string N_ENABLE_AMOUNT = "enable_amount";
        public const string N_ENTRUST_AMOUNT = "entrust_amount";
        public const string N_ENTRUST_TIME = "entrust_time";
        public const string N_EXERCISE_INCOME = "exercise_income";
        public const string N_FIRST_EXERCISE_PRICE = "first_exercise_price";
        public const string N_QUERY_REQUEST_NUM = "query_request_num";
        public const string N_SECOND_EXERCISE_PRICE = "second_exercise_price";
        public const string S_CLIENT_ID = "client_id";
        public const string S_ENTRUST_PROMPT = "entrust_prompt";
        public const string S_ENTRUST_STATUS = "entrust_status";
        public const string S_EXCHANGE_TYPE = "exchange_type";
        public const string S_FIRST_OPTHOLD_TYPE = "first_opthold_type";
        public const string S_FIRST_OPTION_CODE = "first_option_code";
        public const string S_FIRST_OPTION_NAME = "first_option_name";
        public const string S_FIRST_OPTION_TYPE = "first_option_type";
        public const string S_FUND_ACCOUNT = "fund_account";
        public const string S_OPTION_COMBCODE = "option_combcode";
        public const string S_OPTION_COMBID = "option_combid";
        public const string S_OPTION_COMBNAME = "option_combname";
        public const string S_OP_BRANCH_NO = "op_branch_no";
        public const string S_OP_ENTRUST_WAY = "op_entrust_way";
        public const string S_OP_STATION = "op_station";
        public const string S_PASSWORD = "password";
        public const string S_POSITION_STR = "position_str";
        public const string S_SECOND_OPTHOLD_TYPE = "second_opthold_type";
        public const string S_SECOND_OPTION_CODE = "second_option_code";
        public const string S_SECOND_OPTION_NAME = "second_option_name";
        public const string S_SECOND_OPTION_TYPE = "second_option_type";
        public const string S_STOCK_ACCOUNT = "stock_account";
        public const string S_USER_TOKEN = "user_token";
    }
}
