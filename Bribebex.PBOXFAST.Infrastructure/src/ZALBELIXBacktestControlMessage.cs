namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 智能策略回测控制消息
    /// </summary>
    public class ZALBELIXBacktestControlMessage : MessageBase
    {
        /// <summary>
        /// 信号
        /// </summary>
        public bool Signal{ get; set; }
    }
}
