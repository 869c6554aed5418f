/*
 * Message that wraps one swap code query response, held in the settable Code property.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Swap.Models
{
    public class SwapCodeInputMessage : MessageBase
    {
        public SwapCodeQryResponse Code { get; set; }

        public SwapCodeInputMessage():base()
        {

        }
    }
}
