/*
 * Fixed-layout ANSI struct that mirrors a native account record: sixteen 11-byte text fields, a
 * 4-byte code, a double amount, an int count and an 81-byte detail. Because the layout is
 * sequential, field order and SizeConst values must match the native struct exactly, and
 * reordering or resizing any field shifts every later offset. Each ByValTStr field is an inline
 * buffer stored inside the struct, not a pointer.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Account
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct AccountRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText1;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText2;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText3;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText4;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText5;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText6;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText7;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText8;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText9;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText10;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText11;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText12;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText13;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText14;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText15;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountText16;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string AccountCode;

		/// <summary>
		/// The double follows 16*11+4 = 180 bytes of text, and default packing pads that to offset
		/// 184 so the double sits on an 8-byte boundary.
		/// </summary>
		public double AccountAmount;

		public int AccountCount;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)]
		public string AccountDetail;
	}
}
