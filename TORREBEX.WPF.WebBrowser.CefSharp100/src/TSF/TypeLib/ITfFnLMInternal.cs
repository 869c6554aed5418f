/*
 * Extends the language-model processor interface with one extra call, ProcessLattice. .NET COM
 * interop builds a derived interface's vtable only from the members that interface declares
 * itself. Every inherited method is therefore redeclared with new, in the base order, ahead of the
 * added call. The native object is reached by slot position, not by name.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("04B825B1-AC9A-4F7B-B5AD-C7168F1EE445"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnLMInternal : ITfFnLMProcessor, ITfFunction
    {
        /// <summary>
        /// These redeclarations keep GetDisplayName through InvokeFunc in the same slots as in
        /// ITfFnLMProcessor. Moving or dropping one would shift every later call onto the wrong
        /// native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT QueryRange([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [Out, MarshalAs(UnmanagedType.Interface)] out ITfRange ppNewRange, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAccepted);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT QueryLangID([In] LangID langid, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAccepted);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetReconversion([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [Out, MarshalAs(UnmanagedType.Interface)] out ITfCandidateList ppCandList);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT Reconvert([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT QueryKey([In] int fUp, [In] UIntPtr vKey, [In] IntPtr lparamKeydata, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfInterested);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT InvokeKey([In] int fUp, [In] UIntPtr vKey, [In] IntPtr lparamKeydata);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT InvokeFunc([In, MarshalAs(UnmanagedType.Interface)] ITfContext pic, [In] ref Guid refguidFunc);
        /// <summary>
        /// ProcessLattice must stay last, because it is the only slot this interface adds after the
        /// inherited ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT ProcessLattice([In, MarshalAs(UnmanagedType.Interface)] ITfRange pRange);
    }
}
