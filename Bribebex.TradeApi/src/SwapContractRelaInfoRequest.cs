/*
 * Request type that adds no fields; its constructor only passes the user on to Request.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapContractRelaInfoRequest : Request
    {
        public SwapContractRelaInfoRequest(IUser user) : base(user)
        {
        }
    }
}
