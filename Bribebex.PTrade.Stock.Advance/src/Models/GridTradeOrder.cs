/*
 * Mutable data holder for one grid trading order, carrying the stock and exchange, buy/sell flag,
 * quantity, price, order type and the order number; every property has a public setter and no
 * validation.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class GridTradeOrder
    {

        public string TradeId { get; set; }
        public int GridIndex { get; set; }
        public string StockCode { get; set; }
        public string ExchangeType { get; set; }
        public char EntrustBS { get; set; }           // 买卖标志
        public int EntrustAmount { get; set; } // 委托数量
        public double EntrustPrice { get; set; } // 委托价格
        public char EntrustType { get; set; }         // 委托类型

        public string EntrustNo { get; set; }         // 委托编号
    }
}
