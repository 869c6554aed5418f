/*
 * Takes a one-time snapshot of a CefSharp request as an IWebRequest. The constructor reads the
 * URL, referrer, identifier, method, headers, post data and state flags once and exposes them as
 * settable properties. Assigning those properties afterwards does not touch the CefSharp request.
 */
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using TORREBEX.WPF.WebBrowser;
using CefErrorCode = CefSharp.CefErrorCode;
using CefTransitionType = CefSharp.CefTransitionType;

namespace RequestAdapters
{
    internal class WebRequestAdapter : IWebRequest
    {
        public WebRequestAdapter( CefSharp.IRequest request )
        {
            this.Headers = request.Headers;

            this.Url              = request.Url;
            this.ReferrerUrl      = request.ReferrerUrl;
            this.Identifier       = request.Identifier;
            this.Method           = request.Method;
            // ResourceType, ReferrerPolicy and TransitionType are cast to their underlying integer
            // values, so consumers compare numbers rather than CefSharp enum members.
            this.ResourceType     = (int) request.ResourceType;
            this.ReferrerPolicy   = (int) request.ReferrerPolicy;
            this.Data             = request.PostData;
            this.TransitionType   = (int) request.TransitionType;
            // These flags hold the request's state at construction time only and are never
            // refreshed.
            this.IsDisposed       = request.IsDisposed;
            this.IsReadOnly       = request.IsReadOnly;
        }


        public NameValueCollection Headers { get; set; }
        public string              Url { get; set; }
        public string              ReferrerUrl { get; set; }
        public ulong               Identifier { get; set; }
        public string              Method { get; set; }
        public int                 ResourceType { get; set; }
        public int                 ReferrerPolicy { get; set; }
        public object              Data { get; set; }
        public int                 TransitionType { get; set; }
        public bool                IsDisposed { get; set; }
        public bool                IsReadOnly { get; set; }
    }
}
