/*
 * Same shape as the put-back cancel request: the constructor passes the user to the base Request,
 * and EntrustNo is set afterwards.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 收益凭证认购撤单
    /// </summary>
    public class IncomeBondWithdrawRequest: Request
    {

        public IncomeBondWithdrawRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo {get;set;}


    }
}
