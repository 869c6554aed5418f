/*
 * Holds a target URL and an optional frame name, which stays null when the one-argument
 * constructor is used, plus a settable Handled flag that starts false.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class BeforePopupEventArgs : EventArgs
    {
        public BeforePopupEventArgs(string targetUrl)
        {
            TargetUrl = targetUrl;
        }

        public BeforePopupEventArgs(string targetUrl, string targetFrameName)
        {
            TargetUrl = targetUrl;
            TargetFrameName = targetFrameName;
        }

        public string TargetUrl { get; set; }

        public string TargetFrameName { get; set; }

        public bool Handled { get; set; }
    }
}
