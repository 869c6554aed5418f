namespace SELLAFEN.AlphaTrade
{
  using System.Collections.Generic;

  /// <summary>
  /// 期货交易时的委托信息
  /// </summary>
  public class FutureOrderInfo : OrderInfo
  {
    /// <summary>
    /// 委托信息字典
    /// </summary>
    public Dictionary<string, FutureEntrustQueryResponse> dictionary;
    /// <summary>
    /// 国内期货行情快照
    /// </summary>
    public FutureHandicap handicap { get; set; }

    /// <summary>
    /// 委托买卖标记
    /// </summary>
    public EntrustBS EntrustBS { get; set; }

    /// <summary>
    /// 国内期货多空方向
    /// </summary>
    public FuturesDirection FutureDirection { get; set; }

    #region Constructor
    /// <summary>
    /// 创建一个 <see cref="SELLAFEN.AlphaTrade.FutureOrderInfo"/> 对象
    /// </summary>
    public FutureOrderInfo()
    {
      // The dictionary is created up front so callers never see it as null; it starts empty and
      // uses string keys, so two responses with the same key would clash.
      this.dictionary = new Dictionary<string, FutureEntrustQueryResponse>();
    }
    #endregion
  }
}
