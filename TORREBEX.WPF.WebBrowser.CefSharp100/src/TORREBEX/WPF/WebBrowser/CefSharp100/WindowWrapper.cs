/*
 * Presents a window handle, given directly or taken from a WPF window, as a WinForms IWin32Window,
 * so that WinForms dialogs can be owned by a WPF window.
 */
using System;
using System.Runtime.CompilerServices;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        private readonly IntPtr _hwnd;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WindowWrapper(System.Windows.Window window)
        {
            // The handle is read once at construction and kept in a readonly field, so later
            // changes to it are not seen.
            _hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _hwnd; }
        }
    }
}
