namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that OptionApi.CombExercise.cs names through T2Constants, spelled from the constant names.
    /// </summary>
    internal static class T2Constants
    {
        public const string FID_ASSET_PROP = "asset_prop";
        public const string FID_AUTHORITY_LONG = "authority_long";
        public const string FID_BATCH_NO = "batch_no";
        public const string FID_BRANCH_NO = "branch_no";
        public const string FID_BUSINESS_AMOUNT = "business_amount";
        public const string FID_CANCEL_INFO = "cancel_info";
        public const string FID_CLIENT_ID = "client_id";
        public const string FID_ENABLE_AMOUNT = "enable_amount";
        public const string FID_ENTRUST_AMOUNT = "entrust_amount";
        public const string FID_ENTRUST_NO = "entrust_no";
        public const string FID_ENTRUST_PROP = "entrust_prop";
        public const string FID_ENTRUST_STATUS = "entrust_status";
        public const string FID_ENTRUST_TIME = "entrust_time";
        public const string FID_EXCHANGE_TYPE = "exchange_type";
        public const string FID_FUND_ACCOUNT = "fund_account";
        public const string FID_INIT_DATE = "init_date";
        public const string FID_OPTION_ESTIMATE_INCOME = "option_estimate_income";
        public const string FID_OPTION_FIRST_ASKPRICE = "option_first_askprice";
        public const string FID_OPTION_FIRST_CODE = "option_first_code";
        public const string FID_OPTION_FIRST_CPLX = "option_first_cplx";
        public const string FID_OPTION_FIRST_NAME = "option_first_name";
        public const string FID_OPTION_FIRST_OPT_AMOUNT = "option_first_opt_amount";
        public const string FID_OPTION_SECOND_ASKPRICE = "option_second_askprice";
        public const string FID_OPTION_SECOND_CODE = "option_second_code";
        public const string FID_OPTION_SECOND_CPLX = "option_second_cplx";
        public const string FID_OPTION_SECOND_NAME = "option_second_name";
        public const string FID_OPTION_SECOND_OPT_AMOUNT = "option_second_opt_amount";
        public const string FID_OP_ENTRUST_WAY = "op_entrust_way";
        public const string FID_OP_STATION = "op_station";
        public const string FID_PASSWORD = "password";
        public const string FID_PASSWORD_TYPE = "password_type";
        public const string FID_POSITION_STR = "position_str";
        public const string FID_REQUEST_NUM = "request_num";
        public const string FID_STOCK_ACCOUNT = "stock_account";
    }
}
