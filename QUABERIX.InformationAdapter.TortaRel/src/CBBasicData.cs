/*
 * Holds a convertible bond's conversion price and balance, which Newtonsoft.Json reads from the
 * keys named in the attributes.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace QUABERIX.InformationAdapter.TortaRel
{
	/// <summary>
	/// Basic information on a convertible bond.
	/// </summary>
	public class CBBasicData : ICBBasicData, IQuoteExtendData
	{
		public string ProdCode { get; set; }

		public string MarketCode { get; set; }

		[JsonProperty(PropertyName = "codes")]
		public string GilCode { get; set; }

		/// <summary>
		/// Not nullable, unlike the figures in the other two classes, so an absent key leaves 0 and
		/// not null.
		/// </summary>
		[JsonProperty(PropertyName = "cb_cc_converprice")]
		public decimal CBConverPrice { get; set; }

		[JsonProperty(PropertyName = "cb_info_blance")]
		public decimal CBInfoBlance { get; set; }
	}
}
