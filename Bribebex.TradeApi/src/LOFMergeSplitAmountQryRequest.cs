/*
 * Holds the query parameters for LOF merge or split amounts: exchange, code, side and stock
 * account.
 */
namespace Bribebex.TradeApi
{
  public class LOFMergeSplitAmountQryRequest : Request
  {
    public LOFMergeSplitAmountQryRequest(IUser user) : base(user)
    {
    }

    public string ExchangeType { get; set; }

    public string StockCode { get; set; }

    public char EntrustBS { get; set; }
    public string StockAccount { get; set; }
  }
}
