using System;
using System.Runtime.InteropServices;

namespace Bribebex.WPF.Core {
    public static partial class Win32 {
        // The child window 031's MarketHost creates for the outside market program, and its end.
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, int param);

        [DllImport("user32.dll")]
        public static extern bool DestroyWindow(IntPtr hWnd);
    }
}
