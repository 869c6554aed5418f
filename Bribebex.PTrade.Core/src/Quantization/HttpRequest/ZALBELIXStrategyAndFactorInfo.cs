/*
 * Holds a model string plus seventeen _high/_low decimal pairs. Each pair bounds one fundamental
 * measure named as it stands, such as pe_dynamic, pb, net_profit, cash_flow_ps_ttm and roe. The
 * type has no logic; every range is stored as two separate values.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXStrategyAndFactorInfo
    {
        public string model { set; get; }
        /// <summary>
        /// Nothing in this type checks that a _low value is at most its _high value, and an unset
        /// pair defaults to 0 and 0.
        /// </summary>
        public decimal pe_dynamic_high { set; get; }
        public decimal pe_dynamic_low { set; get; }
        public decimal pe_static_high { set; get; }
        public decimal pe_static_low { set; get; }
        public decimal pb_high { set; get; }
        public decimal pb_low { set; get; }
        public decimal naps_high { set; get; }
        public decimal naps_low { set; get; }
        public decimal total_shares_high { set; get; }
        public decimal total_shares_low { set; get; }
        public decimal total_value_high { set; get; }
        public decimal total_value_low { set; get; }
        public decimal float_value_high { set; get; }
        public decimal float_value_low { set; get; }
        public decimal eps_ttm_high { set; get; }
        public decimal eps_ttm_low { set; get; }
        public decimal op_revenue_high { set; get; }
        public decimal op_revenue_low { set; get; }
        public decimal op_revenue_grow_rate_high { set; get; }
        public decimal op_revenue_grow_rate_low { set; get; }
        public decimal net_profit_high { set; get; }
        public decimal net_profit_low { set; get; }
        public decimal net_profit_grow_rate_high { set; get; }
        public decimal net_profit_grow_rate_low { set; get; }
        public decimal gross_income_ratio_high { set; get; }
        public decimal gross_income_ratio_low { set; get; }
        public decimal net_profit_ratio_high { set; get; }
        public decimal net_profit_ratio_low { set; get; }
        public decimal cash_flow_ps_ttm_high { set; get; }
        public decimal cash_flow_ps_ttm_low { set; get; }
        public decimal AssetLiabilityRatio_high { set; get; }
        public decimal AssetLiabilityRatio_low { set; get; }
        public decimal roe_high { set; get; }
        public decimal roe_low { set; get; }
    }
}
