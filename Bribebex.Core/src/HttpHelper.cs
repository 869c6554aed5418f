/*
 * Builds an HTTP request from a Request's URL, method, headers, timeout, parameters and files,
 * sends it with HttpWebRequest, and wraps the status, UTF-8 body, cookie container and headers in
 * a Response. The parameters become one URL-encoded query string. For GET it is added to the URL,
 * and for POST it is sent as a form body. A POST with files goes through WriteMultipart instead,
 * which writes the parameters and files straight into the request stream. The Request's cookie
 * container is created if absent and shared with the web request, so cookies the server sets stay
 * on the Request for later calls.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Bribebex.Core {
    /// <summary>
    /// Sends a <see cref="Request"/> and reads its <see cref="Response"/>.
    /// </summary>
    internal static class HttpHelper {
        /// <summary>
        /// HTTP error statuses come back as responses; a request that gets no response at all
        /// comes back as BadRequest with empty content.
        /// </summary>
        public static Response GetResponse(Request request) {
            var query = new StringBuilder();
            for (var i = 0; i < request.Parameters.Count; i++) {
                var key = request.Parameters.GetKey(i);
                var value = request.Parameters.Get(i);
                // Pairs are dropped only when IgnoreEmptyParameter is set, and only the value is
                // URL-encoded. For example, {a:"x y", b:""} with the flag gives "a=x+y".
                if (request.IgnoreEmptyParameter && (key.IsEmpty() || value.IsEmpty())) {
                    continue;
                }
                if (query.Length > 0) {
                    query.Append('&');
                }
                query.Append(key).Append('=').Append(HttpUtility.UrlEncode(value, Encoding.UTF8));
            }

            var url = request.Url;
            if (request.Method == Method.GET && query.Length > 0) {
                url = $"{url}?{query}";
            }
            // WebRequest.Create returns an HttpWebRequest for http and https URLs. Any other
            // result ends here with NotFound and no headers.
            var webRequest = WebRequest.Create(url) as HttpWebRequest;
            if (webRequest == null) {
                return new Response(HttpStatusCode.NotFound, string.Empty, request.CookieContainer, null);
            }
            webRequest.Method = request.Method.ToString();
            webRequest.Headers.Add(request.Headers);
            webRequest.Timeout = request.TimeOut;
            // The same container object is given to the web request, so cookies received are
            // stored on the Request itself.
            if (request.CookieContainer == null) {
                request.CookieContainer = new CookieContainer();
            }
            webRequest.CookieContainer = request.CookieContainer;

            HttpWebResponse webResponse;
            try {
                if (request.Method == Method.POST) {
                    if (request.Files.Count > 0) {
                        WriteMultipart(webRequest, request);
                    } else {
                        // ContentLength is the UTF-8 byte count of the body and is set before the
                        // request stream is opened.
                        var body = Encoding.UTF8.GetBytes(query.ToString());
                        webRequest.ContentType = "application/x-www-form-urlencoded";
                        webRequest.ContentLength = body.Length;
                        using (var stream = webRequest.GetRequestStream()) {
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
                webResponse = (HttpWebResponse)webRequest.GetResponse();
            } catch (WebException ex) {
                // A WebException for an HTTP error status carries that response. Failures with no
                // response, such as a timeout, leave null here.
                webResponse = ex.Response as HttpWebResponse;
            }
            if (webResponse == null) {
                return new Response(HttpStatusCode.BadRequest, string.Empty, request.CookieContainer, null);
            }
            using (webResponse) {
                using (var reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8)) {
                    return new Response(webResponse.StatusCode, reader.ReadToEnd(), request.CookieContainer, webResponse.Headers);
                }
            }
        }

        /// <summary>
        /// Writes the parameters as form fields and each file (key: field name, value: path) as a
        /// file part.
        /// </summary>
        private static void WriteMultipart(HttpWebRequest webRequest, Request request) {
            // The boundary is "----" followed by the current clock ticks in hex.
            var boundary = "----" + DateTime.Now.Ticks.ToString("x");
            webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            using (var stream = webRequest.GetRequestStream()) {
                void Write(string text) {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                }
                for (var i = 0; i < request.Parameters.Count; i++) {
                    // Every parameter is written here, including empty ones, and values go in as
                    // plain text, not URL-encoded.
                    Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{request.Parameters.GetKey(i)}\"\r\n\r\n{request.Parameters.Get(i)}\r\n");
                }
                for (var i = 0; i < request.Files.Count; i++) {
                    var path = request.Files.Get(i);
                    Write($"--{boundary}\r\nContent-Disposition: form-data; name=\"{request.Files.GetKey(i)}\"; filename=\"{Path.GetFileName(path)}\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    // The file's bytes are copied raw after the part headers. The CRLF written
                    // after them closes the part before the next boundary.
                    using (var file = File.OpenRead(path)) {
                        file.CopyTo(stream);
                    }
                    Write("\r\n");
                }
                // The closing boundary ends with "--". Disposing the stream then completes the
                // body before GetResponse is called.
                Write($"--{boundary}--\r\n");
            }
        }
    }
}
