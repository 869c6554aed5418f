/*
 * COM interop declaration for a function object that hands out objects chosen by a TfSapiObject
 * value.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("5C0AB7EA-167D-4F59-BFB5-4693755E90CA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnGetSAPIObject : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// The result comes back as a raw IUnknown wrapped in a runtime callable wrapper, and the
        /// caller must cast it to the interface it needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Get([In] TfSapiObject sObj, [Out, MarshalAs(UnmanagedType.IUnknown)] out object ppunk);
    }
}
