/*
 * Request that carries only the user, passed to the base Request.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class ClientAllQryRequest : Request
    {
        public ClientAllQryRequest(IUser user):base(user)
        {
            
        }
    }
}
