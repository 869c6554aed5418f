/*
 * Cdecl callback for option trade-cost responses; bIsLast is marshaled as one byte, not as a
 * four-byte BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.OptionCost
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OptionCostResponseHandler(IntPtr pOptionInstrTradeCost, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
