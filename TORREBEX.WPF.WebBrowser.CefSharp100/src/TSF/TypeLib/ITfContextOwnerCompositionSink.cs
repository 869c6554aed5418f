using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	/// <summary>
	/// This interface is required to be implemented by the application and receives events relevant to a TSF context
	/// object's composition service.
	/// </summary>
	[Guid("5F20AA40-B57A-4F34-96AB-3576F377CC79")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfContextOwnerCompositionSink
	{
		/// <summary>
		/// Setting pfOk to false refuses the composition that is about to start.
		/// </summary>
		[PreserveSig]
		HRESULT OnStartComposition(
			[MarshalAs(UnmanagedType.Interface), In] ITfCompositionView pComposition,
			[MarshalAs(UnmanagedType.Bool)] out bool pfOk);

		/// <summary>
		/// pRangeNew is the range the composition will cover after this update.
		/// </summary>
		[PreserveSig]
		HRESULT OnUpdateComposition([MarshalAs(UnmanagedType.Interface), In] ITfCompositionView pComposition, [MarshalAs(UnmanagedType.Interface), In] ITfRange pRangeNew);

		[PreserveSig]
		HRESULT OnEndComposition([MarshalAs(UnmanagedType.Interface), In] ITfCompositionView pComposition);
	}
}
