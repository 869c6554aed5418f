namespace Bribebex.PBOXFAST.Infrastructure
{
    public static partial class Constant
    {
        // 018's multi-account screen (MulAccountViewModel): the contracts of its tabs are the tab screens' exports, and
        // the keys it hands to the company's GetMulAccountPlugins are those the companies (028 HSCompany, …) look up.
        public const string MULACCOUNT_J_TRADE = "MulAccountTrade";
        public const string MULACCOUNT_J_NEW_SHARE = "MulAccountNewShare";
        public const string MULACCOUNT_J_OPENEDFUND_TRADE = "MulAccountOpenedFundTrade";
        public const string MULACCOUNT_J_HK_TRADE = "MulAccountHKTradeViewModel";
        public const string MULACCOUNT_SECUPT_TRADE = "MulAccountSecuptTradeViewModel";
        public const string REF_APPLY_SLO_ENTRUST_RIGHT_MUL = "MulRefApplySloEntrustViewModel";
        public const string MULACCOUNT_ONLINE_VOTE_INFO = "MulOnlineVoteInfoViewModel";
        public const string CREDIT_MG_RIGHT_MUL = "MulAccountQueryMarginAssetViewModel";
        public const string SECUPT_TRADE = "MulAccountSecuptTrade";
        public const string REF_APPLY_SLO_ENTRUST_RIGHT = "MulRefApplySloEntrust";
        public const string ONLINE_VOTE_INFO = "MulOnlineVoteInfo";

        /// <summary>
        /// The system-config list of the multi-account screen's tabs for a tool id (own name: none ships, so the
        /// company's default tabs are shown).
        /// </summary>
        public const string MULHS_ACCOUNT_TOOL_CONFIGITEM = "MULHS_ACCOUNT_TOOL_CONFIGITEM/{0}";
    }
}
