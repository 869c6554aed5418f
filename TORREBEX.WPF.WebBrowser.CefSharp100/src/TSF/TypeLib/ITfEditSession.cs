/*
 * Imports the edit session callback. DoEditSession receives the edit cookie that grants document
 * access for the duration of the call.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("AA80E803-2021-11D2-93E0-0060B067B86E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfEditSession
	{
		[PreserveSig]
		HRESULT DoEditSession([In] uint ec);
	}
}
