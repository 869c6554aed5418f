namespace SELLAFEN.AlphaTrade
{
  using System;

  using SELLAFEN.Common;
  /// <summary>
  /// 委托后单的每笔交易记录
  /// </summary>
  public class EntrustInfo : ICloneable
  {
    /// <summary>
    /// 批次号
    /// </summary>
    public int BatchNo { get; set; }

    /// <summary>
    /// 每笔交易类型，一开一平或者只开仓
    /// </summary>
    public ArbitrageTradeCategoriesEnum OrderType { get; set; }

    /// <summary>
    /// 是否回补
    /// </summary>
    public bool IsReedemed { get; set; }

    /// <summary>
    /// 是否需要回补
    /// </summary>
    public bool IsNeedReedem { get; set; }

    /// <summary>
    /// 是否撤单
    /// </summary>
    public bool IsWithdrawed { get; set; }

    /// <summary>
    /// 是否是用户委托
    /// </summary>
    public bool IsOwnerOrder { get; set; }

    /// <summary>
    /// 撤单时间期限
    /// </summary>
    public int WithdrawSpanTime { get; set; }

    /// <summary>
    /// 撤单时间
    /// </summary>
    public DateTime WithdrwaTime { get; set; }

    /// <summary>
    /// 合约代码或股票代码
    /// </summary>
    public string  Code { get; set; }

    /// <summary>
    /// 委托时间
    /// </summary>
    public DateTime EntrustTime { get; set; }

    /// <summary>
    /// 合约或者股票的市场
    /// </summary>
    public string Market { get; set; }

    /// <summary>
    /// 偏移量
    /// </summary>
    public int Offset { get; set; }

    /// <summary>
    /// 具体单号
    /// </summary>
    public string Key { get; set; }
    #region Constructor
    /// <summary>
    /// 创建一个 <see cref="EntrustInfo"/> 对象
    /// </summary>
    public EntrustInfo()
    {
      // New entries start as not refilled, not needing a refill and not cancelled, and default to
      // the OpenSellClosebuy trade category.
      IsReedemed = false;
      this.OrderType =  ArbitrageTradeCategoriesEnum.OpenSellClosebuy;
      IsNeedReedem = false;
      IsWithdrawed = false;
    }
    #endregion

    /// <summary>
    /// clone
    /// </summary>
    /// <returns>返回新实例</returns>
    public virtual object Clone()
    {
      // The copy keeps batch, code, market, timing, offset and category but resets all three flags
      // to false, so it starts as a fresh, untouched order. Key, WithdrwaTime and IsOwnerOrder are
      // not copied and stay at their defaults.
      var tradeInfo = new EntrustInfo();
      tradeInfo.BatchNo = this.BatchNo;
      tradeInfo.Code = this.Code;
      tradeInfo.IsNeedReedem = false;
      tradeInfo.IsReedemed = false;
      tradeInfo.IsWithdrawed = false;
      tradeInfo.Market = this.Market;
      tradeInfo.EntrustTime = this.EntrustTime;
      tradeInfo.Offset = this.Offset;
      tradeInfo.OrderType = this.OrderType;
      tradeInfo.WithdrawSpanTime = this.WithdrawSpanTime;
      return tradeInfo;
    }
  }
}
