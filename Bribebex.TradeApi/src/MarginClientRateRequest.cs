
/*
 * Adds no properties; the constructor only passes the user on to the base Request.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询融资融券可融标的证券的折算率
    /// </summary>
    public class MarginClientRateRequest : Request
    {
        public MarginClientRateRequest(IUser user) : base(user)
        {
        }

    }
}
