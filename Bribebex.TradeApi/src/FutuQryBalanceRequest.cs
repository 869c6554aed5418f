using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询资金账户信息
    /// </summary>
    public class FutuQryBalanceRequest : FutuRequest
    {
        /// <summary>
        /// 实例化
        /// </summary>
        public FutuQryBalanceRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 币种
        /// </summary>
        public string MoneyType { get; set; }
    }
}
