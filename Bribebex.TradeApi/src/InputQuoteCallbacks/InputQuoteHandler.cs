/*
 * Defines a native callback signature that receives two unmanaged pointers, with no request id or
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace InputQuoteCallbacks
{
    internal delegate void InputQuoteHandler([In] IntPtr pInputQuote, [In] IntPtr pRspInfo);
}
