/*
 * Declares managed counterparts of OLE data-transfer types: flag enums and sequential structs for
 * advise options, bind options, times and format descriptions, plus COM interfaces for advise
 * sinks, enumerators, bind contexts and data objects. Each interface is ComImport, IUnknown-based
 * and pinned to a GUID, so calls bind to native vtable slots in declaration order, and moving or
 * removing a method shifts every later slot. Every method is PreserveSig, so failures come back as
 * HRESULT values rather than exceptions. FORMATETC and BIND_OPTS cross by ref, so their field
 * order and sizes must match the native structs.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TSF.InteropTypes;
using IEnumString = System.Runtime.InteropServices.ComTypes.IEnumString;
using TYPEATTR = System.Runtime.InteropServices.ComTypes.TYPEATTR;
using System.Runtime.CompilerServices;
using TORREBEX.WPF.WebBrowser.CefSharp100;

namespace TSF.OleTypes
{
    #region Structs

    /// <summary>
    /// Options for IDataObject.DAdvise, combined by OR, e.g. ADVF_NODATA | ADVF_ONLYONCE is 5.
    /// ADVF_DATAONSTOP is the highest bit, 0x40, though it is listed before the cache flags.
    /// </summary>
    [Flags]
    public enum ADVF : uint
    {
        ADVF_NODATA            = 0x00000001,
        ADVF_PRIMEFIRST        = 0x00000002,
        ADVF_ONLYONCE          = 0x00000004,
        ADVF_DATAONSTOP        = 0x00000040,
        ADVFCACHE_NOHANDLER    = 0x00000008,
        ADVFCACHE_FORCEBUILTIN = 0x00000010,
        ADVFCACHE_ONSAVE       = 0x00000020
    }

    /// <summary>
    /// Four 32-bit fields, 16 bytes in sequential layout. In OLE, cbStruct carries the structure's
    /// byte size, so set it to 16 before calling GetBindOptions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BIND_OPTS
    {
        public UInt32 cbStruct;
        public UInt32 grfFlags;
        public UInt32 grfMode;
        public UInt32 dwTickCountDeadline;
    }

    /// <summary>
    /// Chooses which formats IDataObject.EnumFormatEtc lists: those readable with GetData or those
    /// accepted by SetData.
    /// </summary>
    public enum DATADIR : int
    {
        DATADIR_GET = 1,
        DATADIR_SET = 2
    }

    /// <summary>
    /// Single-bit aspects; FORMATETC.dwAspect holds one and marshals it as a 4-byte unsigned value.
    /// </summary>
    [Flags]
    public enum DVASPECT : uint
    {
        DVASPECT_CONTENT   = 1,
        DVASPECT_THUMBNAIL = 2,
        DVASPECT_ICON      = 4,
        DVASPECT_DOCPRINT  = 8
    };

    /// <summary>
    /// A 64-bit value split into halves; rebuild it as ((ulong)dwHighDateTime &lt;&lt; 32) |
    /// dwLowDateTime, so high 1 and low 0 give 4294967296.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FILETIME
    {
        public UInt32 dwLowDateTime;
        public UInt32 dwHighDateTime;
    }

    /// <summary>
    /// Describes one data format for IDataObject: clipboard format, target-device pointer, aspect,
    /// index and medium type. ptd is a raw IntPtr, so any device structure it points to is not
    /// marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FORMATETC
    {
        /// <summary>
        /// Declared signed but marshalled as U2, so registered format ids above 32767 read as
        /// negative here; for example, 0xC001 appears as -16383, so cast through ushort before
        /// comparing.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)] public Int16 cfFormat;
        public IntPtr ptd;
        [MarshalAs(UnmanagedType.U4)] public DVASPECT dwAspect;
        public Int32 lindex;
        [MarshalAs(UnmanagedType.U4)] public TYMED tymed;
    }

    #endregion //Structs

    #region Interfaces

    /// <summary>
    /// Notification sink handed to IDataObject.DAdvise; each method is void and PreserveSig, so the
    /// caller gets no status back from any notification.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000010F-0000-0000-C000-000000000046")]
    public interface IAdviseSink
    {
        /// <summary>
        /// Notifies the advise sink that data in the data object has changed.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms680742.aspx
        /// </remarks>
        [PreserveSig]
        void OnDataChange([In] ref FORMATETC format, [In] ref STGMEDIUM stgmedium);

        /// <summary>
        /// Notifies the advise sink that the view of the object being advised has changed.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms686333.aspx
        /// </remarks>
        [PreserveSig]
        void OnViewChange(uint aspect, int index);

        /// <summary>
        /// Notifies the advise sink that the object being advised has been renamed.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms690122.aspx
        /// </remarks>
        [PreserveSig]
        void OnRename([In, MarshalAs(UnmanagedType.Interface)] IMoniker moniker);

        /// <summary>
        /// Notifies the advise sink that the object being advised has been saved.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms678881.aspx
        /// </remarks>
        [PreserveSig]
        void OnSave();

        /// <summary>
        /// Notifies the advise sink that the object being advised has been closed.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms686133.aspx
        /// </remarks>
        [PreserveSig]
        void OnClose();
    }

    /// <summary>
    /// Next fills rgelt with up to celt UTF-16 strings, with SizeParamIndex 0 tying the array
    /// length to celt, and pceltFetched reports how many were written. Per the COM enumerator rule,
    /// a short fetch returns S_FALSE: celt 10 with 3 items left yields 3 strings and S_FALSE.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000101-0000-0000-C000-000000000046")]
    public interface IEnumString
    {
        /// <summary>
        /// Retrieves a specified number of items in the enumeration sequence.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms693152.aspx
        /// </remarks>
        [PreserveSig]
        HRESULT Next(
            [In] uint celt,
            [MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.LPWStr,
                SizeParamIndex = 0), Out] string[] rgelt,
            [OutCount] out uint pceltFetched);

        /// <summary>
        /// Skips over a specified number of items in the enumeration sequence.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms694376.aspx
        /// </remarks>
        [PreserveSig]
        HRESULT Skip(
            [In] uint celt
        );

        /// <summary>
        /// Resets the enumeration sequence to the beginning.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms687171.aspx
        /// </remarks>
        [PreserveSig]
        HRESULT Reset();

        /// <summary>
        /// Creates another enumerator that contains the same enumeration state as the current one.
        /// </summary>
        /// <remarks>
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ms691418.aspx
        /// </remarks>
        [PreserveSig]
        HRESULT Clone(out IEnumString ppenum);
    }

    /// <summary>
    /// Enumerator of FORMATETC entries, as returned by IDataObject.EnumFormatEtc, with the same
    /// Next/Skip/Reset/Clone shape as the string enumerator.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000103-0000-0000-C000-000000000046")]
    public interface IEnumFORMATETC
    {
        [PreserveSig]
        HRESULT Next(
            [In] uint celt,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] FORMATETC[] rgelt,
            [OutCount] out uint pceltFetched);

        [PreserveSig]
        HRESULT Skip([In] uint celt);

        [PreserveSig]
        HRESULT Reset();

        [PreserveSig]
        HRESULT Clone(out IEnumFORMATETC newEnum);
    }

    /// <summary>
    /// Enumerates IMoniker objects; as in the other enumerators, the array is marshalled with
    /// length celt.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000102-0000-0000-C000-000000000046")]
    public interface IEnumMoniker
    {
        [PreserveSig]
        HRESULT Next(
            [In] uint celt,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IMoniker[] rgelt,
            [OutCount] out uint pceltFetched);

        [PreserveSig]
        HRESULT Skip([In] uint celt);

        [PreserveSig]
        HRESULT Reset();

        [PreserveSig]
        HRESULT Clone(out IEnumMoniker ppenum);
    }

    /// <summary>
    /// Enumerator of STATDATA entries, the advise connections listed by IDataObject.EnumDAdvise.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000105-0000-0000-C000-000000000046")]
    public interface IEnumSTATDATA
    {
        [PreserveSig]
        HRESULT Next(
            [In] uint celt,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] STATDATA[] rgelt,
            [OutCount] out uint pceltFetched);

        [PreserveSig]
        HRESULT Skip([In] uint celt);
        
        [PreserveSig]
        HRESULT Reset();
        
        [PreserveSig]
        HRESULT Clone(out IEnumSTATDATA newEnum);
    }

    /// <summary>
    /// Bind context that tracks objects bound during a binding operation, carries BIND_OPTS and
    /// holds string-keyed object parameters.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000000e-0000-0000-C000-000000000046")]
    public interface IBindCtx
    {
        /// <summary>
        /// RegisterObjectBound and RevokeObjectBound form a pair; a registered object stays held
        /// until it is revoked or until ReleaseBoundObjects releases them all.
        /// </summary>
        [PreserveSig]
        TSF.InteropTypes.HRESULT RegisterObjectBound(
            [MarshalAs(UnmanagedType.Interface)]
            object punk
        );
        
        [PreserveSig]
        TSF.InteropTypes.HRESULT RevokeObjectBound(
            [MarshalAs(UnmanagedType.Interface)]
            object punk
        );
        
        [PreserveSig]
        TSF.InteropTypes.HRESULT ReleaseBoundObjects();

        [PreserveSig]
        TSF.InteropTypes.HRESULT SetBindOptions(
            [In]
            ref BIND_OPTS pbindopts
        );
        
        /// <summary>
        /// Unlike SetBindOptions, this parameter is In/Out: cbStruct goes in, and the filled
        /// options come back in the same variable.
        /// </summary>
        [PreserveSig]
        TSF.InteropTypes.HRESULT GetBindOptions(
            [In, Out]
            ref BIND_OPTS pbindopts
        );
        
        [PreserveSig]
        TSF.InteropTypes.HRESULT GetRunningObjectTable(out IRunningObjectTable pprot);
        
        /// <summary>
        /// Parameters are keyed by a UTF-16 string; GetObjectParam with the same key returns the
        /// object, and RevokeObjectParam with that key removes the entry.
        /// </summary>
        [PreserveSig]
        TSF.InteropTypes.HRESULT RegisterObjectParam(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszKey,
            [MarshalAs(UnmanagedType.Interface)]
            object punk
        );
        
        [PreserveSig]
        TSF.InteropTypes.HRESULT GetObjectParam(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszKey,
            [MarshalAs(UnmanagedType.Interface)]
            out object ppunk
        );
        
        [PreserveSig]
        TSF.InteropTypes.HRESULT EnumObjectParam(out IEnumString ppenum);
        
        [PreserveSig]
        TSF.InteropTypes.HRESULT RevokeObjectParam(
            [MarshalAs(UnmanagedType.LPWStr)]
            string pszKey
        );
    }

    #region IDataObject

    /// <summary>
    /// OLE data object, where FORMATETC names each format and data moves in STGMEDIUM values.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0000010E-0000-0000-C000-000000000046")]
    public interface IDataObject
    {
        /// <summary>
        /// With GetData the callee allocates the medium, which the caller then owns; GetDataHere
        /// instead writes into a medium the caller has already set up.
        /// </summary>
        [PreserveSig]
        HRESULT GetData(
            [In] ref FORMATETC format,
            out STGMEDIUM medium);

        [PreserveSig]
        HRESULT GetDataHere(
            [In] ref FORMATETC format,
            ref STGMEDIUM medium);

        /// <summary>
        /// Checks whether GetData would succeed for this format without transferring any data.
        /// </summary>
        [PreserveSig]
        HRESULT QueryGetData(
            [In] ref FORMATETC format);

        [PreserveSig]
        HRESULT GetCanonicalFormatEtc(
            [In] ref FORMATETC formatIn,
            out FORMATETC formatOut);

        /// <summary>
        /// release is marshalled as a 4-byte BOOL; when it is true the data object takes ownership
        /// of medium and frees it, and when false the caller keeps it.
        /// </summary>
        [PreserveSig]
        HRESULT SetData(
            [In] ref FORMATETC formatIn,
            [In] ref STGMEDIUM medium,
            [In, MarshalAs(UnmanagedType.Bool)] bool release);

        [PreserveSig]
        HRESULT EnumFormatEtc(
            DATADIR direction,
            out IEnumFORMATETC ppenumFormatEtc);

        /// <summary>
        /// Registers adviseSink for changes that match pFormatetc and returns a connection token;
        /// passing that token to DUnadvise ends the notifications.
        /// </summary>
        [PreserveSig]
        HRESULT DAdvise(
            [In] ref FORMATETC pFormatetc,
            [In] ADVF advf,
            [In] IAdviseSink adviseSink,
            out UInt32 connection);

        [PreserveSig]
        HRESULT DUnadvise(
            uint connection);

        [PreserveSig]
        HRESULT EnumDAdvise(
            out IEnumSTATDATA enumAdvise);
    }
    #endregion

    #endregion //Interfaces
}
