/*
 * COM interop declaration for a playback function. QueryRange reports whether a range can be
 * played and which range would be used, and Play acts on a range.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("A3A416A4-0F64-11D3-B5B7-00C04FC324A1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnPlayBack : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// ppNewRange is an out parameter, so whatever range the caller held in that variable is
        /// not passed in and is overwritten on return.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT QueryRange([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [Out, MarshalAs(UnmanagedType.Interface)] out ITfRange ppNewRange, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfPlayable);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Play([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange);
    }
}
