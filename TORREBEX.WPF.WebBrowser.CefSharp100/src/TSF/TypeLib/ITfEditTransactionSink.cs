/*
 * Imports the sink that is told, through a pair of calls, when an edit transaction begins and ends
 * in the context passed as pic.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("708FBF70-B520-416B-B06C-2C41AB44F8BA")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfEditTransactionSink
	{
		[PreserveSig]
		HRESULT OnStartEditTransaction([MarshalAs(UnmanagedType.Interface), In] ITfContext pic);

		[PreserveSig]
		HRESULT OnEndEditTransaction([MarshalAs(UnmanagedType.Interface), In] ITfContext pic);
	}
}
