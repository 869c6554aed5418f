/*
 * Converts CefSharp's ISslInfo into the library's CefSslInfo, carrying over the certificate status
 * and the X509 certificate.
 */
using System.Security.Cryptography.X509Certificates;
using CefSharp;

namespace SslInfoConversions
{
    internal static class SslInfoExtensions
    {
        public static TORREBEX.WPF.WebBrowser.CefSslInfo ToCefSslInfo( this ISslInfo csslInfo )
        {
            return new TORREBEX.WPF.WebBrowser.CefSslInfo( csslInfo.CertStatus, csslInfo.X509Certificate );
        }
    }
}
