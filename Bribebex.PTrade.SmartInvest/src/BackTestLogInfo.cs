namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 回测日志信息
    /// </summary>
    public class BackTestLogInfo
    {
        /// <summary>
        /// 日志内容
        /// </summary>
        public string log_content { get; set; }
        /// <summary>
        /// 本次请求的offset值
        /// </summary>
        public string offset { get; set; }
    }
}
