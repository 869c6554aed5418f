/*
 * Imports the function that updates a balloon with a style and text. The length of pch is taken
 * from cch through SizeParamIndex 2, counted in UTF-16 units.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("3BAB89E4-5FBE-45F4-A5BC-DCA36AD225A8")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfFnBalloon
	{
		[PreserveSig]
		HRESULT UpdateBalloon([In] TfLBBalloonStyle style, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U2, SizeParamIndex = 2)] char[] pch, [In] uint cch);
	}
}
