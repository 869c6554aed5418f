/*
 * Cdecl callback for instrument query results, passed as raw pointers with the request id and a
 * one-byte bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.Instrument
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void InstrumentResponseHandler(IntPtr pInstrument, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
