/*
 * Native notice layout: a 4-byte sequence number followed by an inline 81-byte ANSI text buffer.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Notice
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct NoticeRecord
	{
		public int NoticeSequence;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)]
		public string NoticeContent;
	}
}
