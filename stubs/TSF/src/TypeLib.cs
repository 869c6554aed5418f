// Plain stand-in for the Windows Text Services Framework interfaces (TSF.TypeLib) that TORREBEX.WPF.WebBrowser.CefSharp100 and TORREBEX.WPF.WebBrowser.CefSharp75 name
// but do not declare: plain interfaces, not bound to the Windows COM objects.
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
    public interface ITfThreadMgr
    {
        [PreserveSig]
        HRESULT Activate(out uint ptid);

        [PreserveSig]
        HRESULT Deactivate();
    }

    public interface ITfUIElementMgr
    {
    }

    public interface ITfSource
    {
        [PreserveSig]
        HRESULT AdviseSink(ref System.Guid riid, [MarshalAs(UnmanagedType.Interface)] object punk, out uint pdwCookie);

        [PreserveSig]
        HRESULT UnadviseSink(uint dwCookie);
    }

    public interface ITfUIElementSink
    {
        [PreserveSig]
        HRESULT BeginUIElement([In] uint dwUIElementId, [In, Out, MarshalAs(UnmanagedType.Bool)] ref bool pbShow);

        [PreserveSig]
        HRESULT UpdateUIElement([In] uint dwUIElementId);

        [PreserveSig]
        HRESULT EndUIElement([In] uint dwUIElementId);
    }

    public interface ITfUIElement { }

    public interface ITfCandidateListUIElement { }

    public interface ITfRange { }

    public interface ITfRangeACP { }

    public interface ITfRangeBackup { }

    public interface ITfFunction { }

    public interface ITfProperty { }

    public interface ITfReadOnlyProperty { }

    public interface ITfPropertyStore { }

    public interface ITfPersistentPropertyLoaderACP { }

    public interface ITfCandidateList { }

    public interface ITfCompositionSink { }

    public interface ITfContextComposition { }

    public interface ITfCompartment { }

    public interface ITfLMLattice { }

    public interface IEnumGUID { }

    public interface IEnumTfDisplayAttributeInfo { }

    public interface IEnumITfCompositionView { }

    public interface IEnumTfRanges { }

    public interface IEnumTfProperties { }

    public interface IEnumTfInputProcessorProfiles { }

    public interface IEnumTfContexts { }

    public interface IEnumTfContextViews { }

    /// <summary>Stands for the Windows TSF class behind ITfInputProcessorProfileMgr; no TSF is there.</summary>
    public class TF_InputProcessorProfiles { }

    /// <summary>Stands for the Windows TSF class behind ITfDisplayAttributeMgr; no TSF is there.</summary>
    public class TF_DisplayAttributeMgr { }

    /// <summary>Stands for the Windows TSF class behind ITfCategoryMgr; no TSF is there.</summary>
    public class TF_CategoryMgr { }
}
