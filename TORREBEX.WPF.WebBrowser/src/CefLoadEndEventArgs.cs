/*
 * Event argument types for a browser's page-load lifecycle and related notifications: load start,
 * load end, load error, loading-state change, status message and rendering. Most carry the
 * IWpfWebBrowser the event concerns plus the values handed to their constructor. Every property
 * has a public setter, so a handler can change the arguments after the event is raised.
 * CefRenderingEventArgs carries no data beyond the fact of the event.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefLoadEndEventArgs : EventArgs
    {
        public CefLoadEndEventArgs(IWpfWebBrowser browser, int httpStatusCode, string url)
        {
            Browser = browser;
            // Stored as given with no range check, so any int the caller passes reaches handlers
            // unchanged.
            HttpStatusCode = httpStatusCode;
            Url = url;
        }
        public IWpfWebBrowser Browser { get; set; }
        public int HttpStatusCode { get; set; }
        public string Url { get; set; }
    }

    public class CefLoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The error is described by both a CefErrorCode value and free text, and both are kept as
        /// passed.
        /// </summary>
        public CefLoadErrorEventArgs(IWpfWebBrowser browser, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IWpfWebBrowser Browser { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public class CefLoadingStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor takes no argument for CanReload, so that property is not set here.
        /// </summary>
        public CefLoadingStateChangedEventArgs(IWpfWebBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public IWpfWebBrowser Browser { get; set; }
        public bool CanGoBack { get; set; }
        public bool CanGoForward { get; set; }
        /// <summary>
        /// Defaults to false unless it is assigned after construction.
        /// </summary>
        public bool CanReload { get; set; }
        public bool IsLoading { get; set; }
    }

    public class CefLoadStartEventArgs : EventArgs
    {
        public CefLoadStartEventArgs(IWpfWebBrowser browser, string url)
        {
            Browser = browser;
            Url = url;
        }

        public IWpfWebBrowser Browser { get; set; }
        public string Url { get; set; }
    }

    public class CefStatusMessageEventArgs : EventArgs
    {
        public CefStatusMessageEventArgs(IWpfWebBrowser browser, string value)
        {
            Browser = browser;
            Value = value;
        }

        public IWpfWebBrowser Browser { get; set; }
        public string Value { get; set; }
    }

    public class CefRenderingEventArgs : EventArgs
    {
        /// <summary>
        /// Empty constructor; handlers receive only the sender and the fact that the event was
        /// raised.
        /// </summary>
        public CefRenderingEventArgs()
        {
        }
    }
}
