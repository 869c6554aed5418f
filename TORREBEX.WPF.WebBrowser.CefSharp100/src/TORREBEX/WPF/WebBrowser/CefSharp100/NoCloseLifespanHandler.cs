/*
 * Lets popup browsers close through CEF's default path; any other browser returns true, taking its
 * close out of that default path.
 */
using CefSharp;
using CefSharp.Handler;
using TORREBEX.WPF.WebBrowser;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class NoCloseLifespanHandler : CefSharp.Handler.LifeSpanHandler
    {
        protected override bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            if(browser.IsPopup)
            {
                return false;
            }
            return true;
        }
    }
}
