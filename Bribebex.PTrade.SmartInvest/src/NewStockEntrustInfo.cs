/*
 * Groups four string fields (stock code, order price, order amount and exchange type) with no
 * parsing or validation.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class NewStockEntrustInfo
    {
        public string stock_code { get; set; }

        public string order_price { get; set; }

        public string order_amount { get; set; }

        public string exchange_type { get; set; }
    }
}
