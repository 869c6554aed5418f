/*
 * Like the rate request, it adds no properties and only forwards the user to Request.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询待偿合约变更记录 (MarginDebtsChangeQry)
    /// </summary>
    public class MarginDebtsChangeQryRequest: Request
    {
        public MarginDebtsChangeQryRequest(IUser user) : base(user)
        {
        }
    }
}
