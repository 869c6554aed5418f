/*
 * Request that holds a contract id string and an int value date, which is zero if never set.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapOptiPrePayQryRequest : Request
    {
        public SwapOptiPrePayQryRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }
        public int ValueDate { get; set; }
    }
}
