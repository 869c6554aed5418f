namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names (spelled from the constant names) and field widths (the width the other packers give) that the futures API names through SpecialFields.
    /// </summary>
    public static class SpecialFields
    {
        public const string AccountCode = "account_code";
        public const uint AccountCodeLength = 16000000;
        public const string AssetNo = "asset_no";
        public const uint AssetNoLength = 16000000;
        public const string AssetProp = "asset_prop";
        public const uint AssetPropLength = 16000000;
        public const string BeginDate = "begin_date";
        public const uint BeginDateLength = 16000000;
        public const string BranchNo = "branch_no";
        public const uint BranchNoLength = 16000000;
        public const string ClientId = "client_id";
        public const uint ClientIdLength = 16000000;
        public const string EndDate = "end_date";
        public const uint EndDateLength = 16000000;
        public const string FundAccount = "fund_account";
        public const uint FundAccountLength = 16000000;
        public const string OpEntrustWay = "op_entrust_way";
        public const uint OpEntrustWayLength = 16000000;
        public const string OpStation = "op_station";
        public const uint OpStationLength = 16000000;
        public const string Password = "password";
        public const uint PasswordLength = 16000000;
        public const string PositionStr = "position_str";
        public const string QueryRequestNum = "query_request_num";
        public const uint QueryRequestNumLength = 16000000;
        public const string UserToken = "user_token";
        public const uint UserTokenLength = 16000000;
    }
}
