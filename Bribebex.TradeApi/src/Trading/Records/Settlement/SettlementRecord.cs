/*
 * Sequential ANSI struct that mirrors a native settlement record: inline text buffers of fixed
 * sizes, one-byte char flags, ints and a double. The marshaler reads and writes fields strictly in
 * declaration order. Adding, removing or resizing any field therefore shifts all later offsets and
 * corrupts the data exchanged with native code.
 */
using System.Runtime.InteropServices;

namespace Trading.Records.Settlement
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct SettlementRecord
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string BrokerId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string InvestorId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
		public string AccountName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string CurrencyCode;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string ExchangeId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string InstrumentCode;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string InstrumentName;

		/// <summary>
		/// This is a single byte under CharSet.Ansi, placed right after the 11+13+31+13+16+9+21 =
		/// 114 bytes of text.
		/// </summary>
		public char HedgeFlag;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string OrderRef;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string ClientId;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string TradingDay;

		public char Direction;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
		public string ExchangeName;

		public char PosiDirection;

		public char PositionDate;

		/// <summary>
		/// The fields before this one total 192 bytes, already a multiple of 8, so the double needs
		/// no padding; resizing any earlier field changes that.
		/// </summary>
		public double Price;

		public int Volume;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string SettlementDay;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string ConfirmDay;

		public char IsConfirmed;

		public char SettlementFlag;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string Remark;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
		public string BusinessUnit;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
		public string TradeCode;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
		public string SystemNote;

		public int SequenceNo;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
		public string ServerName;

		public int FrontId;

		public int SessionId;

		public char ReservedFlag;
	}
}
