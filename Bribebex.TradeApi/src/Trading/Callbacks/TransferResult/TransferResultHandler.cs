/*
 * Cdecl callback that carries one pointer to a transfer result.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.TransferResult
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void TransferResultHandler(IntPtr pRspTransfer);
}
