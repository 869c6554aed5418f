/*
 * Hosts Chromium popups in their own WPF windows and reports browser lifetime to subscribers. When
 * CEF asks to open a popup, BeforePopupEvent subscribers may take it over; otherwise a popup
 * browser is built inside a new Window on the dispatcher, handed back to CEF, and shown once CEF
 * reports it created. On close, DoClose activates the owner or main window, and OnBeforeClose
 * closes a popup's window, whose Closed handler disposes the browser.
 */
using System;
using System.Runtime.InteropServices;
using CefSharp;
using CefSharp.Wpf;
using System.Windows;
using System.Windows.Interop;

namespace TORREBEX.WPF.WebBrowser.CefSharp75.Handlers
{
    public class LifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// Win32 call used by DoClose to bring the parent window to the front after a browser
        /// closes.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern bool SetForegroundWindow(IntPtr HWND);
        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent;  
        public event EventHandler<EventArgs> BeforeCloseEvent;            

        bool ILifeSpanHandler.OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            BeforePopupEventArgs beforePopupEventArgs = new BeforePopupEventArgs(targetUrl, targetFrameName);
            OnBeforePopupEvent(beforePopupEventArgs);

            // Returning true tells CEF to cancel its own popup, leaving the subscriber responsible
            // for the URL; newBrowser must still be assigned because it is an out parameter.
            if (beforePopupEventArgs.Handled == true)
            {
                newBrowser = null;
                return true;
            }

            ChromiumWebBrowser chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
            ChromiumWebBrowser chromiumBrowser = null;
            // CEF uses Int32.MinValue for an unspecified position or size; it becomes NaN, which
            // WPF treats as automatic, e.g. X = Int32.MinValue gives Left = NaN.
            double windowX = windowInfo.X == Int32.MinValue ? double.NaN : windowInfo.X;
            double windowY = windowInfo.Y == Int32.MinValue ? double.NaN : windowInfo.Y;
            double windowWidth = windowInfo.Width == Int32.MinValue ? double.NaN : windowInfo.Width;
            double windowHeight = windowInfo.Height == Int32.MinValue ? double.NaN : windowInfo.Height;
            // Invoke blocks the calling thread until the browser and window exist on the UI
            // thread, so chromiumBrowser is set before newBrowser reads it.
            chromiumWebBrowser.Dispatcher.Invoke(() =>
            {
                var window = Window.GetWindow(chromiumWebBrowser);
                chromiumBrowser = new ChromiumWebBrowser() { };
                if (!string.IsNullOrEmpty(targetUrl))
                {
                    // A blank target, in any letter case such as About:Blank, leaves Address unset
                    // so no navigation is started for it.
                    if (targetUrl.ToLower().Contains(@"about:blank") == false)
                    {
                        chromiumBrowser.Address = targetUrl;
                    }
                }
                // Keeps the popup window's caption in step with the page title, skipping a browser
                // that has no title or no window.
                chromiumBrowser.TitleChanged += (s, e) =>
                {
                    var popupBrowser = s as ChromiumWebBrowser;
                    if (popupBrowser == null || popupBrowser.Title == null) return;
                    var titleWindow = Window.GetWindow(popupBrowser);
                    if (titleWindow == null) return;
                    titleWindow.Title = popupBrowser.Title;
                };
                // Marks the control as a CEF popup and reuses this handler, so its own popups and
                // close callbacks follow this same path.
                chromiumBrowser.SetAsPopup();
                chromiumBrowser.LifeSpanHandler = this;
                var popupWindow = new Window()
                {
                    Left = windowX,
                    Top = windowY,
                    Width = windowWidth,
                    Height = windowHeight,

                    Content = chromiumBrowser,
                    Title = targetFrameName,
                };
                WindowInteropHelper helper = new WindowInteropHelper(popupWindow);
                // EnsureHandle creates the native window without showing it, giving CEF a parent
                // handle for windowless rendering; the window is only shown later in
                // OnAfterCreated.
                IntPtr hwnd = helper.EnsureHandle();
                windowInfo.SetAsWindowless(hwnd);
                popupWindow.Closed += (o, e) =>
                {
                    var _window = o as Window;
                    if (_window != null && _window.Content is IWebBrowser)
                    {
                        (_window.Content as IWebBrowser).Dispose();
                        _window.Content = null;
                    }
                };
            });
            newBrowser = chromiumBrowser;
            // False lets CEF create the popup using the browser returned in newBrowser.
            return false;
        }

        void ILifeSpanHandler.OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            // Only popups are shown, and only when the control is the direct Content of its
            // window, as in windows built by OnBeforePopup.
            if (browser.IsPopup)
            {
                ChromiumWebBrowser chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
                chromiumWebBrowser.Dispatcher.Invoke(() =>
                {
                    var window = Window.GetWindow(chromiumWebBrowser);
                    if (window != null)
                    {
                        if (window.Content == browserControl)
                        {
                            window.Show();
                        }
                    }
                });
            }
        }

        bool ILifeSpanHandler.DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            // Posted asynchronously so DoClose returns at once; the owner of the closing browser's
            // window is preferred over the application's main window, and any exception is
            // ignored.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try
                {
                    Window paWin = null;
                    var tempwin = Window.GetWindow(browserControl as DependencyObject);
                    if (tempwin != null && tempwin.Owner != null)
                    {
                        paWin = tempwin.Owner;
                    }
                    else
                    {
                        paWin = Application.Current.MainWindow;
                    }

                    if (paWin == null)
                        return;
                    var mhanlde = new WindowInteropHelper(paWin).Handle;
                    if (mhanlde != IntPtr.Zero)
                        SetForegroundWindow(mhanlde);
                }
                catch (Exception)
                {
                }
            }));
            // False lets CEF continue its default close handling.
            return false;
        }

        void ILifeSpanHandler.OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            if (browser.IsPopup == false)
                OnBeforeCloseEvent(new EventArgs());

            // For a popup not yet disposed, closing its hosting window fires the Closed handler
            // set in OnBeforePopup, which disposes the browser and clears Content.
            if (browser.IsDisposed == false)
            {
                if (browser.IsPopup)
                {
                    ChromiumWebBrowser chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
                    chromiumWebBrowser.Dispatcher.Invoke(() =>
                    {
                        var window = Window.GetWindow(chromiumWebBrowser);
                        if (window != null)
                        {
                            if (window.Content == browserControl)
                            {
                                window.Close();
                            }
                        }
                    });
                }
            }

        }

        protected virtual void OnBeforePopupEvent(BeforePopupEventArgs e)
        {
            if (BeforePopupEvent != null)
            {
                BeforePopupEvent(this, e);
            }
        }

        protected virtual void OnBeforeCloseEvent(EventArgs e)
        {
            if (BeforeCloseEvent != null)
            {
                BeforeCloseEvent(this, e);
            }
        }
    }
}
