namespace Bribebex.TradeApi
{
    /// <summary>
    /// 服务响应-客户端合约应答登录请求
    /// </summary>
    public class IntentionLoginResponse : Response
    {
        /// <summary>
        /// 系统日期
        /// </summary>
        /// <value>
        /// The initialize date.
        /// </value>
        public int InitDate { get; set; } = 0;

        /// <summary>
        /// 操作员登录标识
        /// </summary>
        /// <value>
        /// The user token.
        /// </value>
        public string UserToken { get; set; }
    }
}
