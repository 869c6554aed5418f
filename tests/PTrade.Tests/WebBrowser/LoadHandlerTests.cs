using System.Collections.Generic;
using CefSharp;
using TORREBEX.WPF.WebBrowser.CefSharp100;
using Xunit;

namespace PTrade.Tests.WebBrowser
{
    // The CefSharp 100 browser's load handler hands the engine's load callbacks on as the program's own events:
    // the loading state as it changes, and a failed load with its address, code and text, and the error page to show for it.
    public class LoadHandlerTests
    {
        [Fact]
        public void LoadingStateFollowsTheEngineCallbacks()
        {
            var browser = new FakeWebBrowser();
            var relay = new CefSharpLoadEvents.BrowserLoadEventRelay(browser, string.Empty);
            var states = new List<(bool, bool, bool)>();
            object stateBrowser = null;
            relay.LoadingStateChanged += (s, e) =>
            {
                states.Add((e.IsLoading, e.CanGoBack, e.CanGoForward));
                stateBrowser = e.Browser;
            };

            relay.OnLoadingStateChange(browser, new LoadingStateChangedEventArgs { IsLoading = true });
            relay.OnLoadingStateChange(browser, new LoadingStateChangedEventArgs { IsLoading = false, CanGoBack = true });

            Assert.Equal(new[] { (true, false, false), (false, true, false) }, states);
            Assert.Same(browser, stateBrowser);
        }

        [Fact]
        public void AFailedLoadIsReportedWithItsAddressCodeAndText()
        {
            var browser = new FakeWebBrowser();
            var relay = new CefSharpLoadEvents.BrowserLoadEventRelay(browser, string.Empty);
            TORREBEX.WPF.WebBrowser.CefSharp100.LoadErrorEventArgs error = null;
            object sender = null;
            relay.LoadError += (s, e) => (sender, error) = (s, e);

            relay.OnLoadError(browser, new CefSharp.LoadErrorEventArgs { FailedUrl = "https://quote.example.test/", ErrorCode = (CefErrorCode)(-105), ErrorText = "NAME_NOT_RESOLVED" });

            Assert.Same(browser, sender);
            Assert.Equal(("https://quote.example.test/", -105, "NAME_NOT_RESOLVED"), (error.Url, (int)error.ErrorCode, error.ErrorText));
        }

        [Fact]
        public void AFailedLoadOffersTheStoredErrorPage()
        {
            var browser = new FakeWebBrowser();
            var relay = new CefSharpLoadEvents.BrowserLoadEventRelay(browser, "<p>offline</p>");
            BeforeLoadErrorPageEventArgs page = null;
            relay.BeforeLoadErrorPage += (s, e) => page = e;

            relay.OnLoadError(browser, new CefSharp.LoadErrorEventArgs { FailedUrl = "https://quote.example.test/", ErrorCode = (CefErrorCode)(-106), ErrorText = "INTERNET_DISCONNECTED" });

            Assert.Equal(("<p>offline</p>", "https://quote.example.test/"), (page.ErrorPageContent, page.Url));
        }

        private sealed class FakeWebBrowser : IWebBrowser
        {
            public string Address => "https://quote.example.test/";
            public void Dispose() { }
        }
    }
}
