namespace Bribebex.PTrade.Margin
{
    /// <summary>
    /// 提示信息文字（历史委托查询）
    /// </summary>
    internal static class Strings
    {
        internal const string DateFormat = "yyyyMMdd";
        internal const string LogInTime = "起始日期不能大于结束日期";
        internal const string DateComparison = "日期错误";
        internal const string QueryHistoryEntrust = "MAXQUERYDAYS";
        internal const string DateInterval = "查询区间不能超过{0}天";
        internal const string TipsTitle = "提示";
        internal const string HisEntrustQry = "历史委托查询";
    }

    /// <summary>
    /// 提示信息文字（合约展期申请）
    /// </summary>
    internal static class StringDefine
    {
        internal const string Hint = "提示";
    }
}
