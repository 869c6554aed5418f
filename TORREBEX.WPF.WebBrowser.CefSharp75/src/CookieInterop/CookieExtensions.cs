/*
 * Converts cookies between CefSharp's Cookie type and the wrapper's CefCookie type by copying the
 * same nine fields in both directions. The list overload maps each element through ToCefCookie.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CookieInterop
{
    internal static class CookieExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static global::TORREBEX.WPF.WebBrowser.CefCookie ToCefCookie(this global::CefSharp.Cookie cookie)
        {
            // Arguments are positional, so their order must match the CefCookie constructor's
            // parameters. Several share a type, so a swap would still compile.
            return new global::TORREBEX.WPF.WebBrowser.CefCookie(cookie.Creation, cookie.Domain, cookie.Expires, cookie.HttpOnly, cookie.LastAccess, cookie.Name, cookie.Path, cookie.Secure, cookie.Value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static global::CefSharp.Cookie ToCookie(this global::TORREBEX.WPF.WebBrowser.CefCookie cookie)
        {
            // Each value is copied as-is through property setters, with no validation.
            global::CefSharp.Cookie result = new global::CefSharp.Cookie();
            result.Creation = cookie.Creation;
            result.Domain = cookie.Domain;
            result.Expires = cookie.Expires;
            result.HttpOnly = cookie.HttpOnly;
            result.LastAccess = cookie.LastAccess;
            result.Name = cookie.Name;
            result.Path = cookie.Path;
            result.Secure = cookie.Secure;
            result.Value = cookie.Value;
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<global::TORREBEX.WPF.WebBrowser.CefCookie> ToCefCookies(this List<global::CefSharp.Cookie> cookies)
        {
            // The result keeps the input order. An empty input gives a new empty list rather than
            // null.
            List<global::TORREBEX.WPF.WebBrowser.CefCookie> result = new List<global::TORREBEX.WPF.WebBrowser.CefCookie>();
            foreach (global::CefSharp.Cookie cookie in cookies)
            {
                // A null element throws here, because ToCefCookie reads its properties.
                result.Add(cookie.ToCefCookie());
            }
            return result;
        }
    }
}
