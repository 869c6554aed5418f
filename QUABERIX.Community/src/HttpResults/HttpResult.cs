/*
 * Carries the outcome of one executed request: the status code, the body text and the cookie
 * container. The constructor passes each value through its setter, and the setters also let
 * callers replace fields later. When Execute builds it from a real response, the container is the
 * builder's own instance. On Execute's failure paths the body is empty and the cookies are null,
 * so Cookies() needs a null check.
 */
using System.Net;
using System.Runtime.CompilerServices;

namespace HttpResults
{
    internal class HttpResult
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private HttpStatusCode statusCode;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string body;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private CookieContainer cookies;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpStatusCode StatusCode()
        {
            return this.statusCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetStatusCode(HttpStatusCode o)
        {
            this.statusCode = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Body()
        {
            return this.body;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBody(string o)
        {
            this.body = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CookieContainer Cookies()
        {
            return this.cookies;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCookies(CookieContainer o)
        {
            this.cookies = o;
        }

        /// <summary>
        /// NotFound and BadRequest also come from local failures in Execute, so the status alone
        /// does not prove the server answered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpResult(HttpStatusCode o, string s, CookieContainer t)
        {
            this.SetStatusCode(o);
            this.SetBody(s);
            this.SetCookies(t);
        }
    }
}
