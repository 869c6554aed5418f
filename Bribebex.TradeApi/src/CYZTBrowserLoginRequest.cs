/*
 * Request built from a user that carries one extra UfxParam string.
 */
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public class CYZTBrowserLoginRequest : Request
    {
        public CYZTBrowserLoginRequest(IUser user) : base(user)
        {
        }
        public string UfxParam { get; set; }
    }
}
