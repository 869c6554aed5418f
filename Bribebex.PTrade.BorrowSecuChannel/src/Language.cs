namespace Bribebex.PTrade.BorrowSecuChannel
{
    /// <summary>
    /// The part's caption and message texts, and the contract names of the two dialogs its
    /// queries open through IoC.
    /// </summary>
    public static class Language
    {
        public const string Failure = "失败";
        public const string Hint = "提示";
        public const string ConfirmSuccess = "确认成功";
        public const string Menu_PSecurities_IntentionContract = "意向合约";
        public const string Menu_PSecurities_IntentionCodeSummary = "意向券源汇总";
        public const string IntentionSecuChannelService_IsNotTargetSummaryQry = "该记录不能发起意向申报";
        public const string IntentionSubmitEntrustViewModel = "IntentionEntrustViewModel";
        public const string Menu_PSecurities_Intention_P = "IntentionExtendEntrustViewModel";
    }
}
