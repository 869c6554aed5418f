/*
 * COM interop declaration of the profile manager, which activates, deactivates, looks up,
 * enumerates, registers and unregisters input processor profiles. Because of the CoClass
 * attribute, new ITfInputProcessorProfileMgr() in C# creates the TF_InputProcessorProfiles coclass
 * and casts it to this interface. Results come back through out parameters alongside an HRESULT,
 * so callers check the HRESULT before using any out value.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, CoClass(typeof(TF_InputProcessorProfiles)), Guid("71C6E74C-0F28-11D8-A82A-00065B84435C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfInputProcessorProfileMgr // From c:/program files%20(x86)/microsoft sdks/windows/v7.0a/include/msctf.h range(2067,2092)
    {
        /// <summary>
        /// A profile is identified by its type, language, class ID, profile GUID and keyboard
        /// layout handle. The same set is passed to ActivateProfile, DeactivateProfile and
        /// GetProfile.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT ActivateProfile([In] TF_PROFILETYPE dwProfileType, [In] LangID langid, [In] ref Guid clsid, [In] ref Guid guidProfile, [In] IntPtr HKL, [In] TF_IPPMF dwFlags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT DeactivateProfile([In] TF_PROFILETYPE dwProfileType, [In] LangID langid, [In] ref Guid clsid, [In] ref Guid guidProfile, [In] IntPtr HKL, [In] TF_IPPMF dwFlags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetProfile([In] TF_PROFILETYPE dwProfileType, [In] LangID langid, [In] ref Guid clsid, [In] ref Guid guidProfile, [In] IntPtr HKL, out TF_INPUTPROCESSORPROFILE pProfile);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT EnumProfiles([In] LangID langid, [Out, MarshalAs(UnmanagedType.Interface)] out IEnumTfInputProcessorProfiles ppEnum);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT ReleaseInputProcessor([In] ref Guid rclsid, [In] TF_RIP_FLAG dwFlags);
        /// <summary>
        /// SizeParamIndex 4 and 6 point at cchDesc and cchFile, counting parameters from zero. Each
        /// count should equal its array's length; for example, a description held in char[5] goes
        /// with cchDesc 5. Characters are sent as 16-bit units, and the marshaler adds no
        /// terminator.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT RegisterProfile([In] ref Guid rclsid, [In] LangID langid, [In] ref Guid guidProfile, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4, ArraySubType = UnmanagedType.U2)] char[] pchDesc, [In] uint cchDesc, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6, ArraySubType = UnmanagedType.U2)] char[] pchIconFile, [In] uint cchFile, [In] uint uIconIndex, [In] IntPtr hklSubstitute, [In] uint dwPreferredLayout, [In, MarshalAs(UnmanagedType.Bool)] bool bEnabledByDefault, [In] TF_RP dwFlags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT UnregisterProfile([In] ref Guid rclsid, [In] LangID langid, [In] ref Guid guidProfile, [In] TF_URP dwFlags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetActiveProfile([In] ref Guid catid, out TF_INPUTPROCESSORPROFILE pProfile);  //windows7.0
    }
}
