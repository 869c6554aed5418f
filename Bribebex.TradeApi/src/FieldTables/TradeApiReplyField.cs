namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.HisSchemeInfo.cs names through TradeApiReplyField, spelled from the constant names.
    /// </summary>
    internal static class TradeApiReplyField
    {
        public const string Brokeraccount = "brokeraccount";
        public const string CreateTime = "create_time";
        public const string CurrentAssets = "current_assets";
        public const string EndTime = "end_time";
        public const string Isfundlock = "isfundlock";
        public const string ParamValue = "param_value";
        public const string PositionStr = "position_str";
        public const string ReplyAlgoQuantity = "reply_algo_quantity";
        public const string ReplyBusinessDate = "reply_business_date";
        public const string ReplyBuyScale = "reply_buy_scale";
        public const string ReplyCreateCause = "reply_create_cause";
        public const string ReplyCreateDate = "reply_create_date";
        public const string ReplyCreateTime = "reply_create_time";
        public const string ReplyExcutrate = "reply_excutrate";
        public const string ReplyExecutefee = "reply_executefee";
        public const string ReplyFee = "reply_fee";
        public const string ReplyInstanceId = "reply_instance_id";
        public const string ReplyLongRange = "reply_long_range";
        public const string ReplyPendingOrderCount = "reply_pending_order_count";
        public const string ReplyProviderId = "reply_provider_id";
        public const string ReplySchemeCode = "reply_scheme_code";
        public const string ReplySchemeName = "reply_scheme_name";
        public const string ReplySchemeResponse = "reply_scheme_response";
        public const string ReplySchemestatus = "reply_schemestatus";
        public const string Replyschemestatus = "replyschemestatus";
        public const string StartTime = "start_time";
    }
}
