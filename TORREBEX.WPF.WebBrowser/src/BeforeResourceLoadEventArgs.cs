/*
 * Holds a request's URL, method and headers, all of which handlers can replace.
 */
using System;
using System.Collections.Specialized;

namespace TORREBEX.WPF.WebBrowser
{
    public class BeforeResourceLoadEventArgs : EventArgs
    {
        public BeforeResourceLoadEventArgs(NameValueCollection headers, string url, string method)
        {
            // Copies the headers into a new collection, so adding or removing entries here leaves
            // the caller's collection unchanged.
            Headers = new NameValueCollection(headers);
            Url = url;
            Method = method;
        }

        public NameValueCollection Headers { get; set; }
        public string Url { get; set; }
        public string Method { get; set; }
    }
}
