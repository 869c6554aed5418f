/*
 * Request that carries a contract id, an int value date and a trade unit string, all set through
 * properties after construction.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapDealDetailQryRequest : Request
    {
        public SwapDealDetailQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }

        public int ValueDate { get; set; }

        public string TradeUnit { get; set; }
    }
}
