/*
 * Cdecl callback for for-quote input responses, passing pointers, the request id and a one-byte
 * last flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.QuoteInput
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void QuoteInputResponseHandler(IntPtr pInputForQuote, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
