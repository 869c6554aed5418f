namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 使用这个消息进行退出插件通知
    /// </summary>
    public class ClientLogoutMessage : MessageBase
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 用户类型
        /// </summary>
        public UserType UserType { get; set; }
    }
}
