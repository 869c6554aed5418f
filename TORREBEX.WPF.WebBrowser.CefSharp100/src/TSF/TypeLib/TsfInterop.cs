namespace TSF.TypeLib;

using System;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime;
using global::TSF.InteropTypes;

/// <summary>
/// The CLR does not carry inherited methods into the vtable of an IUnknown-based interface. So this
/// interface redeclares every method of its base interfaces, in native order, and the base list
/// only allows casting. Removing or reordering any declaration below shifts every later vtable
/// slot.
/// </summary>
[System.Runtime.InteropServices.GuidAttribute("85FAD185-58CE-497A-9460-355366B64B9A")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCandidateListUIElementBehavior : ITfUIElement,
                                                     global::TSF.TypeLib.ITfCandidateListUIElement
{
    /// <summary>
    /// Every method here uses PreserveSig, so a failure comes back as the returned HRESULT rather
    /// than an exception. Callers must check it before reading any out value.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetDescription([MarshalAs(UnmanagedType.BStr)] out string pbstrDescription);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetGUID(out Guid pguid);

    /// <summary>
    /// UnmanagedType.Bool marshals as a 4-byte Win32 BOOL, not a 1-byte value.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT Show([In] [MarshalAs(UnmanagedType.Bool)] bool bShow);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT IsShown([MarshalAs(UnmanagedType.Bool)] out bool pbShow);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetUpdatedFlags(out TF_CLUIE pdwFlags);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetDocumentMgr([MarshalAs(UnmanagedType.Interface)] out ITfDocumentMgr ppdim);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetCount(out uint puCount);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetSelection(out uint puIndex);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetString([In] uint uIndex, [MarshalAs(UnmanagedType.BStr)] out string pstr);

    /// <summary>
    /// SizeParamIndex = 1 makes uSize the number of elements the marshaler copies back. The array
    /// must hold at least uSize entries, and puPageCnt reports how many pages exist.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetPageIndex([Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] uint[] pIndex, [In] uint uSize, out uint puPageCnt);

    /// <summary>
    /// Passing the first element by ref hands native code a pointer to it. It then reads uPageCnt
    /// entries from that address, so a count above 1 needs that many contiguous values behind
    /// pIndex.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT SetPageIndex([In] ref uint pIndex, [In] uint uPageCnt);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetCurrentPage(out uint puPage);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT SetSelection([In] uint nIndex);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT Finalize();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT Abort();
}

/// <summary>
/// The CoClass attribute, together with ComImport, lets callers write new ITfCategoryMgr(). That
/// creates a TF_CategoryMgr instance and returns it as this interface.
/// </summary>
[System.Runtime.InteropServices.GuidAttribute("C3ACEFB5-F69D-4905-938F-FCADCF4BE830")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
[System.Runtime.InteropServices.CoClassAttribute(typeof(global::TSF.TypeLib.TF_CategoryMgr))]
public interface ITfCategoryMgr
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT RegisterCategory([In] ref Guid rclsid, [In] ref Guid rcatid, [In] ref Guid rguid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT UnregisterCategory([In] ref Guid rclsid, [In] ref Guid rcatid, [In] ref Guid rguid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EnumCategoriesInItem([In] ref Guid rguid, [MarshalAs(UnmanagedType.Interface)] out IEnumGUID ppEnum);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EnumItemsInCategory([In] ref Guid rcatid, [MarshalAs(UnmanagedType.Interface)] out IEnumGUID ppEnum);

    /// <summary>
    /// ppcatidList is a raw pointer to ulCount GUIDs. The caller must keep that memory pinned or
    /// unmanaged for the whole call.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT FindClosestCategory([In] ref Guid rguid, out Guid pcatid, [In] nint ppcatidList, [In] uint ulCount);

    /// <summary>
    /// SizeParamIndex = 3 ties the marshalled length to cch, and U2 sends each char as one UTF-16
    /// unit. If cch is larger than the array, the marshaler fails.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT RegisterGUIDDescription([In] ref Guid rclsid, [In] ref Guid rguid, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U2, SizeParamIndex = 3)] char[] pchDesc, [In] uint cch);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT UnregisterGUIDDescription([In] ref Guid rclsid, [In] ref Guid rguid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetGUIDDescription([In] ref Guid rguid, [MarshalAs(UnmanagedType.BStr)] out string pbstrDesc);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT RegisterGUIDDWORD([In] ref Guid rclsid, [In] ref Guid rguid, [In] uint dw);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT UnregisterGUIDDWORD([In] ref Guid rclsid, [In] ref Guid rguid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetGUIDDWORD([In] ref Guid rguid, out uint pdw);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT RegisterGUID([In] ref Guid rguid, out uint pguidatom);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetGUID([In] uint guidatom, out Guid pguid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT IsEqualTfGuidAtom([In] uint guidatom, [In] ref Guid rguid, [MarshalAs(UnmanagedType.Bool)] out bool pfEqual);
}

/// <summary>
/// <para>The ITfCandidateString interface contains information that belongs to each row in the candidate list.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfcandidatestring">ITfCandidateString interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("581F317E-FD9D-443F-B972-ED00467C5D40")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCandidateString
{
    /// <summary>
    /// The BSTR is copied into a managed string, and the marshaler frees the native copy.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetString([MarshalAs(UnmanagedType.BStr)] out string pbstr);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetIndex(out uint pnIndex);
}

[System.Runtime.InteropServices.GuidAttribute("45C35144-154E-4797-BED8-D33AE7BF8794")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCleanupContextDurationSink
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT OnStartCleanupContext();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT OnEndCleanupContext();
}

[System.Runtime.InteropServices.GuidAttribute("01689689-7ACB-4E9B-AB7C-7EA46B12B522")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCleanupContextSink
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT OnCleanupContext([In] uint ecWrite, [In] [MarshalAs(UnmanagedType.Interface)] ITfContext pic);
}

/// <summary>
/// <para>The <strong>ITfCompartmentEventSink</strong> interface is implemented by an object that provides sink functionality for a compartment.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfcompartmenteventsink">ITfCompartmentEventSink interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("743ABD5F-F26D-48DF-8CC5-238492419B64")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCompartmentEventSink
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT OnChange([In] ref Guid rguid);
}

/// <summary>
/// <para>The ITfCompartmentMgr interface manages compartments for the TIP. It is available as a service provider service by calling <strong>ITfThreadMgr::GetGlobalCompartment</strong> or <strong>ITfDocumentMgr::GetParentCompartment</strong>.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfcompartmentmgr">ITfCompartmentMgr interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("7DCF57AC-18AD-438B-824D-979BFFB74B7C")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCompartmentMgr
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetCompartment([In] ref Guid rguid, [MarshalAs(UnmanagedType.Interface)] out ITfCompartment ppcomp);

    /// <summary>
    /// tid is the client id that owns the compartment being cleared.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT ClearCompartment([In] uint tid, [In] ref Guid rguid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EnumCompartments([MarshalAs(UnmanagedType.Interface)] out IEnumGUID ppEnum);
}

/// <summary>
/// <para>The <strong>ITfComposition</strong> interface provides access to the details about and manipulation of a composition.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfcomposition">ITfComposition interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("20168D64-5A8F-4A5A-B7BD-CFA29F4D0FD9")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfComposition
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetRange([MarshalAs(UnmanagedType.Interface)] out ITfRange ppRange);

    /// <summary>
    /// ecWrite is an edit cookie. It is only meaningful inside the edit session that granted write
    /// access.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT ShiftStart([In] uint ecWrite, [In] [MarshalAs(UnmanagedType.Interface)] ITfRange pNewStart);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT ShiftEnd([In] uint ecWrite, [In] [MarshalAs(UnmanagedType.Interface)] ITfRange pNewEnd);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EndComposition([In] uint ecWrite);
}

/// <summary>
/// <para>The <strong>ITfCompositionView</strong> interface is provided to manage composition views.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfcompositionview">ITfCompositionView interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("D7540241-F9A1-4364-BEFC-DBCD2C4395B7")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfCompositionView
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetOwnerClsid(out Guid pclsid);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetRange([MarshalAs(UnmanagedType.Interface)] out ITfRange ppRange);
}

/// <summary>
/// <para>The ITfConfigureSystemKeystrokeFeed interface is used to allow or stop the system key handling (for a normal key or Alt-key). Only a TIP has access to this interface.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfconfiguresystemkeystrokefeed">ITfConfigureSystemKeystrokeFeed interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("0D2C969A-BC9C-437C-84EE-951C49B1A764")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfConfigureSystemKeystrokeFeed
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT DisableSystemKeystrokeFeed();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EnableSystemKeystrokeFeed();
}

/// <summary>
/// <para>The <strong>ITfContext</strong> interface contains the core content of a document, including an underlying textstore object that interacts with the application. The application must implement ITextStoreACP to manage data operations and events. For more information, see <a href="https://docs.microsoft.com/windows/desktop/TSF/itextstoreacp">ITextStoreACP</a>.</para>
/// </summary>
/// <remarks>
/// <para>To know more about this interface, please read the online help documentation in MSDN titled "<a href="https://learn.microsoft.com/windows/win32/api//content/msctf/nn-msctf-itfcontext">ITfContext interface (msctf.h)</a>"</para>
/// </remarks>
[System.Runtime.InteropServices.GuidAttribute("AA80E7FD-2021-11D2-93E0-0060B067B86E")]
[System.Runtime.InteropServices.InterfaceTypeAttribute(
    System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[System.Runtime.InteropServices.ComImportAttribute()]
public interface ITfContext
{
    /// <summary>
    /// The method's HRESULT says whether the request was accepted. phrSession carries the session's
    /// own result, marshalled as an HRESULT. Both must be checked, because an accepted request can
    /// still report a failed session.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT RequestEditSession([In] uint tid, [In] [MarshalAs(UnmanagedType.Interface)] ITfEditSession pes, [In] TF_ES dwFlags, [MarshalAs(UnmanagedType.Error)] out int phrSession);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT InWriteSession([In] uint tid, [MarshalAs(UnmanagedType.Bool)] out bool pfWriteSession);

    /// <summary>
    /// ulCount should not exceed the length of pSelection. Only the first pcFetched entries are
    /// filled, and the rest keep their prior contents.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetSelection([In] uint ec, [In] uint ulIndex, [In] uint ulCount, [Out] TF_SELECTION[] pSelection, [global::OutCount] out uint pcFetched);

    /// <summary>
    /// Only the one struct passed by ref is marshalled, so ulCount values above 1 have no further
    /// elements behind it.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT SetSelection([In] uint ec, [In] uint ulCount, [In] ref TF_SELECTION pSelection);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetStart([In] uint ec, [MarshalAs(UnmanagedType.Interface)] out ITfRange ppStart);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetEnd([In] uint ec, [MarshalAs(UnmanagedType.Interface)] out ITfRange ppEnd);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetActiveView([MarshalAs(UnmanagedType.Interface)] out ITfContextView ppView);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EnumViews([MarshalAs(UnmanagedType.Interface)] out IEnumTfContextViews ppEnum);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetStatus(out TF_STATUS pdcs);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetProperty([In] ref Guid guidProp, [MarshalAs(UnmanagedType.Interface)] out ITfProperty ppProp);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetAppProperty([In] ref Guid guidProp, [MarshalAs(UnmanagedType.Interface)] out ITfReadOnlyProperty ppProp);

    /// <summary>
    /// prgProp and prgAppProp are raw pointers to cProp and cAppProp GUIDs. Each must stay valid
    /// for the whole call.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT TrackProperties([In] nint prgProp, [In] uint cProp, [In] nint prgAppProp, [In] uint cAppProp, [MarshalAs(UnmanagedType.Interface)] out ITfReadOnlyProperty ppProperty);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT EnumProperties([MarshalAs(UnmanagedType.Interface)] out IEnumTfProperties ppEnum);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT GetDocumentMgr([MarshalAs(UnmanagedType.Interface)] out ITfDocumentMgr ppDm);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT CreateRangeBackup([In] uint ec, [In] [MarshalAs(UnmanagedType.Interface)] ITfRange pRange, [MarshalAs(UnmanagedType.Interface)] out ITfRangeBackup ppBackup);
}
