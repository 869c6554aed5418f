/*
 * COM interop declaration for reconversion. QueryRange decides whether a range can be reconverted,
 * GetReconversion yields its candidate list, and Reconvert acts on a range.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("4CEA93C0-0A58-11D3-8DF0-00105A2799B5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnReconversion : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// Unlike the out parameter in the language-model and playback interfaces, ppNewRange here
        /// is ref. The caller's current reference is marshaled in as well as replaced on return,
        /// and a null reference goes in as a null pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT QueryRange([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [In, Out, MarshalAs(UnmanagedType.Interface)] ref ITfRange ppNewRange, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfConvertable);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetReconversion([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [Out, MarshalAs(UnmanagedType.Interface)] out ITfCandidateList ppCandList);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Reconvert([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange);
    }
}
