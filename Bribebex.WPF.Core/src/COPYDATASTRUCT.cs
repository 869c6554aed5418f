/*
 * Sequential layout mirrors Win32 COPYDATASTRUCT: a tag, a byte count, and a pointer to that many
 * bytes, as WM_COPYDATA carries.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interactivity;
using Bribebex.Core;

namespace Bribebex.WPF.Core {
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
