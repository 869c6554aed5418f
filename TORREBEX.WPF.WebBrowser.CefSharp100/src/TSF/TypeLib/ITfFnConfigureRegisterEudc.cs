/*
 * COM interop declaration for a function object that opens a dialog for registering EUDC entries.
 * The dialog is owned by a parent window and applies to one language and one profile.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("B5E26FF5-D7AD-4304-913F-21A2ED95A1B0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnConfigureRegisterEudc : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// PreserveSig returns the native HRESULT instead of throwing, so callers must check the
        /// result themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Show([In] IntPtr hwndParent, [In] LangID langid, [In] ref Guid rguidProfile, [In, MarshalAs(UnmanagedType.BStr)] string bstrRegistered);
    }
}
