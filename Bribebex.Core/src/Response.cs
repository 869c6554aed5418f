using System.Net;

namespace Bribebex.Core {
    /// <summary>
    /// Represents a response to an HTTP request.
    /// </summary>
    public class Response {
        /// <summary>
        /// Stores the given references as passed; nothing is copied or checked for null, so callers
        /// keep sharing the same cookie container and header collection.
        /// </summary>
        public Response(HttpStatusCode status, string content, CookieContainer cookieContainer, WebHeaderCollection webHeader) {
            Status          = status;
            Content         = content;
            CookieContainer = cookieContainer;
            ResponseHeader  = webHeader;
        }

        /// <summary>
        /// Gets or sets the HTTP status code.
        /// </summary>
        public HttpStatusCode Status { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the cookie container.
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        /// <summary>
        /// Gets or sets the response header.
        /// </summary>
        public WebHeaderCollection ResponseHeader { get; set; }
    }
}
