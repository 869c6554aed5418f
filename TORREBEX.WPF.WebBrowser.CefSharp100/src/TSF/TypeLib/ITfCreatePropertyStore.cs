/*
 * Imports the callback TSF uses to ask whether a property store may be serialized and to rebuild a
 * store from serialized data.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("2463FBF0-B0AF-11D2-AFC5-00105A2799B5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfCreatePropertyStore
	{
		[PreserveSig]
		HRESULT IsStoreSerializable([In] ref Guid guidProp, [MarshalAs(UnmanagedType.Interface), In] ITfRange pRange,
			[In, MarshalAs(UnmanagedType.Interface)] ITfPropertyStore pPropStore,
			[MarshalAs(UnmanagedType.Bool)] out bool pfSerializable);

		/// <summary>
		/// cb is the number of bytes of serialized data to read from pStream. The rebuilt store
		/// comes back through ppStore.
		/// </summary>
		[PreserveSig]
		HRESULT CreatePropertyStore([In] ref Guid guidProp, [MarshalAs(UnmanagedType.Interface), In] ITfRange pRange, [In] uint cb,
			[MarshalAs(UnmanagedType.Interface), In]
			OleTypes.IStream pStream, [MarshalAs(UnmanagedType.Interface)] out ITfPropertyStore ppStore);
	}
}
