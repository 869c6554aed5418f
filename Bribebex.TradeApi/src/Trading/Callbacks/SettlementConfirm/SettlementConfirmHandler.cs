/*
 * Cdecl callback for settlement confirmation responses, passing pointers, the request id and a
 * one-byte last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.SettlementConfirm
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SettlementConfirmHandler(IntPtr pSettlementInfoConfirm, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
