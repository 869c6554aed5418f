/*
 * Routes error messages and exceptions through one replaceable IBrowserLog; the static constructor
 * installs DefualtLog, which writes to the debug output, until SetLogger swaps in another
 * implementation that every later Error and Exception call then uses.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public static class BrowserLog
    {
        static IBrowserLog _log = null;
        static BrowserLog()
        {
            _log = new DefualtLog();
        }
        public static void SetLogger(IBrowserLog log) {
            _log = log;
        }

        public static void Error(string msg) {
            _log.Error(msg);
        }

        public static void Exception(Exception ex) {
            _log.Exception(ex);
        }
    }

    public class DefualtLog : IBrowserLog
    {

        public void Error(string msg)
        {
            System.Diagnostics.Debug.WriteLine("Info >> " + msg);
        }

        public void Exception(Exception ex)
        {
            System.Diagnostics.Debug.WriteLine("Error >> " + ex.StackTrace);
        }
    }
}
