/*
 * Describes one HTTP call that a caller fills through the chaining Add methods and sends with
 * GetResponse, which hands the whole object to RequestHelper.Send. Send may assign
 * CookieContainer, so reusing one instance keeps cookies between calls. BuildUri renders a query
 * address on its own and is not used by Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Bribebex.PTrade.SmartInvest
{
    public class Request
    {
        public Request()
        {
            Domain = string.Empty;
            Resource = string.Empty;
            Headers = new System.Collections.Specialized.NameValueCollection();
            Parameters = new System.Collections.Specialized.NameValueCollection();
            IgnoreEmptyParameter = true;
            // Milliseconds, passed to HttpWebRequest.Timeout: 30000 is 30 seconds.
            TimeOut = 30000;
        }
        static Request()
        {
            // Process-wide: from the first use of Request on, every HTTPS connection accepts a
            // certificate only when there are no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
        public string Domain {
            get;
            set;
        }
        public string Resource {
            get;
            set;
        }
        public string Url {
            get
            {
                try
                {
                    return string.Join("/", new string[] { this.Domain.TrimEnd(new char[] { '/' }), this.Resource.Replace('\\', '/').TrimStart(new char[] { '/' }) });
                }
                catch
                {
                    // A null Domain or Resource throws inside the join and yields an empty Url.
                    return "";
                }
            }
        }
        public Method Method {
            get;
            set;
        }
        public System.Collections.Specialized.NameValueCollection Headers {
            get;
            set;
        }
        public System.Collections.Specialized.NameValueCollection Parameters {
            get;
            set;
        }
        public Request AddHeaders(string name, string value)
        {
            // Add keeps duplicates: a second value for an existing name is appended to it, not
            // replaced.
            this.Headers.Add(name, value);
            return this;
        }
        public Request AddHeaders(System.Collections.Specialized.NameValueCollection headers)
        {
            this.Headers.Add(headers);
            return this;
        }
        public Request AddParameters(string name, string value)
        {
            this.Parameters.Add(name, value);
            return this;
        }
        public Request AddParameters(System.Collections.Specialized.NameValueCollection parameters)
        {
            this.Parameters.Add(parameters);
            return this;
        }
        public Response GetResponse()
        {
            return RequestHelper.Send(this);
        }
        public string BuildUri()
        {
            var query = new System.Text.StringBuilder();
            for (var i = 0; i < this.Parameters.Count; i++)
            {
                // Values are escaped but keys are not, a null value becomes empty, and
                // IgnoreEmptyParameter is not consulted here.
                query.Append("{0}={1}&".Fill(this.Parameters.GetKey(i), Uri.EscapeDataString(this.Parameters.Get(i) ?? string.Empty)));
            }
            if (query.Length > 0)
            {
                query.Remove(query.Length - 1, 1);
            }
            // With no parameters the result ends in a bare "?".
            return "{0}?{1}".Fill(this.Url, query.ToString());
        }
        public bool IgnoreEmptyParameter {
            get;
            set;
        }
        public CookieContainer CookieContainer {
            get;
            set;
        }
        public int TimeOut {
            get;
            set;
        }
    }
}
