/*
 * COM interop declaration for a function object that opens a word-registration dialog. Its methods
 * match the EUDC interface exactly; only the interface GUID that QueryInterface uses to select it
 * differs.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("BB95808A-6D8F-4BCA-8400-5390B586AEDF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnConfigureRegisterWord : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// bstrRegistered is marshaled as a BSTR allocated for the call, and a null string arrives
        /// on the native side as a null BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT Show([In] IntPtr hwndParent, [In] LangID langid, [In] ref Guid rguidProfile, [In, MarshalAs(UnmanagedType.BStr)] string bstrRegistered);
    }
}
