using System;
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    /// <summary>
    /// Starts the engine with the manager's settings, the program's local "ucf" scheme and its proxy.
    /// </summary>
    public static class CefExample
    {
        public static void Init(CefSettings settings, IBrowserProcessHandler browserProcessHandler)
        {
            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = CefSharpSchemeHandlerFactory.SchemeName,
                SchemeHandlerFactory = new CefSharpSchemeHandlerFactory()
            });
            if (!string.IsNullOrEmpty(ProxyConfig.ProxyServer))
            {
                settings.CefCommandLineArgs.Add("proxy-server", ProxyConfig.ProxyServer);
            }
            if (!Cef.Initialize(settings, false, browserProcessHandler))
            {
                throw new InvalidOperationException("The browser engine could not be started.");
            }
        }
    }
}
