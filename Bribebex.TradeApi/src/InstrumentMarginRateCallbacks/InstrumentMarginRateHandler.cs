/*
 * Defines a native callback signature that takes two unmanaged pointers, a request id and a
 * one-byte last-item flag.
 */
using System;
using System.Runtime.InteropServices;

namespace InstrumentMarginRateCallbacks
{
    internal delegate void InstrumentMarginRateHandler([In] IntPtr pInstrumentMarginRate, [In] IntPtr pRspInfo, [In] int nRequestID, [In] [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
