/*
 * Has the same cdecl signature as the settlement-confirm callback, but is declared as its own
 * delegate type for settlement info.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.SettlementInfo
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SettlementInfoHandler(IntPtr pSettlementInfoConfirm, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
