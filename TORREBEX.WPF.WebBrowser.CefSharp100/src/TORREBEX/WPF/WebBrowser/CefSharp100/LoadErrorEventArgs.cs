/*
 * Settable event data for a failed load: the URL, CefSharp's error code and the error text.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class LoadErrorEventArgs : EventArgs
    {
        public string Url { get; set; }

        public CefSharp.CefErrorCode ErrorCode { get; set; }

        /// <summary>
        /// The error text
        /// </summary>
        public string ErrorText { get; set; }
    }
}
