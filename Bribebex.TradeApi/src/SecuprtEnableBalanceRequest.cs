/*
 * Request that adds no fields; its constructor only passes the user to Request.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public class SecuprtEnableBalanceRequest : Request
    {
        public SecuprtEnableBalanceRequest(IUser user) : base(user)
        {

        }
    }
}
