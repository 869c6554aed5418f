/*
 * Algo business IP and port query; it adds no fields and only passes the user to the base.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法业务IP端口查询
    /// 
    /// </summary>
    public class AlgoBusIpAddressQryRequest: Request
    {

        public AlgoBusIpAddressQryRequest(IUser user)
            : base(user)
        {

        }
    }
}
