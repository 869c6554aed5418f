/*
 * Relays CefSharp load-handler callbacks as this class's own events, copying CEF argument data
 * into the wrapper library's event-argument types. A failed load raises LoadError first and then
 * BeforeLoadErrorPage, which carries the error-page HTML given to the constructor. Frame-load
 * starts are accepted but produce no event. Each event is skipped when it has no subscribers.
 */
using CefSharp;
using TORREBEX.WPF.WebBrowser.CefSharp100;
using System;

namespace CefSharpLoadEvents
{
    class BrowserLoadEventRelay : ILoadHandler
    {
        readonly IWebBrowser webBrowser;
        /// <summary>
        /// HTML handed out unchanged as ErrorPageContent for every load error; it is not built from
        /// the error details.
        /// </summary>
        string m_htmlError = "";
        public event EventHandler<LoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<TORREBEX.WPF.WebBrowser.CefSharp100.LoadErrorEventArgs> LoadError;
        public event EventHandler<CefLoadingStateChangeEventArgs> LoadingStateChanged;
        public event EventHandler<BeforeLoadErrorPageEventArgs> BeforeLoadErrorPage;

        public BrowserLoadEventRelay(IWebBrowser webBrowser, string strError)
        {
            this.webBrowser = webBrowser;
            this.m_htmlError = strError;
        }


        protected virtual void OnBeforeLoadErrorPage(BeforeLoadErrorPageEventArgs args)
        {
            if (BeforeLoadErrorPage != null)
            {
                BeforeLoadErrorPage(webBrowser, args);
            }
        }

        public void OnFrameLoadEnd(IWebBrowser chromiumWebBrowser, FrameLoadEndEventArgs args)
        {
            if (FrameLoadEnd != null)
            {
                // Only the HTTP status code and frame URL are passed on, and the sender is this
                // relay, not the browser.
                FrameLoadEnd(this, new LoadEndEventArgs(args.HttpStatusCode, args.Frame.Url));
            }
        }

        public void OnFrameLoadStart(IWebBrowser chromiumWebBrowser, FrameLoadStartEventArgs args)
        {
        }

        public void OnLoadError(IWebBrowser chromiumWebBrowser, CefSharp.LoadErrorEventArgs args)
        {
            var _args = new TORREBEX.WPF.WebBrowser.CefSharp100.LoadErrorEventArgs();
            _args.Url = args.FailedUrl;
            _args.ErrorCode = args.ErrorCode;
            _args.ErrorText = args.ErrorText;
            if (LoadError != null)
            {
                LoadError(webBrowser, _args);
            }
            // Runs after LoadError whether or not LoadError has subscribers.
            OnBeforeLoadErrorPage(new BeforeLoadErrorPageEventArgs { ErrorPageContent = m_htmlError, Url = args.FailedUrl });
        }

        public void OnLoadingStateChange(IWebBrowser chromiumWebBrowser, LoadingStateChangedEventArgs args)
        {
            if (LoadingStateChanged != null)
            {
                // The browser from the callback, not the stored field, goes into the arguments.
                LoadingStateChanged(this, new CefLoadingStateChangeEventArgs(chromiumWebBrowser, args.IsLoading, args.CanGoBack, args.CanGoForward));
            }
        }
    }
}
