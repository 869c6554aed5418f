/*
 * Keyboard handler that declines every key: both callbacks return false, so CEF processes pre-key
 * and key events itself.
 */
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    class Win32KeyboardHandler : IKeyboardHandler
    {
        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            return false;
        }
        /// <summary>
        /// isKeyboardShortcut is left unchanged.
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }
    }
}
