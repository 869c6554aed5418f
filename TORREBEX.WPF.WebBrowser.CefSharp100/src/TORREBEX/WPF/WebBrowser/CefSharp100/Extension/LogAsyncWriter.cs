using System;
using TORREBEX.WPF.Core;

namespace TORREBEX.WPF.WebBrowser.CefSharp100.Extension
{
    /// <summary>
    /// Writes the browser's faults to the program's log.
    /// </summary>
    public class LogAsyncWriter
    {
        public static LogAsyncWriter Default { get; } = new LogAsyncWriter();

        public void Error(string message) => UcfContext.LogError(message, "WebBrowser");

        /// <summary>Records the machine the fault happened on.</summary>
        public void RecordComputerInfo()
        {
            UcfContext.LogError($"OS: {Environment.OSVersion}, 64-bit: {Environment.Is64BitOperatingSystem}, processors: {Environment.ProcessorCount}, "
                + $"working set: {Environment.WorkingSet}, CLR: {Environment.Version}", "WebBrowser");
        }
    }
}
