/*
 * Heartbeat query with no fields of its own; it passes only the user on.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 心跳包查询
    /// 
    /// </summary>
    public class BizSecuHeartbeatRequest: Request
    {

        public BizSecuHeartbeatRequest(IUser user)
            : base(user)
        {

        }
    }
}
