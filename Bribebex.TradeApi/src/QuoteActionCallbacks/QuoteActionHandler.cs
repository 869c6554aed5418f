/*
 * Defines a native callback signature that receives two unmanaged pointers, with no request id or
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace QuoteActionCallbacks
{
    internal delegate void QuoteActionHandler([In] IntPtr pQuoteAction, [In] IntPtr pRspInfo);
}
