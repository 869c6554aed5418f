/*
 * Declares the browser engine choice, the IE emulation levels and the contract for a browser
 * manager. The manager holds engine settings, log, cache and cookie paths, and proxy and
 * plugin-extension rules, and has Start and Shutdown calls.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public enum BrowserType
    {
        /// <summary>
        /// Chromium is pinned to 0, so IE takes 1 by implicit increment.
        /// </summary>
        Chromium = 0,
        IE,
    }

    public enum IEVersion
    {
        /// <summary>
        /// Each value is the IE major version times 1000, e.g. IE11 is 11 × 1000 = 11000, and
        /// Default aliases IE7's 7000.
        /// </summary>
        IE7 = 7000,
        IE8 = 8000,
        IE9 = 9000,
        IE10 = 10000,
        IE11 = 11000,
        // No emulation set: the control renders as IE7.
        Default = IE7
    }

    public interface IWebBrowserManager
    {
        bool EnableFlash { get; set; }

        bool EnableDirectWrite { get; set; }

        string HostApplicationPath { get; set; }

        bool IgnoreCertificateErrors { get; set; }

        int DebuggingPort { get; set; }

        bool IsSingleProcess { get; set; }

        bool BackspaceNavigation { get; set; }

        bool NativeOpenFileDialog { get; set; }

        /// <summary>
        /// These paths and the severity are read-only here; SetLogParam sets the severity and the
        /// log path together in one call.
        /// </summary>
        string LogPath { get; }

        string CachePath { get; }

        string CookiesPath { get; }

        LogSeverity LogSeverity { get; }

        void SetLogParam(LogSeverity severity, string path);
        void SetCachePath(string path);
        void SetCookiePath(string path);

        string Locale { get; set; }

        void Start();

        void Shutdown();

        void SetIEVersion(IEVersion version);

        IEVersion GetIEVersion();
        bool FlushCookies();

        void SetProxyServer(string proxyserver, string user, string password);
        bool BeginClientAuth(string url, string hashString);
        bool IsCanUseMenus { get; set; }
        event EventHandler<CacheIndexCheckEventArgs> CacheIndexCheckFailed;

        PrintPreviewMode PrintPreviewMode { get; set; }

        void ExecuteAsync(object javascriptCallback, params object[] parms);
        void SetCookie(string uri, CefCookie cefCookie);

        /// <summary>
        /// 允许加载的插件后缀名列表，以";"分隔
        /// 例如：.htm;.html
        /// </summary>
        string AllowExtensionName { get; set; }
    }
}
