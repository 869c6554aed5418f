/*
 * Imports a TSF function that shows a configuration dialog. It redeclares GetDisplayName from
 * ITfFunction first to keep the vtable order.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("88F567C6-1757-49F8-A1B2-89234C1EEFF9")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfFnConfigure : ITfFunction
	{
		#region ITfFunction

		[PreserveSig]
		new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);

		#endregion ITfFunction

		/// <summary>
		/// hwndParent is the window that owns the dialog. langid and rguidProfile select the
		/// language and profile to configure.
		/// </summary>
		[PreserveSig]
		HRESULT Show([In] IntPtr hwndParent, [In] LangID langid, [In] ref Guid rguidProfile);
	}
}
