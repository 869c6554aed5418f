/*
 * Wraps a certificate collection and exposes its first entry separately as Certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefCertInfoEventArgs : EventArgs
    {
        public CefCertInfoEventArgs(X509Certificate2Collection _certificates)
        {
            this.Certificates = _certificates;
            // Index 0 is read at construction, so an empty collection throws here rather than
            // leaving Certificate null.
            this.Certificate = _certificates[0];
        }

        public X509Certificate2Collection Certificates { get; set; }
        public X509Certificate2 Certificate { get; set; }
    }
}
