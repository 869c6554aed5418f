/*
 * Copies the certificate status and X509 certificate from CefSharp's ISslInfo into a new
 * CefSslInfo.
 */
using CefSharp;

namespace SslExtensions
{
    static class SslInfoExtensions
    {
        public static TORREBEX.WPF.WebBrowser.CefSslInfo ToCefSslInfo(this ISslInfo sslInfo)
        {
            TORREBEX.WPF.WebBrowser.CefSslInfo info = new TORREBEX.WPF.WebBrowser.CefSslInfo(sslInfo.CertStatus, sslInfo.X509Certificate);
            return info;
        }
    }
}
