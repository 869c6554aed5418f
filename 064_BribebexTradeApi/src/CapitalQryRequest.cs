
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Capital query with no parameters of its own; the user passed in is the only input.
    /// </summary>
    public class CapitalQryRequest : Request
    {
        /// <summary>
        /// The user alone identifies which account's capital is read.
        /// </summary>
        public CapitalQryRequest(IUser user)
            : base(user)
        {
        }
    }
}
