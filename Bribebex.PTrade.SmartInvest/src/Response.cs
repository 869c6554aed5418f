/*
 * Result of RequestHelper.Send: status code, body text and the cookie store used. On failure paths
 * Send builds it with an empty body and a null CookieContainer, so callers should check before
 * use.
 */
using System.Net;

namespace Bribebex.PTrade.SmartInvest
{
    public class Response
    {
        public Response(HttpStatusCode status, string content, CookieContainer cookieContainer)
        {
            this.Status = status;
            this.Content = content;
            this.CookieContainer = cookieContainer;
        }
        public HttpStatusCode Status {
            get;
            set;
        }
        public string Content {
            get;
            set;
        }
        public CookieContainer CookieContainer {
            get;
            set;
        }
    }
}
