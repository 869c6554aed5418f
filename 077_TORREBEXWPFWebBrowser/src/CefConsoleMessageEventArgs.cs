using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefConsoleMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the console text, its source and its line number as reported.
        /// </summary>
        public CefConsoleMessageEventArgs(string message, string source, int line)
        {
            this.Line = line;
            this.Message = message;
            this.Source = source;
        }

        public int Line { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
    }
}
