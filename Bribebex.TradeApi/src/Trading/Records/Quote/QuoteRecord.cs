/*
 * Sequential ANSI struct that mirrors a native quote record made of text buffers, one-byte chars,
 * ints and doubles; field order fixes every offset.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Quote
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct QuoteRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
		public string QuoteText1;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string QuoteText2;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string QuoteText3;

		/// <summary>
		/// Under CharSet.Ansi each char field marshals as a single byte, so QuoteFlag takes one
		/// byte after the 31+21+9 = 61 bytes of text.
		/// </summary>
		public char QuoteFlag;

		public int QuoteVolume;

		public double QuotePrice;

		public int QuoteSeq1;

		public int QuoteSeq2;

		public int QuoteSeq3;

		public int QuoteSeq4;

		public char QuoteFlag2;

		public char QuoteFlag3;

		public char QuoteFlag4;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string QuoteCode;

		public char QuoteSide;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
		public string QuoteRemark;

		public double QuoteAmount;
	}
}
