namespace Bribebex.TradeApi
{
  /// <summary>
  /// Paged fund account query, paging via PositionStr and RequestNum.
  /// </summary>
  public class FundAccountQryRequest : Request
  {
    public FundAccountQryRequest(IUser user) : base(user)
    {
    }

    public string PositionStr { get; set; }

    public int RequestNum { get; set; }

  }
}
