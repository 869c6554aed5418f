/*
 * Cdecl callback that takes only a quote pointer and response info, with no request id or last
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.QuoteConfirm
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void QuoteConfirmHandler(IntPtr pInputQuote, IntPtr pRspInfo);
}
