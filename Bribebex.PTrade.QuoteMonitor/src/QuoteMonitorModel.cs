/*
 * Defines message shapes: a publish message of function_id plus dynamic data, a response of error
 * number, reply text and string body, and a request of function_id plus parameters.
 */
namespace Bribebex.PTrade.QuoteMonitor
{
    public class QuoteMonitorPublish
    {
        public string function_id { get; set; }
        public dynamic data { get; set; }
    }

    public class QuoteMonitorResponse
    {
        public int error_no { get; set; }

        public string reply_info { get; set; }

        public string body { get; set; }
    }

    /// <summary>
    /// 请求响应模式收到的请求，prams为function_id对应的请求列表
    /// </summary>
    public class QuoteMonitorRequest
    {
        public string function_id { get; set; }

        public object prams { get; set; }
    }
}
