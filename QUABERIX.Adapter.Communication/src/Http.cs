using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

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
    public enum MethodType
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    /// <summary>一次 HTTP 应答：状态码与正文。</summary>
    public class Response
    {
        public HttpStatusCode Status { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// 一次 HTTP 请求：Domain + Resource 为地址，参数在 GET 时拼进查询串，其余方法放进正文
    /// （ContentType 为 application/json 时是 JSON 对象，否则是表单）。
    /// </summary>
    public class Request
    {
        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public Request()
        {
            Method = MethodType.GET;
            Headers = new WebHeaderCollection();
            IgnoreEmptyParameter = true;
            Timeout = 30000;
        }

        public string Domain { get; set; }
        public string Resource { get; set; }
        public MethodType Method { get; set; }
        public string ContentType { get; set; }
        public bool IgnoreEmptyParameter { get; set; }
        public int Timeout { get; set; }
        public WebHeaderCollection Headers { get; private set; }
        public CookieContainer CookieContainer { get; set; }

        /// <summary>已加入的参数，按加入的顺序</summary>
        public List<KeyValuePair<string, string>> Parameters
        {
            get { return _parameters; }
            set { _parameters.Clear(); if (value != null) _parameters.AddRange(value); }
        }

        public void AddParameters(string name, object value)
        {
            var text = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            if (IgnoreEmptyParameter && string.IsNullOrEmpty(text)) return;
            _parameters.Add(new KeyValuePair<string, string>(name, text ?? string.Empty));
        }

        public void AddHeaders(string name, string value)
        {
            Headers[name] = value;
        }

        public string BuildUrl()
        {
            var url = (Domain ?? string.Empty).TrimEnd('/') + "/" + (Resource ?? string.Empty).TrimStart('/');
            if (Method != MethodType.GET || _parameters.Count == 0) return url;
            return url + (url.Contains("?") ? "&" : "?") + Encode();
        }

        public string BuildBody()
        {
            if (Method == MethodType.GET) return null;
            if (ContentType != null && ContentType.Contains("json"))
            {
                return "{" + string.Join(",", _parameters.Select(p => "\"" + Escape(p.Key) + "\":\"" + Escape(p.Value) + "\"")) + "}";
            }
            return Encode();
        }

        /// <summary>发出请求并读回应答；服务器返回错误状态时应答里是该状态与错误正文。</summary>
        public Response GetResponse()
        {
            var web = (HttpWebRequest)WebRequest.Create(BuildUrl());
            web.Method = Method.ToString();
            web.Timeout = Timeout;
            web.Headers.Add(Headers);
            if (CookieContainer != null) web.CookieContainer = CookieContainer;
            var body = BuildBody();
            if (body != null)
            {
                web.ContentType = ContentType ?? "application/x-www-form-urlencoded";
                var bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = web.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            try
            {
                using (var reply = (HttpWebResponse)web.GetResponse()) return Read(reply);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                using (var reply = (HttpWebResponse)ex.Response) return Read(reply);
            }
        }

        public Task<Response> GetResponseAsync()
        {
            return Task.Run(() => GetResponse());
        }

        private static Response Read(HttpWebResponse reply)
        {
            using (var reader = new StreamReader(reply.GetResponseStream(), Encoding.UTF8))
            {
                return new Response { Status = reply.StatusCode, Content = reader.ReadToEnd() };
            }
        }

        private string Encode()
        {
            return string.Join("&", _parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
