/*
 * Implements CefSharp's IDisplayHandler with no custom behaviour. The void callbacks do nothing,
 * and each callback that returns bool returns false. That leaves the default handling of console
 * messages, auto-resize, tooltips and cursors to CEF.
 */
using CefSharp;
using CefSharp.Enums;
using CefSharp.Structs;
using TORREBEX.WPF.WebBrowser.CefSharp100;
using System;
using System.Collections.Generic;

namespace DisplayHandlers
{
    class DisplayHandler : IDisplayHandler
    {
        private ChromiumWebBrowser _chromiumWebbrowser;

        /// <summary>
        /// Stores the given control; each callback gets its browser through its own arguments.
        /// </summary>
        public DisplayHandler(ChromiumWebBrowser chromiumWebBrowser)
        {
            _chromiumWebbrowser = chromiumWebBrowser;
        }

        public void OnAddressChanged(IWebBrowser browserControl, AddressChangedEventArgs args)
        {
        }

        public bool OnConsoleMessage(IWebBrowser browserControl, ConsoleMessageEventArgs args)
        {
            // False means the message is not marked as handled, so CEF can still log it.
            return false;
        }

        public void OnFaviconUrlChange(IWebBrowser browserControl, IBrowser browser, IList<string> urls)
        {
        }

        public void OnFullscreenModeChange(IWebBrowser browserControl, IBrowser browser, bool fullscreen)
        {
        }

        public void OnStatusMessage(IWebBrowser browserControl, StatusMessageEventArgs args)
        {
        }

        public void OnTitleChanged(IWebBrowser browserControl, TitleChangedEventArgs args)
        {
        }

        public bool OnAutoResize(IWebBrowser browserControl, IBrowser browser, Size newSize)
        {
            return false;
        }

        /// <summary>
        /// The text is passed by ref, so it could be replaced here; it is left unchanged, and false
        /// keeps the default tooltip.
        /// </summary>
        public bool OnTooltipChanged(IWebBrowser browserControl, ref string text)
        {
            var textString = text;
           
            return false;
        }

        public void OnLoadingProgressChange(IWebBrowser browserControl, IBrowser browser, double progress)
        {
            
        }

        /// <summary>
        /// False leaves the cursor change to default handling.
        /// </summary>
        public bool OnCursorChange(IWebBrowser browserControl, IBrowser browser, IntPtr cursor, CursorType type, CursorInfo customCursorInfo)
        {
            return false;
        }
    }


}
