/*
 * A small HTTP client: a Request collects URL parts, headers, query or form parameters, upload
 * files and a JSON body, and GetResponse hands it to WebRequestHelper.Read. Read builds an
 * HttpWebRequest, writes any body and returns a Response with the status, the text and the cookie
 * container. Many failures come back as a status rather than an exception: an empty URL gives
 * NotFound, and no response at all gives BadRequest. Request's static constructor installs a
 * process-wide certificate callback before the first Request is used, and StringExtensions
 * supplies the string helpers.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    internal class WebRequestHelper
    {
        /// <summary>
        /// Builds the parameter string once and reuses it: it is appended as the query for GET, or
        /// sent as the form body for a POST that has no files and no Body.
        /// </summary>
        public static Response Read(Request request)
        {
            var uri = request.Url;
            // Url returns an empty string when building it throws, so those cases also end here as
            // NotFound with empty content and null cookies.
            if (string.IsNullOrEmpty(uri))
            {
                return new Response(HttpStatusCode.NotFound, "", null);
            }
            var stringBuilder = new StringBuilder();

            if (request.Parameters != null)
            {
                for (var i = 0; i < request.Parameters.Count; i++)
                {
                    // With IgnoreEmptyParameter (true by default), a pair is dropped when its key
                    // or value is null, empty or whitespace; e.g. a=1, b=" ", c="x y" gives
                    // "a=1&c=x+y&", because UrlEncode writes a space as '+'.
                    if (request.IgnoreEmptyParameter)
                    {
                        if (!request.Parameters.Keys[i].IsEmpty() && !request.Parameters.Get(i).IsEmpty())
                        {
                            stringBuilder.Append( string.Format("{0}={1}&", request.Parameters.Keys[i], HttpUtility.UrlEncode(request.Parameters.Get(i), Encoding.UTF8)));
                        }
                    }
                    else
                    {
                        // Here empty values are kept, e.g. "b=&"; keys are not URL-encoded in
                        // either branch.
                        stringBuilder.Append(string.Format("{0}={1}&", request.Parameters.Keys[i], HttpUtility.UrlEncode(request.Parameters.Get(i), Encoding.UTF8)));
                    }
                }
                // Strips the trailing '&' that the loop leaves after the last pair.
                if (stringBuilder.Length > 1)
                {
                    stringBuilder.Remove(stringBuilder.Length - 1, 1);
                }
            }

            // Only GET puts parameters in the URL; for other methods the string is used only by
            // the POST form-body branch below.
            if (request.Method == Method.GET && !string.IsNullOrEmpty(stringBuilder.ToString()))
            {
                uri = $"{uri}?{stringBuilder.ToString()}";
            }

            HttpWebRequest httpWebRequest;
            // URLs starting with "https" in any case get HTTP/1.0; plain http keeps the default
            // protocol version.
            if (uri.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                httpWebRequest = WebRequest.Create(uri) as HttpWebRequest;
                if (httpWebRequest != null) httpWebRequest.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                httpWebRequest = WebRequest.Create(uri) as HttpWebRequest;
            }

            // A URL that does not yield an HttpWebRequest is reported as NotFound and no request
            // is sent.
            if (httpWebRequest == null)
            {
                return new Response(HttpStatusCode.NotFound, "", null);
            }
             // A null Proxy makes the request connect directly, bypassing any default or system
             // proxy.
             httpWebRequest.Proxy = null;

            httpWebRequest.Method = request.Method.ToString();
            // Copies every header gathered on the Request; HttpWebRequest throws ArgumentException
            // for restricted headers such as Content-Type added this way, and this line is outside
            // the try.
            httpWebRequest.Headers.Add(request.Headers);

            httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/56.0.2924.87 Safari/537.36";
            // The timeout is in milliseconds; the Request constructor defaults it to 30000, i.e.
            // 30 seconds.
            httpWebRequest.Timeout = request.TimeOut;

            // A missing container is created and stored back on the Request, so reusing one
            // Request keeps its cookies across calls.
            if (httpWebRequest != null && request.CookieContainer == null)
            {
                request.CookieContainer = new CookieContainer();
            }
            httpWebRequest.CookieContainer = request.CookieContainer;

            HttpWebResponse response;
            #region Write Post Content
            try
            {
                // Any file switches the body to multipart/form-data, which takes precedence over
                // Body and over the urlencoded form.
                if (request.Files != null && request.Files.Count > 0)
                {
                    // The boundary is built from the current tick count in hex, so it changes from
                    // one request to the next.
                    var boundary = "----WebKitFormBoundary" + DateTime.Now.Ticks.ToString("x");

                    // Each begin marker starts with CRLF, which also ends the previous part; the
                    // end marker puts "--" after the boundary to close the body.
                    byte[] beginBoundary = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
                    byte[] endBoundary = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                    httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;

                    using (var requestStream = httpWebRequest.GetRequestStream())
                    {
                        byte[] buffer = new byte[1024 * 4];
                        var bytesRead = 0;
                        var frmTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                        // Ordinary fields are written before the files, each as its own part
                        // without a filename.
                        if (request.Parameters != null && request.Parameters.Count > 0)
                        {
                            for (var i = 0; i < request.Parameters.Count; i++)
                            {
                                requestStream.Write(beginBoundary, 0, beginBoundary.Length);
                                // Form field values are written as raw UTF-8 text inside multipart,
                                // so the server receives the original value.
                                var postfix = string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", request.Parameters.Keys[i], request.Parameters.Get(i));
                                var postfixByte = Encoding.UTF8.GetBytes(postfix);
                                requestStream.Write(postfixByte, 0, postfixByte.Length);
                            }
                        }

                        for (var i = 0; i < request.Files.Count; i++)
                        {
                            requestStream.Write(beginBoundary, 0, beginBoundary.Length);
                            var name = request.Files.Keys[i];
                            // Only the file name, not its directory, goes into the header; the
                            // value in Files is the local path opened below.
                            var postfix = string.Format(frmTemplate, name, Path.GetFileName(request.Files.Get(i)));
                            var postfixByte = Encoding.UTF8.GetBytes(postfix);
                            requestStream.Write(postfixByte, 0, postfixByte.Length);

                            // Copies the file in 4 KB chunks; Read returns 0 at end of file, which
                            // ends the loop.
                            using (var fileStream = new FileStream(request.Files.Get(i), FileMode.Open, FileAccess.Read))
                            {
                                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    requestStream.Write(buffer, 0, bytesRead);
                                }
                            }
                        }

                        requestStream.Write(endBoundary, 0, endBoundary.Length);
                    }
                }
                else
                {
                    // Without files, a body is written only when the method name is POST: a
                    // non-empty Body is sent as JSON, and otherwise the urlencoded parameter
                    // string built above is sent.
                    if (httpWebRequest.Method == "POST")
                    {
                        if (!string.IsNullOrEmpty(request.Body))
                        {
                            httpWebRequest.ContentType = "application/json; charset=utf-8";
                            var byteRequest = Encoding.UTF8.GetBytes(request.Body);
                            using (var requestStream = httpWebRequest.GetRequestStream())
                            {
                                requestStream.Write(byteRequest, 0, byteRequest.Length);
                                requestStream.Flush();
                            }
                        }
                        else
                        {
                            // With no parameters this still opens the stream and writes zero
                            // bytes.
                            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                            var byteRequest = Encoding.UTF8.GetBytes(stringBuilder.ToString());
                            using (var requestStream = httpWebRequest.GetRequestStream())
                            {
                                // This writes the full byte count of the UTF-8 encoded form body.
                                requestStream.Write(byteRequest, 0, byteRequest.Length);
                                requestStream.Flush();
                            }
                        }
                    }
                }
                response = httpWebRequest.GetResponse() as HttpWebResponse;
            }
            #endregion
            catch (WebException e)
            {
                // A WebException caused by an HTTP error status still carries the server's reply,
                // so 4xx and 5xx answers come back with their real status and body; timeouts and
                // connection failures carry none and fall through to BadRequest.
                response = e.Response as HttpWebResponse;
            }
            if (response == null)
            {
                return new Response(HttpStatusCode.BadRequest, "", null);
            }
            #region Read Stream
            try
            {
                using (var stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            // StreamReader decodes the text as UTF-8 unless a byte order mark says
                            // otherwise; the charset in the response headers is not consulted.
                            return new Response(response.StatusCode, reader.ReadToEnd(), request.CookieContainer);
                        }
                    }
                }
            }
            #endregion
            catch
            {
                // Any read error is reported as NotFound with empty content.
                return new Response(HttpStatusCode.NotFound, "", null);
            }
            // Reached only when the response has no stream.
            return new Response(HttpStatusCode.NotFound, "", null);
        }
    }

    /// <summary>
    /// Result holder: CookieContainer is the Request's container when a body was read, and null on
    /// each early exit in Read.
    /// </summary>
    public class Response
    {
        public Response(HttpStatusCode status, string content, CookieContainer cookieContainer)
        {
            Status = status;
            Content = content;
            CookieContainer = cookieContainer;
        }

        public HttpStatusCode Status { get; set; }
        public string Content { get; set; }
        public CookieContainer CookieContainer { get; set; }
    }

    public class Request
    {
        /// <summary>
        /// Runs once, before the first Request is created or a static member is used, and replaces
        /// the ServicePointManager callback for every HttpWebRequest in the process.
        /// </summary>
        static Request()
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        }

        /// <summary>
        /// Starts with empty collections, so the Add methods can append without null checks.
        /// </summary>
        public Request()
        {
            Domain = string.Empty;
            Resource = string.Empty;
            Headers = new NameValueCollection();
            Parameters = new NameValueCollection();
            Files = new NameValueCollection();
            IgnoreEmptyParameter = true;
            TimeOut = 30000;
        }

        public string Domain { get; set; }

        public string Resource { get; set; }

        /// <summary>
        /// In local mode the getter overwrites Domain as a side effect: resources containing
        /// query_server go to the local query server, and all others to the local hub server.
        /// </summary>
        public string Url
        {
            get
            {
                try
                {
                    Global global = (Global)IoC.Get<IGlobal>();
                    if (global.QuantizationContext.IsLocalMode == true)
                    {
                        Domain = Resource.Contains("query_server") ? global.QuantizationContext.LocalQueryServer : global.QuantizationContext.LocalHubServer;
                    }
                    return string.Join("/", Domain.TrimEnd('/'), Resource.Replace('\\', '/').TrimStart('/'));
                }
                catch { return ""; }
            }
        }

        public Method Method { get; set; }

        public NameValueCollection Headers { get; set; }

        public NameValueCollection Parameters { get; set; }

        public NameValueCollection Files { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Each Add method returns this for chaining; NameValueCollection.Add appends, so adding an
        /// existing name keeps both values, and Get returns them joined by a comma.
        /// </summary>
        public Request AddHeaders(string name, string value)
        {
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

        public Request AddFiles(string key, string value)
        {
            Files.Add(key, value);
            return this;
        }

        public Response GetResponse()
        {
            return WebRequestHelper.Read(this);
        }

        /// <summary>
        /// Always appends '?', even with no parameters; null values become empty, and a space
        /// becomes "%20" here, while Read's UrlEncode writes '+'.
        /// </summary>
        public string BuildUri()
        {
            var stringBuilder = new StringBuilder();
            for (var i = 0; i < Parameters.Count; i++)
            {
                // Values are URL-encoded, but unlike Read empty ones are not skipped, so the result
                // can differ from the URI that is actually sent.
                stringBuilder.Append("{0}={1}&".Fill(Parameters.GetKey(i), Uri.EscapeDataString(Parameters.Get(i) ?? string.Empty)));
            }
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
            }
            return "{0}?{1}".Fill(Url, stringBuilder.ToString());
        }

        /// <summary>
        /// Accepts a server certificate only when the framework reports no policy errors; a name
        /// mismatch or an untrusted chain makes the HTTPS request fail.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Get or Set IgnoreEmptyParameter
        /// 
        /// if true, will ignore empty parameters when building the request parameters.
        /// if false, will not ignore empty parameters when building the request parameters.
        /// </summary>
        public bool IgnoreEmptyParameter { get; set; }


        /// <summary>
        /// Filled in by Read when null, then handed on to the Response.
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// Get or Set Time out 
        /// </summary>
        /// <value>
        /// 各类请求时间设置
        /// </value>
        public int TimeOut { get; set; }
    }

    public static class StringExtensions
    {
        public static string Fill(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static string Join<T>(this IEnumerable<T> enumerable, string separator)
        {
            return string.Join(separator, enumerable);
        }

        /// <summary>
        /// Null, empty and whitespace-only strings all count as empty.
        /// </summary>
        public static bool IsEmpty(this string line)
        {
            return string.IsNullOrWhiteSpace(line);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of input and returns 32 lowercase hex characters; BitConverter's
        /// "AB-CD-..." form loses its dashes and is lowercased to "abcd...".
        /// </summary>
        public static string GetMd5Hash(this string input)
        {
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();

            byte[] t = Encoding.UTF8.GetBytes(input);
            t = md5.ComputeHash(t);

            return BitConverter.ToString(t).Replace("-", "").ToLowerInvariant();
        }
    }
}
