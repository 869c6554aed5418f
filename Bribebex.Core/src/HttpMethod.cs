/*
 * Sends form-style GET and POST requests and returns the response body as text. Callers set Url,
 * add headers and parameters, then call Get or Post. Each call copies the headers, picks the
 * cookies, writes any parameters, reads the response and stores its cookies in one static
 * container shared by all instances. Parameters are kept as a query string, placed in the URL for
 * GET and in the body for POST.
 */
using Bribebex.Core;
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// Http请求
    /// </summary>
    public class HttpMethod
    {
        private Dictionary<String, String> headers;

        /// <summary>
        /// Holds key=value pairs joined by '&amp;'. Nothing clears the builder, so parameters added
        /// to an instance go out with each later Get or Post on it.
        /// </summary>
        private StringBuilder parameters;

        /// <summary>
        /// Static, so cookies received through any instance are sent by later requests from every
        /// instance in the process.
        /// </summary>
        public static CookieContainer CookieContainer { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        public String Url { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public Encoding Encoding { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// When non-empty, the cookies parsed from this header are sent instead of those in the
        /// shared container.
        /// </summary>
        public String CookieHeader { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static HttpMethod()
        {
            CookieContainer = new CookieContainer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HttpMethod()
        {
            this.headers = new Dictionary<String, String>();
            this.parameters = new StringBuilder();
            this.Encoding = Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddHeadersToHttpRequest(HttpWebRequest httpRequest)
        {
            foreach (KeyValuePair<String, String> header in headers)
            {
                httpRequest.Headers.Add(header.Key, header.Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCookiesToHttpRequest(HttpWebRequest httpRequest)
        {
            // A fresh container is built per request, so whatever the request stores lands in this
            // container. Cookies reach the shared container only through
            // GetCookiesFromHttpResponse.
            CookieContainer cookieContainer = new();
            if (string.IsNullOrEmpty(CookieHeader))
            {
                CookieCollection cookies = CookieContainer.GetCookies(httpRequest.RequestUri);
                cookieContainer.Add(cookies);
            }
            else
            {
                // ConvertCookie fills a missing domain from Url, so Url must already hold an
                // absolute address here.
                CookieCollection cookies = ConvertCookie(CookieHeader);
                cookieContainer.Add(cookies);
            }
            httpRequest.CookieContainer = cookieContainer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddParametersToHttpRequest(HttpWebRequest httpRequest)
        {
            // With no parameters, nothing is written and ContentLength stays unset.
            if (parameters.Length > 0)
            {
                // ContentLength is the byte count in the instance's Encoding, not the character
                // count. For example, two Chinese characters in UTF-8 give 6 bytes.
                var data = Encoding.GetBytes(parameters.ToString());

                httpRequest.ContentLength = data.Length;
                using (var writer = httpRequest.GetRequestStream())
                {
                    writer.Write(data, 0, data.Length);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetResponseString(HttpWebResponse httpResponse)
        {
            // The charset comes from a substring test on Content-Type, with GB2312 tried before
            // GBK. Any other charset, or a missing header, is decoded as UTF-8.
            Encoding encoding = System.Text.Encoding.UTF8;
            string contentType = httpResponse.ContentType;
            if (contentType != null)
            {
                if (contentType.ToLower().Contains("gb2312"))
                {
                    encoding = System.Text.Encoding.GetEncoding("GB2312");
                }
                else if (contentType.ToLower().Contains("gbk"))
                {
                    encoding = System.Text.Encoding.GetEncoding("GBK");
                }
                else if (contentType.ToLower().Contains("iso-8859-1"))
                {
                    encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
                }
            }
            string responseContent = String.Empty;
            using (var stream = httpResponse.GetResponseStream())
            {
                using (var reader = new System.IO.StreamReader(stream, encoding))
                {
                    responseContent = reader.ReadToEnd();
                }
            }
            return responseContent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetCookiesFromHttpResponse(HttpWebResponse httpResponse)
        {
            // If the response exposes a cookie collection, it is used and the raw Set-Cookie
            // header is ignored. The header is parsed only when Cookies is null.
            if (httpResponse.Cookies != null)
            {
                CookieContainer.Add(httpResponse.Cookies);
                return;
            }

            string cookieHeaderValue = httpResponse.Headers[HttpResponseHeader.SetCookie];
            if (!String.IsNullOrEmpty(cookieHeaderValue))
            {
                var cookies = ConvertCookie(cookieHeaderValue);
                CookieContainer.Add(cookies);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CookieCollection ConvertCookie(String cookieHeader)
        {
            // Each match is one cookie: a name=value pair followed by up to seven optional
            // expires, Path, domain, HttpOnly or Version parts, or separators. The expires part
            // may start with one 'word,', so a weekday and its comma stay with the date.
            const string ValueReg = @"(?:[\s]*([\w]+)=([^;,]+)){1}(?:(?:;[\s]?expires=((?:\w+,)?[^;,\+]+))|(?:;[\s]*Path=([/\w.:]+))|(?:;[\s]?domain=([-_.:\w]+;?))|(?:;[\s]*(HttpOnly))|(?:;[\s]*Version=(\d);?)|(?:(?=,))|(?:[\s;]*)){1,7}";
            var cookies = new CookieCollection();
            // The appended comma lets the last cookie end the same way as the others, at a comma.
            MatchCollection matchs = new Regex(ValueReg).Matches(cookieHeader + ",");
            foreach (Match match in matchs)
            {
                Cookie cookie = new Cookie();
                var props = match.Value.Split(';');
                for (int i = 0; i < props.Length; i++)
                {
                    // Splitting into at most two parts keeps any later '=' in the value. For
                    // example, 'a=b=c' gives name 'a' and value 'b=c'.
                    var keyVal = props[i].Split(new[] { '=' }, 2);
                    if (keyVal.Length == 1)
                    {
                        if (keyVal[0].Trim().Equals("HttpOnly", StringComparison.OrdinalIgnoreCase))
                        {
                            cookie.HttpOnly = true;
                        }
                        continue;
                    }
                    var key = keyVal[0].Trim();
                    var val = keyVal[1].Trim();
                    if (i == 0)
                    {
                        cookie.Name = key;
                        cookie.Value = val;
                    }
                    else if (key.Equals("domain", StringComparison.OrdinalIgnoreCase))
                    {
                        cookie.Domain = val;
                    }
                    else if (key.Equals("expires", StringComparison.OrdinalIgnoreCase))
                    {
                        // If the text does not parse, date is DateTime.MinValue and that value is
                        // still assigned.
                        DateTime.TryParse(val, out DateTime date);
                        cookie.Expires = date;
                    }
                    else if (key.Equals("path", StringComparison.OrdinalIgnoreCase))
                    {
                        cookie.Path = val;
                    }
                    else if (key.Equals("version", StringComparison.OrdinalIgnoreCase))
                    {
                        cookie.Version = Convert.ToInt32(val);
                    }
                }
                // A cookie without a domain takes one derived from Url, and a cookie without a
                // path takes '/'.
                if (String.IsNullOrEmpty(cookie.Domain))
                {
                    cookie.Domain = ConvertDomain(Url);
                }
                if (String.IsNullOrEmpty(cookie.Path))
                {
                    cookie.Path = "/";
                }
                cookies.Add(cookie);
            }
            return cookies;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String ConvertDomain(String url)
        {
            // new Uri throws if url is null or not absolute. Host carries no port.
            var uri = new Uri(url);
            var domain = uri.Host;
            var host = domain.Split(':')[0];
            // A host that StringHelper.IsIP accepts is returned unchanged.
            if (StringHelper.IsIP(host))
            {
                return host;
            }
            var hosts = domain.Split('.');
            int length = hosts.Length;
            if (length < 3)
            {
                return domain;
            }
            if (hosts[length - 1].Length < 3 && hosts[length - 2].Length <= 3)
            {
                return String.Join(".", hosts, length - 3, 3);
            }
            else
            {
                return String.Join(".", hosts, length - 2, 2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddHeader(String key, String value)
        {
            // Dictionary.Add throws on a repeated key, so each header name can be added only once
            // per instance.
            headers.Add(key, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddParam(String key, String value)
        {
            if (parameters.Length > 0)
                parameters.Append('&');
            // Neither key nor value is escaped, so callers pass already-encoded text. For example,
            // adding a=1 and then b=2 gives a=1&b=2.
            parameters.AppendFormat("{0}={1}", key, value);
        }

        /// <summary>
        /// 发送Get请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String Get()
        {
            String requestUri = Url;
            if (parameters.Length > 0)
            {
                // The parameters always follow a new '?', so they form the whole query of the
                // request.
                requestUri += String.Format("?{0}", parameters);
            }
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(requestUri);
            httpRequest.Method = "GET";
            AddHeadersToHttpRequest(httpRequest);
            AddCookiesToHttpRequest(httpRequest);
            // GetResponse throws WebException on error statuses and network failures, in which
            // case no cookies are stored.
            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            GetCookiesFromHttpResponse(httpResponse);
            return GetResponseString(httpResponse);
        }

        /// <summary>
        /// 发送Post请求
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String Post()
        {
            // This sets the protocol for the whole process, so later requests of any kind, GET
            // included, use TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(Url);
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            AddHeadersToHttpRequest(httpRequest);
            AddCookiesToHttpRequest(httpRequest);
            AddParametersToHttpRequest(httpRequest);
            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            GetCookiesFromHttpResponse(httpResponse);
            return GetResponseString(httpResponse);
        }
    }
}
