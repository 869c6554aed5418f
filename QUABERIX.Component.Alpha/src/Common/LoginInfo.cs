/*
 * Carries the result of a login and the raw result of an HTTP call. LoginInfo's error fields and
 * operator fields map by their exact property names when deserialized with Newtonsoft.Json.
 * Response packs a status code, body text, final URI and the cookie container that was in use.
 */
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;

namespace QUABERIX.Component.Alpha.Common
{
    public class LoginInfo
    {
        public LoginInfo()
        {

        }

        public int errorNo { get; set; }

        public string errorInfo { get; set; }

        public string operator_no { get; set; }

        public string company_id { get; set; }

        public string operator_name { get; set; }

        public string operator_station { get; set; }

        /// <summary>
        /// Cookies and CookieContainer are left out of JSON, so they stay null after
        /// deserialization until code sets them.
        /// </summary>
        [JsonIgnore]
        public List<Cookie> Cookies { get; set; }

        [JsonIgnore]
        internal CookieContainer CookieContainer { get; set; }
    }

    internal class Response
    {
        public HttpStatusCode Status { get; set; }

        public string Content { get; set; }

        public string ResponseUri { get; set; }

        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// responseUri is optional and stays null when the caller leaves it out.
        /// </summary>
        public Response(HttpStatusCode status, string content, CookieContainer cookieContainer, string responseUri = null)
        {
            Status = status;
            Content = content;
            CookieContainer = cookieContainer;
            ResponseUri = responseUri;
        }
    }
}
