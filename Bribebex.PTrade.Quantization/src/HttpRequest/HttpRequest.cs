/*
 * Sends one HTTP request described by a Request object and returns the outcome as a Response.
 * Parameters are URL-encoded into one name=value string. That string becomes the query string for
 * GET or the form body for a POST without files; with files, a multipart body is written instead.
 * When the server answers with an error status, that status and its body are still returned.
 * Statuses created locally, NotFound or BadRequest with empty content and no cookie container,
 * mark calls that produced no readable response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Bribebex.Core;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// Result of one call: the status, the full body text and the cookie container used; on local
    /// failures Content is empty and CookieContainer is null.
    /// </summary>
    public class Response
    {
        /// <summary>
        /// 请求返回状态
        /// </summary>
        public HttpStatusCode Status { get; set; }
        /// <summary>
        /// 请求响应内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// Cookie容器
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        public Response(HttpStatusCode status, string content, CookieContainer cookieContainer)
        {
            Status = status;
            Content = content;
            CookieContainer = cookieContainer;
        }
    }

    class HttpRequest
    {
        public static Response Response(Request request)
        {
            var url = request.Url;
            var urlSplicing = new StringBuilder();
            HttpWebRequest httpWebRequest;
            HttpWebResponse httpWebResponse;

            #region URL参数处理
            if (request.Parameters != null)
            {
                // Example: {a:"1", b:"x y"} yields "a=1&b=x+y&", and the trailing ampersand is
                // trimmed below to give "a=1&b=x+y"; keys are written as they are, and only values
                // are encoded.
                for (int i = 0; i < request.Parameters.Count; i++)
                {
                    // 是否忽略空内容的参数，例如XXX=
                    if (request.IgnoreEmptyParameter)
                    {
                        // 参数不为空
                        if (!request.Parameters.Keys[i].IsEmpty() && !request.Parameters.Get(i).IsEmpty())
                        {
                            // 拼接参数
                            urlSplicing.Append($"{request.Parameters.Keys[i]}={HttpUtility.UrlEncode(request.Parameters.Get(i), Encoding.UTF8)}&");
                        }
                    }
                    else
                    {
                        // 拼接参数
                        urlSplicing.Append($"{request.Parameters.Keys[i]}={HttpUtility.UrlEncode(request.Parameters.Get(i), Encoding.UTF8)}&");
                    }
                }
                // 删除多余的后缀
                if (urlSplicing.Length > 1) urlSplicing.Remove(urlSplicing.Length - 1, 1);
            }
            // 拼接GET请求参数
            if (request.Method == Method.GET && !string.IsNullOrEmpty(urlSplicing.ToString()))
            {
                url = $"{url}?{urlSplicing}";
            }
            #endregion

            #region 创建请求对象
            // Plain http URLs are sent as HTTP/1.0; https URLs keep the default version.
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                if (httpWebRequest != null) httpWebRequest.ProtocolVersion = HttpVersion.Version10;
            }
            else { httpWebRequest = WebRequest.Create(url) as HttpWebRequest; }
            // The cast yields null when Create returns a non-HTTP request type, for example for an
            // ftp URL, and that case ends early with NotFound.
            if (httpWebRequest == null)
            {
                return new Response(HttpStatusCode.NotFound, "", null);
            }
            #endregion

            #region 请求参数设置
            httpWebRequest.Proxy = null;
            httpWebRequest.Method = request.Method.ToString();
            httpWebRequest.Headers.Add(request.Headers);
            httpWebRequest.UserAgent = "Templates";
            httpWebRequest.Timeout = request.TimeOut;

            // The new container is stored back on the caller's Request, so cookies the server sets
            // are kept there and reused if the same Request is sent again.
            if (request.CookieContainer == null) request.CookieContainer = new CookieContainer();
            httpWebRequest.CookieContainer = request.CookieContainer;     // 创建作用于整个Request的CookieContainer
            #endregion

            try
            {
                // 请求文件内容
                if (request.Files != null && request.Files.Count > 0)
                {
                    // 设置分隔符
                    var boundary = "-----------------------------" + DateTime.Now.Ticks.ToString("x");
                    // 定义最后的结束分隔线
                    var boundaryLast = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");

                    // 定义数据流的固定开始和Input控件的分隔线
                    var fixedStart = Encoding.UTF8.GetBytes("--" + boundary + "\r\n");
                    var fixedNext = Encoding.UTF8.GetBytes("--" + boundary + "\r\n");

                    // The boundary in the header has no leading "--"; every delimiter line in the
                    // body adds it.
                    httpWebRequest.ContentType = $"multipart/form-data; boundary={boundary}";

                    // 绑定Request流
                    using (Stream requestStream = httpWebRequest.GetRequestStream())
                    {
                        var fixedContentDisposition = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: text/xml\r\n\r\n";
                        // Files are copied in 4 KB chunks, so a large file is not held in memory
                        // all at once.
                        var buffer = new byte[1024 * 4];
                        int bytes = 0;
                        // 请求文件
                        for (int i = 0; i < request.Files.Count; i++)
                        {
                            // Before every file part, only the first parameter is written as its
                            // own form field, with its value URL-encoded.
                            if (request.Parameters != null && request.Parameters.Count > 0)
                            {
                                requestStream.Write(fixedStart, 0, fixedStart.Length);
                                string formItem = $"Content-Disposition: form-data; name=\"{request.Parameters.Keys[0]}\"\r\n\r\n{HttpUtility.UrlEncode(request.Parameters.Get(0), Encoding.UTF8)}\r\n";
                                byte[] formItemBytes = Encoding.UTF8.GetBytes(formItem);
                                requestStream.Write(formItemBytes, 0, formItemBytes.Length);
                            }
                            requestStream.Write(fixedNext, 0, fixedNext.Length);
                            // The field name is the file entry's key, and the filename is cut to
                            // its last path segment, e.g. C:\data\a.xml becomes a.xml.
                            string fileParam = string.Format(fixedContentDisposition, request.Files.Keys[i], Path.GetFileName(request.Files.Get(i)));
                            byte[] fileParamBytes = Encoding.UTF8.GetBytes(fileParam);
                            requestStream.Write(fileParamBytes, 0, fileParamBytes.Length);
                            using (FileStream fileStream = new FileStream(request.Files.Get(i), FileMode.Open, FileAccess.Read))
                            {
                                while ((bytes = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    requestStream.Write(buffer, 0, bytes);
                                }
                            }
                            requestStream.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                        }

                        // 写入结束的标识
                        requestStream.Write(boundaryLast, 0, boundaryLast.Length);
                    }
                }
                // 请求非文件内容
                else if (httpWebRequest.Method == "POST")
                {
                    // Without files, a POST sends the encoded parameter string as its form body;
                    // other methods send no body here.
                    httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                    byte[] data = Encoding.UTF8.GetBytes(urlSplicing.ToString());
                    using (Stream stream = httpWebRequest.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Flush();
                    }
                }
                httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                // For error statuses such as 404 or 500, the WebException carries the server's
                // response, so it is read normally; timeouts and connection failures leave it
                // null. Other exception types, such as failing to open an attached file, are not
                // caught here.
                httpWebResponse = ex.Response as HttpWebResponse;
            }

            // Getting no response at all is reported as BadRequest.
            if (httpWebResponse == null)
            {
                return new Response(HttpStatusCode.BadRequest, "", null);
            }

            #region httpWebResponse的返回请求字符串
            try
            {
                using (var stream = httpWebResponse.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (var streamReader = new StreamReader(stream))
                        {
                            // StreamReader decodes the body as UTF-8 unless a byte order mark says
                            // otherwise; the cookie container returned is the one on the caller's
                            // Request.
                            return new Response(httpWebResponse.StatusCode, streamReader.ReadToEnd(), request.CookieContainer);
                        }
                    }
                }
            }
            catch
            {
                // Any failure while reading the body becomes NotFound with empty content.
                return new Response(HttpStatusCode.NotFound, "", null);
            }
            #endregion

            // Reached when the response has no body stream.
            return new Response(HttpStatusCode.NotFound, "", null);
        }
    }
}
