namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.SchemeInfo.cs names through T2Consts, spelled from the constant names.
    /// </summary>
    internal static class T2Consts
    {
        public const string FN_委托日期 = "委托日期";
        public const string FN_委托时间 = "委托时间";
        public const string FN_定位串 = "定位串";
        public const string FN_已执行方案总金额 = "已执行方案总金额";
        public const string FN_异常方案标志 = "异常方案标志";
        public const string FN_撤单原因 = "撤单原因";
        public const string FN_方案参数 = "方案参数";
        public const string FN_方案总金额 = "方案总金额";
        public const string FN_方案执行结束时间 = "方案执行结束时间";
        public const string FN_方案执行起始时间 = "方案执行起始时间";
        public const string FN_方案暂停标志 = "方案暂停标志";
        public const string FN_方案状态 = "方案状态";
        public const string FN_更新项编号 = "更新项编号";
        public const string FN_止盈止损金额 = "止盈止损金额";
        public const string FN_源申请批号 = "源申请批号";
        public const string FN_生效批号 = "生效批号";
        public const string FN_策略代码 = "策略代码";
        public const string FN_策略名称 = "策略名称";
        public const string FN_策略提供方 = "策略提供方";
        public const string FN_计费金额 = "计费金额";
    }
}
