using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 信用卖出
    /// </summary>
    public enum CreditSellType
    {
        /// <summary>
        /// 卖券还款
        /// </summary>
        [Description("卖券还款")]
        RepaySell = 54,
        /// <summary>
        /// 融券卖出
        /// </summary>
        [Description("融券卖出")]
        FinanceSell = 55,
        /// <summary>
        /// 担保品卖出
        /// </summary>
        [Description("担保品卖出")]
        CollateralSell = 57
    }
}
