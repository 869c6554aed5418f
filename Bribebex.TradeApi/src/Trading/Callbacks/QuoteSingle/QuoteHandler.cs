/*
 * Cdecl callback that receives a single quote pointer and nothing else.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.QuoteSingle
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void QuoteHandler(IntPtr pQuote);
}
