/*
 * Builds the CEF command line and global CefSharp flags, then starts CEF once with the given
 * browser process handler. Every switch name and most values come from MgltTfSJss lookups. Proxy
 * switches come from ProxyConfig: an explicit server if one is set, otherwise the system proxy
 * information. All changes are made before Cef.Initialize because settings are read when it runs.
 */
using System;
using System.Runtime.CompilerServices;
using CefSharp;
namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public static class CefExample
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Init(CefSettingsBase settings, IBrowserProcessHandler browserProcessHandler)
        {
            settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5808), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
            settings.UncaughtExceptionStackSize = 10;
            // The four extra switches are added only when windowless rendering is on, and
            // CefSettings in this namespace turns it off by default.
            if (settings.WindowlessRenderingEnabled)
            {
                settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5856), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
                settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5882), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
                settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5932), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
                settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5988), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
            }
            // A non-empty ProxyServer overrides the system proxy lookup. Null or empty falls
            // through to GetProxyInformation.
            if (!string.IsNullOrEmpty(TORREBEX.WPF.WebBrowser.ProxyConfig.ProxyServer))
            {
                settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(6050), TORREBEX.WPF.WebBrowser.ProxyConfig.ProxyServer);
            }
            else
            {
                InternetProxyInfo proxyInformation = TORREBEX.WPF.WebBrowser.ProxyConfig.GetProxyInformation();
                // Access types other than these three cases add no proxy switch.
                switch (proxyInformation.AccessType)
                {
                    case InternetOpenType.Direct:
                        settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(6078), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
                        break;
                    case InternetOpenType.Proxy:
                        settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(6050), proxyInformation.ProxyAddress);
                        if (!string.IsNullOrEmpty(proxyInformation.ProxyBypass))
                        {
                            // Spaces in the bypass list become semicolons, so "a b" becomes "a;b".
                            settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(6112), proxyInformation.ProxyBypass.Replace(' ', ';'));
                        }
                        break;
                    case InternetOpenType.PreConfig:
                        settings.CefCommandLineArgs.Add(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(6150), nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(5850));
                        break;
                }
            }
            CefSharpSettings.FocusedNodeChangedEnabled = true;
            CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
            // The false argument turns off CefSharp's dependency check. A false return means CEF
            // failed to start, and the exception stops callers from going on without it.
            if (!Cef.Initialize(settings, false, browserProcessHandler))
            {
                throw new Exception(nuyMmEnK2wwRXICp1I.LocalizedStrings.MgltTfSJss(6188));
            }
        }
    }
}
