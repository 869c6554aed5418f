using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 通知消息
    /// </summary>
    public class PromptMessage : MessageBase
    {
        /// <summary>
        /// 通知类型
        /// </summary>
        public NotificationType NotificationType { get; set; }

        /// <summary>
        /// 消息图标
        /// </summary>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public object Message { get; set; }
    }
}
