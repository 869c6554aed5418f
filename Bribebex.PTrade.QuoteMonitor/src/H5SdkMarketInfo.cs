/*
 * Holds descriptive data for one market as plain properties over private fields, with no
 * validation, so strings start null and numbers start at zero.
 */
namespace Bribebex.PTrade.QuoteMonitor
{
	public class H5SdkMarketInfo
	{
		public H5SdkMarketInfo()
		{
		}

		/// <summary>
		/// PricePrecision and PriceScale are stored independently; nothing here keeps them
		/// consistent or applies them to prices.
		/// </summary>
		public int PricePrecision
		{
			get
			{
				return pricePrecision;
			}
			set
			{
				pricePrecision = value;
			}
		}

		public int PriceScale
		{
			get
			{
				return priceScale;
			}
			set
			{
				priceScale = value;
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

		public string BlockCode
		{
			get
			{
				return blockCode;
			}
			set
			{
				blockCode = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public int MarketDate
		{
			get
			{
				return marketDate;
			}
			set
			{
				marketDate = value;
			}
		}

		public string Mic
		{
			get
			{
				return mic;
			}
			set
			{
				mic = value;
			}
		}

		private int pricePrecision;

		private int priceScale;

		private string marketCode;

		private string blockCode;

		private string name;

		private int marketDate;

		private string mic;
	}
}
