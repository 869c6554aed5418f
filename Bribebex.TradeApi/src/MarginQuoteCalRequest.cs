/*
 * A Request subtype with no members of its own beyond a constructor that passes the user on.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MarginQuoteCalRequest : Request
    {
        public MarginQuoteCalRequest(IUser user) : base(user)
        {
        }
    }
}
