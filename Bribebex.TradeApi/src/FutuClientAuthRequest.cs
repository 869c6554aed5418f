namespace Bribebex.TradeApi
{
    /// <summary>
    /// 富途客户端鉴权请求
    /// </summary>
    public class FutuClientAuthRequest : FutuRequest
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FutuClientAuthRequest()
            : base(null)
        {
        }
        /// <summary>
        /// AppId
        /// </summary>
        public string AppId { get; set; }
        /// <summary>
        /// 会话id
        /// </summary>
        public string SessionId { get; set; }
        /// <summary>
        /// 加密后的会话id
        /// </summary>
        public string EncryptedSessionId { get; set; }
    }
}
