/*
 * Declares a Request subtype that adds no data; its constructor only passes the user to the base.
 */
namespace Bribebex.TradeApi
{
    using Newtonsoft.Json;
    using Bribebex.Debug;

    public class MarginQuoteAdjustQryRequest : Request
    {
        public MarginQuoteAdjustQryRequest(IUser user) : base(user)
        {
        }
    }
}
