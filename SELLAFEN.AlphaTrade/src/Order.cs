namespace SELLAFEN.AlphaTrade
{
  /// <summary>
  /// T4期货委托（下单或撤单）
  /// </summary>
  public class Order
  {
    /// <summary>
    /// 证券代码
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// 市场代码
    /// </summary>
    public string Market { get; set; }

    /// <summary>
    /// 交易数量
    /// </summary>
    public int Amount { get; set; }

    #region Constructor
    /// <summary>
    /// 创建一个 <see cref="Order"/> 对象
    /// </summary>
    public Order()
    {
    }
    #endregion
  }
}
