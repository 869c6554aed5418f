
/*
 * Adds no fields, so it carries only the user passed to the base class.
 */
namespace Bribebex.TradeApi
{
    public class ClientCapitalQryRequest : Request
    {
        public ClientCapitalQryRequest(IUser user)
            : base(user)
        {
        }
    }
}
