using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 信用买入
    /// </summary>
    public enum CreditBuyType
    {
        /// <summary>
        /// 融资买入
        /// </summary>
        [Description("融资买入")]
        FinanceBuy = 54,
        /// <summary>
        /// 买券还券
        /// </summary>
        [Description("买券还券")]
        RepayBuy = 55,
        /// <summary>
        /// 担保品买入
        /// </summary>
        [Description("担保品买入")]
        CollateralBuy = 57
    }
}
