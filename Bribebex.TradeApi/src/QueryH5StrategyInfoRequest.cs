
/*
 * Adds no fields beyond what the Request base gets from the user.
 */
namespace Bribebex.TradeApi
{
    public class QueryH5StrategyInfoRequest : Request
    {
        public QueryH5StrategyInfoRequest(IUser user) : base(user)
        {
        }
    }
}
