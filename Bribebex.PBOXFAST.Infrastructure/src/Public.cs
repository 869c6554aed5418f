namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Log texts of the securities trade data.
    /// </summary>
    internal static class Public
    {
        public const string User_WithOut_Records = "持仓查询";
        public const string No_Records_Info = "持仓记录证券代码为空，已跳过";
        public const string Query_StockHolder_Failure_Info = "查询股东账号失败: {0}";
    }
}
