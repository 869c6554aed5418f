namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// States, parameter kinds and directions of the strategy back-test screen, as the custom
    /// back-test screen (ZALBELIXBackTestViewModel) writes them.
    /// </summary>
    internal static class MyConfig
    {
        internal const string CstrTempString = "";
        internal const string CstrBackTestStarted = "开始回测";
        internal const string CstrBackTestExecuting = "回测中";
        internal const string CstrBackTestExecuteEnd = "回测完成";
        internal const string CstrParamPreset = "公共策略";
        internal const string CstrParamCustomize = "策略市场";
        internal const string CstrParamVersion = "回测查看策略";
        internal const string CstrParamTemplate = "0";
        internal const string CstrBuyKey = "买入";
        internal const string CstrSellKey = "卖出";
    }

    /// <summary>
    /// Captions, formats and prompts of the strategy back-test screen, as the custom back-test
    /// screen shows them.
    /// </summary>
    internal static class MyText
    {
        internal const string CstrTempInfo = "提示";
        internal const string CstrStrategyBackTest = "策略回测";
        internal const string CstrBackTestCombox_Day = "日回测";
        internal const string CstrBackTestCombox_Minute = "分钟回测";
        internal const string CstrBackTestTerminating = "正在停止回测";
        internal const string CstrBackTestTerminate = "回测终止报错-";
        internal const string CstrBackTestRunning = "正在初始化回测";
        internal const string CstrBackTestGetLogFail = "当前没有最新日志";
        internal const string CstrGatherResult = "正在获取回测数据";
        internal const string CstrBackTestQuery = "回测完成";
        internal const string CstrBackTestFail = "回测失败";
        internal const string CstrBackTestStart = "创建模板回测失败：";
        internal const string CstrRecordCreate = "保存模板失败：";
        internal const string CstrRecordQuery = "查询模板策略失败：";
        internal const string CstrTemplateStrategyAdd = "模板保存成策略失败：";
        internal const string CstrTemplateParamsAdd = "创建参数包操作失败：";
        internal const string CstrCommonParamManagement = "ZALBELIXCommonStrategyDetailView";
        internal const string CstrBuying = "买入";
        internal const string CstrSelling = "卖出";
        internal const string CstrDateFormat = "yyyyMMdd";
        internal const string CstrDayFormat = "MM-dd HH:mm";
        internal const string CstrMorningAfternoon = "-";
        internal const string CstrPriceFormat = "0.000";
        internal const string CstrTransaction = "成交";
        internal const string CstrTransactionAfix = "次";
        internal const string CstrPositionAfix = "次";
        internal const string CstrCashPosition = "-";
        internal const string CstrTotalPosition = "总资产:";
    }
}
