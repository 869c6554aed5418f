// Plain stand-in for the program's windowed Chromium control (CefSharp 100): the same control as ChromiumWebBrowser,
// with the native focus and keyboard handling; no engine loads or draws a page.
using System;
using System.Windows.Threading;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class NativeChromiumWebBrowser : ChromiumWebBrowser
    {
        public NativeChromiumWebBrowser()
        {
            FocusHandler = new NativeBrowserFocusHandler();
            KeyboardHandler = new NativeKeyboardHandler();
        }

        /// <summary>The windowed control reports failed loads through its load handler.</summary>
        public new event EventHandler<LoadErrorEventArgs> LoadError { add => loadEventRelay.LoadError += value; remove => loadEventRelay.LoadError -= value; }

        public void UiThreadRunAsync(Action action, DispatcherPriority priority = DispatcherPriority.DataBind)
        {
            Dispatcher.InvokeAsync(action, priority);
        }
    }
}
