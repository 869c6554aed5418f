/*
 * Defines a native callback signature that takes two unmanaged pointers, a request id and a
 * one-byte last-item flag.
 */
using System;
using System.Runtime.InteropServices;

namespace CombInstrumentGuardCallbacks
{
    internal delegate void CombInstrumentGuardHandler([In] IntPtr pCombInstrumentGuard, [In] IntPtr pRspInfo, [In] int nRequestID, [In] [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
