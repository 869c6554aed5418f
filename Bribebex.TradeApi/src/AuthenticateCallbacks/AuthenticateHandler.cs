/*
 * Defines a native callback signature that takes two unmanaged pointers, a request id and a
 * one-byte last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace AuthenticateCallbacks
{
    internal delegate void AuthenticateHandler([In] IntPtr pRspAuthenticateField, [In] IntPtr pRspInfo, [In] int nRequestID, [In] [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
