/*
 * Cdecl callback that receives a depth-market-data pointer, response info, the request id and a
 * one-byte last-item flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Trading.Callbacks.DepthMarketData
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void DepthMarketDataResponseHandler(IntPtr pDepthMarketData, IntPtr pRspInfo, int nRequestID, [MarshalAs(UnmanagedType.I1)] bool bIsLast);
}
