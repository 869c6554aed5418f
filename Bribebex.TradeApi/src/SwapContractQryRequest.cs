/*
 * Request type that carries a position string and a request number, both strings that stay null
 * until the caller sets them.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapContractQryRequest : Request
    {
        public SwapContractQryRequest(IUser user) : base(user)
        {
        }

        public string PositionStr { get; set; }

        public string RequestNum { get; set; }
    }
}
