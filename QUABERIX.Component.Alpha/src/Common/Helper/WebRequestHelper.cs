/*
 * Sends a form-style HTTP request and wraps the reply. Parameters are URL-encoded into a
 * name=value string that goes into the query for GET or into the body for POST, PUT and DELETE,
 * and cookies persist through the request's CookieContainer. Failures do not throw out of Read:
 * they map to a Response with NotFound or BadRequest status, or to the server's status with an
 * empty body.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using QUABERIX.Component.Alpha.Common.Enums;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    class WebRequestHelper
    {
        public static Response Read(Request request)
        {
            string url = request.Url;
            StringBuilder pamters = new StringBuilder();
            if (request.Parameters != null)
            {
                // With IgnoreEmptyParameter, a pair is dropped when its name or value is null or
                // empty; otherwise every pair is kept, and only values are encoded.
                for (int i = 0; i < request.Parameters.Count; i++)
                {
                    if (request.IgnoreEmptyParameter)
                    {
                        if (!string.IsNullOrEmpty(request.Parameters.Keys[i]) && !string.IsNullOrEmpty(request.Parameters.Get(i)))
                        {
                            pamters.Append(string.Format("{0}={1}&", request.Parameters.Keys[i], HttpUtility.UrlEncode(request.Parameters.Get(i), Encoding.UTF8)));
                        }
                    }
                    else
                    {
                        pamters.Append(string.Format("{0}={1}&", request.Parameters.Keys[i], HttpUtility.UrlEncode(request.Parameters.Get(i), Encoding.UTF8)));
                    }
                }

                // Drops the trailing ampersand, so "a=1&b=2&" becomes "a=1&b=2".
                if (pamters.Length > 1)
                {
                    pamters.Remove(pamters.Length - 1, 1);
                }
            }

            if (request.Method == Method.GET)
            {
                if (!string.IsNullOrEmpty(pamters.ToString()))
                {
                    url = string.Format("{0}?{1}", url, pamters);
                }
            }

            HttpWebRequest webRequest;
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // Resets the process-wide validation callback so default certificate checks apply;
                // HTTPS requests are then sent as HTTP 1.0.
                ServicePointManager.ServerCertificateValidationCallback = null;
                webRequest = WebRequest.Create(url) as HttpWebRequest;
                if (webRequest != null)
                {
                    webRequest.ProtocolVersion = HttpVersion.Version10;
                }
            }
            else
            {
                webRequest = WebRequest.Create(url) as HttpWebRequest;
            }

            if (webRequest == null)
            {
                // Returned when the created request is not an HTTP one.
                return new Response(HttpStatusCode.NotFound, "", null, null);
            }

            // 不使用默认凭据
            webRequest.UseDefaultCredentials = false;
            webRequest.AllowAutoRedirect = request.AllowAutoRedirect;
            webRequest.Proxy = null;
            webRequest.Method = request.Method.ToString();
            webRequest.Headers.Add(request.Headers);
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/56.0.2924.87 Safari/537.36";
            webRequest.Timeout = request.TimeOut;

            if (request.CookieContainer == null)
            {
                // Stored back on the request so a later call with the same request object reuses
                // cookies set by this reply.
                request.CookieContainer = new CookieContainer();
            }

            webRequest.CookieContainer = request.CookieContainer;

            HttpWebResponse response;
            try
            {
                // Methods other than these and GET never send the parameters.
                if (webRequest.Method == "POST" || webRequest.Method == "PUT" || webRequest.Method == "DELETE")
                {
                    webRequest.ContentType = "application/x-www-form-urlencoded";
                    byte[] postBytes = Encoding.UTF8.GetBytes(pamters.ToString());
                    using (Stream stream = webRequest.GetRequestStream())
                    {
                        stream.Write(postBytes, 0, postBytes.Length);
                        stream.Flush();
                    }
                }

                response = webRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                // Error statuses such as 404 arrive as a WebException that still carries the
                // reply, which is then read like a success; a failure with no reply leaves
                // response null.
                response = ex.Response as HttpWebResponse;
                AlphaStatic.Logger.LogException(ex);
            }

            // With no reply at all, BadRequest is returned and no cookies come back.
            if (response == null)
            {
                return new Response(HttpStatusCode.BadRequest, "", null, null);
            }

            try
            {
                using (Stream stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            Response iTripResponse = new Response(response.StatusCode, reader.ReadToEnd(), request.CookieContainer, response.ResponseUri.ToString());
                            return iTripResponse;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A read failure keeps the status and final URI but drops the body.
                return new Response(response.StatusCode, "", request.CookieContainer, response.ResponseUri.ToString());
            }
            finally
            {
                // The reply is closed here on every way out, after it has been read.
                response.Close();
            }

            // Reached only when the reply has no stream.
            return new Response(HttpStatusCode.NotFound, "", null, null);
        }
    }
}
