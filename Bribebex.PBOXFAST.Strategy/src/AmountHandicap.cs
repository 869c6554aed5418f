/*
 * Lists the ten order-book quantity levels a strategy can refer to, five bid levels then five ask
 * levels, each with a display description.
 */
using System.ComponentModel;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 盘口量
    /// </summary>
    public enum AmountHandicap
    {
        [Description("买一量")]
        BuyOneAmount = 1,
        [Description("买二量")]
        BuyTwoAmount = 2,
        [Description("买三量")]
        BuyThreeAmount = 3,
        [Description("买四量")]
        BuyFourAmount = 4,
        [Description("买五量")]
        BuyFiveAmount = 5,

        /// <summary>
        /// Ask levels continue after the bids, so ask level n is n + 5; for example, the third ask
        /// level is 8.
        /// </summary>
        [Description("卖一量")]
        SellOneAmount = 6,
        [Description("卖二量")]
        SellTwoAmount = 7,
        [Description("卖三量")]
        SellThreeAmount = 8,
        [Description("卖四量")]
        SellFourAmount = 9,
        [Description("卖五量")]
        SellFiveAmount = 10,
    }
}
