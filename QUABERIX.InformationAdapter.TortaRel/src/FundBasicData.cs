/*
 * Carries one fund's net values, period returns, dates and management details. Newtonsoft.Json
 * fills them from a JSON object whose keys, mostly numeric strings, are named in each attribute.
 * Numbers are nullable decimals, so an absent or null key leaves null, and dates stay raw strings.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace QUABERIX.InformationAdapter.TortaRel
{
	/// <summary>
	/// Basic information on a fund.
	/// </summary>
	public class FundBasicData : IFundBasicData, IQuoteExtendData
	{
		/// <summary>
		/// Without an attribute, Json.NET binds this and MarketCode from keys matching the property
		/// names, ignoring case.
		/// </summary>
		public string ProdCode { get; set; }

		public string MarketCode { get; set; }

		/// <summary>
		/// The key "codes" also feeds GilCode in the bank bond and convertible bond classes.
		/// </summary>
		[JsonProperty(PropertyName = "codes")]
		public string GilCode { get; set; }

		[JsonProperty(PropertyName = "31547")]
		public decimal? LastNetValue { get; set; }

		[JsonProperty(PropertyName = "32095")]
		public decimal? TotalNetValue { get; set; }

		[JsonProperty(PropertyName = "31513")]
		public decimal? NearlyAWeek { get; set; }

		[JsonProperty(PropertyName = "31517")]
		public decimal? NearlyAMonth { get; set; }

		[JsonProperty(PropertyName = "31519")]
		public decimal? NearlyThreeMonth { get; set; }

		[JsonProperty(PropertyName = "31499")]
		public decimal? NearlySixMonth { get; set; }

		[JsonProperty(PropertyName = "31521")]
		public decimal? YearToDate { get; set; }

		[JsonProperty(PropertyName = "31523")]
		public decimal? NearlyAYear { get; set; }

		[JsonProperty(PropertyName = "31503")]
		public decimal? NearlyThreeYear { get; set; }

		[JsonProperty(PropertyName = "31505")]
		public decimal? NearlyFiveYear { get; set; }

		[JsonProperty(PropertyName = "31509")]
		public decimal? SinceEstablish { get; set; }

		[JsonProperty(PropertyName = "31533")]
		public decimal? AnnualizedYield { get; set; }

		/// <summary>
		/// Kept as text, so no date format is checked while reading, and callers must parse it
		/// themselves.
		/// </summary>
		[JsonProperty(PropertyName = "30947")]
		public string InceptionDate { get; set; }

		[JsonProperty(PropertyName = "30951")]
		public string DateOfExpiry { get; set; }

		[JsonProperty(PropertyName = "30883")]
		public string InvestmentTypePos { get; set; }

		[JsonProperty(PropertyName = "31484")]
		public decimal? LatestShare { get; set; }

		[JsonProperty(PropertyName = "30919")]
		public string FundCompany { get; set; }

		[JsonProperty(PropertyName = "30963")]
		public string FundCustodian { get; set; }

		[JsonProperty(PropertyName = "31557")]
		public decimal? MillionFundIncome { get; set; }

		[JsonProperty(PropertyName = "51968")]
		public string LastNetDate { get; set; }

		[JsonProperty(PropertyName = "56900")]
		public string InvestmentType { get; set; }

		[JsonProperty(PropertyName = "56812")]
		public string RedemptionStatus { get; set; }

		[JsonProperty(PropertyName = "56782")]
		public string FundManager { get; set; }

		/// <summary>
		/// Handled like the other figures, so an absent value stays null rather than becoming 0.
		/// </summary>
		[JsonProperty(PropertyName = "31559")]
		public decimal? SevenDayAnnualization { get; set; }
	}
}
