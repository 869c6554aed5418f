/*
 * Logout request that adds no fields; its constructor passes the user to Request.
 */
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public class SwapLogoutRequest : Request
    {
        public SwapLogoutRequest(IUser user) : base(user)
        {
        }
    }
}
