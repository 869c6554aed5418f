/*
 * Cdecl callback for removing a parked order, passing pointers, the request id and a one-byte last
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.RemoveParked
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void RemoveParkedHandler(IntPtr pRemoveParkedOrder, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
