/*
 * Carries one request to event handlers along with a fixed redirect flag; Cancel is the only value
 * a handler can set, and it starts false.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class BeforeBrowserEventArgs : EventArgs
    {
        private readonly IWebRequest webRequest;
        private readonly bool isRedirect;

        public BeforeBrowserEventArgs(IWebRequest webRequest, bool isRedirect)
        {
            // A null request throws ArgumentNullException here, so WebRequest is never null.
            this.webRequest = webRequest ?? throw new ArgumentNullException("webRequest");
            this.isRedirect = isRedirect;
            Cancel = false;
        }

        public IWebRequest WebRequest
        {
            get { return this.webRequest; }
        }

        public bool Cancel { get; set; }

        /// <summary>
        /// Gets a value indicating whether or not this is a redirect request.
        /// </summary>
        public bool IsRedirect
        {
            get { return this.isRedirect; }
        }
    }
}
