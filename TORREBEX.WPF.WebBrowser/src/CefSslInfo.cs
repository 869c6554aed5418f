/*
 * Carries certificate details for a CEF SSL event as a plain property bag with public setters.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefSslInfo
    {
        public byte[] SerialNumber { get; set; }
        public DateTime? ValidStart { get; set; }
        public DateTime? ValidExpiry { get; set; }
        public byte[] DerEncoded { get; set; }
        public byte[] PemEncoded { get; set; }
        public CertStatus CertStatus { get; set; }
        public X509Certificate2 X509Certificate { get; set; }

        /// <summary>
        /// Fills the serial number, both encodings and the validity window, whose dates may be
        /// null; CertStatus and X509Certificate stay unset until assigned.
        /// </summary>
        public CefSslInfo(byte[] _serialNumber, byte[] _derEncoded, byte[] _pemEncoded, DateTime? _validStart, DateTime? _validExpiry)
        {
            SerialNumber = _serialNumber;
            DerEncoded = _derEncoded;
            PemEncoded = _pemEncoded;
            ValidStart = _validStart;
            ValidExpiry = _validExpiry;
        }

        /// <summary>
        /// Sets only X509Certificate; callers assign the remaining properties themselves.
        /// </summary>
        public CefSslInfo(Object _certStatus, X509Certificate2 _x509Certificate)
        {
            X509Certificate = _x509Certificate;
        }
    }
}
