using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    /// <summary>
    /// The engine's process callbacks: the manager runs the engine on its own message loop, so no pump work is
    /// scheduled here.
    /// </summary>
    public class BrowserProcessHandler : IBrowserProcessHandler
    {
        public void OnContextInitialized()
        {
        }

        public void OnScheduleMessagePumpWork(long delay)
        {
        }
    }
}
