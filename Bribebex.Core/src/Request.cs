using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Bribebex.Core {
    /// <summary>
    /// Represents an HTTP request.
    /// </summary>
    public class Request {
        /// <summary>
        /// Runs once per AppDomain before the first use of Request. It replaces the process-wide
        /// callback, so it affects every HTTPS request in the AppDomain, not only those made
        /// through this class.
        /// </summary>
        static Request() {
            // Declares the method to validate the server
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reports no policy errors at all,
        /// such as a name mismatch or an untrusted chain.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// The constructor's defaults keep Url and BuildUri from hitting null collections or
        /// strings. The timeout is in milliseconds, so 30000 is 30 seconds.
        /// </summary>
        public Request() {
            Domain               = string.Empty;
            Resource             = string.Empty;
            Headers              = new NameValueCollection();
            Parameters           = new NameValueCollection();
            Files                = new NameValueCollection();
            IgnoreEmptyParameter = true;
            TimeOut              = 30000;
        }

        /// <summary>
        /// Gets or sets the base URL.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// Gets the request URL.
        /// </summary>
        public string Url {
            get {
                try {
                    // Trims slashes so exactly one stands at the boundary. For example, Domain
                    // "a/" and Resource "\b" give "a/b". If Domain or Resource has been set to
                    // null, this throws, and the catch returns an empty string.
                    return string.Join("/", Domain.TrimEnd('/'), Resource.Replace('\\', '/').TrimStart('/'));
                }
                catch {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets or sets the HTTP method.
        /// </summary>
        public Method Method { get; set; }

        /// <summary>
        /// Gets or sets the HTTP header.
        /// </summary>
        public NameValueCollection Headers { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        public NameValueCollection Parameters { get; set; }

        /// <summary>
        /// Gets or sets the files to upload.
        /// </summary>
        public NameValueCollection Files { get; set; }

        /// <summary>
        /// Adds a key/value pair to the collection that contains the HTTP header information associated with the request.
        /// </summary>
        /// <param name="name">The key to add to the collection. </param>
        /// <param name="value">The value to add to the collection. </param>
        public Request AddHeaders(string name, string value) {
            // Add appends rather than replaces. Adding the same name twice keeps both values, and
            // reading by that name returns them joined with a comma.
            Headers.Add(name, value);
            return this;
        }

        /// <summary>
        /// Adds a collection of headers to the underlying model object.
        /// </summary>
        /// <param name="headers">The values to add to the HTTP headers.</param>
        /// <returns></returns>
        public Request AddHeaders(NameValueCollection headers) {
            // Merges every entry of the given collection into Headers, again appending to existing
            // names.
            Headers.Add(headers);
            return this;
        }

        /// <summary>
        /// Adds a key/value pair to the collection that contains the HTTP parameter information associated with the request.
        /// </summary>
        /// <param name="name">The key to add to the collection. </param>
        /// <param name="value">The value to add to the collection. </param>
        public Request AddParameters(string name, string value) {
            Parameters.Add(name, value);
            return this;
        }

        /// <summary>
        /// Adds a collection of parameters to the underlying model object.
        /// </summary>
        /// <param name="parameters">The values to add to the HTTP parameters.</param>
        /// <returns></returns>
        public Request AddParameters(NameValueCollection parameters) {
            Parameters.Add(parameters);
            return this;
        }

        /// <summary>
        /// Adds a key/value pair to the collection that contains the HTTP file information associated with the request.
        /// </summary>
        /// <param name="key">The key to add to the collection. </param>
        /// <param name="value">The value to add to the collection. </param>
        public Request AddFiles(string key, string value) {
            Files.Add(key, value);
            return this;
        }

        /// <summary>
        /// Gets the response.
        /// </summary>
        public Response GetResponse() {
            // Use HttpHelper to send request
            return HttpHelper.GetResponse(this);
        }

        /// <summary>
        /// Builds the URL query.
        /// </summary>
        /// <returns>URL query.</returns>
        public string BuildUri() {
            var sb = new System.Text.StringBuilder();

            // Stitching parameter
            for (var i = 0; i < Parameters.Count; i++) {
                // For a key added more than once, Get(i) returns its values joined with a comma.
                // Keys are inserted exactly as stored; values are URL-encoded.
                sb.Append($"{Parameters.GetKey( i )}={Uri.EscapeDataString(Parameters.Get( i ) ?? string.Empty)}&");
            }
            // Drops the trailing "&". With no parameters the result is the URL followed by a bare
            // "?".
            if (sb.Length > 0) {
                sb.Remove(sb.Length - 1, 1);
            }

            // Stitched to the complete URL
            return $"{Url}?{sb}";
        }

        /// <summary>
        /// If the value of the property exists and isempty, Is true, if such parameters, it will not be added to the URL. Otherwise, normally.
        /// </summary>
        public bool IgnoreEmptyParameter { get; set; }

        /// <summary>
        /// Gets or sets the cookie container.
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// Gets or sets the timeout time. The unit is milliseconds, the default is 30000.
        /// </summary>
        public int TimeOut { get; set; }
    }
}
