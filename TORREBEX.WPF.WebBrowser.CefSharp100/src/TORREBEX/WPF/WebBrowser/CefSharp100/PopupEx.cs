using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace TORREBEX.WPF.WebBrowser.CefSharp100
{
    /// <summary>
    /// A popup that need not stay above every other window: its window is set topmost or not when it opens.
    /// </summary>
    public class PopupEx : Popup
    {
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE_NOMOVE_NOACTIVATE = 0x0001 | 0x0002 | 0x0010;

        private bool topmost = true;

        public void SetTopmost(bool isTopmost)
        {
            topmost = isTopmost;
            ApplyTopmost();
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            ApplyTopmost();
        }

        private void ApplyTopmost()
        {
            if (Child == null || !(PresentationSource.FromVisual(Child) is HwndSource source))
                return;
            SetWindowPos(source.Handle, topmost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOACTIVATE);
        }

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
    }
}
