/*
 * Imports the one-method sink that TSF calls through OnUpdateInfo when display attribute
 * information changes.
 */
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("AD56F402-E162-4F25-908F-7D577CF9BDA9")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfDisplayAttributeNotifySink
	{
		[PreserveSig]
		HRESULT OnUpdateInfo();
	}
}
