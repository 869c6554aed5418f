/*
 * Enumerations for grid trading name the kind of an order, its open or close direction, and two
 * numeric event codes; most members carry a Description attribute with a display label.
 */
namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// Values run explicitly from 0 to 11, so casting an int outside that range gives an unnamed
    /// value rather than an error.
    /// </summary>
    public enum GridTradeOrderType
    {
        [System.ComponentModel.Description("止盈")]
        EndProfit=0,
        [System.ComponentModel.Description("触发")]
        Over = 1,
        [System.ComponentModel.Description("提前挂单")]
        ProOrder = 2,
        [System.ComponentModel.Description("快捷平仓")]
        Reverse = 3,
        [System.ComponentModel.Description("即时成交")]
        RushOrder = 4,
        [System.ComponentModel.Description("补单")]
        Reorder = 5,
        [System.ComponentModel.Description("反向")]
        TOver = 6,
        [System.ComponentModel.Description("止损")]
        OverEndProfit = 7,
        [System.ComponentModel.Description("限价")]
        LimitOrder = 8,
        [System.ComponentModel.Description("市价")]
        MarketOrder = 9,
        [System.ComponentModel.Description("止损限价")]
        StopLossOrder = 10,
        [System.ComponentModel.Description("止损市价")]
        StopLossMarket = 11
    }


    public enum GridTradeOrderDirection
    {
        [System.ComponentModel.Description("突破开仓，止盈平仓")]
        Default = 0,
        /// <summary>
        /// None is an alias of Default with the same value 0 and no Description of its own, so
        /// reading attributes through the name None finds none.
        /// </summary>
        None = Default,
        [System.ComponentModel.Description("开仓")]
        Build = 1,
        [System.ComponentModel.Description("平仓")]
        Close = 2,
        [System.ComponentModel.Description("优先平仓")]
        CloseFirst = 3,
    }

    public enum GridTradeEventEnum
    {
        /// <summary>
        /// Explicit values keep each event code stable if members are reordered.
        /// </summary>
        BeforeOrder = 10000,
        UpdateSnapShot = 10001
    }
}
