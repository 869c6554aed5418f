/*
 * Holds an ETF subscription order's parameters for a user; ComponentCode is carried alongside the
 * exchange, code, amount, price and side fields.
 */
namespace Bribebex.TradeApi
{
  public class ETFStockSubcribeRequest : Request
  {
    public ETFStockSubcribeRequest(IUser user) : base(user)
    {
    }

    public string ExchangeType { get; set; }

    public string StockCode { get; set; }

    public int EntrustAmount { get; set; }

    public double EntrustPrice { get; set; }

    public char EntrustBs { get; set; }

    public string EntrustProp { get; set; }
    public string ComponentCode { get; set; }
  }
}
