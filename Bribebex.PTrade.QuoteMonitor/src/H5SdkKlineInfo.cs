/*
 * Holds one bar-style price record for a product. Each public property reads and writes a matching
 * private field with no checks or conversion. A new instance therefore has null codes and zero in
 * every number until a caller sets them.
 */
namespace Bribebex.PTrade.QuoteMonitor
{
	public class H5SdkKlineInfo
	{
		/// <summary>
		/// The constructor assigns nothing, so a value left unset reads as 0 or null and can't be
		/// told apart from a real zero.
		/// </summary>
		public H5SdkKlineInfo()
		{
		}

		public string ProdCode
		{
			get
			{
				return prodCode;
			}
			set
			{
				prodCode = value;
			}
		}

		public string MarketCode
		{
			get
			{
				return marketCode;
			}
			set
			{
				marketCode = value;
			}
		}

		/// <summary>
		/// Date keeps whatever integer is assigned; no range or format is checked here.
		/// </summary>
		public int Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
			}
		}

		public double OpenPrice
		{
			get
			{
				return openPrice;
			}
			set
			{
				openPrice = value;
			}
		}

		public double ClosePrice
		{
			get
			{
				return closePrice;
			}
			set
			{
				closePrice = value;
			}
		}

		public double HighPrice
		{
			get
			{
				return highPrice;
			}
			set
			{
				highPrice = value;
			}
		}

		public double LowPrice
		{
			get
			{
				return lowPrice;
			}
			set
			{
				lowPrice = value;
			}
		}

		public double SettlementPrice
		{
			get
			{
				return settlementPrice;
			}
			set
			{
				settlementPrice = value;
			}
		}

		/// <summary>
		/// Position is the only 64-bit integer field; the other amounts and prices are doubles.
		/// </summary>
		public long Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public double TotalBalance
		{
			get
			{
				return totalBalance;
			}
			set
			{
				totalBalance = value;
			}
		}

		public double TotalAmount
		{
			get
			{
				return totalAmount;
			}
			set
			{
				totalAmount = value;
			}
		}

		public double PreClose
		{
			get
			{
				return preClose;
			}
			set
			{
				preClose = value;
			}
		}

		public double DownPrice
		{
			get
			{
				return downPrice;
			}
			set
			{
				downPrice = value;
			}
		}

		public double UpPrice
		{
			get
			{
				return upPrice;
			}
			set
			{
				upPrice = value;
			}
		}

		/// <summary>
		/// Nothing ties these fields to each other, so rules such as low not exceeding high are not
		/// enforced here.
		/// </summary>
		private string prodCode;

		private string marketCode;

		private int date;

		private double openPrice;

		private double closePrice;

		private double highPrice;

		private double lowPrice;

		private double settlementPrice;

		private long position;

		private double totalBalance;

		private double totalAmount;

		private double preClose;

		private double downPrice;

		private double upPrice;
	}
}
