/*
 * Message pairing a quote code with an event type, nothing else.
 */
using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class OptionalStockMessage : MessageBase
    {
        public QuoteCode QuoteCode { get; set; }
        public EventType EventType { get; set; }
    }
}
