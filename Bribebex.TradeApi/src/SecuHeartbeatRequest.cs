/*
 * Defines a request that adds no fields to the user-bound Request base.
 */
using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    public class SecuHeartbeatRequest : Request
    {
        public SecuHeartbeatRequest(IUser user) : base(user)
        {
        }

    }
}
