/*
 * The error code, request URL and SSL info are set once at construction and are read-only to
 * handlers; Continue is the one settable value and starts false.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefCertificateErrorEventArgs : EventArgs
    {
        public CefCertificateErrorEventArgs(CefErrorCode errorCode, string requestUrl, CefSslInfo sslInfo)
        {
            this.ErrorCode = errorCode;
            this.RequestUrl = requestUrl;
            this.SslInfo = sslInfo;
        }

        public CefErrorCode ErrorCode { get; private set; }
        public string RequestUrl { get; private set; }
        public CefSslInfo SslInfo { get; private set; }
        public bool Continue { get; set; }
    }
}
