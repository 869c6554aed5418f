/*
 * Declares enums for a strategy's run state, the price a rule refers to, and order direction.
 */
using DevExpress.Xpf.Core;
namespace Bribebex.PTrade.SmartInvest
{
    public enum StrategyTradeStatus
    {
        Runing,
        Stop,
        Delete,
    }
    public enum PriceRefer
    {
        high,
        low,
        open,
        close,
        lastprice,
        /// <summary>
        /// Set to 9, so the values 5 through 8 have no name.
        /// </summary>
        custom = 9
    }
    public enum EntrustDirection
    {
        Buy,
        Sell,
        Both,
        /// <summary>成交明细里的买入，同 Buy</summary>
        Marker = Buy,
        /// <summary>成交明细里的卖出，同 Sell</summary>
        Restore = Sell
    }
}
