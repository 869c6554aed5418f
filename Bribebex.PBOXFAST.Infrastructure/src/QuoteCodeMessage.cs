/*
 * Message carrying a quote code with trade context: message and ETF trade types as strings, flash
 * and grab flags, flash market info and a decimal previous close.
 */
using QUABERIX.Common.Models;
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class QuoteCodeMessage : MessageBase
    {
        public QuoteCode QuoteCode { get; set; }
        public string MsgType { get; set; }
        public string ETFTradeType { get; set; }

        public bool IsFlashTrade { get; set; }
        public FlashStockMarketInfo StockMarketInfo { get; set; }
        public decimal PreClose { get; set; }
        public bool IsGrabTrade { get; set; }
    }
}
