/*
 * Imports the TSF key event sink as a COM interface. Its four methods are called through native
 * vtable slots in declaration order, so reordering them breaks every call. PreserveSig makes each
 * method return its HRESULT directly.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("0552BA5D-C835-4934-BF50-846AAA67432F")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfContextKeyEventSink
	{
		/// <summary>
		/// wParam and lParam carry the Win32 message values at pointer width. pfEaten is marshaled
		/// as a four-byte Win32 BOOL and tells the caller whether the key was consumed.
		/// </summary>
		[PreserveSig]
		HRESULT OnKeyDown([In] nuint wParam, [In] IntPtr lParam, [MarshalAs(UnmanagedType.Bool)] out bool pfEaten);

		[PreserveSig]
		HRESULT OnKeyUp([In] nuint wParam, [In] IntPtr lParam, [MarshalAs(UnmanagedType.Bool)] out bool pfEaten);

		[PreserveSig]
		HRESULT OnTestKeyDown([In] nuint wParam, [In] IntPtr lParam, [MarshalAs(UnmanagedType.Bool)] out bool pfEaten);

		[PreserveSig]
		HRESULT OnTestKeyUp([In] nuint wParam, [In] IntPtr lParam, [MarshalAs(UnmanagedType.Bool)] out bool pfEaten);
	}
}
