/*
 * Cdecl callback for transfer request responses, passing pointers, the request id and a one-byte
 * last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.Transfer
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void TransferResponseHandler(IntPtr pReqTransfer, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
