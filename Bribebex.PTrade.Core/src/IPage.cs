/*
 * A browser-like page. Callers set Url, Title, background and cookies, check IsReady, go back,
 * reset or dispose it, and can supply a Redirect function that maps one string to another.
 */
using System;
using System.Net;
using System.Windows.Media;

namespace Bribebex.PTrade.Core {
    public interface IPage {
        string Url { get; set; }
        string Title { get; set; }
        bool IsVisible { get; set; }
        Brush BrowserBackground { get; set; }
        CookieCollection Cookies { get; set; }
        bool IsReady();
        void Reset();
        void Backspace();
        void ShowSearchControl();
        void Dispose();
        Func<string, string> Redirect { get; set; }
    }
}
