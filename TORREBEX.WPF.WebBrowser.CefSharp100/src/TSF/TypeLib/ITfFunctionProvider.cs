/*
 * COM interop declaration for a provider that reports its type GUID and a description, and hands
 * out function objects by GUID and interface ID.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("101D6610-0990-11D3-8DF0-00105A2799B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFunctionProvider  // From c:/program files%20(x86)/microsoft sdks/windows/v7.0a/include/msctf.h range(277,287)
    {
        /// <summary>
        /// The out Guid parameter gives this method a different signature from object.GetType, so
        /// both stay callable. A call with a Guid argument reaches the COM slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetType(out Guid pguid);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetDescription([MarshalAs(UnmanagedType.BStr)] out string pbstrDesc);
        /// <summary>
        /// riid names the interface wanted in ppunk, which comes back as a plain object for the
        /// caller to cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetFunction([In] ref Guid rguid, [In] ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out object ppunk);
    }
}
