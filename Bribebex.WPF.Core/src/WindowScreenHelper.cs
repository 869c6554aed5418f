/*
 * Structs laid out like Win32 MINMAXINFO, POINT and PROCESS_INFORMATION for native calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Bribebex.WPF.Core {
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO {
        /// <summary>
        /// Field order must match native MINMAXINFO, or every size Windows reads lands in the wrong
        /// field.
        /// </summary>
        public POINT Reserved;
        public POINT MaxSize;
        public POINT MaxPosition;
        public POINT MinTrackSize;
        public POINT MaxTrackSize;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Without the attribute, C# struct layout still defaults to sequential, which native code
    /// expects.
    /// </summary>
    public struct PROCESS_INFORMATION {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }
}
