/*
 * Imports the TSF document manager, which holds a stack of contexts. Contexts created here can be
 * pushed on, popped off, read at the top or base, or enumerated.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("AA80E7F4-2021-11D2-93E0-0060B067B86E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfDocumentMgr
	{
		/// <summary>
		/// punk is the object backing the new context, and pecTextStore receives the edit cookie
		/// for that text store.
		/// </summary>
		[PreserveSig]
		HRESULT CreateContext([In] uint tidOwner, [In] uint dwFlags, [In, MarshalAs(UnmanagedType.IUnknown)] object punk, [MarshalAs(UnmanagedType.Interface)] out ITfContext ppic, out uint pecTextStore);

		[PreserveSig]
		HRESULT Push([MarshalAs(UnmanagedType.Interface), In] ITfContext pic);

		/// <summary>
		/// The TF_POPF flags select what Pop removes from the context stack.
		/// </summary>
		[PreserveSig]
		HRESULT Pop([In] TF_POPF dwFlags);

		[PreserveSig]
		HRESULT GetTop([MarshalAs(UnmanagedType.Interface)] out ITfContext ppic);

		[PreserveSig]
		HRESULT GetBase([MarshalAs(UnmanagedType.Interface)] out ITfContext ppic);
		[PreserveSig]
		HRESULT EnumContexts([MarshalAs(UnmanagedType.Interface)] out IEnumTfContexts ppEnum);
	}
}
