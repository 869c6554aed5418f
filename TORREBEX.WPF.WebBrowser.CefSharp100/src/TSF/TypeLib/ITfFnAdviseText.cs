/*
 * Imports a TSF function object that is told of text and lattice updates. It redeclares
 * GetDisplayName from ITfFunction so that slot comes before its own two methods.
 */
using System;
using System.Runtime.InteropServices;
using TSF.InteropTypes;

namespace TSF.TypeLib
{
	[Guid("3527268B-7D53-4DD9-92B7-7296AE461249")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITfFnAdviseText : ITfFunction
	{
		#region ITfFunction

		[PreserveSig]
		new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);

		#endregion ITfFunction

		/// <summary>
		/// SizeParamIndex 2 makes the marshaler size pchText from cch. For example, with cch 4,
		/// four UTF-16 units are read from the native buffer.
		/// </summary>
		[PreserveSig]
		HRESULT OnTextUpdate(
			[MarshalAs(UnmanagedType.Interface), In] ITfRange pRange,
			[In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U2, SizeParamIndex = 2)] char[] pchText,
			[In] int cch);

		[PreserveSig]
		HRESULT OnLatticeUpdate(
			[MarshalAs(UnmanagedType.Interface), In] ITfRange pRange,
			[MarshalAs(UnmanagedType.Interface), In] ITfLMLattice pLattice);
	}
}
