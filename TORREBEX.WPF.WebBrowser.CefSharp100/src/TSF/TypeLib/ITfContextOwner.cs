using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	/// <summary>
	/// The context owner describes the document to text services, which use these positions to
	/// place candidate windows.
	/// </summary>
	[Guid("AA80E80C-2021-11D2-93E0-0060B067B86E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfContextOwner
	{
		/// <summary>
		/// The point is in screen coordinates. pacp receives an ACP, a character offset into the
		/// document.
		/// </summary>
		[PreserveSig]
		HRESULT GetACPFromPoint([In] ref POINT ptScreen, [In] uint dwFlags, out int pacp);

		/// <summary>
		/// acpStart and acpEnd are character offsets. pfClipped is true when part of the range lies
		/// outside the visible area.
		/// </summary>
		[PreserveSig]
		HRESULT GetTextExt(
			[In] int acpStart,
			[In] int acpEnd,
			out RECT prc, /* Scoped to the document window, on the screen */
			[MarshalAs(UnmanagedType.Bool)] out bool pfClipped);

		/// <summary>
		/// Gives the bounding rectangle of the whole document on the screen.
		/// </summary>
		[PreserveSig]
		HRESULT GetScreenExt(out RECT prc);

		/// <summary>
		/// Gets the context document status.
		/// </summary>
		[PreserveSig]
		HRESULT GetStatus(out TF_STATUS pdcs);

		/// <summary>
		/// Retrieves the window within which the document is displayed.
		/// </summary>
		[PreserveSig]
		HRESULT GetWnd(out IntPtr phwnd);

		/// <summary>
		/// Retrieves the value of a document attribute supported by the context owner.
		/// </summary>
		[PreserveSig]
		HRESULT GetAttribute([In] ref Guid rguidAttribute, [MarshalAs(UnmanagedType.Struct)] out object pvarValue);
	}
}
