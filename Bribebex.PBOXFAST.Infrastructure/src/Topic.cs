namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// MC2 push topics of the option trade data: the setting keys that hold each topic's name, and
    /// the packet fields that the subscriptions filter on.
    /// </summary>
    internal static class Topic
    {
        public const string TOPIC_REPORT_OPTION_PUSH_FB1A = "SystemSetting/Topic/OptionEntrustPush";
        public const string TOPIC_DEAL_OPTION_PUSH_FB6A = "SystemSetting/Topic/OptionDealPush";
        public const string TOPIC_REPORT_OPTION_TOSTRADE_PUSH_FB1A = "SystemSetting/Topic/OptionTosTradeEntrustPush";
        public const string TOPIC_DEAL_OPTION_TOSTRADE_PUSH_FB6A = "SystemSetting/Topic/OptionTosTradeDealPush";
        public const string TOPIC_ENTRUST_KEY_FUND_ACCOUNT = "fund_account";
        public const string TOPIC_DEAL_KEY_FUND_ACCOUNT = "fund_account";
        public const string TOPIC_LOGOUT_KEY_FUND_ACCOUNT = "fund_account";
        public const string TOPIC_LOGOUT_KEY_ASSET = "asset_prop";
    }
}
