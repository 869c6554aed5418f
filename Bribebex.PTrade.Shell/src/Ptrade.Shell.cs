/*
 * Mirrors the Win32 COPYDATASTRUCT layout so data can be marshalled to native calls.
 */
using System.Runtime.InteropServices;

namespace Bribebex.PTrade.Shell
{
    public struct COPYDATASTRUCT
    {
        public System.IntPtr dwData;
        public int cbData;
        /// <summary>
        /// The string is passed as a pointer to a null-terminated ANSI copy.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }
}
