/*
 * Presents a raw window handle, or a WPF Window's handle, as a WinForms IWin32Window so WinForms
 * dialogs can be owned by a WPF window.
 */
using System;
using System.Windows;
using WF = System.Windows.Forms;

namespace TORREBEX.WPF.WebBrowser.CefSharp75.Handlers
{
    public class WindowWrapper : WF.IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public WindowWrapper(Window window)
        {
            _hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }
    }
}
