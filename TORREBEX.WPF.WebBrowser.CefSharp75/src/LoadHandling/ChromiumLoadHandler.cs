/*
 * Relays CefSharp load callbacks for one ChromiumWebBrowser to listeners through four private
 * events, each with its own Add/Remove method pair. CefSharp calls the ILoadHandler methods, and
 * each one builds this library's own argument types and raises the matching event if anyone
 * subscribed. A load error raises two events in order: the error itself, then the
 * before-error-page event carrying only the failed URL. Events are invoked directly with no thread
 * marshalling, so listeners run on the thread CefSharp calls from.
 */
using System;
using CefSharp.Wpf;
using CefSharp;
using TORREBEX.WPF.WebBrowser.CefSharp75;

namespace LoadHandling
{
    internal class ChromiumLoadHandler : ILoadHandler
    {
        private ChromiumWebBrowser browser;
        private string identifier;
        /// <summary>
        /// The sender differs by event: load-end and loading-state listeners receive this handler,
        /// while load-error and before-error-page listeners receive the wrapped browser.
        /// </summary>
        private event EventHandler<LoadEndEventArgs> LoadEndEvent;
        private event EventHandler<TORREBEX.WPF.WebBrowser.CefSharp75.LoadErrorEventArgs> LoadErrorEvent;
        private event EventHandler<CefLoadingStateChangeEventArgs> LoadingStateChangeEvent;
        private event EventHandler<BeforeLoadErrorPageEventArgs> BeforeLoadErrorPageEvent;
        public ChromiumLoadHandler(ChromiumWebBrowser chromiumWebBrowser, string browserIdentifier)
        {
            identifier = "";
            browser = chromiumWebBrowser;
            identifier = browserIdentifier;
        }

        public void AddLoadEndHandler(EventHandler<LoadEndEventArgs> handler)
        {
            LoadEndEvent += handler;
        }

        public void RemoveLoadEndHandler(EventHandler<LoadEndEventArgs> handler)
        {
            LoadEndEvent -= handler;
        }

        public void AddLoadErrorHandler(EventHandler<TORREBEX.WPF.WebBrowser.CefSharp75.LoadErrorEventArgs> handler)
        {
            LoadErrorEvent += handler;
        }

        public void RemoveLoadErrorHandler(EventHandler<TORREBEX.WPF.WebBrowser.CefSharp75.LoadErrorEventArgs> handler)
        {
            LoadErrorEvent -= handler;
        }

        public void AddLoadingStateChangeHandler(EventHandler<CefLoadingStateChangeEventArgs> handler)
        {
            LoadingStateChangeEvent += handler;
        }

        public void RemoveLoadingStateChangeHandler(EventHandler<CefLoadingStateChangeEventArgs> handler)
        {
            LoadingStateChangeEvent -= handler;
        }

        public void AddBeforeLoadErrorPageHandler(EventHandler<BeforeLoadErrorPageEventArgs> handler)
        {
            BeforeLoadErrorPageEvent += handler;
        }

        public void RemoveBeforeLoadErrorPageHandler(EventHandler<BeforeLoadErrorPageEventArgs> handler)
        {
            BeforeLoadErrorPageEvent -= handler;
        }

        /// <summary>
        /// Virtual so a subclass can change how the notification is raised; OnLoadError is its only
        /// caller here.
        /// </summary>
        protected virtual void OnBeforeLoadErrorPage(BeforeLoadErrorPageEventArgs args)
        {
            if (BeforeLoadErrorPageEvent != null)
            {
                BeforeLoadErrorPageEvent(browser, args);
            }
        }


        /// <summary>
        /// CEF calls this for each frame that finishes loading, so one page with iframes can
        /// produce several load-end events, and the URL is the finished frame's, not necessarily
        /// the main frame's.
        /// </summary>
        public void OnFrameLoadEnd(IWebBrowser webBrowser, FrameLoadEndEventArgs args)
        {
            if (this.LoadEndEvent != null)
            {
                this.LoadEndEvent(this, new LoadEndEventArgs(args.HttpStatusCode, args.Frame.Url));
            }
        }

        /// <summary>
        /// The start of a frame load is not relayed to any listener.
        /// </summary>
        public void OnFrameLoadStart(IWebBrowser webBrowser, FrameLoadStartEventArgs args)
        {
        }

        public void OnLoadError(IWebBrowser webBrowser, CefSharp.LoadErrorEventArgs args)
        {
            // The failed URL, code and text are copied into this library's own argument type
            // before either event is raised.
            TORREBEX.WPF.WebBrowser.CefSharp75.LoadErrorEventArgs loadErrorEventArgs = new TORREBEX.WPF.WebBrowser.CefSharp75.LoadErrorEventArgs();
            loadErrorEventArgs.Url = args.FailedUrl;
            // The CEF error enum becomes the program's code of the same number, so listeners do
            // not need to reference CefSharp types.
            loadErrorEventArgs.ErrorCode = (TORREBEX.WPF.WebBrowser.CefErrorCode)args.ErrorCode;
            loadErrorEventArgs.ErrorText = args.ErrorText;
            if (this.LoadErrorEvent != null)
            {
                this.LoadErrorEvent(browser, loadErrorEventArgs);
            }
            OnBeforeLoadErrorPage(new BeforeLoadErrorPageEventArgs { Url = args.FailedUrl });
        }

        public void OnLoadingStateChange(IWebBrowser webBrowser, LoadingStateChangedEventArgs args)
        {
            if (this.LoadingStateChangeEvent != null)
            {
                // The IWebBrowser that reported the change travels inside the arguments with the
                // loading and back/forward flags, because the sender here is this handler.
                this.LoadingStateChangeEvent(this, new CefLoadingStateChangeEventArgs(webBrowser, args.IsLoading, args.CanGoBack, args.CanGoForward));
            }
        }
    }
}
