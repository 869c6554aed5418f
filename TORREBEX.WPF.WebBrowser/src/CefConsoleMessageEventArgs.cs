/*
 * Carries a console message's text, source, line number and optional severity as event data, with
 * every property settable after construction.
 */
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

        /// <summary>
        /// Chains to the three-argument constructor for text, source and line, then sets the
        /// severity; the shorter constructor leaves Level at its type's default value.
        /// </summary>
        public CefConsoleMessageEventArgs(string message, string source, int line, LogSeverity level)
            : this(message, source, line)
        {
            this.Level = level;
        }

        public int Line { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public LogSeverity Level { get; set; }
    }
}
