/*
 * Adds no fields; the request carries only the base user.
 */
namespace Bribebex.TradeApi
{
    public class SwapUnSplitQryRequest : Request
    {
        public SwapUnSplitQryRequest(IUser user)
            : base(user)
        {
        }
    }
}
