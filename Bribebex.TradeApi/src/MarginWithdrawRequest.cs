/*
 * Carries the fields of a cancellation request; nothing besides the user is set at construction.
 */
namespace Bribebex.TradeApi
{
  /// <summary>
  /// Cancels the margin order identified by EntrustNo.
  /// </summary>
  public class MarginWithdrawRequest : Request
  {
    public MarginWithdrawRequest(IUser user) : base(user)
    {
    }

    public string EntrustNo { get; set; }
    /// <summary>
    /// EntrustBS and EntrustType are chars and stay '\0' when not set.
    /// </summary>
    public char EntrustBS { get; set; }

    public char EntrustType { get; set; }

    public string ExchangeType { get; set; }
    public string EntrustProp { get; set; }

    public string QuoteNo { get; set; }
    public string StockCode { get; set; }
  }
}
