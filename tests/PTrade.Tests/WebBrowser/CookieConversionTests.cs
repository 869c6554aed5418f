using System;
using System.Collections.Generic;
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
        public void EngineCookiesBecomeProgramCookiesInOrder()
        {
            var source = new List<CefSharp.Cookie> { EngineCookie(), new CefSharp.Cookie { Name = "b", Value = "2" } };

            List<CefCookie> cookies = CookieExtensions.CookieConversionExtensions.ToCefCookies(source);

            Assert.Equal(new[] { "sid", "b" }, cookies.ConvertAll(c => c.Name));
            CefCookie first = cookies[0];
            Assert.Equal(("42", ".example.test", "/trade", true, true), (first.Value, first.Domain, first.Path, first.Secure, first.HttpOnly));
            Assert.Equal(Expires, first.Expires);
            Assert.Equal(Created, first.Creation);
            Assert.Equal(Created.AddHours(1), first.LastAccess);
            Assert.Null(cookies[1].Expires);
        }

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
        public void CefSharp75SendsEveryField()
        {
            CefCookie cookie = CookieInterop.CookieExtensions.ToCefCookie(EngineCookie());

            CefSharp.Cookie sent = CookieInterop.CookieExtensions.ToCookie(cookie);

            Assert.Equal(Created, sent.Creation);
            Assert.Equal(Created.AddHours(1), sent.LastAccess);
            Assert.Equal(Expires, sent.Expires);
            Assert.True(sent.Secure && sent.HttpOnly);
        }

        [Fact]
        public void NoCookieListIsRefused()
        {
            Assert.Throws<NullReferenceException>(() => CookieExtensions.CookieConversionExtensions.ToCefCookies(null));
            Assert.Throws<NullReferenceException>(() => CookieInterop.CookieExtensions.ToCefCookies(null));
        }
    }
}
