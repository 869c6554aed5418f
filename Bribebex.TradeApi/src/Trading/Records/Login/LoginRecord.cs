/*
 * ANSI struct with an 11-byte user id buffer followed by a 13-byte password buffer, laid out in
 * declaration order.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Login
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct LoginRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string LoginUserId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string LoginPassword;
	}
}
