/*
 * Request that holds a contract id, a PDSubClass string and an int OrderDate; the int is zero if
 * never set.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapGetSplitFinishRequest : Request
    {
        public SwapGetSplitFinishRequest(IUser user) : base(user)
        {
        }

        public string ContractId { get; set; }
        public string PDSubClass { get; set; }
        public int OrderDate { get; set; }
    }
}
