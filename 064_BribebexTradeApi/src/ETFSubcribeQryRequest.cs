namespace Bribebex.TradeApi
{
  /// <summary>
  /// Paged query; PositionStr and RequestNum control paging.
  /// </summary>
  public class ETFSubcribeQryRequest : Request
  {
    public ETFSubcribeQryRequest(IUser user) : base(user)
    {
    }

    public string PositionStr { get; set; }

    public int RequestNum { get; set; }

  }
}
