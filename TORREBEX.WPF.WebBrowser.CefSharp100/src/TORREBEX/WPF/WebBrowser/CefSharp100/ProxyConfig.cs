using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using TORREBEX.WPF.WebBrowser.CefSharp100;

namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// The proxy that the browser manager is given, and the system's proxy setting when it is given none.
    /// </summary>
    public static class ProxyConfig
    {
        private const uint INTERNET_OPTION_PROXY = 38;

        public static string ProxyServer = "";
        public static string User = "";
        public static string PassWord = "";

        public static InternetProxyInfo GetProxyInformation()
        {
            int size = 0;
            InternetQueryOption(IntPtr.Zero, INTERNET_OPTION_PROXY, IntPtr.Zero, ref size);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                if (!InternetQueryOption(IntPtr.Zero, INTERNET_OPTION_PROXY, buffer, ref size))
                    throw new Win32Exception();
                return (InternetProxyInfo)Marshal.PtrToStructure(buffer, typeof(InternetProxyInfo));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetQueryOption(IntPtr hInternet, uint dwOption, IntPtr lpBuffer, ref int lpdwBufferLength);
    }
}
