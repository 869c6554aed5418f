using System.Runtime.InteropServices;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    /// <summary>
    /// WinINet's INTERNET_PROXY_INFO, as ProxyConfig reads it from the system.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct InternetProxyInfo
    {
        public InternetOpenType AccessType;

        public string ProxyAddress;

        public string ProxyBypass;
    }

    /// <summary>
    /// WinINet's INTERNET_OPEN_TYPE values.
    /// </summary>
    public enum InternetOpenType : int
    {
        PreConfig = 0,
        Direct = 1,
        Proxy = 3,
        PreConfigWithNoAutoProxy = 4
    }
}
