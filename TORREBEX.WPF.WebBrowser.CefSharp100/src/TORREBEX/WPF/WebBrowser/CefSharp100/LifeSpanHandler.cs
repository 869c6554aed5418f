/*
 * Hosts each CEF popup in a new WPF window and coordinates closing between the browser and its
 * window. OnBeforePopup raises BeforePopupEvent and cancels the popup if a subscriber sets
 * Handled. Otherwise it builds a ChromiumWebBrowser inside a hidden Window on the dispatcher and
 * returns it to CEF. OnAfterCreated then shows that window, and DoClose brings the owner or main
 * window to the foreground. OnBeforeClose raises BeforeCloseEvent for the main browser or closes a
 * popup's window, and closing that window disposes the hosted browser.
 */
using CefSharp;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class LifeSpanHandler : ILifeSpanHandler
    {
        bool ILifeSpanHandler.OnBeforePopup(
            IWebBrowser chromiumWebBrowser,
            IBrowser browser,
            IFrame frame,
            string targetUrl,
            string targetFrameName,
            WindowOpenDisposition targetDisposition,
            bool userGesture,
            IPopupFeatures popupFeatures,
            IWindowInfo windowInfo,
            IBrowserSettings browserSettings,
            ref bool noJavascriptAccess,
            out IWebBrowser newBrowser)
        {
            // raise 'BeforePopupEvent'.
            var beforePopupEventArgs = new BeforePopupEventArgs(targetUrl, targetFrameName);
            OnBeforePopupEvent(beforePopupEventArgs);
            if (beforePopupEventArgs.Handled == true)
            {
                // Returning true with no browser cancels the popup entirely.
                newBrowser = null;
                return true;
            }

            // CEF uses int.MinValue for an unspecified bound, and NaN lets WPF choose it instead:
            // a Width of int.MinValue becomes NaN, an automatic width.
            double windowX = windowInfo.X == int.MinValue ? double.NaN : windowInfo.X;
            double windowY = windowInfo.Y == int.MinValue ? double.NaN : windowInfo.Y;
            double windowWidth = windowInfo.Width == int.MinValue ? double.NaN : windowInfo.Width;
            double windowHeight = windowInfo.Height == int.MinValue ? double.NaN : windowInfo.Height;

            ChromiumWebBrowser chromiumBrowser = null;
            // Invoke is synchronous, so chromiumBrowser is already assigned when it is handed to
            // CEF below.
            Application.Current.Dispatcher.Invoke(delegate
            { 
                // create chromium instance for this popup window.
                chromiumBrowser = new ChromiumWebBrowser();
                // The address is set only for a non-empty URL that does not contain the marker
                // substring, compared in lower case; otherwise the browser starts without one.
                if (!string.IsNullOrEmpty(targetUrl) && !targetUrl.ToLower().Contains("<unreadable>"))
                {
                    chromiumBrowser.Address = targetUrl;
                }

                // Mirrors the page title onto the hosting window, skipping the update while the
                // title is null or the browser is not yet in a window.
                chromiumBrowser.TitleChanged += delegate (object sender, DependencyPropertyChangedEventArgs args)
                {
                    ChromiumWebBrowser titleBrowser = sender as ChromiumWebBrowser;
                    if (titleBrowser == null || titleBrowser.Title == null)
                    {
                        return;
                    }

                    Window titleWindow = Window.GetWindow(titleBrowser);
                    if (titleWindow == null)
                    {
                        return;
                    }

                    titleWindow.Title = titleBrowser.Title;
                };

                chromiumBrowser.SetAsPopup();
                // Reusing this handler sends popups opened from this popup through the same path.
                chromiumBrowser.LifeSpanHandler = this;

                Window popupWindow = new Window
                {
                    Left = windowX,
                    Top = windowY,
                    Width = windowWidth,
                    Height = windowHeight,
                    Content = chromiumBrowser,
                    Title = targetFrameName
                };

                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(popupWindow);
                // EnsureHandle creates the native window before it is shown, so CEF can use it as
                // the parent of the windowless browser.
                IntPtr handle = windowInteropHelper.EnsureHandle();
                windowInfo.SetAsWindowless(handle);

                // Disposing the browser and clearing Content also makes the Content == browser
                // checks in OnAfterCreated and OnBeforeClose fail for this window afterwards.
                popupWindow.Closed += delegate (object sender, EventArgs args)
                {
                    Window closedWindow = sender as Window;
                    if (closedWindow != null && closedWindow.Content is IWebBrowser)
                    {
                        (closedWindow.Content as IWebBrowser).Dispose();
                        closedWindow.Content = null;
                    }
                };
            });

            newBrowser = chromiumBrowser;

            // return the new window to cef core,let cef core initialize the new window.
            return false;
        }

        /// <summary>
        /// Shows only a window whose content is this browser, that is, a popup window built in
        /// OnBeforePopup.
        /// </summary>
        void ILifeSpanHandler.OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            if (browser.IsPopup)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Window window = Window.GetWindow(chromiumWebBrowser as DependencyObject);
                    if (window != null && window.Content == chromiumWebBrowser)
                    {
                        window.Show();
                    }
                });
            }
        }

        bool ILifeSpanHandler.DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            if (Application.Current == null || Application.Current.Dispatcher == null)
            {
                return false;
            }

            // Activation is queued without waiting, so DoClose returns at once.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    Window window = Window.GetWindow(chromiumWebBrowser as DependencyObject);
                      // A window with an owner yields that owner; a missing or ownerless window
                      // falls back to the application's main window.
                      if (window != null && window.Owner != null)
                    {
                        window = window.Owner;
                    }
                    else
                    {
                        window = Application.Current.MainWindow;
                    }

                    if (window == null)
                    {
                        return;
                    }

                    IntPtr ha = new WindowInteropHelper(window).Handle;
                    // The handle is zero when the window has no native window yet, and then
                    // nothing is activated.
                    if (ha != IntPtr.Zero)
                    {
                        SetForegroundWindow(ha);
                    }
                }
                catch
                {
                }
            }));

            // Popups return false so CEF continues with its standard close; the main browser
            // returns true.
            if(browser.IsPopup)
            {
                return false;
            }

            return true;
        }

        void ILifeSpanHandler.OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            // main window created by CEF has been closed so close this popup as well.
            if(!browser.IsPopup)
            {
                OnBeforeCloseEvent(new EventArgs());
            }

            // 非主窗体需要关闭形成的弹体窗体
            if(!browser.IsDisposed)
            {
                // For a popup, closing its window runs the Closed handler set in OnBeforePopup,
                // which disposes the browser.
                if (browser.IsPopup)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        try
                        {
                            Window window = Window.GetWindow(chromiumWebBrowser as DependencyObject);

                            if (window != null && window.Content == chromiumWebBrowser)
                            {
                                window.Close();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    })); 
                }
            }
        }

        /// <summary>
        /// Win32 call used by DoClose to raise the owner or main window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public event EventHandler<BeforePopupEventArgs> BeforePopupEvent;
        public event EventHandler<EventArgs> BeforeCloseEvent;

        /// <summary>
        /// Virtual so derived handlers can change how BeforePopupEvent is raised; the sender is
        /// this handler.
        /// </summary>
        protected virtual void OnBeforePopupEvent(BeforePopupEventArgs e)
        {
            if (this.BeforePopupEvent != null)
            {
                this.BeforePopupEvent(this, e);
            }
        }

        protected virtual void OnBeforeCloseEvent(EventArgs e)
        {
            if (this.BeforeCloseEvent != null)
            {
                this.BeforeCloseEvent(this, e);
            }
        }
    }
}
