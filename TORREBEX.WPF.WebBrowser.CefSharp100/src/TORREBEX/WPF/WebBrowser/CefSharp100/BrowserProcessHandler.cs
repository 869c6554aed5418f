using System;
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// Allows you to receive notification of when the CEF message pump has work scheduled.
    /// This class contains methods that are executed on CEFs UI thread.
    /// </summary>
    public class BrowserProcessHandler : IBrowserProcessHandler, IDisposable
    {
        /// <summary>
        /// Frame intervals in milliseconds: 1000/60 ≈ 16 and 1000/30 ≈ 33.
        /// </summary>
        protected const int SixtyTimesPerSecond = 16;
        protected const int ThirtyTimesPerSecond = 33;

        void IBrowserProcessHandler.OnContextInitialized()
        {
            var cookieManager = Cef.GetGlobalCookieManager();
        }

        void IBrowserProcessHandler.OnScheduleMessagePumpWork(long delay)
        {
            // Caps the wait so pump work runs about thirty times a second at least; 100 becomes
            // 33, while 10 passes through.
            if (delay > ThirtyTimesPerSecond)
            {
                delay = ThirtyTimesPerSecond;
            }

            OnScheduleMessagePumpWork((int)delay);
        }

        /// <summary>
        /// Override to schedule pump work; the base does nothing.
        /// </summary>
        protected virtual void OnScheduleMessagePumpWork(int delay)
        {

        }

        public virtual void Dispose()
        {

        }
    }
}
