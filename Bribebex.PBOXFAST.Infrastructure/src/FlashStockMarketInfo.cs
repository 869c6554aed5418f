/*
 * Carries one flash market event: its event type, a price as a double and an amount as an int.
 */
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 闪电行情
    /// </summary>
    public class FlashStockMarketInfo
    {
        public EventType EventType { get; set; }

        public double Price { get; set; }

        public int Amount { get; set; }
    }
}
