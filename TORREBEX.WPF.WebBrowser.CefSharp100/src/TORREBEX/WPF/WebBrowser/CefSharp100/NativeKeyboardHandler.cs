/*
 * Forwards keystrokes from a CefSharp browser to WPF-style key events on this handler. CEF calls
 * OnPreKeyEvent before the page receives a key and OnKeyEvent after the page has had its chance to
 * handle it. Each call is queued onto the browser control's dispatcher, which raises either the
 * Preview or the plain KeyDown/KeyUp event, converting the Windows virtual-key code into a WPF
 * Key. Both methods return false, so CEF keeps handling the key and subscribers are only notified.
 */
using CefSharp;
using TORREBEX.Log;
using System.Windows.Controls;
using TORREBEX.WPF.WebBrowser;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class NativeKeyboardHandler: IKeyboardHandler
    {
        #region Events
        public event System.Windows.Input.KeyEventHandler PreviewKeyDown;

        public event System.Windows.Input.KeyEventHandler KeyDown;

        public event System.Windows.Input.KeyEventHandler PreviewKeyUp;

        public event System.Windows.Input.KeyEventHandler KeyUp;
        #endregion Events

        #region Override
        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // Only a browser that is a DependencyObject has a dispatcher to marshal to; for any
            // other IWebBrowser no event is raised.
            var dependencyObject = chromiumWebBrowser as System.Windows.DependencyObject;
            if (dependencyObject != null)
            {
                // UI Invoke。
                dependencyObject.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // BeginInvoke is asynchronous, so this body runs after OnKeyEvent has already
                    // returned. A subscriber setting Handled cannot change what CEF does with the
                    // key, and exceptions are logged here because no caller is waiting for them.
                    try
                    {
                        var source = System.Windows.PresentationSource.FromDependencyObject(dependencyObject);
                        // A KeyEventArgs needs a PresentationSource, and a control not shown in a
                        // window has none, so the key is dropped.
                        if (source == null)
                        {
                            // Visual tree外
                            return;
                        }
                        // RawKeyDown and KeyDown both raise KeyDown; Char events match neither
                        // branch and raise nothing.
                        if (type == KeyType.KeyDown || type == KeyType.RawKeyDown)
                        {
                            // The timestamp is 0. KeyFromVirtualKey maps, for example, virtual-key
                            // 0x0D to Key.Enter.
                            this.KeyDown?.Invoke(chromiumWebBrowser, new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, source, 0, System.Windows.Input.KeyInterop.KeyFromVirtualKey(windowsKeyCode)));
                        }
                        else if (type == KeyType.KeyUp)
                        {
                            this.KeyUp?.Invoke(chromiumWebBrowser, new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, source, 0, System.Windows.Input.KeyInterop.KeyFromVirtualKey(windowsKeyCode)));
                        }
                    }
                    catch (System.Exception ex)
                    {
                        HsLogger.Instance.LogException(ex);
                    }
                }));
            }
            // Returning false leaves the key to CEF's normal processing.
            return false;
        }

        /// <summary>
        /// Uses the same dispatcher marshalling as OnKeyEvent, but raises
        /// PreviewKeyDown/PreviewKeyUp instead.
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            var dependencyObject = chromiumWebBrowser as System.Windows.DependencyObject;
            if (dependencyObject != null)
            {
                // UI Invoke。
                dependencyObject.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    try
                    {
                        var source = System.Windows.PresentationSource.FromDependencyObject(dependencyObject);
                        if (source == null)
                        {
                            // Visual tree外
                            return;
                        }
                        if (type == KeyType.KeyDown || type == KeyType.RawKeyDown)
                        {
                            this.PreviewKeyDown?.Invoke(chromiumWebBrowser, new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, source, 0, System.Windows.Input.KeyInterop.KeyFromVirtualKey(windowsKeyCode)));
                        }
                        else if (type == KeyType.KeyUp)
                        {
                            this.PreviewKeyUp?.Invoke(chromiumWebBrowser, new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, source, 0, System.Windows.Input.KeyInterop.KeyFromVirtualKey(windowsKeyCode)));
                        }
                    }
                    catch (System.Exception ex)
                    {
                        HsLogger.Instance.LogException(ex);
                    }
                }));
            }
            // Returning false lets the key continue to the page, so the Preview events cannot
            // block it.
            return false;
        }
        #endregion Override
    }
}
