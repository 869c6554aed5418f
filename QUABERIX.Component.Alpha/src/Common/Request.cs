/*
 * Describes one HTTP call: base address, resource, method, headers, parameters and transport
 * options, filled through chainable Add methods. GetResponse hands the object to
 * WebRequestHelper.Read and logs the outcome at debug level, while BuildUri renders the URL with
 * an encoded query string.
 */
using System.Collections.Specialized;
using QUABERIX.Component.Alpha.Common.Enums;
using System;
using System.Text;
using QUABERIX.Component.Alpha.Common.Helper;
using System.Net;
using TORREBEX.Log;

namespace QUABERIX.Component.Alpha.Common
{
    class Request
    {
        public string Domain { get; set; }
        public string Resource { get; set; }
        public string Url => $"{Domain?.TrimEnd('/')}/{Resource?.Replace('\\', '/').TrimStart('/')}";
        public Method Method { get; set; }

        public NameValueCollection Headers { get; set; }
        public NameValueCollection Parameters { get; set; }
        public bool IgnoreEmptyParameter { get; set; }
        public int TimeOut { get; set; } = 50000;
        public CookieContainer CookieContainer { get; set; }
        public bool AllowAutoRedirect { get; set; }
        public Request()
        {
            Domain = string.Empty;
            Resource = string.Empty;
            Headers = new NameValueCollection();
            Parameters = new NameValueCollection();
            IgnoreEmptyParameter = true;
            AllowAutoRedirect = true;
        }
        public Request AddHeaders(string name, string value)
        {
            // NameValueCollection keeps repeated names, appending values rather than replacing
            // them; returning this allows chaining.
            Headers.Add(name, value);
            return this;
        }
        public Request AddHeaders(NameValueCollection headers)
        {
            Headers.Add(headers);
            return this;
        }
        public Request AddParameters(string name, string value)
        {
            Parameters.Add(name, value);
            return this;
        }
        public Request AddParameters(NameValueCollection parameters)
        {
            Parameters.Add(parameters);
            return this;
        }
        /// <summary>
        /// 发送请求得到响应
        /// </summary>
        /// <returns></returns>
        public Response GetResponse()
        {
            var tempDt = DateTime.Now;
            var response = WebRequestHelper.Read(this);
            var tempToken = string.Empty;
            // The parameter string is only built when IO logging is at DEBUG; otherwise the first
            // log line shows an empty query.
            if (AlphaStatic.Logger.IoLogLevel == HSLogLevel.DEBUG)
            {
                foreach (var pkey in Parameters)
                {
                    // Enumerating the collection yields keys; an indexed read joins repeated
                    // values with commas, and nothing here is escaped.
                    var tempPkey = string.Concat(pkey);
                    tempToken += $"{tempPkey}={Parameters[tempPkey]}&";
                }
            }

            AlphaStatic.Logger.LogDebug($"请求路径：{Url}?{tempToken.TrimEnd('&')}，响应耗时：{(DateTime.Now - tempDt).TotalMilliseconds}", null);
            AlphaStatic.Logger.LogDebug($"请求路径：{Url},响应内容:{response.Content}", null);
            return response;
        }

        public string BuildUri()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < Parameters.Count; i++)
            {
                // Values are URL-encoded before being appended.
                sb.Append($"{Parameters.GetKey(i)}={Uri.EscapeDataString(Parameters.Get(i) ?? string.Empty)}&");
            }
            // Drops the trailing ampersand; with no parameters the result is the URL followed by a
            // bare question mark, and keys are appended unescaped.
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return $"{Url}?{sb.ToString()}";
        }
    }
}
