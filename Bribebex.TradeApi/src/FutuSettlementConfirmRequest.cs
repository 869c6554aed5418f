/*
 * Adds no parameters: the user handed to the FutuRequest base is all it carries.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货结算单确认
    /// </summary>
    public class FutuSettlementConfirmRequest : FutuRequest
    {
        public FutuSettlementConfirmRequest(IUser user) : base(user)
        {
        }
    }
}
