/*
 * Focus handler for a native-window CefSharp browser. It decides when Chromium may take focus and
 * moves WPF focus onward when focus leaves the page. Each explicit interface method forwards to a
 * protected virtual method, so subclasses can override the behaviour.
 */
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    using CefSharp;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class NativeBrowserFocusHandler : IFocusHandler
    {
        void IFocusHandler.OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            OnGotFocus(chromiumWebBrowser, browser);
        }

        protected virtual void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        bool IFocusHandler.OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            return OnSetFocus(chromiumWebBrowser, browser, source);
        }

        protected virtual bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            // Popups never accept focus; other browsers accept it only when the request comes from
            // navigation, and any other source is refused.
            return browser.IsPopup ? (false) : source == CefFocusSource.FocusSourceNavigation;
        }

        void IFocusHandler.OnTakeFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, bool next)
        {
            OnTakeFocus(chromiumWebBrowser, browser, next);
        }

        /// <summary>
        /// next is true when focus should move forward and false when it should move backward.
        /// </summary>
        protected virtual void OnTakeFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, bool next)
        {
            if (browser.IsPopup)
            {
                return;
            }
            // Get hold of the ChromiumWebBrowser and the underlying HwndSource
            // hwndChromiumWebBrowser is a WPF UI element.
            var hwndChromiumWebBrowser = (NativeChromiumWebBrowser)chromiumWebBrowser;
            // Need to post this to the WPF UI control
            var request = new TraversalRequest(next ? FocusNavigationDirection.Next : FocusNavigationDirection.Previous);
            // MoveFocus is queued at DataBind priority rather than called directly. The cast above
            // requires a NativeChromiumWebBrowser and throws InvalidCastException for any other
            // IWebBrowser.
            hwndChromiumWebBrowser.UiThreadRunAsync(() => hwndChromiumWebBrowser.MoveFocus(request), DispatcherPriority.DataBind);
        }
    }
}
