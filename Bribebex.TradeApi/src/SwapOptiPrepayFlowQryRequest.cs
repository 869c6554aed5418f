/*
 * Request with a contract id string and an int value date, the same members as
 * SwapOptiPrePayQryRequest.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapOptiPrepayFlowQryRequest : Request
    {
        public SwapOptiPrepayFlowQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }
        public int ValueDate { get; set; }
    }
}
