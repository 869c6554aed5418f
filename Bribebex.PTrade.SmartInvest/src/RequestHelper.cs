/*
 * Sends a Request through HttpWebRequest and returns a Response even for HTTP error statuses.
 * Parameters become one form-encoded string placed in the query for GET, in the body for POST and
 * nowhere for other verbs. The request's CookieContainer is created on first use and kept on the
 * Request, so server cookies carry over to later sends. Failures with no server reply map to
 * synthetic BadRequest or NotFound statuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Bribebex.PTrade.SmartInvest
{
    internal static class RequestHelper
    {
        public static Response Send(Request request)
        {
            var url = request.Url;
            var parameterBuilder = new System.Text.StringBuilder();
            if (request.Parameters != null)
            {
                for (var i = 0; i < request.Parameters.Count; i++)
                {
                    if (request.IgnoreEmptyParameter)
                    {
                        // A pair is skipped when its key or value is null, empty or whitespace;
                        // values are UTF-8 URL-encoded, keys are not.
                        if (!request.Parameters.Keys[i].IsEmpty() && !request.Parameters.Get(i).IsEmpty())
                        {
                            parameterBuilder.Append("{0}={1}&".Fill(request.Parameters.Keys[i], System.Web.HttpUtility.UrlEncode(request.Parameters.Get(i), System.Text.Encoding.UTF8)));
                        }
                    }
                    else
                    {
                        parameterBuilder.Append("{0}={1}&".Fill(request.Parameters.Keys[i], System.Web.HttpUtility.UrlEncode(request.Parameters.Get(i), System.Text.Encoding.UTF8)));
                    }
                }
                if (parameterBuilder.Length > 1)
                {
                    // Removes the trailing '&' left by the last pair.
                    parameterBuilder.Remove(parameterBuilder.Length - 1, 1);
                }
            }
            if (request.Method == Method.GET && !string.IsNullOrEmpty(parameterBuilder.ToString()))
            {
                url = "{0}?{1}".Fill(url, parameterBuilder);
            }
            HttpWebRequest webRequest;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                webRequest = WebRequest.Create(url) as HttpWebRequest;
                if (webRequest != null)
                {
                    // Plain http targets are forced to HTTP/1.0.
                    webRequest.ProtocolVersion = HttpVersion.Version10;
                }
            }
            else
            {
                webRequest = WebRequest.Create(url) as HttpWebRequest;
            }
            if (webRequest == null)
            {
                // Create returns a non-HTTP request for schemes such as ftp:, so the cast gives
                // null.
                return new Response(HttpStatusCode.NotFound, "", null);
            }
            webRequest.Proxy = null;
            // The enum member name becomes the verb, so Method.POST selects the body branch below.
            webRequest.Method = request.Method.ToString();
            webRequest.Headers.Add(request.Headers);
            webRequest.UserAgent = "Ptrade";
            webRequest.Timeout = request.TimeOut;
            if (request.CookieContainer == null)
            {
                // Written back so later sends with this Request share its cookies.
                request.CookieContainer = new CookieContainer();
            }
            webRequest.CookieContainer = request.CookieContainer;

            HttpWebResponse webResponse;
            try
            {
                if (webRequest.Method == "POST")
                {
                    webRequest.ContentType = "application/x-www-form-urlencoded";
                    var buffer = System.Text.Encoding.UTF8.GetBytes(parameterBuilder.ToString());
                    using (Stream stream = webRequest.GetRequestStream())
                    {
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Flush();
                    }
                }
                webResponse = webRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                // Error statuses such as 404 raise WebException but still carry a response, which
                // is read like a success.
                webResponse = ex.Response as HttpWebResponse;
            }
            if (webResponse == null)
            {
                // No reply at all, as after a timeout or DNS failure.
                return new Response(HttpStatusCode.BadRequest, "", null);
            }
            try
            {
                using (Stream resStream = webResponse.GetResponseStream())
                {
                    if (resStream != null)
                    {
                        using (StreamReader resReader = new StreamReader(resStream))
                        {
                            return new Response(webResponse.StatusCode, resReader.ReadToEnd(), request.CookieContainer);
                        }
                    }
                }
            }
            catch
            {
                // A failure while reading the body discards the real status.
                return new Response(HttpStatusCode.NotFound, "", null);
            }
            return new Response(HttpStatusCode.NotFound, "", null);
        }
    }  
}
