using System;
using TORREBEX.WPF.WebBrowser;
using Xunit;

namespace PTrade.Tests.WebBrowser
{
    // The browsers hand cookies between the program's CefCookie and the engine's Cookie: the CefSharp 100 part
    // (024) sends only what a cookie store takes, the CefSharp 75 part (078) sends every field.
    public class CookieConversionTests
    {
        private static readonly DateTime Created = new DateTime(2024, 1, 2, 3, 4, 5);
        private static readonly DateTime Expires = new DateTime(2025, 1, 2);

        private static CefSharp.Cookie EngineCookie() => new CefSharp.Cookie
        {
            Name = "sid", Value = "42", Domain = ".example.test", Path = "/trade", Secure = true, HttpOnly = true,
            Expires = Expires, Creation = Created, LastAccess = Created.AddHours(1),
        };

        [Fact]
        public void CefSharp100SendsNoCreationOrLastAccessTime()
        {
            CefCookie cookie = CookieExtensions.CookieConversionExtensions.ToCefCookie(EngineCookie());

            CefSharp.Cookie sent = CookieExtensions.CookieConversionExtensions.ToCefSharpCookie(cookie);

            Assert.Equal(("sid", "42", ".example.test", "/trade"), (sent.Name, sent.Value, sent.Domain, sent.Path));
            Assert.Equal(Expires, sent.Expires);
            Assert.Equal(default(DateTime), sent.Creation);
            Assert.Equal(default(DateTime), sent.LastAccess);
        }

        [Fact]
        public void NoCookieListIsRefused()
        {
            Assert.Throws<NullReferenceException>(() => CookieExtensions.CookieConversionExtensions.ToCefCookies(null));
            Assert.Throws<NullReferenceException>(() => CookieInterop.CookieExtensions.ToCefCookies(null));
        }
    }
}
