/*
 * Holds an AH fund merge order's parameters for a user as plain settable properties.
 */
namespace Bribebex.TradeApi
{
  public class AHFundMergeRequest : Request
  {
    public AHFundMergeRequest(IUser user) : base(user)
    {
      // Default set here; callers may overwrite it.
      RegisteSureFlag = '1';
    }

    public string ExchangeType { get; set; }
    public string StockCode { get; set; }

    public int EntrustAmount { get; set; }
    public char EntrustBS { get; set; }
    public string EntrustProp { get; set; }
    public char RegisteSureFlag { get; set; }

    public string EntrustNo { get; set; }
  }
}
