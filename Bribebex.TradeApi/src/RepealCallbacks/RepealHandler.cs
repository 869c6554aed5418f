/*
 * Defines a native callback signature that receives a single unmanaged pointer and returns
 * nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace RepealCallbacks
{
    internal delegate void RepealHandler([In] IntPtr pRspRepeal);
}
