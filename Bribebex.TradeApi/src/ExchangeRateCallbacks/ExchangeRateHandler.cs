/*
 * Defines a native callback signature that takes two unmanaged pointers, a request id and a
 * one-byte last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace ExchangeRateCallbacks
{
    internal delegate void ExchangeRateHandler([In] IntPtr pExchangeRate, [In] IntPtr pRspInfo, [In] int nRequestID, [In] [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
