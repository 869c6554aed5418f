/*
 * Holds a URL, protocol and program name with two flags, UserNoticeHandled and Allow, that are
 * both false after construction until a handler sets them.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class BeforeProtocolExecutionEventArgs : EventArgs
    {
        public BeforeProtocolExecutionEventArgs()
        {
            UserNoticeHandled = false;
            Allow = false;
        }

        public string Url { get; set; }
        public string Protocol { get; set; }
        public string Program { get; set; }
        public bool UserNoticeHandled { get; set; }
        public bool Allow { get; set; }
    }
}
