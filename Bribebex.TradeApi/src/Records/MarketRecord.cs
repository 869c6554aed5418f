/*
 * Mirrors a packed native record field by field so it can be marshaled to and from unmanaged
 * memory.
 */
using System.Runtime.InteropServices;

namespace Records
{
    /// <summary>
    /// Pack = 1 removes all padding, so the record spans 93 bytes: 31+1+11+13+1 for the text and
    /// flags, 32 for four doubles, and 4 for the int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    internal struct MarketRecord
    {
        /// <summary>
        /// ByValTStr counts the terminator in SizeConst, so at most 30 characters fit here.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string InstrumentId;

        public char StatusFlag;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string CodeText;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string DisplayName;

        public char TypeFlag;

        public double Ratio;

        public double Margin;

        public double Rate;

        public double Amount;

        public int Count;
    }
}
