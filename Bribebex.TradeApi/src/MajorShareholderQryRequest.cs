/*
 * A query request that carries only the user passed to its base.
 */
namespace Bribebex.TradeApi
{
    public class MajorShareholderQryRequest:Request
    {
         public MajorShareholderQryRequest(IUser user) : base(user)
        {
        }
    }
}
