/*
 * Wraps ipo_stock_list, a list of NewStockInfo rows whose prices, amounts and dates are all
 * strings that must be parsed before any numeric use.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    public class NewStockInfoList
    {
        /// <summary>
        /// The list is null until assigned.
        /// </summary>
        public List<NewStockInfo> ipo_stock_list { get; set; }
    }

    public class NewStockInfo
    {
        public string stock_code { get; set; }

        public string stock_name { get; set; }

        public string stkcode_status { get; set; }

        /// <summary>
        /// Prices are text, so comparing them directly orders them by characters, not by value:
        /// "9.5" sorts after "10.2".
        /// </summary>
        public string up_price { get; set; }

        public string down_price { get; set; }

        public string high_amount { get; set; }

        public string low_amount { get; set; }

        public string issue_date { get; set; }

        public string last_price { get; set; }
        public string exchange_type { get; set; }

        public string enable_amount { get; set; }
    }
}
