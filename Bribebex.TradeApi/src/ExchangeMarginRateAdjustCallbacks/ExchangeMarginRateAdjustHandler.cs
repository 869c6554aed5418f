/*
 * Defines a native callback signature that takes two unmanaged pointers, a request id and a
 * one-byte last-item flag.
 */
using System;
using System.Runtime.InteropServices;

namespace ExchangeMarginRateAdjustCallbacks
{
    internal delegate void ExchangeMarginRateAdjustHandler([In] IntPtr pExchangeMarginRateAdjust, [In] IntPtr pRspInfo, [In] int nRequestID, [In] [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
