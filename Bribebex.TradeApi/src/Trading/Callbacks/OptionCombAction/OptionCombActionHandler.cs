/*
 * Cdecl callback for a combined action response, passing pointers, the request id and a one-byte
 * last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.OptionCombAction
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OptionCombActionHandler(IntPtr pInputCombAction, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
