/*
 * Imports the interface through which a text service lets its display attributes be enumerated or
 * fetched by GUID.
 */
using TSF.InteropTypes;
using System;
using System.Runtime.InteropServices;

namespace TSF.TypeLib
{
	[Guid("FEE47777-163C-4769-996A-6E9C50AD8F54")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfDisplayAttributeProvider
	{
		[PreserveSig]
		HRESULT EnumDisplayAttributeInfo([MarshalAs(UnmanagedType.Interface)] out IEnumTfDisplayAttributeInfo ppEnum);

		/// <summary>
		/// Unlike the manager's lookup, this returns no owner CLSID.
		/// </summary>
		[PreserveSig]
		HRESULT GetDisplayAttributeInfo([In] ref Guid guid, [MarshalAs(UnmanagedType.Interface)] out ITfDisplayAttributeInfo ppInfo);
	}
}
