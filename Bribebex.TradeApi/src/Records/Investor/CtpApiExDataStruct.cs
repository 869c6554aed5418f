/*
 * Defines managed mirrors of fixed-layout native records, plus one more callback delegate, so
 * pointers from native code can be copied into typed structs. Sequential layout keeps fields in
 * declared order. Ansi marshaling stores every string as an inline byte buffer of SizeConst bytes
 * and every char as one byte, so byte offsets follow directly from the field list. Field order,
 * sizes and types must match the native side exactly, because any change shifts every later
 * offset.
 */
using System;
using System.Runtime.InteropServices;

namespace Records.Investor
{
    /// <summary>
    /// All five strings are one-byte-aligned, so no padding appears and the record is
    /// 11+16+11+17+33 = 88 bytes. Each ByValTStr slot reserves one byte for the terminating null,
    /// so Text11A holds at most 10 characters and longer values are truncated when marshaled.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct InvestorRecord
    {
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=11)]
        public string Text11A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=16)]
        public string Text16A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=11)]
        public string Text11B;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=17)]
        public string Text17A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=33)]
        public string Text33A;
    }
}

namespace Records.Account
{
    /// <summary>
    /// Ten strings lie back to back with no padding, totalling 9+11+16+41+11+11+11+21+41+16 = 188
    /// bytes; Text41A and Text41B each hold at most 40 characters.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct AccountRecord
    {

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Text16A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 41)]
        public string Text41A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11B;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11C;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11D;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string Text21A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 41)]
        public string Text41B;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Text16B;
    }
}

namespace Records.Margin
{
    /// <summary>
    /// Mixing strings with Int32 and Double fields brings in alignment padding. Text13B ends at
    /// byte 40, so three pad bytes push IntB to offset 44. One pad byte after CharA at 86 then puts
    /// DoubleA at 88.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct MarginRecord
    {

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string Text13A;

        public Int32 IntA;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string Text13B;

        public Int32 IntB;

        public Int32 IntC;

        public Int32 IntD;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string Text21A;

        public System.Char CharA;

        public Double DoubleA;

        public Int32 IntE;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Text16A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Text31A;
    }
}

namespace Records.ExecOrder
{
    /// <summary>
    /// CharA sits at offset 61, so IntA is padded to 64. DoubleA then needs an 8-byte boundary and
    /// starts at 72, and the whole record comes to 144 bytes.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ExecOrderRecord
    {

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Text31A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string Text21A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9A;

        public System.Char CharA;

        public Int32 IntA;

        public Double DoubleA;

        public Int32 IntB;

        public Int32 IntC;

        public Int32 IntD;

        public Int32 IntE;

        public System.Char CharB;

        public System.Char CharC;

        public System.Char CharD;

        /// <summary>
        /// Text4A holds at most three characters plus its terminating null.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string Text4A;

        public System.Char CharE;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Text31B;

        public Double DoubleB;

    }
}

namespace Records.Fee
{
    /// <summary>
    /// Three strings only, laid end to end for 33 bytes with no padding.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct FeeRecord
    {

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string Text13A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9A;

    }
}

namespace Records.Instrument
{
    /// <summary>
    /// Seven strings laid end to end give 103 bytes with no padding; Text31A holds up to 30
    /// characters.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct InstrumentRecord
    {

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Text11A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string Text13A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Text31A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string Text21A;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9B;

        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Text9C;

    }
}

namespace Messages.ForQuote
{
    /// <summary>
    /// Same four-parameter shape as the delegates above, with the Boolean passed as a single byte.
    /// </summary>
    internal delegate void ForQuoteHandler(System.IntPtr pForQuote, System.IntPtr pRspInfo, Int32 nRequestID, [MarshalAsAttribute(UnmanagedType.I1)] Boolean bIsLast);
}

namespace Records.Balance
{
    /// <summary>
    /// Gives 38 bytes of back-to-back strings, and values longer than SizeConst minus one
    /// characters are truncated on marshaling.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct BalanceRecord
    {
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=11)]
        public string Text11A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=16)]
        public string Text16A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=11)]
        public string Text11B;
    }
}
