/*
 * Imports the services a context owner calls into TSF with. It reports layout, status and
 * attribute changes, moves property data to and from an IStream, and builds ranges from character
 * positions. Slots follow declaration order, so the methods must not be reordered.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;
namespace TSF.TypeLib
{
	[Guid("B23EB630-3E1C-11D3-A745-0050040AB407")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfContextOwnerServices
	{
		[PreserveSig]
		HRESULT OnLayoutChange();

		[PreserveSig]
		HRESULT OnStatusChange([In] uint dwFlags);

		[PreserveSig]
		HRESULT OnAttributeChange([In] ref Guid rguidAttribute);

		/// <summary>
		/// Serialize fills pHdr and writes the property data to pStream. Unserialize reads that
		/// data back using the same header.
		/// </summary>
		[PreserveSig]
		HRESULT Serialize([In] [MarshalAs(UnmanagedType.Interface)] ITfProperty pProp,
			[In] [MarshalAs(UnmanagedType.Interface)] ITfRange pRange,
			out TF_PERSISTENT_PROPERTY_HEADER_ACP pHdr, [In] [MarshalAs(UnmanagedType.Interface)] OleTypes.IStream pStream);

		[PreserveSig]
		HRESULT Unserialize([In] [MarshalAs(UnmanagedType.Interface)] ITfProperty pProp,
			[In] ref TF_PERSISTENT_PROPERTY_HEADER_ACP pHdr, [In] [MarshalAs(UnmanagedType.Interface)] OleTypes.IStream pStream,
			[In] [MarshalAs(UnmanagedType.Interface)] ITfPersistentPropertyLoaderACP pLoader);

		[PreserveSig]
		HRESULT ForceLoadProperty([In] [MarshalAs(UnmanagedType.Interface)] ITfProperty pProp);

		/// <summary>
		/// acpStart and acpEnd are character offsets; for example, 2 and 5 give a range over three
		/// characters.
		/// </summary>
		[PreserveSig]
		HRESULT CreateRange([In] int acpStart, [In] int acpEnd, [MarshalAs(UnmanagedType.Interface)] out ITfRangeACP ppRange);
	}
}
