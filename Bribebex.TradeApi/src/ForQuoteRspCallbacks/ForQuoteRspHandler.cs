/*
 * Defines a native callback signature that receives a single unmanaged pointer and returns
 * nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace ForQuoteRspCallbacks
{
    internal delegate void ForQuoteRspHandler([In] IntPtr pForQuoteRsp);
}
