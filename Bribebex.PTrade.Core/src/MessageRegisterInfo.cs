using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 消息注册信息
    /// </summary>
    public class MessageRegisterInfo
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public EventBase Event { get; set; }

        /// <summary>
        /// 订阅对象
        /// </summary>
        public SubscriptionToken Token { get; set; }
    }
}
