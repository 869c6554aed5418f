/*
 * Gathers the settings of a paged query into settable properties. Only the user is needed at
 * construction; every other field keeps its type default until the caller sets it.
 */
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

    public string DirectionFlag { get; set; }
    public int EndDate { get; set; }
    public string ExchangeType { get; set; }
    public string MoneyType { get; set; }
    public string ReserveNo { get; set; }
    /// <summary>
    /// As chars, SortDirection and Status hold '\0', not null, when left unset.
    /// </summary>
    public char SortDirection { get; set; }
    public int StartDate { get; set; }
    public char Status { get; set; }
    public string StockCode { get; set; }
    public string StockHolder { get; set; }
  }
}
