/*
 * Message carrying a quote code plus a flag marking a market-only refresh.
 */
using QUABERIX.Common.Models;
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class H5QuoteCodeMessage : MessageBase
    {
        public QuoteCode QuoteCode { get; set; }
        public bool IsOnlyRefreshMarket { get; set; }
    }
}
