/*
 * COM interop declaration for a helper function that registers the active profiles and reports
 * whether a profile is available for a given language.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("A87A8574-A6C1-4E15-99F0-3D3965F548EB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnLangProfileUtil : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT RegisterActiveProfiles();
        /// <summary>
        /// pfAvailable is marshaled from a four-byte Win32 BOOL, so any nonzero value reads as
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT IsProfileAvailableForLang([In] LangID langid, [Out, MarshalAs(UnmanagedType.Bool)] out bool pfAvailable);
    }
}
