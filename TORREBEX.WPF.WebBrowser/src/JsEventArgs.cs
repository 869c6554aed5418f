/*
 * Event data for JavaScript alert and confirm dialogs; Handled starts false, Result defaults to
 * false, and Message can only be changed inside this assembly after construction.
 */
using System;
namespace TORREBEX.WPF.WebBrowser
{
    public class JsAlertEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public string Message { get; internal set; }

        public JsAlertEventArgs(string message)
        {
            Handled = false;
            Message = message;
        }
    }

    public class JsConfirmEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public bool Result { get; set; }
        public string Message { get; internal set; }

        public JsConfirmEventArgs(string message)
        {
            Handled = false;
            Message = message;
        }
    }
}
