using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;

namespace QUABERIX.Adapter.Communication.http
{
    /// <summary>接口返回的访问令牌。</summary>
    public class Token
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
    }
}

namespace QUABERIX.Adapter.Communication
{
    /// <summary>量化服务的登录状态：登录的一方放入凭据（会话 Cookie 与机构代码）。</summary>
    public class Authentication
    {
        public static Authentication Instance { get; } = new Authentication();

        public Credential Credential { get; set; }

        public bool IsAuthenticated
        {
            get { return Credential != null; }
        }
    }

    public class Credential
    {
        public CookieContainer CookieContainer { get; set; }
        public string OrgCode { get; set; }
    }

    public static class CookieContainerExtensions
    {
        /// <summary>容器中各域名下的全部 Cookie（读容器内部的域名表）。</summary>
        public static List<Cookie> GetAllCookies(this CookieContainer container)
        {
            var cookies = new List<Cookie>();
            var table = (Hashtable)container.GetType().InvokeMember("m_domainTable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, container, new object[0]);
            foreach (var pathList in table.Values)
            {
                var list = (SortedList)pathList.GetType().InvokeMember("m_list", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, pathList, new object[0]);
                foreach (CookieCollection collection in list.Values)
                {
                    foreach (Cookie cookie in collection) cookies.Add(cookie);
                }
            }
            return cookies;
        }
    }
}

namespace QUABERIX.Core
{
    /// <summary>HTTP 方法。调用方两种写法都有（GET 与 Get），发出时用其大写的名字。</summary>
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
        Get = GET,
        Post = POST,
        Put = PUT,
        Delete = DELETE
    }

    /// <summary>一次 HTTP 应答：状态码与正文。</summary>
    public class Response
    {
        public HttpStatusCode Status { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 一次 HTTP 请求：Domain + Resource 为地址；参数在 GET 时拼进查询串，其余方法作表单正文发出；
    /// IgnoreEmptyParameter 时不发名或值为空的参数。
    /// </summary>
    public class Request
    {
        public Request()
        {
            Domain = string.Empty;
            Resource = string.Empty;
            Parameters = new NameValueCollection();
            Headers = new NameValueCollection();
            IgnoreEmptyParameter = true;
            TimeOut = 50000;
        }

        public string Domain { get; set; }
        public string Resource { get; set; }
        public Method Method { get; set; }
        public NameValueCollection Parameters { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public string ContentType { get; set; }
        public bool IgnoreEmptyParameter { get; set; }
        /// <summary>毫秒</summary>
        public int TimeOut { get; set; }
        /// <summary>为空时发出请求前建一个，应答所设的 Cookie 留在其中</summary>
        public CookieContainer CookieContainer { get; set; }

        public string Url
        {
            get { return Domain.TrimEnd('/') + "/" + Resource.Replace('\\', '/').TrimStart('/'); }
        }

        public Request AddParameters(string name, string value)
        {
            Parameters.Add(name, value);
            return this;
        }

        public Request AddHeaders(string name, string value)
        {
            Headers.Add(name, value);
            return this;
        }

        public Request AddParameters(NameValueCollection parameters)
        {
            Parameters.Add(parameters);
            return this;
        }

        /// <summary>发出请求并读回应答；服务器返回错误状态时是该状态与其正文，没有应答时为 BadRequest 与空正文。</summary>
        public Response GetResponse()
        {
            var query = new StringBuilder();
            string body = null;
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (!IgnoreEmptyParameter && string.IsNullOrEmpty(Parameters.GetKey(i))) { body = Parameters.Get(i); continue; }
                if (IgnoreEmptyParameter && (string.IsNullOrEmpty(Parameters.GetKey(i)) || string.IsNullOrEmpty(Parameters.Get(i)))) continue;
                if (query.Length > 0) query.Append('&');
                query.Append(Parameters.GetKey(i)).Append('=').Append(HttpUtility.UrlEncode(Parameters.Get(i), Encoding.UTF8));
            }
            var url = Url;
            var verb = Method.ToString().ToUpperInvariant();
            if (verb == "GET" && query.Length > 0) url += (url.Contains("?") ? "&" : "?") + query;

            var web = (HttpWebRequest)WebRequest.Create(url);
            web.Method = verb;
            web.Proxy = null;
            web.Timeout = TimeOut;
            web.Headers.Add(Headers);
            if (CookieContainer == null) CookieContainer = new CookieContainer();
            web.CookieContainer = CookieContainer;
            HttpWebResponse reply;
            try
            {
                if (verb != "GET")
                {
                    web.ContentType = ContentType ?? "application/x-www-form-urlencoded";
                    var bytes = Encoding.UTF8.GetBytes(body ?? query.ToString());
                    using (var stream = web.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
                }
                reply = (HttpWebResponse)web.GetResponse();
            }
            catch (WebException ex)
            {
                reply = ex.Response as HttpWebResponse;
            }
            if (reply == null) return new Response { Status = HttpStatusCode.BadRequest, Content = string.Empty };
            using (reply)
            using (var reader = new StreamReader(reply.GetResponseStream(), Encoding.UTF8))
            {
                return new Response { Status = reply.StatusCode, Content = reader.ReadToEnd() };
            }
        }
    }
}
