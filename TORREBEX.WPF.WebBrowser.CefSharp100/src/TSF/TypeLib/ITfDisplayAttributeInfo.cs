/*
 * Imports one display attribute: its identifying GUID, its description, and TF_DISPLAYATTRIBUTE
 * data that can be read, replaced or reset.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("70528852-2F26-4AEA-8C96-215150578932")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfDisplayAttributeInfo
	{
		[PreserveSig]
		HRESULT GetGUID([Out] out Guid pguid);

		/// <summary>
		/// The description arrives as a BSTR and is marshaled into a managed string.
		/// </summary>
		[PreserveSig]
		HRESULT GetDescription([MarshalAs(UnmanagedType.BStr)] out string pbstrDesc);

		[PreserveSig]
		HRESULT GetAttributeInfo([Out] out TF_DISPLAYATTRIBUTE pda);

		[PreserveSig]
		HRESULT SetAttributeInfo([In] ref TF_DISPLAYATTRIBUTE pda);

		[PreserveSig]
		HRESULT Reset();
	}
}
