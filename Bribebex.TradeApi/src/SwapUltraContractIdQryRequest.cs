/*
 * Adds no fields; the request carries only the base user.
 */
namespace Bribebex.TradeApi
{
    public class SwapUltraContractIdQryRequest : Request
    {
        public SwapUltraContractIdQryRequest(IUser user)
            : base(user)
        {
        }
    }
}
