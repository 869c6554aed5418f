/*
 * Holds one back-test trade record, and unlike the sibling classes it uses typed values: the time
 * is a DateTime, the quantity an Int64, and the price and fees are decimal.
 */
using System;

namespace Bribebex.PTrade.SmartInvest
{
    public class BackTestTransactions
    {
        public string order_id { get; set; }

        public DateTime create_time { get; set; }

        public string stock_code { get; set; }

        public string business_direction { get; set; }

        public Int64 business_amount { get; set; }

        public decimal business_price { get; set; }

        public decimal commission { get; set; }

        public decimal tax_cost { get; set; }
    }
}
