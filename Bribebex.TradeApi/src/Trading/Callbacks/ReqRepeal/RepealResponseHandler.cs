/*
 * Cdecl callback that takes a repeal request pointer and response info, with no request id.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.ReqRepeal
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void RepealResponseHandler(IntPtr pReqRepeal, IntPtr pRspInfo);
}
