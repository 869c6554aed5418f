/*
 * Sends one HTTP request described by an HttpRequestBuilder and turns the reply into an
 * HttpResult. The builder's form pairs are encoded into one string. That string is appended to the
 * URL for GET, or written as the body when the method matches the string resolved at 278. The
 * builder's cookie container is created if absent, and the same instance is used by the request
 * and returned in the result, so cookies set by the server carry into later sends from that
 * builder. Failures that yield no response come back as a result with an empty body and null
 * cookies instead of an exception.
 */
using HttpResults;
using Enums;
using HttpRequests;
using QUABERIX.Community.Strings;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace HttpExecution
{
    internal class RequestExecutor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HttpResult Execute(HttpRequestBuilder o)
        {
            string url = o.BuildUrl();
            StringBuilder stringBuilder = new StringBuilder();
            if (o.FormData() != null)
            {
                for (int index = 0; index < o.FormData().Count; ++index)
                {
                    // With skipping on, a pair is dropped when its key or value is null or empty;
                    // with it off, a null value becomes an empty string. Only values go through
                    // Uri.EscapeDataString, while keys are inserted as given.
                    if (o.SkipEmptyValues())
                    {
                        if (!string.IsNullOrEmpty(o.FormData().Keys[index]) && !string.IsNullOrEmpty(o.FormData().Get(index)))
                            stringBuilder.Append(string.Format(StringResolver.iDJNOHtv0F(6), o.FormData().Keys[index], Uri.EscapeDataString(o.FormData().Get(index))));
                    }
                    else
                        stringBuilder.Append(string.Format(StringResolver.iDJNOHtv0F(6), o.FormData().Keys[index], Uri.EscapeDataString(o.FormData().Get(index) ?? "")));
                }
                // Strips the last character appended. The test is greater than one, not zero, so a
                // one-character result is kept whole.
                if (stringBuilder.Length > 1)
                    stringBuilder.Remove(stringBuilder.Length - 1, 1);
            }
            // The encoded pairs reach the URL only for GET; for other methods they are sent only
            // in the body branch below, and otherwise they are discarded.
            if (o.Method() == HttpMethod.GET && !string.IsNullOrEmpty(stringBuilder.ToString()))
                url = string.Format(StringResolver.iDJNOHtv0F(26), url, stringBuilder);
            HttpWebRequest httpWebRequest;
            // The case-insensitive prefix match picks URLs that get HTTP/1.0. Setting the callback
            // here changes ServicePointManager for every request in the process, not just this
            // one.
            if (url.StartsWith(StringResolver.iDJNOHtv0F(44), StringComparison.OrdinalIgnoreCase))
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                if (httpWebRequest != null)
                    httpWebRequest.ProtocolVersion = HttpVersion.Version10;
            }
            else
                httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
            // A created request that is not an HttpWebRequest casts to null and gets a NotFound
            // result without any network call.
            if (httpWebRequest == null)
                return new HttpResult(HttpStatusCode.NotFound, "", null);
            httpWebRequest.AllowAutoRedirect = o.AllowRedirect();
            httpWebRequest.Referer = o.Referer();
            // A null proxy makes the request bypass any system proxy.
            httpWebRequest.Proxy = null;
            httpWebRequest.Method = o.Method().ToString();
            // WebHeaderCollection rejects restricted headers such as User-Agent with
            // ArgumentException, so those must not be added through the builder.
            httpWebRequest.Headers.Add(o.Headers());
            httpWebRequest.UserAgent = StringResolver.iDJNOHtv0F(58);
            // The timeout is in milliseconds and bounds both GetRequestStream and GetResponse.
            httpWebRequest.Timeout = 5000;
            // The container is stored back into the builder, so the builder, the request and the
            // returned HttpResult share one instance.
            if (o.Cookies() == null)
                o.SetCookies(new CookieContainer());
            httpWebRequest.CookieContainer = o.Cookies();
            HttpWebResponse httpWebResponse;
            try
            {
                if (httpWebRequest.Method == StringResolver.iDJNOHtv0F(278))
                {
                    // ContentType has to be set before GetRequestStream, because headers cannot
                    // change once the stream is open.
                    httpWebRequest.ContentType = StringResolver.iDJNOHtv0F(290);
                    byte[] bytes = Encoding.UTF8.GetBytes(stringBuilder.ToString());
                    using (Stream requestStream = httpWebRequest.GetRequestStream())
                    {
                        requestStream.Write(bytes, 0, bytes.Length);
                        requestStream.Flush();
                    }
                }
                // GetResponse throws WebException on 4xx and 5xx statuses. The catch takes the
                // response from the exception, so error pages still return their real status and
                // body. Timeouts and connection failures leave the response null.
                httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                httpWebResponse = ex.Response as HttpWebResponse;
            }
            // BadRequest here means no response arrived at all, not that the server answered 400.
            if (httpWebResponse == null)
                return new HttpResult(HttpStatusCode.BadRequest, "", null);
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                if (responseStream != null)
                {
                    // StreamReader decodes as UTF-8 and detects a byte order mark, but it does not
                    // use the charset the response declares.
                    using (StreamReader streamReader = new StreamReader(responseStream))
                        return new HttpResult(httpWebResponse.StatusCode, streamReader.ReadToEnd(), o.Cookies());
                }
            }
            // Reached only when the response has no stream.
            return new HttpResult(HttpStatusCode.NotFound, "", null);
        }
    }
}
