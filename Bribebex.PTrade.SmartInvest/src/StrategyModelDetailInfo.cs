/*
 * Carries a user_id, an integer model_id, decimal ratio, turnover, pe/pb, close and moving-average
 * values, and integer up flags, all as public auto-properties with no logic, checks or
 * constructor. Because there is no constructor, user_id starts as null and every numeric property
 * starts at zero until a caller sets it.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyModelDetailInfo
    {
        public string user_id { get; set; }
        public int model_id { get; set; }
        /// <summary>
        /// change_ratio and each close_ma value come with _high and _low siblings, and nothing here
        /// relates the three or orders low against high.
        /// </summary>
        public decimal change_ratio { get; set; }
        public decimal change_ratio_high { get; set; }
        public decimal change_ratio_low { get; set; }
        public int turnover_days { get; set; }
        public decimal turnover_avg { get; set; }
        public decimal pe_times { get; set; }
        public decimal pb_times { get; set; }
        public decimal close { get; set; }
        /// <summary>
        /// The close_ma groups cover the periods 5, 10, 20, 30, 60 and 120, the same six periods
        /// used by both sets of up flags below.
        /// </summary>
        public decimal close_ma5 { get; set; }
        public decimal close_ma5_high { get; set; }
        public decimal close_ma5_low { get; set; }
        public decimal close_ma10 { get; set; }
        public decimal close_ma10_high { get; set; }
        public decimal close_ma10_low { get; set; }
        public decimal close_ma20 { get; set; }
        public decimal close_ma20_high { get; set; }
        public decimal close_ma20_low { get; set; }
        public decimal close_ma30 { get; set; }
        public decimal close_ma30_high { get; set; }
        public decimal close_ma30_low { get; set; }
        public decimal close_ma60 { get; set; }
        public decimal close_ma60_high { get; set; }
        public decimal close_ma60_low { get; set; }
        public decimal close_ma120 { get; set; }
        public decimal close_ma120_high { get; set; }
        public decimal close_ma120_low { get; set; }

        /// <summary>
        /// Twelve integer flags form two groups of six; the indus group has the same names as the
        /// properties of StrategyRiskDetailInfo.
        /// </summary>
        public int indiv_ma5_up { get; set; }
        public int indiv_ma10_up { get; set; }
        public int indiv_ma20_up { get; set; }
        public int indiv_ma30_up { get; set; }
        public int indiv_ma60_up { get; set; }
        public int indiv_ma120_up { get; set; }
        public int indus_ma5_up { get; set; }
        public int indus_ma10_up { get; set; }
        public int indus_ma20_up { get; set; }
        public int indus_ma30_up { get; set; }
        public int indus_ma60_up { get; set; }
        public int indus_ma120_up { get; set; }

    }
}
