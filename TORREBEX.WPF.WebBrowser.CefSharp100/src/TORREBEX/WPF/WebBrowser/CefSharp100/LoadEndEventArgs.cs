/*
 * Event data holding an HTTP status code and, optionally, a URL; both are fixed when it is
 * constructed.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class LoadEndEventArgs : EventArgs
    {
        public int HttpStatusCode { get; private set; }

        public string Url { get; private set; }

        /// <summary>
        /// Url stays null with this overload.
        /// </summary>
        public LoadEndEventArgs(int httpStatusCode)
        {
            HttpStatusCode = httpStatusCode;
        }

        public LoadEndEventArgs(int httpStatusCode, string url)
        {
            HttpStatusCode = httpStatusCode;
            Url = url;
        }
    }
}
