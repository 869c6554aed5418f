/*
 * Carries only a trade identifier string, with no other data.
 */
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ZALBELIXTradeMessage:MessageBase
    {
        public string TradeId { get; set; }
    }
}
