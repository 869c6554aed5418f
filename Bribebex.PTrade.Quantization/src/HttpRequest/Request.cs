using System.Collections.Specialized;
using System.Net;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// One call to a quant server, sent by HttpRequest.Response: empty parameters are skipped and
    /// the timeout is 30000 ms unless set otherwise.
    /// </summary>
    public class Request
    {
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

        public string Url
        {
            get { return string.Join("/", Domain.TrimEnd('/'), Resource.Replace('\\', '/').TrimStart('/')); }
        }

        public Method Method { get; set; }

        public NameValueCollection Headers { get; set; }

        public NameValueCollection Parameters { get; set; }

        public NameValueCollection Files { get; set; }

        public bool IgnoreEmptyParameter { get; set; }

        public CookieContainer CookieContainer { get; set; }

        public int TimeOut { get; set; }

        public Request AddParameters(string name, string value)
        {
            Parameters.Add(name, value);
            return this;
        }

        public Request AddFiles(string key, string value)
        {
            Files.Add(key, value);
            return this;
        }

        public Response GetResponse()
        {
            return HttpRequest.Response(this);
        }
    }
}
