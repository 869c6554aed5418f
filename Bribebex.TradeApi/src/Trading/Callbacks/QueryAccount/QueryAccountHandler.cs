/*
 * Cdecl callback for account query responses; the record arrives as a raw pointer with the request
 * id and last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.QueryAccount
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void QueryAccountHandler(IntPtr pReqQueryAccount, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
