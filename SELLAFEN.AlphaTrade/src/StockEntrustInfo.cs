/*
 * Holds a stock order record built on the base entrust record, adding a quote snapshot and a query
 * response. Its Clone override returns this subtype.
 */
namespace SELLAFEN.AlphaTrade
{
  using System;

  /// <summary>
  /// 证券委托信息
  /// </summary>
  public class StockEntrustInfo : EntrustInfo, ICloneable
  {
    /// <summary>
    /// 证券委托的响应
    /// </summary>
    public StockEntrustQueryResponse response { get; set; }

    /// <summary>
    /// 委托数据快照
    /// </summary>
    public Handicap handicap { get; set; }

    /// <summary>
    /// clone
    /// </summary>
    /// <returns>返回新实例</returns>
    public override object Clone()
    {
      StockEntrustInfo entrustInfo = new StockEntrustInfo();
      entrustInfo.BatchNo = this.BatchNo;
      entrustInfo.Code = this.Code;
      // The status flags are reset, not copied, so the clone counts as a new order that is not yet
      // redeemed or withdrawn.
      entrustInfo.IsNeedReedem = false;
      entrustInfo.IsReedemed = false;
      entrustInfo.IsWithdrawed = false;
      entrustInfo.Market = this.Market;
      entrustInfo.EntrustTime = this.EntrustTime;
      entrustInfo.Offset = this.Offset;
      entrustInfo.OrderType = this.OrderType;
      entrustInfo.WithdrawSpanTime = this.WithdrawSpanTime;
      // Response, Key, IsOwnerOrder and the withdraw time are not assigned, so the clone keeps
      // their defaults.
      entrustInfo.handicap = this.handicap;
      return entrustInfo;
    }

    #region Constructor
    /// <summary>
    /// 创建一个 <see cref="StockEntrustInfo"/> 对象
    /// </summary>
    public StockEntrustInfo()
    {
    }
    #endregion
  }
}
