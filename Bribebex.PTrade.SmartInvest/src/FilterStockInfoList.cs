/*
 * Wraps filter_result, a list of per-stock rows that each hold user, time, code, name and model
 * identifiers as plain strings.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    public class FilterStockResultListInfo
    {
        /// <summary>
        /// The list has no initializer, so it is null until set.
        /// </summary>
        public List<FilterStockResultInfo> filter_result { get; set; }
    }

    public class FilterStockResultInfo
    {
        public string user_id { get; set; }

        public string create_time { get; set; }

        public string stock_code { get; set; }

        public string stock_name { get; set; }

        public string model_id { get; set; }
    }
}
