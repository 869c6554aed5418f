namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 发送是否包含Option消息
    /// </summary>
    public class OptionFlagMessage : MessageBase
    {
        /// <summary>
        /// 用于指示消息是否包含Option
        /// </summary>
        public bool IsOptionFlag { get; set; }
    }
}
