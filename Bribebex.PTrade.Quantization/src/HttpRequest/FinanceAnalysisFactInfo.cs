/*
 * Holds one stock's financial figures as a plain data object with public get/set properties and no
 * logic, so any code that fills or reads it sees exactly what was assigned. After the code and
 * name strings, the numeric fields fall into eight metric groups of eight doubles each, followed
 * by two standalone values.
 */
namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// No constructor is declared, so instances come from the default constructor and are filled
    /// property by property.
    /// </summary>
    public class FinanceAnalysisFactInfo
    {
        #region Properties

        /// <summary>
        /// stock_code and stock_name default to null until assigned, and nothing here checks them
        /// for empty or duplicate values.
        /// </summary>
        public string stock_code { get; set; }
        public string stock_name { get; set; }
        /// <summary>
        /// Each metric group repeats one layout: current and pre values, then current_rank,
        /// real_current_rank, pre_rank, real_pre_rank, rank_dif and real_rank_dif. Every double
        /// defaults to 0, so an unset figure cannot be told apart from a real zero.
        /// </summary>
        public double naps_current { get; set; }
        public double naps_pre { get; set; }
        public double naps_current_rank { get; set; }
        public double naps_real_current_rank { get; set; }
        public double naps_pre_rank { get; set; }
        public double naps_real_pre_rank { get; set; }
        /// <summary>
        /// rank_dif and real_rank_dif are stored values, not computed from the rank fields above,
        /// so changing a rank does not update them and the caller must keep them consistent.
        /// </summary>
        public double naps_rank_dif { get; set; }
        public double naps_real_rank_dif { get; set; }
        public double cash_flow_current { get; set; }
        public double cash_flow_pre { get; set; }
        public double cash_flow_current_rank { get; set; }
        public double cash_flow_real_current_rank { get; set; }
        public double cash_flow_pre_rank { get; set; }
        public double cash_flow_real_pre_rank { get; set; }
        public double cash_flow_rank_dif { get; set; }
        public double cash_flow_real_rank_dif { get; set; }
        public double roe_current { get; set; }
        public double roe_pre { get; set; }
        public double roe_current_rank { get; set; }
        public double roe_real_current_rank { get; set; }
        public double roe_pre_rank { get; set; }
        public double roe_real_pre_rank { get; set; }
        public double roe_rank_dif { get; set; }
        public double roe_real_rank_dif { get; set; }
        public double operating_revenue_current { get; set; }
        public double operating_revenue_pre { get; set; }
        public double operating_revenue_current_rank { get; set; }
        public double operating_revenue_real_current_rank { get; set; }
        public double operating_revenue_pre_rank { get; set; }

        public double operating_revenue_real_pre_rank { get; set; }
        public double operating_revenue_rank_dif { get; set; }
        public double operating_revenue_real_rank_dif { get; set; }
        /// <summary>
        /// Growth groups follow the same eight-field layout as the plain metric groups, and their
        /// figures are independent of the matching non-growth fields.
        /// </summary>
        public double operating_revenue_grow_current { get; set; }
        public double operating_revenue_grow_pre { get; set; }
        public double operating_revenue_grow_current_rank { get; set; }
        public double operating_revenue_grow_real_current_rank { get; set; }
        public double operating_revenue_grow_pre_rank { get; set; }
        public double operating_revenue_grow_real_pre_rank { get; set; }
        public double operating_revenue_grow_rank_dif { get; set; }
        public double operating_revenue_grow_real_rank_dif { get; set; }
        public double net_profit_current { get; set; }
        public double net_profit_pre { get; set; }
        public double net_profit_current_rank { get; set; }
        public double net_profit_real_current_rank { get; set; }
        public double net_profit_pre_rank { get; set; }
        public double net_profit_real_pre_rank { get; set; }
        public double net_profit_rank_dif { get; set; }
        public double net_profit_real_rank_dif { get; set; }
        public double net_profit_grow_current { get; set; }
        public double net_profit_grow_pre { get; set; }
        public double net_profit_grow_current_rank { get; set; }
        public double net_profit_grow_real_current_rank { get; set; }
        public double net_profit_grow_pre_rank { get; set; }
        public double net_profit_grow_real_pre_rank { get; set; }
        public double net_profit_grow_rank_dif { get; set; }
        public double net_profit_grow_real_rank_dif { get; set; }
        public double naps_grow_current { get; set; }
        public double naps_grow_pre { get; set; }
        public double naps_grow_current_rank { get; set; }
        public double naps_grow_real_current_rank { get; set; }
        public double naps_grow_pre_rank { get; set; }
        public double naps_grow_real_pre_rank { get; set; }
        public double naps_grow_rank_dif { get; set; }
        public double naps_grow_real_rank_dif { get; set; }
        /// <summary>
        /// These two values stand alone with no rank or difference fields, unlike every group
        /// above.
        /// </summary>
        public double operating_revenue_grow_last { get; set; }
        public double net_profit_grow_last { get; set; }

        #endregion
    }
}
