/*
 * Wraps a native window handle as a WinForms IWin32Window so that message boxes can be owned by
 * the browser's window.
 */
using System;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    class Win32DialogOwner : System.Windows.Forms.IWin32Window
    {
        public Win32DialogOwner(IntPtr handle)
        {
            this.handle = handle;
        }
        IntPtr handle;

        public IntPtr Handle
        {
            get { return this.handle; }
        }
    }
}
