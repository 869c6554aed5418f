using System;
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 策略交易类型
    /// </summary>
    [Flags]
    public enum ActionType
    {
        /// <summary>
        /// Zero means no trade kind is allowed, so a mask check against None is never true.
        /// </summary>
        None = 0,
        /// <summary>
        /// 买入
        /// </summary>
        [Description("买入")]
        Buy = 1, // = 2^0
        /// <summary>
        /// 卖出
        /// </summary>
        [Description("卖出")]
        Sell = 1 << 1, // = 2^1
        /// <summary>
        /// 担保品买入
        /// </summary>
        [Description("担保品买入")]
        CollateralBuy = 1 << 2, // = 2^2
        /// <summary>
        /// 担保品卖出
        /// </summary>
        [Description("担保品卖出")]
        CollateralSell = 1 << 3, // = 2^3
        /// <summary>
        /// 融资买入
        /// </summary>
        [Description("融资买入")]
        FinanceBuy = 1 << 4, // = 2^4
        /// <summary>
        /// 卖券还款
        /// </summary>
        [Description("卖券还款")]
        RepaySell = 1 << 5, // = 2^5
        /// <summary>
        /// 融券卖出
        /// </summary>
        [Description("融券卖出")]
        FinanceSell = 1 << 6, // = 2^6
        /// <summary>
        /// 买券还券
        /// </summary>
        [Description("买券还券")]
        RepayBuy = 1 << 7,  // = 2^7
        /// <summary>
        /// 撤单
        /// </summary>
        [Description("撤单")]
        Withdraw = 1 << 12, // = 2^12
        //普通交易类型集合
        SecuTrade = Buy | Sell,
        //所有交易类型集合
        Trade = 4095,
        /// <summary>
        /// Trade sets bits 0 through 11 and so covers every trade kind but not Withdraw at bit 12;
        /// All sets bits 0 through 15 and includes Withdraw.
        /// </summary>
        All = 65535
    }
}
