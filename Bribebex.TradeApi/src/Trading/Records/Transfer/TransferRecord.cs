/*
 * Fixed ANSI layout for a native transfer record built only from inline text buffers. Since there
 * are no numeric fields, alignment adds no padding between the buffers.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Transfer
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct TransferRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string BrokerId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string AccountId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string BankId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public string BankName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string BankAccountId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string CurrencyCode;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string FutureAccountId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string TradeDate;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
		public string TransferDescription;

		/// <summary>
		/// The total size is 9+11+16+41+11+11+11+21+41+16 = 188 bytes, and this last buffer ends
		/// the struct.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string ErrorMessageId;
	}
}
