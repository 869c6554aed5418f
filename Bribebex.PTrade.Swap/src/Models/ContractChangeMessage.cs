/*
 * Payload-free message that ReturnSwapViewModel publishes to say the selected contract changed.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Swap.Models
{
    public class ContractChangeMessage : MessageBase
    {
        public ContractChangeMessage()
            : base()
        {

        }
    }
}
