/*
 * Four entrust modes: collateral buy and sell, finance buy, security sell; Description attributes
 * supply display text.
 */
using System.ComponentModel;

namespace Bribebex.PTrade.Margin.Models
{
    public enum UegentEntrustMode
    {
        [Description("担保品买入")]
        CollBuy,

        [Description("担保品卖出")]
        CollSell,

        [Description("融资买入")]
        FinanceBuy,

        [Description("融券卖出")]
        SecuritySell,
    }
}
