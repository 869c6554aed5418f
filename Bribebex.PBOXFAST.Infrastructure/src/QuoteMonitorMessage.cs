namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// QuoteMonitorMessage 行情异常监控
    /// </summary>
    public class QuoteMonitorMessage : MessageBase
    {
        /// <summary>
        /// 是否行情已连接
        /// </summary>
        public bool IsQuoteConnected { get; set; } = false;

        /// <summary>
        /// 是否行情已异常
        /// </summary>
        public bool IsQuoteError { get; set; } = false;
    }
}
