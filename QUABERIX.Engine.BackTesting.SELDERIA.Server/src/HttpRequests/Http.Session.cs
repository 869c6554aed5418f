/*
 * Describes one outgoing HTTP call as mutable state: base address, relative path, method,
 * parameters, header parameters and cookie and redirect flags. The chainable Add methods fill
 * these in. RequestUri builds the target address from the two path parts. Go hands the whole
 * object to HttpRelay.RequestRelay.ForwardAsync and blocks until an HttpResponse comes back.
 * ToJsonString renders the address and header pairs as a JSON-style fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using TORREBEX.Log;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting.SELDERIA.Server;

namespace HttpRequests
{
    internal class HttpRequest
    {
        /// <summary>
        /// 回测结果服务配置参数
        /// </summary>
        public string BaseAddress { get; set; }

        public string Url { get; set; }
        public Method Method { get; set; }
        public NameValueCollection Params { get; set; }
        public NameValueCollection ParamsHeader { get; set; }
        public bool IsUseCookie { get; set; }
        public CookieContainer CookieContainer { get; set; }
        public bool IsRedirect { get; set; }

        public string RequestUri
        {
            get
            {
                return string.Join("/",
                    new string[]
                    {
                        this.BaseAddress.TrimEnd('/'), 
                        this.Url.Replace('\\', '/').TrimStart('/')
                    });
            }
        }

        /// <summary>
        /// Empty strings and collections let RequestUri and the Add methods run without further
        /// setup; CookieContainer is left null.
        /// </summary>
        public HttpRequest()
        {
            this.BaseAddress = string.Empty;
            this.Url = string.Empty;
            this.Params = new NameValueCollection();
            this.ParamsHeader = new NameValueCollection();
            this.IsUseCookie = true;
            this.IsRedirect = true;
        }

        public HttpRequest AddParam(string key, string value)
        {
            // NameValueCollection.Add appends, so adding a key twice keeps both values rather than
            // replacing the first.
            this.Params.Add(key, value);
            return this;
        }

        public HttpRequest AddParam(NameValueCollection parameters)
        {
            this.Params.Add(parameters);
            return this;
        }

        public HttpRequest AddParamHeader(string key, string value)
        {
            this.ParamsHeader.Add(key, value);
            return this;
        }

        public HttpRequest AddParamHeader(NameValueCollection parameters)
        {
            this.ParamsHeader.Add(parameters);
            return this;
        }

        public HttpResponse Go()
        {
            var task = HttpRelay.RequestRelay.ForwardAsync(this);
            // Blocks the calling thread; a failure inside ForwardAsync surfaces here wrapped in an
            // AggregateException.
            task.Wait();
            return task.Result;
        }

        public string ToJsonString()
        {
            StringBuilder paramsJson = new StringBuilder();

            for (int i = 0; i < this.ParamsHeader.Count; i++)
            {
                paramsJson.Append(string.Format("\"{0}\":\"{1}\",", this.ParamsHeader.GetKey(i), this.ParamsHeader.Get(i)));
            }

            if (paramsJson.Length > 0)
            {
                // Drops the trailing comma left by the loop; with no headers the result is
                // "uri":{}.
                paramsJson.Remove(paramsJson.Length - 1, 1);
            }

            return string.Format("\"{0}\":{{{1}}}", this.RequestUri, paramsJson.ToString());
        }
    }
}
