/*
 * Defines the managed mirror of a native record mixing strings, chars, ints and doubles. It uses
 * sequential Ansi marshaling, so each char is one byte and each string is an inline,
 * null-terminated buffer of SizeConst bytes.
 */
using System.Runtime.InteropServices;
using Messages.PasswordUpdate;

namespace Records.Order
{
    /// <summary>
    /// Field order fixes the byte offsets. CharA at 123 lets IntA start at 124 without padding, and
    /// CharB at 205 forces two pad bytes before IntH at 208. The trailing CharG at 288 rounds the
    /// total up to 296 bytes for 8-byte alignment.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
    internal struct OrderRecord
    { 
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=31)]
        public string Text31A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=9)]
        public string Text9A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=21)]
        public string Text21A;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=31)]
        public string Text31B;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=31)]
        public string Text31C;
        
        public char CharA;
        
        public int IntA;
        
        public int IntB;
        
        public int IntC;
        
        public int IntD;
        
        public int IntE;
        
        public int IntF;
        
        public int IntG;
        
        public double DoubleA;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=9)]
        public string Text9B;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=9)]
        public string Text9C;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=9)]
        public string Text9D;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=9)]
        public string Text9E;
        
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst=9)]
        public string Text9F;
        
        public char CharB;
        
        public int IntH;
        
        public char CharC;
        
        public char CharD;
        
        public double DoubleB;
        
        public double DoubleC;
        
        public char CharE;

        /// <summary>
        /// CharE at 232 is followed directly by Text31D at 233, since strings need no alignment;
        /// Text31D ends at 263, so DoubleD lands on 264 with no padding.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Text31D;

        public double DoubleD;

        public char CharF;
        
        public double DoubleE;
        
        public char CharG;
    }
}
