namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.RefApplySlo.cs, PTradeApi.RefStkLend.cs, PTradeApi_ExtFunc.cs names through SSFields, spelled from the constant names.
    /// </summary>
    internal static class SSFields
    {
        public const string UFX_ALGO_OPEN_SET = "algo_open_set";
        public const string UFX_ASSET_PROP = "asset_prop";
        public const string UFX_BEGIN_DATE = "begin_date";
        public const string UFX_BRANCH_NO = "branch_no";
        public const string UFX_CASH_COMPACT_ID = "cash_compact_id";
        public const string UFX_CBPCONFER_ID = "cbpconfer_id";
        public const string UFX_CLIENT_GUID = "client_guid";
        public const string UFX_CLIENT_ID = "client_id";
        public const string UFX_CLIENT_INFO = "client_info";
        public const string UFX_CLIENT_IP = "client_ip";
        public const string UFX_CLIENT_MAC = "client_mac";
        public const string UFX_END_DATE = "end_date";
        public const string UFX_ENTRUST_AMOUNT = "entrust_amount";
        public const string UFX_ENTRUST_NO = "entrust_no";
        public const string UFX_ENTRUST_TIME = "entrust_time";
        public const string UFX_EXCHANGE_TYPE = "exchange_type";
        public const string UFX_FUND_ACCOUNT = "fund_account";
        public const string UFX_INIT_DATE = "init_date";
        public const string UFX_OP_ENTRUST_WAY = "op_entrust_way";
        public const string UFX_OP_STATION = "op_station";
        public const string UFX_PASSWORD = "password";
        public const string UFX_REAL_REPORT_NO = "real_report_no";
        public const string UFX_REFBUSI_CODE = "refbusi_code";
        public const string UFX_REFPREAPPLY_ID = "refpreapply_id";
        public const string UFX_REFPREAPPLY_MODE = "refpreapply_mode";
        public const string UFX_REF_BASE_RATE = "ref_base_rate";
        public const string UFX_REF_TERM = "ref_term";
        public const string UFX_STOCK_ACCOUNT = "stock_account";
        public const string UFX_STOCK_CODE = "stock_code";
        public const string UFX_USER_TOKEN = "user_token";
    }
}
