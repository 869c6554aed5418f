using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// What the handicap-spread screen reads of a monitor besides its own fields: its quote code
    /// and the reference stock's best prices.
    /// </summary>
    public partial class HandicapSpreadTradeMonitorInfo
    {
        public QuoteCode QuoteCode => new QuoteCode(StockCode, MarketCode);

        /// <summary>The reference stock's bid 1 (0 before its first snapshot).</summary>
        public double TargetBuyPrice1 => _targetMonitorQuote == null ? 0 : QuoteHelper.GetHandicapPrice(_targetMonitorQuote, Handicap.Buy1);

        /// <summary>The reference stock's ask 1 (0 before its first snapshot).</summary>
        public double TargetSellPrice1 => _targetMonitorQuote == null ? 0 : QuoteHelper.GetHandicapPrice(_targetMonitorQuote, Handicap.Sell1);
    }
}
