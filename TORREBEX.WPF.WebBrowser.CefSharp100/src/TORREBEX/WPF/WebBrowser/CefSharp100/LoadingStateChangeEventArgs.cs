/*
 * Event data with three read-only flags: whether a load is in progress, and whether back and
 * forward navigation are possible.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class LoadingStateChangeEventArgs: EventArgs
    {
        public bool IsLoading { get; private set; }

        public bool CanGoBack { get; private set; }

        public bool CanGoForward { get; private set; }

        public LoadingStateChangeEventArgs( bool isLoading, bool canGoBack, bool canGoForward)
        {
            IsLoading = isLoading;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
        }
    }
}
