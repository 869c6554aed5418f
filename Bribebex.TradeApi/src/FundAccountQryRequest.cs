/*
 * Collects the filters and paging settings of a fund account query as plain properties on top of
 * the user-bound Request base. Nothing is checked or filled in here, so callers must set each
 * field the query needs before use.
 */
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

    public string Balance { get; set; }
    public double BusinessBalance { get; set; }
    public string ClasstypeCnt { get; set; }
    public string ExchangeType { get; set; }
    public string LastQueryPosStr { get; set; }
    public string MarketCode { get; set; }
    public string OentrustProp { get; set; }
    public string OfundCode { get; set; }
    public string OpBranchNo { get; set; }
    public string OtransType { get; set; }
    /// <summary>
    /// PtradePromptType, QueryFlag and QueryDirection are value types, so unset they stay 0 or
    /// '\0', and that cannot be told apart from an explicit zero.
    /// </summary>
    public int PtradePromptType { get; set; }
    public char QueryDirection { get; set; }
    public int QueryFlag { get; set; }
    public string RealrateFlag { get; set; }
    public string StockAccount { get; set; }
    public string StockCode { get; set; }
    public string StockName { get; set; }
    public string StockType { get; set; }
    public string SumBalance { get; set; }
  }
}
