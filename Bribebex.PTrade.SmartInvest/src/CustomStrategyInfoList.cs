/*
 * Wraps a list of strategy records under custom_strategy_list, and every CustomStrategyInfo field,
 * including times and limits, is kept as a string.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    public class CustomStrategyInfoList
    {
        /// <summary>
        /// The list has no initializer, so it stays null until assigned and must be checked before
        /// iterating.
        /// </summary>
        public List<CustomStrategyInfo> custom_strategy_list { get; set; }
    }

    public class CustomStrategyInfo
    {
        /// <summary>
        /// This flag is stored as a string rather than a bool, and the class defines no accepted
        /// values.
        /// </summary>
        public string is_encryption { get; set; }
        public string price_impact { get; set; }
        public string update_time { get; set; }
        public string benchmark { get; set; }
        public string id { get; set; }
        public string volume_limit { get; set; }
        public string business_mode { get; set; }
        public string frequency { get; set; }
        public string time { get; set; }
        public string name { get; set; }
        public string business_type { get; set; }
    }
}
