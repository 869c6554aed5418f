/*
 * COM interface that a client implements and hands to the framework, which calls OnActivated about
 * profile activation. The call passes the profile's type, language, class and category IDs,
 * profile GUID, keyboard layout handle and flags.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("71C6E74E-0F28-11D8-A82A-00065B84435C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfInputProcessorProfileActivationSink
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT OnActivated([In] TF_PROFILETYPE dwProfileType, [In] LangID langid, [In] ref Guid clsid, [In] ref Guid catid, [In] ref Guid guidProfile, [In] IntPtr HKL, [In] TF_IPSINK_FLAG dwFlags);
    }
}
