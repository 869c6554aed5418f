/*
 * COM interop declaration for a language-model processor function. Callers ask whether it accepts
 * a range, a language or a key. They then have it reconvert a range, act on a key, or run a
 * function GUID against a context. Every method uses PreserveSig, so failures arrive as HRESULT
 * values rather than exceptions.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("7AFBF8E7-AC4B-4082-B058-890899D3A010"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnLMProcessor : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// pfAccepted reports whether the processor takes the range, and ppNewRange returns the
        /// range it would work on. Both are out parameters, so any values the caller already held
        /// in them are replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT QueryRange([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [Out, MarshalAs(UnmanagedType.Interface)] out ITfRange ppNewRange, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAccepted);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT QueryLangID([In] LangID langid, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAccepted);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetReconversion([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [Out, MarshalAs(UnmanagedType.Interface)] out ITfCandidateList ppCandList);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT Reconvert([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange);
        /// <summary>
        /// vKey and lparamKeydata are pointer-sized, so they match the width of WPARAM and LPARAM
        /// in both 32-bit and 64-bit processes.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT QueryKey([In] int fUp, [In] UIntPtr vKey, [In] IntPtr lparamKeydata, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfInterested);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT InvokeKey([In] int fUp, [In] UIntPtr vKey, [In] IntPtr lparamKeydata);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT InvokeFunc([In, MarshalAs(UnmanagedType.Interface)] ITfContext pic, [In] ref Guid refguidFunc);
    }
}
