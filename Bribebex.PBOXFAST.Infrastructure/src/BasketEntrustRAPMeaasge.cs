/*
 * Carries the fields of one basket order: tab identifiers, stock code, EntrustBS char, exchange
 * type, entrust property, price, amount and market code.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BasketEntrustRAPMeaasge : MessageBase
    {
        public string CTabID { get; set; }

        public string SubTabName { get; set; }

        public string StockCode { get; set; }

        public char EntrustBS { get; set; }

        public string ExchangeType { get; set; }

        public string EntrustProp { get; set; }

        public double EntrustPrice { get; set; }

        /// <summary>
        /// Amount is an int while price is a double, so amounts are whole numbers.
        /// </summary>
        public int EntrustAmount { get; set; }

        public string MarketCode { get; set; }
    }
}
