/*
 * Request with a contract id, an int value date and a trade unit string, the same members as
 * SwapDealDetailQryRequest.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapOptiValueTableQryRequest : Request
    {
        public SwapOptiValueTableQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }

        public int ValueDate { get; set; }

        public string TradeUnit { get; set; }
    }
}
