/*
 * Holds an ETF redemption order's parameters for a user as plain settable properties. The
 * constructor sets no defaults, so each field keeps its type's default until it is assigned.
 */
namespace Bribebex.TradeApi
{
  public class ETFRedeemRequest : Request
  {
    public ETFRedeemRequest(IUser user) : base(user)
    {
    }

    public string StockCode { get; set; }

    public string ExchangeType { get; set; }

    public int EntrustAmount { get; set; }

    public double EntrustPrice { get; set; }

    public char EntrustBs { get; set; }

    public string EntrustProp { get; set; }

    /// <summary>
    /// Like the other char fields, this stays '\0' unless set.
    /// </summary>
    public char ETFCodeType { get; set; }
    public char ChannelType { get; set; }

    public string QuoteNo { get; set; }

    public string RiskSignNo { get; set; }

    public int BatchNo { get; set; }
    public int CreationMethod { get; set; }
    public string MissMethod { get; set; }
    public string OverType { get; set; }
    public string SeatNo { get; set; }
    public int Share { get; set; }
  }
}
