/*
 * Message carrying a quote code, an event type and market menu types, with LastMarketMenuType
 * holding the previous menu type beside the current one.
 */
using QUABERIX.Common.Models;
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class MarketChartMessage :MessageBase
    {
        public QuoteCode QuoteCode { get; set; }
        public EventType EventType { get; set; }

        public MarketMenuType MarketMenuType { get; set; }
        public bool IsSpecifyChart { get; set; }
        public MarketMenuType LastMarketMenuType { get; set; }
    }
}
