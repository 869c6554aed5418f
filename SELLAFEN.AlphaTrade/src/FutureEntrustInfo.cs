/*
 * Holds a futures order record built on the base entrust record, adding a market snapshot and a
 * query response. Its Clone override returns this subtype.
 */
namespace SELLAFEN.AlphaTrade
{
  using System;

  /// <summary>
  /// 期货委托信息
  /// </summary>
  public class FutureEntrustInfo : EntrustInfo, ICloneable
  {
    /// <summary>
    /// 国内期货行情快照
    /// </summary>
    public FutureHandicap futurehandicap { get; set; }
   

    /// <summary>
    /// 委托成功时的响应
    /// </summary>
    public FutureEntrustQueryResponse response { get; set; }

    /// <summary>
    /// clone
    /// </summary>
    /// <returns>返回新实例</returns>
    public override object Clone()
    {
      FutureEntrustInfo entrustInfo = new FutureEntrustInfo();

      entrustInfo.BatchNo = this.BatchNo;
      entrustInfo.EntrustTime = this.EntrustTime;
      entrustInfo.Code = this.Code;
      // The three status flags are reset rather than copied, so the clone starts as an order not
      // yet redeemed or withdrawn.
      entrustInfo.IsNeedReedem = false;
      entrustInfo.IsReedemed = false;
      entrustInfo.IsWithdrawed = false;
      entrustInfo.Market = this.Market;
      entrustInfo.Offset = this.Offset;
      entrustInfo.OrderType = this.OrderType;
      entrustInfo.WithdrawSpanTime = this.WithdrawSpanTime;
      // Response, Key and the withdraw time are left at their defaults. IsOwnerOrder is copied
      // here, whereas the base Clone leaves it false.
      entrustInfo.futurehandicap = this.futurehandicap;
      entrustInfo.IsOwnerOrder = this.IsOwnerOrder;
      return entrustInfo;
    }
    #region Constructor
    /// <summary>
    /// 创建一个 <see cref="FutureEntrustInfo"/> 对象
    /// </summary>
    public FutureEntrustInfo()
    {
    }
    #endregion
  }
}
