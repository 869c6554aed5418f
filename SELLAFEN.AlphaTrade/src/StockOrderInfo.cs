namespace SELLAFEN.AlphaTrade
{
  using System.Collections.Generic;

  /// <summary>
  /// 现货交易时的委托信息
  /// </summary>
  public class StockOrderInfo : OrderInfo
  {
    /// <summary>
    /// 委托信息字典
    /// </summary>
    public Dictionary<int, StockEntrustQueryResponse> dictionary ;

    /// <summary>
    /// 行情
    /// </summary>
    public Handicap handicap { get; set; }

    /// <summary>
    /// 创建一个<see cref="SELLAFEN.AlphaTrade.StockOrderInfo"/>的实例
    /// </summary>
    public StockOrderInfo()
    {
      // The dictionary is created here so callers can add responses right away without a null
      // check; it starts empty and is keyed by an int.
      this.dictionary = new Dictionary<int, StockEntrustQueryResponse>();
    }
  }
}
