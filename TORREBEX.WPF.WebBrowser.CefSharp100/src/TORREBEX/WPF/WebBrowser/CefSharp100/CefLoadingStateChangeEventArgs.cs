/*
 * Extends the library's LoadingStateChangeEventArgs with the browser passed in; the three
 * navigation flags go to the base constructor.
 */
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class CefLoadingStateChangeEventArgs : LoadingStateChangeEventArgs
    {
        public IWebBrowser Browser { get; private set; }

        public CefLoadingStateChangeEventArgs(IWebBrowser browser, bool isLoading, bool canGoBack, bool canGoForward)
            : base(isLoading, canGoBack, canGoForward)
        {
            Browser = browser;
        }
    }
}
