/*
 * Request type with no fields; its constructor only hands the user to Request.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapHeartBeatRequest : Request
    {
        public SwapHeartBeatRequest(IUser user) : base(user)
        {
        }
    }
}
