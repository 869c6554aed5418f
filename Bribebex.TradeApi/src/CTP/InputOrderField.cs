/*
 * Order-entry record whose fields are marshalled in declaration order into one fixed native
 * layout. Strings are copied into inline null-terminated character buffers of the stated size.
 */
namespace Bribebex.TradeApi.CTP {
	using System.Runtime.InteropServices;
	public struct InputOrderField
	{
		/// <summary>
		/// Each SizeConst counts the terminating null, so BrokerID carries at most 10 characters
		/// and longer values are cut off when marshalled.
		/// </summary>
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 11 )]
		 public string BrokerID ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string InvestorID ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 31 )]
		 public string InstrumentID ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 13 )]
		 public string OrderRef ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 16 )]
		 public string UserID ;
			  /// <summary>
			  /// With the default ANSI character set of a struct, each char field here is
			  /// marshalled as a single byte.
			  /// </summary>
			  public char OrderPriceType ;
			  public char Direction ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 5 )]
		 public string CombOffsetFlag ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 5 )]
		 public string CombHedgeFlag ;
			  public double LimitPrice ;
			  public int VolumeTotalOriginal ;
			  public char TimeCondition ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string GTDDate ;
			  public char VolumeCondition ;
			  public int MinVolume ;
			  public char ContingentCondition ;
			  public double StopPrice ;
			  public char ForceCloseReason ;
			  /// <summary>
			  /// Flag-like fields such as this one are ints, so each takes four bytes in the native
			  /// record rather than one.
			  /// </summary>
			  public int IsAutoSuspend ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 21 )]
		 public string BusinessUnit ;
			  public int RequestID ;
			  public int UserForceClose ;
			  public int IsSwapOrder ;
		[MarshalAs ( UnmanagedType.ByValTStr , SizeConst = 9 )]
		 public string ExchangeID ;
	}
}
