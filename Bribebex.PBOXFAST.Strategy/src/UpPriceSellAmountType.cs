/*
 * Selects bid-one (0) or ask-one (1) quantity as the volume measure for the limit-up-open sell
 * strategy.
 */
using System;
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    [Flags]
    /// <summary>
    /// 涨停打开卖出策略量能类型
    /// </summary>
    public enum UpPriceSellAmountType
    {
        [Description("买一量")]
        BuyOneAmount = 0,
        [Description("卖一量")]
        SellOneAmount = 1
    }
}
