namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 组合编辑窗口标题
    /// </summary>
    public static class CorrelationConstants
    {
        public const string NewCorrelationPortfolio = "新建组合";
        public const string ModifyCorrelationPortfolio = "修改组合";
    }
}
