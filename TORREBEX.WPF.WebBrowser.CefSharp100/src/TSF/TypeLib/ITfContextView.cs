/*
 * Imports the view of a TSF context, which maps between screen points and text ranges and reports
 * the document's screen extent and window.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("2433BF8E-0F9B-435C-BA2C-180611978C30")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfContextView
	{
		[PreserveSig]
		HRESULT GetRangeFromPoint([In] uint ec, [In] ref POINT ppt, [In] uint dwFlags, [MarshalAs(UnmanagedType.Interface)] out ITfRange ppRange);

		/// <summary>
		/// Unlike the context owner's GetTextExt, this takes an edit cookie and a range instead of
		/// character offsets. pfClipped reports whether the rectangle was clipped.
		/// </summary>
		[PreserveSig]
		HRESULT GetTextExt([In] uint ec, [MarshalAs(UnmanagedType.Interface), In] ITfRange pRange, out RECT prc, /* Scoped to the document window, on the screen.*/ [MarshalAs(UnmanagedType.Bool)] out bool pfClipped);

		[PreserveSig]
		HRESULT GetScreenExt(out RECT prc);

		[PreserveSig]
		HRESULT GetWnd(out IntPtr phwnd);
	}
}
