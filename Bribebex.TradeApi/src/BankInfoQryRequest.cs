using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///     银行列表查询
    /// </summary>
    public class BankInfoQryRequest : Request
    {
        /// <summary>
        ///     构造一个银行列表查询。
        /// </summary>
        /// <param name="user">交易账户</param>
        public BankInfoQryRequest(IUser user) : base(user)
        {
        }
    }
}
