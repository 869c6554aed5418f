/*
 * Holds an interbank bond's quote extension fields, which Newtonsoft.Json fills from the JSON keys
 * named in each attribute.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace QUABERIX.InformationAdapter.TortaRel
{
	/// <summary>
	/// Basic information on an interbank bond.
	/// </summary>
	public class BankBondBasicData : IBankBondBasicData, IQuoteExtendData
	{
		/// <summary>
		/// With no attribute, Json.NET matches this and MarketCode by property name.
		/// </summary>
		public string ProdCode { get; set; }

		public string MarketCode { get; set; }

		[JsonProperty(PropertyName = "codes")]
		public string GilCode { get; set; }

		/// <summary>
		/// Nullable, so a missing or null key leaves null rather than 0.
		/// </summary>
		[JsonProperty(PropertyName = "33025")]
		public decimal? IntersestThisCurrent { get; set; }

		[JsonProperty(PropertyName = "33041")]
		public string AbbrChiName { get; set; }

		[JsonProperty(PropertyName = "55674")]
		public string MainRating { get; set; }

		[JsonProperty(PropertyName = "55678")]
		public string Rating { get; set; }

		[JsonProperty(PropertyName = "56676")]
		public string MaturityDay { get; set; }
	}
}
