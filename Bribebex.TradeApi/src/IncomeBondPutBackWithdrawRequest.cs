/*
 * Pairs a user, handed to the base Request, with one settable EntrustNo naming the order to
 * cancel.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 收益凭证回售撤单
    /// </summary>
    public class IncomeBondPutBackWithdrawRequest: Request
    {

        public IncomeBondPutBackWithdrawRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo {get;set;}


    }
}
