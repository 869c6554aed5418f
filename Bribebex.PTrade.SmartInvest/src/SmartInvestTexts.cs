namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>智投交易面板的文字：交易频率的两个选项与运行中的提示。</summary>
    internal static class CrossedContext
    {
        public const string AITradeDanCi = "单次";
        public const string AITradeLianXu = "连续";
        public const string AITradeRunTxt = "AIRobot交易运行中...";
    }

    /// <summary>因子命名窗口的提示。</summary>
    internal static class Res
    {
        public const string FactorNameEmpty = "因子名称不能为空";
        public const string FactorNameForbidden = "因子名称不能包含逗号";
    }

    /// <summary>用户配置节点的名称。</summary>
    internal static class Constant
    {
        public const string 调仓_CUSTOMSTRATEGY = "CustomStrategy";
    }

    /// <summary>新股申购配置的节点与键。</summary>
    internal static class AIRobotKeyNames
    {
        public const string NewStock = "NewStock";
        public const string NewStockEndDate = "EndDate";
        public const string NewStockHour = "Hour";
        public const string NewStockMinute = "Minute";
        public const string NewStockAutoBuy = "AutoBuy";
    }

    /// <summary>智投交易查询的种类，随 AIRobotOperation.Query 发给查询面板。</summary>
    public static class AIRobotQueryType
    {
        public const string TRADE_QUERY_TYPE_FUND = "FUND";
    }
}

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>市场识别码(MIC)。</summary>
    internal static class QuaberixCodeMics
    {
        /// <summary>上海证券交易所</summary>
        public const string SSE_MIC = "XSHG";
    }
}
