namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.HisSchemeInfo.cs names through TradeApiRequestField, spelled from the constant names.
    /// </summary>
    internal static class TradeApiRequestField
    {
        public const string AssetProp = "asset_prop";
        public const string BeginDate = "begin_date";
        public const string EndDate = "end_date";
        public const string ExchangeType = "exchange_type";
        public const string FundAccount = "fund_account";
        public const string OpStation = "op_station";
        public const string Password = "password";
        public const string PositionStr = "position_str";
        public const string QueryRequestNum = "query_request_num";
        public const string SchemeCode = "scheme_code";
        public const string SchemeInsCode = "scheme_ins_code";
    }
}
