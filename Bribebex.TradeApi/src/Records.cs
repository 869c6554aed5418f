	/*
	 * Fixed-layout records for exchanging market, order, account, commission, trade, position and
	 * settlement data with native code. Each struct gets the default sequential layout, so fields
	 * keep declaration order with alignment padding, strings become inline null-terminated ANSI
	 * buffers of SizeConst bytes, and chars become single bytes. Reordering, resizing or adding a
	 * field shifts the native offset of every later field.
	 */
	using System.Runtime.InteropServices;
	/// <summary>
	/// The seven string buffers total 4+5+11+31+9+9+41 = 110 bytes, so two padding bytes come
	/// before LastPrice to put it on an 8-byte boundary at offset 112.
	/// </summary>
	internal struct MarketDataRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 4 )]
		 public string ShortCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 5 )]
		 public string ExtendedCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string MarketCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 41 )]
		 public string Remark ;
			  public double LastPrice ;
			  public double Volume ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 4 )]
		 public string TradingSegment ;
			  public char Direction ;
	}
	/// <summary>
	/// Traced layout: 11+13+31 = 55 bytes of strings, three one-byte chars bring it to 58, and
	/// Quantity is aligned to offset 60, giving 64 bytes in all.
	/// </summary>
	internal struct OrderKeyRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
			  public char OrderPriceType ;
			  public char Side ;
			  public char OffsetFlag ;
			  public int Quantity ;
	}
	/// <summary>
	/// Every field is byte-aligned, so the record is exactly 11+13+31+1 = 56 bytes with no padding.
	/// </summary>
	internal struct AccountKeyRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
			  public char IdType ;
	}
	/// <summary>
	/// Holds only two doubles, so it is blittable and has the same 16-byte layout in managed and
	/// native memory.
	/// </summary>
	internal struct PriceRangeRecord
	{
			  public double MinPrice ;
			  public double MaxPrice ;
	}
	internal struct ContractRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string MarketCode ;
	}
	/// <summary>
	/// Traced layout: InstrumentId fills bytes 0–30, ProductClass sits at 31, BrokerId and
	/// InvestorId end at 55, and HedgeFlag sits at 56. OpenRatio is then padded out to 64, the four
	/// doubles end at 96, and Sequence ends at 100, padded to 104.
	/// </summary>
	internal struct CommissionRateRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
			  public char ProductClass ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
			  public char HedgeFlag ;
			  public double OpenRatio ;
			  public double CloseRatio ;
			  public double CloseTodayRatio ;
			  public double CloseTodayRatioByVolume ;
			  public int Sequence ;
	}
	/// <summary>
	/// Repeats the first seven fields of MarketDataRecord with the same sizes, without the price,
	/// volume, segment and direction that follow there.
	/// </summary>
	internal struct QuoteRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 4 )]
		 public string ShortCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 5 )]
		 public string ExtendedCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string MarketCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 41 )]
		 public string Remark ;
	}
	internal struct TradeRecord2
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
			  public int Sequence ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
			  public int Quantity ;
		/// <summary>
		/// The largest buffer in this file: at most 500 characters survive marshalling, followed by
		/// the terminating null.
		/// </summary>
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 501 )]
		 public string Content ;
	}
	internal struct PositionRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
	}
	/// <summary>
	/// Has the same field names, order and sizes as SettlementRecord, so the two share one native
	/// layout.
	/// </summary>
	internal struct OrderRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 21 )]
		 public string BusinessUnit ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string MarketCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string TradingCode ;
	}
	internal struct SettlementRecord
	{
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeId ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 21 )]
		 public string BusinessUnit ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string MarketCode ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string TradingCode ;
	}
