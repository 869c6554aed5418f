using System;
using TORREBEX.WPF.WebBrowser;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    public class BeforeLoadErrorPageEventArgs : EventArgs
    {
        public string ErrorPageContent { get; set; }
        public string Url { get; set; }
        public bool Handled { get; set; }
    }


    /// <summary>
    /// Loading state change event arguments that also carry the originating <see cref="T:CefSharp.IWebBrowser" />.
    /// </summary>
    public class CefLoadingStateChangeEventArgs : LoadingStateChangeEventArgs
    {
        /// <summary>
        /// The browser.
        /// </summary>
        /// <value>The browser.</value>
        public CefSharp.IWebBrowser Browser { get; private set; }


        /// <summary>Initializes a new instance of the <see cref="CefLoadingStateChangeEventArgs" /> class.</summary>
        /// <param name="browser">The browser.</param>
        /// <param name="isLoading">Is the a resource loading?</param>
        /// <param name="canGoBack">Can we go back in the browser history?</param>
        /// <param name="canGoForward">Can we go forward in the browser history?</param>
        public CefLoadingStateChangeEventArgs( CefSharp.IWebBrowser browser, bool isLoading, bool canGoBack, bool canGoForward )
            : base( isLoading, canGoBack, canGoForward )
        {
            this.Browser = browser;
        }
    }
}
