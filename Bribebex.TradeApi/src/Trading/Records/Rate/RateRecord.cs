/*
 * Native rate layout: code, description and unit text buffers, then two doubles, then a 4-byte
 * suffix.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Rate
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct RateRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
		public string RateCode;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
		public string RateDescription;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string RateUnit;

		/// <summary>
		/// The 5+129+13 = 147 text bytes before this field are padded to 152 so the double is
		/// aligned.
		/// </summary>
		public double RateValue;

		public double RateLimit;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string RateSuffix;
	}
}
