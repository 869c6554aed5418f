/*
 * Imports the record of an edit, which reports whether the selection changed and which ranges had
 * text or property updates.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("42D4D099-7C1A-4A89-B836-6C6F22160DF0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfEditRecord
	{
		[PreserveSig]
		HRESULT GetSelectionStatus([MarshalAs(UnmanagedType.Bool)] out bool pfChanged);

		/// <summary>
		/// prgProperties is a raw pointer to cProperties entries. The caller owns that memory and
		/// must keep it valid for the duration of the call.
		/// </summary>
		[PreserveSig]
		HRESULT GetTextAndPropertyUpdates(
			[In] TF_GTP dwFlags,
			[In] IntPtr prgProperties,
			[In] uint cProperties,
			[MarshalAs(UnmanagedType.Interface)] out IEnumTfRanges ppEnum);
	}
}
