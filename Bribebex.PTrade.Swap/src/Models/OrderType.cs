using System;
using System.ComponentModel;

namespace Bribebex.PTrade.Swap.Models
{
    /// <summary>
    /// 订单类型
    /// </summary>
    [Serializable]
    public enum OrderType
    {
        /// <summary>
        /// NullPrice is 0, so an unset OrderType reads as this member; MarketOrder is 20, not 2.
        /// </summary>
        [Description("空")]
        NullPrice = 0,
        [Description("限价")]
        LimitPrice = 1,
        [Description("市价单")]
        MarketOrder = 20,
        // The stop-market choice of the order-change dialog (swapupdateentrustviewmodel.cs): no
        // file gives its code, so it takes the next implicit value, which no counter row carries.
        MarketStops
    }
}
