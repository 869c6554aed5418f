/*
 * Sequential struct pairing an InternetOpenType with proxy address and bypass strings; the field
 * order sets the marshalled layout.
 */
using System.Runtime.InteropServices;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    [StructLayout(LayoutKind.Sequential)]
    public struct InternetProxyInfo
    {
        public InternetOpenType AccessType;

        public string ProxyAddress;

        public string ProxyBypass;
    }
}
