/*
 * Login parameters for intention lending trade, passed to the Request base with the user.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 意向借贷交易登录请求
    /// </summary>
    public class IntentionLoginRequest : Request
    {
        public IntentionLoginRequest(IUser user) : base(user)
        {
            // Defaults the account type to 1, the special account value.
            AccessAccountType = 1;
        }

        /// <summary>
        /// 账户类型 1:专户 2:集中交易通账户
        /// </summary>
        public int AccessAccountType { get; set; }
        public string StockAccount { get; set; }
        public string SeatNo { get; set; }
        public int ExchangeType { get; set; }
    }
}
