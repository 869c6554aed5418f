/*
 * Defines a native callback signature that takes two pointers, a request id and a one-byte last
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace ParkedOrderCallbacks
{
    internal delegate void ParkedOrderHandler([In] IntPtr pParkedOrder, [In] IntPtr pRspInfo, [In] int nRequestID, [In] [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
