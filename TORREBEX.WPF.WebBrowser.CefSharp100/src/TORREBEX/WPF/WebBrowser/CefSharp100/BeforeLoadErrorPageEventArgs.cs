/*
 * Event data with a settable URL and error-page content, plus a Handled flag a subscriber can set.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class BeforeLoadErrorPageEventArgs : EventArgs
    {
        public string ErrorPageContent { get; set; }

        public string Url { get; set; }

        public bool Handled { get; set; }
    }
}
