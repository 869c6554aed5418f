/*
 * Holds the models for convertible bond arbitrage. Listing rows deserialize into
 * ConvertibleArbitrageCellData, and ConverterToConvertibleArbitrageInfo turns each row into a
 * bindable ConvertibleInfo. Quote snapshots passed to ConvertibleInfo.UpdateMarketInfo refresh
 * either the bond side or the stock side, then recompute conversion value and premium rate. Each
 * snapshot is also forwarded to every DynamicPremiumRate registered for a setter. Each
 * DynamicPremiumRate prices both legs at its chosen Handicap and keeps its own premium. One lock
 * object guards the per-setter dictionary for updates, registration and lookup.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
	/// <summary>
	/// 可转债转股溢价率数据
	/// </summary>
	public class ConvertibleInfo : BindableBase
	{
		public string BondCode { get { return GetValue(() => BondCode); } set { SetValue(() => BondCode, value); } }
		public string BondName { get { return GetValue(() => BondName); } set { SetValue(() => BondName, value); } }
		public QUABERIX.Common.Models.QuoteCode BondCodeKey { get { return GetValue(() => BondCodeKey); } set { SetValue(() => BondCodeKey, value); } }
		public double BondLastPrice { get { return GetValue(() => BondLastPrice); } set { SetValue(() => BondLastPrice, value); } }
		public double BondUpDownPercent { get { return GetValue(() => BondUpDownPercent); } set { SetValue(() => BondUpDownPercent, value); } }
		public double BondUpPrice { get { return GetValue(() => BondUpPrice); } set { SetValue(() => BondUpPrice, value); } }
		public double BondDownPrice { get { return GetValue(() => BondDownPrice); } set { SetValue(() => BondDownPrice, value); } }

		public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
		public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
		public QUABERIX.Common.Models.QuoteCode StockCodeKey { get { return GetValue(() => StockCodeKey); } set { SetValue(() => StockCodeKey, value); } }
		public double StockLastPrice { get { return GetValue(() => StockLastPrice); } set { SetValue(() => StockLastPrice, value); } }
		public double StockUpDownPercent { get { return GetValue(() => StockUpDownPercent); } set { SetValue(() => StockUpDownPercent, value); } }
		public double StockUpPrice { get { return GetValue(() => StockUpPrice); } set { SetValue(() => StockUpPrice, value); } }
		public double StockDownPrice { get { return GetValue(() => StockDownPrice); } set { SetValue(() => StockDownPrice, value); } }

		public string ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }

		public string ConvertCode { get { return GetValue(() => ConvertCode); } set { SetValue(() => ConvertCode, value); } }

		public double ConvertPrice { get { return GetValue(() => ConvertPrice); } set { SetValue(() => ConvertPrice, value); } }
		public double ConvertValue { get { return GetValue(() => ConvertValue); } set { SetValue(() => ConvertValue, value); } }
		public double PremiumRate { get { return GetValue(() => PremiumRate); } set { SetValue(() => PremiumRate, value); } }

		public string ConvertDate { get { return GetValue(() => ConvertDate); } set { SetValue(() => ConvertDate, value); } }
		public string MaturityDate { get { return GetValue(() => MaturityDate); } set { SetValue(() => MaturityDate, value); } }

		/// <summary>
		/// True from ConvertDate onward and until just before midnight after MaturityDate, so the
		/// whole maturity day counts when MaturityDate carries no time part. Convert.ToDateTime
		/// throws on text it cannot parse, so unparsable dates surface here on every read.
		/// </summary>
		public bool IsInTime
		{
			get
			{
				return DateTime.Compare(DateTime.Now, Convert.ToDateTime(ConvertDate)) >= 0
					   && DateTime.Compare(DateTime.Now, Convert.ToDateTime(MaturityDate).AddDays(1)) < 0;
			}
		}

		/// <summary>
		/// key:委托方
		/// </summary>
		public Dictionary<object, DynamicPremiumRate> DynamicPremiumRateDict { get { return GetValue(() => DynamicPremiumRateDict); } set { SetValue(() => DynamicPremiumRateDict, value); } }

		/// <summary>
		/// Serializes access to DynamicPremiumRateDict between quote updates and calls to
		/// SetDynamicPremiumRateParam and GetDynamicPremiumRate, which may run on different
		/// threads.
		/// </summary>
		private readonly object DynamicPremiumRateLocker = new object();

		public ConvertibleInfo()
		{
			DynamicPremiumRateDict = new Dictionary<object, DynamicPremiumRate>();
		}

		/// <summary>
		/// ProdCode is matched against BondCode first, then StockCode. A snapshot matching neither
		/// changes no price but still reaches the PremiumRate line at the end.
		/// </summary>
		public void UpdateMarketInfo(QUABERIX.Common.Models.QuoteSnapshot snapshot)
		{
			if (BondCode == snapshot.ProdCode)
			{
				// When LastPrice is zero, the previous close is used so the price does not drop to
				// zero.
				BondLastPrice = snapshot.LastPrice == 0 ? (double)snapshot.PreClose : (double)snapshot.LastPrice;
				// ChangePct is divided by 100 so the value is stored as a fraction, the same scale
				// PercentStrToDouble produces.
				BondUpDownPercent = (double)snapshot.ChangePct / 100.0;
				// Bond limit prices are derived as plus or minus 10% of the current price, rounded
				// through N2 text. For example, 123.456 × 1.1 = 135.8016, which becomes "135.80"
				// and then 135.8. The stock side instead takes UpPrice and DownPrice straight from
				// the snapshot.
				double up = BondLastPrice * 1.1;
				BondUpPrice = double.Parse(up.ToString("N2"));
				double down = BondLastPrice * 0.9;
				BondDownPrice = double.Parse(down.ToString("N2"));

				lock (DynamicPremiumRateLocker)
				{
					foreach (DynamicPremiumRate item in DynamicPremiumRateDict.Values)
					{
						item.UpdateBondSnapshot(snapshot);
					}
				}
			}
			else if (StockCode == snapshot.ProdCode)
			{
				StockLastPrice = snapshot.LastPrice == 0 ? (double)snapshot.PreClose : (double)snapshot.LastPrice;
				StockUpDownPercent = (double)snapshot.ChangePct / 100.0;
				StockUpPrice = (double)snapshot.UpPrice;
				StockDownPrice = (double)snapshot.DownPrice;

				// Conversion value is the number of shares per 100 of face value times the stock
				// price. For example, ConvertPrice 10 and a stock price of 12 give 100 / 10 × 12 =
				// 120.
				ConvertValue = 100.0 / ConvertPrice * StockLastPrice;

				lock (DynamicPremiumRateLocker)
				{
					foreach (DynamicPremiumRate item in DynamicPremiumRateDict.Values)
					{
						item.UpdateStockSnapshot(snapshot);
					}
				}
			}

			// Premium is the bond price above conversion value, as a fraction. For example, a bond
			// price of 132 against a value of 120 gives (132 − 120) / 120 = 0.10.
			PremiumRate = (BondLastPrice - ConvertValue) / ConvertValue;
		}

		/// <summary>
		/// Keeps one DynamicPremiumRate per setter, where setters are compared by their own
		/// equality. An existing entry only has its handicaps updated and keeps the ConvertPrice it
		/// was created with. A new entry takes the current ConvertPrice.
		/// </summary>
		public void SetDynamicPremiumRateParam(object setter, Handicap stockHandicap, Handicap bondHandicap)
		{
			lock (DynamicPremiumRateLocker)
			{
				if (DynamicPremiumRateDict.ContainsKey(setter))
				{
					DynamicPremiumRateDict[setter].UpdateHandicap(stockHandicap, bondHandicap);
					return;
				}

				var dpr = new DynamicPremiumRate(stockHandicap, bondHandicap, ConvertPrice);
				DynamicPremiumRateDict.Add(setter, dpr);
			}
		}

		/// <summary>
		/// Returns null when nothing has been registered for this setter.
		/// </summary>
		public DynamicPremiumRate GetDynamicPremiumRate(object setter)
		{
			lock (DynamicPremiumRateLocker)
			{
				if (DynamicPremiumRateDict.ContainsKey(setter))
				{
					return DynamicPremiumRateDict[setter];
				}

				return null;
			}
		}
	}

	/// <summary>
	/// Computes a premium rate for one setter from bond and stock prices taken at chosen Handicap
	/// levels rather than the last trade. It is fed by ConvertibleInfo's snapshot updates.
	/// </summary>
	public class DynamicPremiumRate : BindableBase
	{
		/// <summary>
		/// 是否已经计算过溢价率
		/// </summary>
		public bool IsReady { get { return GetValue(() => IsReady); } set { SetValue(() => IsReady, value); } }

		public double ConvertPrice { get { return GetValue(() => ConvertPrice); } set { SetValue(() => ConvertPrice, value); } }
		public Handicap StockHandicap { get { return GetValue(() => StockHandicap); } set { SetValue(() => StockHandicap, value); } }
		public Handicap BondHandicap { get { return GetValue(() => BondHandicap); } set { SetValue(() => BondHandicap, value); } }
		public double StockPrice { get { return GetValue(() => StockPrice); } set { SetValue(() => StockPrice, value); } }
		public double BondPrice { get { return GetValue(() => BondPrice); } set { SetValue(() => BondPrice, value); } }
		public double ConvertValue { get { return GetValue(() => ConvertValue); } set { SetValue(() => ConvertValue, value); } }
		public double PremiumRate { get { return GetValue(() => PremiumRate); } set { SetValue(() => PremiumRate, value); } }

		public DynamicPremiumRate(Handicap stockHandicap, Handicap bondHandicap, double convertPrice)
		{
			ConvertPrice = convertPrice;
			UpdateHandicap(stockHandicap, bondHandicap);
		}

		/// <summary>
		/// Clears only the leg whose handicap changed. A stock change also clears ConvertValue,
		/// because that value depends on StockPrice. Any change clears PremiumRate and IsReady, so
		/// UpdatePremiumRate waits until both legs are priced again.
		/// </summary>
		public void UpdateHandicap(Handicap stockHandicap, Handicap bondHandicap)
		{
			bool needReset = false;
			if (StockHandicap != stockHandicap)
			{
				StockHandicap = stockHandicap;
				StockPrice = 0;
				ConvertValue = 0;
				needReset = true;
			}

			if (BondHandicap != bondHandicap)
			{
				BondHandicap = bondHandicap;
				BondPrice = 0;
				needReset = true;
			}

			if (needReset)
			{
				PremiumRate = 0;
				IsReady = false;
			}
		}

		public void UpdateStockSnapshot(QUABERIX.Common.Models.QuoteSnapshot snapshot)
		{
			StockPrice = QuoteHelper.GetHandicapPrice(snapshot, StockHandicap);
			// Uses the same conversion formula as ConvertibleInfo, but on the handicap price
			// instead of the last price.
			ConvertValue = 100.0 / ConvertPrice * StockPrice;
			UpdatePremiumRate();
		}

		public void UpdateBondSnapshot(QUABERIX.Common.Models.QuoteSnapshot snapshot)
		{
			// For UpPrice and DownPrice, the bond price is derived as 10% above or below the last
			// price and rounded to two decimals, matching ConvertibleInfo's bond limit prices. Any
			// other handicap is read through QuoteHelper.
			if (BondHandicap == Handicap.UpPrice || BondHandicap == Handicap.DownPrice)
			{
				double LastPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.LastPrice);

				double price = LastPrice * (BondHandicap == Handicap.UpPrice ? 1.1 : 0.9);
				BondPrice = double.Parse(price.ToString("N2"));
			}
			else
			{
				BondPrice = QuoteHelper.GetHandicapPrice(snapshot, BondHandicap);
			}

			UpdatePremiumRate();
		}

		private void UpdatePremiumRate()
		{
			// Before the first result, the rate waits until BondPrice and ConvertValue are both
			// nonzero. Once IsReady is true, every update recomputes it, until UpdateHandicap
			// clears IsReady. For example, BondPrice 110 with ConvertValue 100 gives 0.10.
			if (IsReady || (BondPrice != 0 && ConvertValue != 0))
			{
				PremiumRate = (BondPrice - ConvertValue) / ConvertValue;

				IsReady = true;
			}
		}
	}

	/// <summary>
	/// Top level of a paged listing response. With NullValueHandling.Ignore, a null page or total
	/// leaves the default 0.
	/// </summary>
	public class ConvertibleResponse
	{
		[JsonProperty("page", NullValueHandling = NullValueHandling.Ignore)]
		public int Page { get; set; }

		[JsonProperty("rows")]
		public List<ConvertibleArbitrageRowData> Rows { get; set; }

		[JsonProperty("total", NullValueHandling = NullValueHandling.Ignore)]
		public int TotalCount { get; set; }
	}

	/// <summary>
	/// One listing row: an id plus the cell holding the bond data.
	/// </summary>
	public class ConvertibleArbitrageRowData
	{
		[JsonProperty("id")]
		public string ID { get; set; }

		[JsonProperty("cell")]
		public ConvertibleArbitrageCellData Cell { get; set; }
	}

	public class ConvertibleArbitrageCellData
	{
		[JsonProperty("bond_id")]
		public string BondId { get; set; }

		[JsonProperty("bond_nm")]
		public string BondNm { get; set; }

		/// <summary>
		/// Numeric fields marked Ignore stay 0 when the JSON value is null. Percentage fields are
		/// kept as strings and parsed later by PercentStrToDouble.
		/// </summary>
		[JsonProperty("price", NullValueHandling = NullValueHandling.Ignore)]
		public double Price { get; set; }

		[JsonProperty("increase_rt")]
		public string IncreaseRt { get; set; }

		[JsonProperty("stock_id")]
		public string StockId { get; set; }

		[JsonProperty("stock_nm")]
		public string StockNm { get; set; }

		[JsonProperty("sprice", NullValueHandling = NullValueHandling.Ignore)]
		public double SPrice { get; set; }

		[JsonProperty("sincrease_rt")]
		public string SIncreaseRt { get; set; }

		[JsonProperty("market")]
		public string Market { get; set; }

		[JsonProperty("convert_price", NullValueHandling = NullValueHandling.Ignore)]
		public double ConvertPrice { get; set; }

		[JsonProperty("convert_value", NullValueHandling = NullValueHandling.Ignore)]
		public double ConvertValue { get; set; }

		[JsonProperty("premium_rt")]
		public string PremiumRt { get; set; }

		[JsonProperty("pb", NullValueHandling = NullValueHandling.Ignore)]
		public double PB { get; set; }

		[JsonProperty("volume", NullValueHandling = NullValueHandling.Ignore)]
		public double Volume { get; set; }

		[JsonProperty("convert_dt")]
		public string ConvertDt { get; set; }

		[JsonProperty("maturity_dt")]
		public string MaturityDt { get; set; }

		[JsonProperty("year_left", NullValueHandling = NullValueHandling.Ignore)]
		public double YearLeft { get; set; }

		[JsonProperty("convert_cd")]
		public string ConvertCd { get; set; }

		[JsonProperty("convert_cd_tip")]
		public string ConvertCdTip { get; set; }

		/// <summary>
		/// Builds a ConvertibleInfo from this row. Both quote keys share the market code derived
		/// from Market. Any exception, such as a null or too-short StockId or a null percentage
		/// string, is logged, and the method returns null instead of a partial object.
		/// </summary>
		public ConvertibleInfo ConverterToConvertibleArbitrageInfo()
		{
			try
			{
				string bondCode = this.BondId;

				if (String.IsNullOrEmpty(Market))
				{
					// When Market is missing, the first two characters of StockId serve as the
					// prefix. For example, "xx123456" gives Market "xx" and a stock code of
					// "123456".
					Market = StockId.Substring(0, 2);
				}

				string stockCode = StockId.Replace(Market, "");

				string exchangeType = MarketToExchangeType(Market);
				// FirstOrDefault gives null when the helper returns no market codes for this
				// exchange type.
				string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(exchangeType).FirstOrDefault();

				return new ConvertibleInfo()
				{
					BondCode = bondCode,
					BondName = this.BondNm,
					BondCodeKey = new QUABERIX.Common.Models.QuoteCode() { ProdCode = bondCode, MarketCode = marketCode },
					BondLastPrice = this.Price,
					BondUpDownPercent = PercentStrToDouble(this.IncreaseRt),
					StockCode = stockCode,
					StockName = this.StockNm,
					StockCodeKey = new QUABERIX.Common.Models.QuoteCode() { ProdCode = stockCode, MarketCode = marketCode },
					StockLastPrice = this.SPrice,
					StockUpDownPercent = PercentStrToDouble(this.SIncreaseRt),
					ExchangeType = exchangeType,
					ConvertCode = ConvertCd,
					ConvertPrice = ConvertPrice,
					ConvertValue = ConvertValue,
					PremiumRate = PercentStrToDouble(this.PremiumRt),
					ConvertDate = this.ConvertDt,
					MaturityDate = this.MaturityDt
				};
			}
			catch (Exception ex)
			{
				TORREBEX.WPF.Core.UcfContext.LogException(ex, null);

				return null;
			}
		}

		private double PercentStrToDouble(string increaseRt)
		{
			// Strips "%" and scales to a fraction, with 0 passed to CastTo as its default. For
			// example, "12.5%" becomes "12.5", then 12.5, then 0.125. A null string throws and is
			// caught in ConverterToConvertibleArbitrageInfo.
			return ObjectHelper.CastTo<double>(increaseRt.Replace("%", "").Trim(), 0) / 100.0;
		}

		private string MarketToExchangeType(string market)
		{
			if (market == "sh") return "1";
			if (market == "sz") return "2";

			// Any market text other than these two yields a null exchange type.
			return null;
		}
	}
}
