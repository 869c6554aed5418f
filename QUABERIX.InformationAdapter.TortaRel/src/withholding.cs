/*
 * Plain data classes that Json.NET maps to snake_case JSON keys. A fund-flow snapshot holds a date
 * and four grouped items, and each item holds inflow and outflow counters. StockBasicData serves
 * two interfaces with one set of properties.
 */
namespace QUABERIX.InformationAdapter.TortaRel {
    using QUABERIX.Common.Models;
    using Newtonsoft.Json;

	public class FundFlowSnapshotGrp : IFundFlowSnapshotGrp {
		[JsonProperty(PropertyName="date")]
		public int Date { get; set; }

		[JsonProperty(PropertyName="super_grp")]
		public IFundFlowInOutItem SuperGrp { get; set; }

		[JsonProperty(PropertyName="large_grp")]
		public IFundFlowInOutItem LargeGrp { get; set; }

		[JsonProperty(PropertyName="medium_grp")]
		public IFundFlowInOutItem MediumGrp { get; set; }

		[JsonProperty(PropertyName="little_grp")]
		public IFundFlowInOutItem LittleGrp { get; set; }

		/// <summary>
		/// Pre-filling each group keeps the four properties non-null. Under Json.NET's default
		/// object-creation handling, it also lets deserialization fill these concrete instances
		/// rather than construct the interface type.
		/// </summary>
		public FundFlowSnapshotGrp() {
			this.SuperGrp = new FundFlowInOutItem();
			this.LargeGrp = new FundFlowInOutItem();
			this.MediumGrp = new FundFlowInOutItem();
			this.LittleGrp = new FundFlowInOutItem();
		}
	}

    /// <summary>
    /// Every counter is a long that starts at 0, so an item made by the snapshot constructor reads
    /// as no flow until it is filled.
    /// </summary>
    public class FundFlowInOutItem : IFundFlowInOutItem {
        [JsonProperty(PropertyName="amount_in")]
		public long AmountIn { get; set; }

		[JsonProperty(PropertyName="turnover_in")]
		public long TurnoverIn { get; set; }

		[JsonProperty(PropertyName="count_in")]
		public long CountIn { get; set; }

		[JsonProperty(PropertyName="entrust_count_in")]
		public long EntrustCountIn { get; set; }

		[JsonProperty(PropertyName="amount_out")]
		public long AmountOut { get; set; }

		[JsonProperty(PropertyName="turnover_out")]
		public long TurnoverOut { get; set; }

		[JsonProperty(PropertyName="count_out")]
		public long CountOut { get; set; }

		[JsonProperty(PropertyName="entrust_count_out")]
		public long EntrustCountOut { get; set; }
    }

    public class StockBasicData : IStockBasicData, IQuoteExtendData {
        /// <summary>
        /// With no JsonProperty, the JSON key is the property name itself.
        /// </summary>
        public string ProdCode { get; set; }
        public string MarketCode { get; set; }

        [JsonProperty(PropertyName="en_prod_code")]
		public string GilCode { get; set; }

        [JsonProperty(PropertyName="industry_name")]
		public string IndustryName { get; set; }

        [JsonProperty(PropertyName="industry_name_sw")]
		public string IndustryNameSW { get; set; }

        // 融资余额
        [JsonProperty(PropertyName="finance_balance")]
		public decimal? FinanceBalance { get; set; }

        // 融券余额
        [JsonProperty(PropertyName="security_balance")]
		public decimal? SecurityBalance { get; set; }

        /// <summary>
        /// Nullable decimals stay null when the key is missing or null, so an absent value is kept
        /// apart from zero.
        /// </summary>
        [JsonProperty(PropertyName="hs_fa_yoy_gopcost")]
		public decimal? HsFaYoyGopcost { get; set; }

        [JsonProperty(PropertyName="hs_fa_yoy_netprofitofsh")]
		public decimal? HsFaYoyNetprofitofsh { get; set; }

        /// <summary>
        /// Leaves every string and decimal property null.
        /// </summary>
        public StockBasicData() {
        }
    }
}
