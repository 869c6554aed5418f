/*
 * Plain record of one entrust's stock, exchange, EntrustBS flag, amount and number, with no change
 * notification.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public class DayTradeEntrustingFrozenInfo {
        public string StockCode { get; set; }
        public string ExchangeType { get; set; }
        public char EntrustBS { get; set; }
        public int EntrustAmount { get; set; }
        public string EntrustNo { get; set; }
    }
}
