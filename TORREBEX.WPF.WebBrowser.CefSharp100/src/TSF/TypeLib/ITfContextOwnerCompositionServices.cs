/*
 * Imports the TSF interface that lets a context owner start, find, take over and end compositions.
 * It inherits ITfContextComposition and redeclares that interface's four methods with new. This
 * places their vtable slots first, in native order, before TerminateComposition.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("86462810-593B-4916-9764-19C08E9CE110")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfContextOwnerCompositionServices : ITfContextComposition
	{
		#region ITfContextComposition

		/// <summary>
		/// ecWrite must be an edit cookie with write access. The new composition comes back through
		/// ppComposition, and pSink receives its events.
		/// </summary>
		[PreserveSig]
		new HRESULT StartComposition(
			[In] uint ecWrite,
			[MarshalAs(UnmanagedType.Interface), In] ITfRange pCompositionRange,
			[MarshalAs(UnmanagedType.Interface), In] ITfCompositionSink pSink,
			[MarshalAs(UnmanagedType.Interface)] out ITfComposition ppComposition);

		[PreserveSig]
		new HRESULT EnumCompositions([MarshalAs(UnmanagedType.Interface)] out IEnumITfCompositionView ppEnum);

		[PreserveSig]
		new HRESULT FindComposition(
			[In] uint ecRead,
			[MarshalAs(UnmanagedType.Interface), In] ITfRange pTestRange,
			[MarshalAs(UnmanagedType.Interface)] out IEnumITfCompositionView ppEnum);

		[PreserveSig]
		new HRESULT TakeOwnership(
			[In] uint ecWrite,
			[MarshalAs(UnmanagedType.Interface), In] ITfCompositionView pComposition,
			[MarshalAs(UnmanagedType.Interface), In] ITfCompositionSink pSink,
			[MarshalAs(UnmanagedType.Interface)] out ITfComposition ppComposition);

		#endregion ITfContextComposition

		/// <summary>
		/// Takes a composition view, such as one obtained through EnumCompositions or
		/// FindComposition, and ends that composition.
		/// </summary>
		[PreserveSig]
		new HRESULT TerminateComposition([MarshalAs(UnmanagedType.Interface), In] ITfCompositionView pComposition);
	}
}
