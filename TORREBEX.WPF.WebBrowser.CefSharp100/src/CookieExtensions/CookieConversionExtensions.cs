/*
 * Converts cookies between CefSharp's Cookie and the library's CefCookie, either one at a time or
 * as a list.
 */
using TORREBEX.WPF.WebBrowser;
using System.Collections.Generic;

namespace CookieExtensions
{
    static class CookieConversionExtensions
    {
        public static CefCookie ToCefCookie(this CefSharp.Cookie source)
        {
            // Creation and last-access times are carried over along with the other seven values.
            CefCookie cookie = new CefCookie(source.Creation, source.Domain, source.Expires, source.HttpOnly, source.LastAccess, source.Name, source.Path, source.Secure, source.Value);
            return cookie;
        }

        public static CefSharp.Cookie ToCefSharpCookie(this CefCookie source)
        {
            // Creation and LastAccess are not set in this direction, so a round trip keeps name,
            // value, scope, expiry and flags but not those two times.
            CefSharp.Cookie cookie = new CefSharp.Cookie();
            cookie.Domain = source.Domain;
            cookie.Expires = source.Expires;
            cookie.HttpOnly = source.HttpOnly;
            cookie.Name = source.Name;
            cookie.Path = source.Path;
            cookie.Secure = source.Secure;
            cookie.Value = source.Value;
            return cookie;
        }

        public static List<CefCookie> ToCefCookies(this List<CefSharp.Cookie> source)
        {
            // Builds a new list in source order; an empty source gives an empty list.
            List<CefCookie> cookies = new List<CefCookie>();
            foreach (CefSharp.Cookie cookie in source)
            {
                cookies.Add(cookie.ToCefCookie());
            }
            return cookies;
        }
    }
}
