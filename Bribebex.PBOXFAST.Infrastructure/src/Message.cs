namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 参数变更消息
    /// </summary>
    public class ConfigChangedMessage : MessageBase
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string ConfigName { get; set; }

        public ConfigChangedMessage()
        {
        }
    }

    /// <summary>
    /// 行情恢复消息
    /// </summary>
    public class RestoreMarketMessage : MessageBase
    {
        /// <summary>
        /// 是否恢复
        /// </summary>
        public bool IsRestore { get; set; }

        public RestoreMarketMessage()
        {
        }
    }

    /// <summary>
    /// 网络状态更新消息
    /// </summary>
    public class SessionStatusUpdateMessage : MessageBase
    {
        /// <summary>
        /// 是否连接
        /// </summary>
        public bool IsConnected { get; set; }

        public SessionStatusUpdateMessage()
        {
        }
    }
}
