namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 自选股菜单类型，与StockListMenu.cs中概念区分开
    /// </summary>
    public enum MarketMenuType
    {
        /// <summary>
        /// Values are implicit, so adding a member in the middle renumbers every member after it.
        /// </summary>
        Optional,//自选股
        Trend,//分时
        KLine,//K线
        Buy,//买入
        Sell,//卖出
        F10,//F10
        Refrash,
        Backspace,//退格
        OptionTBoard,//期权T型报价                                             
        ComprehensiveRank,//综合排名
        AddMarketWarn,//添加行情预警MarketWarnViewModel
        MarketWarnManage,//行情预警管理MarketWarnManageViewModel
        MarketChart,
        MINUTE_CHART = Trend,
        None = -1,
        // The menus of 031's market detail and quote list (another version's names): the ones that
        // stand under another name here are aliases, the others take the next free values.
        Tech = KLine,
        TBoard = OptionTBoard,
        TimeShareChart = Trend,
        KLineChart = KLine,
        Back = 13,
        ConcernMarketAdd = 14,
        ConcernMarketManage = 15,

    }

}
