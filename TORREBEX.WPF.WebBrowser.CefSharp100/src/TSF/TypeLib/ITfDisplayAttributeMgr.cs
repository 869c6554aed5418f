/*
 * Imports the manager that enumerates display attributes across providers, looks one up by GUID
 * and returns the CLSID of its owner.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("8DED7393-5DB1-475C-9E71-A39111B0FF67")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	[CoClass(typeof(TF_DisplayAttributeMgr))]
	public interface ITfDisplayAttributeMgr
	{
		[PreserveSig]
		HRESULT OnUpdateInfo();

		[PreserveSig]
		HRESULT EnumDisplayAttributeInfo([MarshalAs(UnmanagedType.Interface)] out IEnumTfDisplayAttributeInfo ppEnum);

		[PreserveSig]
		HRESULT GetDisplayAttributeInfo([In] ref Guid guid, [MarshalAs(UnmanagedType.Interface)] out ITfDisplayAttributeInfo ppInfo, [Out] out Guid pclsidOwner);
	}
}
