
/*
 * Defines a quota query request that adds no fields of its own and forwards only the user to the
 * Request base.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 申购额度查询
    /// </summary>
    public class PurchaseQuotaQryRequest : Request
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PurchaseQuotaQryRequest(IUser user)
            : base(user)
        {
        }
    }
}
