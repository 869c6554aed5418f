/*
 * Cdecl callback for an exec-order action response, passing record and info pointers, the request
 * id and a one-byte last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.ExecOrder
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void ExecOrderResponseHandler(IntPtr pInputExecOrderAction, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
