/*
 * Message types for quant notices, all derived from MessageBase; QuantizationReEnvMessage takes
 * its text at construction, the others are filled through settable properties.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 量化接收通知消息
    /// </summary>
    public class QuantizationReEnvMessage : MessageBase
    {
        /// <summary>
        /// 通知消息
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Being the only constructor, it removes the parameterless one, so every instance must be
        /// given its text.
        /// </summary>
        public QuantizationReEnvMessage(string message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// 取消预下单提示信息
    /// </summary>
    public class WQuantMessage : MessageBase
    {
        public string Type { get; set; }
        public string Id { get; set; }
    }

    /// <summary>
    /// Unlike QuantizationReEnvMessage, it has no constructor, so its text is set after creation.
    /// </summary>
    public class WQuantNoticeMessage : MessageBase
    {
        public string Message { get; set; }
    }
}
