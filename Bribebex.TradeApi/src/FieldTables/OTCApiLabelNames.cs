namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that the OTC API names through OTCApiLabelNames, spelled from the constant names.
    /// </summary>
    public static class OTCApiLabelNames
    {
        public const string AccountCode = "account_code";
        public const string AssetNo = "asset_no";
        public const string AuthBindStation = "auth_bind_station";
        public const string BindDate = "bind_date";
        public const string BranchNo = "branch_no";
        public const string ClientGuid = "client_guid";
        public const string ClientId = "client_id";
        public const string ClientInfo = "client_info";
        public const string ClientIP = "client_ip";
        public const string ClientMAC = "client_mac";
        public const string FundAccount = "fund_account";
        public const string NickName = "nick_name";
        public const string OpEntrustWay = "op_entrust_way";
        public const string OperatorKind = "operator_kind";
        public const string OperatorName = "operator_name";
        public const string OperatorNo = "operator_no";
        public const string OpPassword = "op_password";
        public const string OpStation = "op_station";
        public const string Password = "password";
        public const string PositionStr = "position_str";
        public const string PtAuthBindIpAddress = "pt_auth_bind_ip_address";
        public const string StationInfo = "station_info";
        public const string UserToken = "user_token";
    }
}
