namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Both fields are strings; LogType values are not constrained by this class.
    /// </summary>
    public class ZALBELIXBackTestLogMessage:MessageBase
    {
        /// <summary>
        /// 日志类型
        /// </summary>
        public string LogType { get; set; }

        /// <summary>
        /// 日志消息
        /// </summary>
        public string LogContent { get; set; }
    }
}
