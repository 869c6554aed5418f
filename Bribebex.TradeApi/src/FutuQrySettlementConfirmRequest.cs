/*
 * Carries no fields of its own; only the user reaches the FutuRequest base.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询结算日期
    /// </summary>
    public class FutuQrySettlementConfirmRequest : FutuRequest
    {
        public FutuQrySettlementConfirmRequest(IUser user) : base(user)
        {
        }
    }
}
