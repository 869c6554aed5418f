/*
 * COM interop declaration for a function that shows help in a window owned by the given parent
 * handle. Its attributes appear in a different order from the sibling files, which has no effect
 * on how the interface is bound.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("5AB1D30C-094D-4C29-8EA5-0BF59BE87BF3")]
    public interface ITfFnShowHelp : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Show([In] IntPtr hwndParent);
    }
}
