namespace Bribebex.PTrade.Stock
{
    /// <summary>
    /// 提示信息文字（债券交易委托查询）
    /// </summary>
    internal static class Messages
    {
        internal const string Tips = "提示";
        internal const string Fail = "失败";
        internal const string Succeed = "成功";
        internal const string ProposePledged = "再次申报";
        internal const string TradeWithdrawEntrustConfirm = "确定撤销委托 {0} ?";
        internal const string TradeWithdrawCommitSuccess = "撤单已提交，委托编号：{0}";
        internal const string TradeBondEntrustEntrustAskAgainConfirm = "确定对委托 {0} 再次申报?";
        internal const string TradeBondEntrustAskAgainEntrustsuccesfulConfirm = "再次申报已提交，委托编号：{0}";
        internal const string TradeGZWT = "国债委托";
        internal const string TradeMCRZQYWT = "卖出融资券一委托";
        internal const string TradeMRHCRZQYWT = "买入换出融资券一委托";
        internal const string TradeMRCDQYWT = "买入出导券一委托";
        internal const string TradeMCCDQYWT = "卖出出导券一委托";
        internal const string TradePHHGCCDQYWT = "普惠回购（出导券一）";
    }
}
