namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.MarginEnFinQuota.cs names through FidConst, spelled from the constant names.
    /// </summary>
    internal static class FidConst
    {
        public const string FID_ACCOUNT_CODE = "account_code";
        public const string FID_ASSET_NO = "asset_no";
        public const string FID_ASSET_PROP = "asset_prop";
        public const string FID_BRANCH_NO = "branch_no";
        public const string FID_CLIENT_INFO = "client_info";
        public const string FID_CLIENT_IP = "client_ip";
        public const string FID_CLIENT_MAC = "client_mac";
        public const string FID_CURRENCY_VALUE = "currency_value";
        public const string FID_CUST_CLIENT_ID_LOGIN = "cust_client_id_login";
        public const string FID_INPUT_CUSTID = "input_custid";
        public const string FID_INVESTOR_PASSWD = "investor_passwd";
        public const string FID_OP_ENTRUST_WAY = "op_entrust_way";
        public const string FID_OP_RANDOMCODE = "op_randomcode";
        public const string FID_OP_STATION = "op_station";
        public const string FID_POSITION_STR = "position_str";
        public const string FID_QUERY_REQUEST_NUM = "query_request_num";
    }
}
