/*
 * Holds the outcome of a forwarded request: status code, body text, cookie container and, after a
 * redirect, the final address.
 */
using System.Net;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// Http响应类
    /// </summary>
    public class HttpResponse
    {
        /// <summary>
        /// HTTP状态码
        /// </summary>
        public HttpStatusCode Status { get; set; }
        /// <summary>
        /// 返回内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 仅仅在重定向后出现，表示redirect后的地址
        /// </summary>
        public string ResponseUri { get; set; }
        /// <summary>
        /// Cookie状态
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// responseUri defaults to null, so callers that saw no redirect can omit it and
        /// ResponseUri stays null.
        /// </summary>
        public HttpResponse(HttpStatusCode status, string content, CookieContainer cookieContainer, string responseUri = null)
        {
            this.Status = status;
            this.Content = content;
            this.CookieContainer = cookieContainer;
            this.ResponseUri = responseUri;
        }
    }
}
