namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// AI初选股策略和因子设置
    /// </summary>
    public class ZALBELIXStrategyAndFactorInfo
    {
        /// <summary>
        /// 模型标记
        /// </summary>
        public string model { get; set; }
        /// <summary>
        /// 动态市盈率进场条件
        /// </summary>
        public decimal pe_dynamic_high { get; set;}
        /// <summary>
        /// 动态市盈率退场条件
        /// </summary>
        public decimal pe_dynamic_low { get; set;}
        /// <summary>
        /// 静态市盈率进场条件
        /// </summary>
        public decimal pe_static_high { get; set;}
        /// <summary>
        /// 静态市盈率退场条件
        /// </summary>
        public decimal pe_static_low { get; set;}
        /// <summary>
        /// 市净率进场条件
        /// </summary>
        public decimal pb_high { get; set;}
        /// <summary>
        /// 市净率退场条件
        /// </summary>
        public decimal pb_low { get; set;}
        /// <summary>
        /// 每股净资产进场条件
        /// </summary>
        public decimal naps_high { get; set;}
        /// <summary>
        /// 每股净资产退场条件
        /// </summary>
        public decimal naps_low { get; set;}
        /// <summary>
        /// 总股本进场条件
        /// </summary>
        public decimal total_shares_high { get; set;}
        /// <summary>
        /// 总股本退场条件
        /// </summary>
        public decimal total_shares_low { get; set;}
        /// <summary>
        /// 总市值进场条件
        /// </summary>
        public decimal total_value_high { get; set;}
        /// <summary>
        /// 总市值退场条件
        /// </summary>
        public decimal total_value_low { get; set;}
        /// <summary>
        /// 流通市值进场条件
        /// </summary>
        public decimal float_value_high { get; set;}
        /// <summary>
        /// 流通市值退场条件
        /// </summary>
        public decimal float_value_low { get; set;}
        /// <summary>
        /// 近12个月每股收益进场条件
        /// </summary>
        public decimal eps_ttm_high { get; set;}
        /// <summary>
        /// 近12个月每股收益退场条件
        /// </summary>
        public decimal eps_ttm_low { get; set;}
        /// <summary>
        /// 营业收入（单季）进场条件
        /// </summary>
        public decimal op_revenue_high { get; set;}
        /// <summary>
        /// 营业收入（单季）退场条件
        /// </summary>
        public decimal op_revenue_low { get; set;}
        /// <summary>
        /// 营业收入同比增长进场条件
        /// </summary>
        public decimal op_revenue_grow_rate_high { get; set;}
        /// <summary>
        /// 营业收入同比增长退场条件
        /// </summary>
        public decimal op_revenue_grow_rate_low { get; set;}
        /// <summary>
        /// 净利润（单季）进场条件
        /// </summary>
        public decimal net_profit_high { get; set;}
        /// <summary>
        /// 净利润（单季）退场条件
        /// </summary>
        public decimal net_profit_low { get; set;}
        /// <summary>
        /// 净利润同比增长进场条件
        /// </summary>
        public decimal net_profit_grow_rate_high { get; set;}
        /// <summary>
        /// 净利润同比增长退场条件
        /// </summary>
        public decimal net_profit_grow_rate_low { get; set;}
        /// <summary>
        /// 毛利率进场条件
        /// </summary>
        public decimal gross_income_ratio_high { get; set;}
        /// <summary>
        /// 毛利率退场条件
        /// </summary>
        public decimal gross_income_ratio_low { get; set;}
        /// <summary>
        /// 净利率进场条件
        /// </summary>
        public decimal net_profit_ratio_high { get; set;}
        /// <summary>
        /// 净利率退场条件
        /// </summary>
        public decimal net_profit_ratio_low { get; set;}
        /// <summary>
        /// 每股现金流进场条件
        /// </summary>
        public decimal cash_flow_ps_ttm_high { get; set;}
        /// <summary>
        /// 每股现金流退场条件
        /// </summary>
        public decimal cash_flow_ps_ttm_low { get; set;}
        /// <summary>
        /// 资产负债率进场条件
        /// </summary>
        public decimal AssetLiabilityRatio_high { get; set;}
        /// <summary>
        /// 资产负债率退场条件
        /// </summary>
        public decimal AssetLiabilityRatio_low { get; set;}
        /// <summary>
        /// 净资产收益率进场条件
        /// </summary>
        public decimal roe_high { get; set;}
        /// <summary>
        /// 净资产收益率退场条件
        /// </summary>
        public decimal roe_low { get; set;}
    }
}
