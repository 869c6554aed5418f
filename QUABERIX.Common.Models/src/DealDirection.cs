namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 成交方向：主动买、主动卖。
    /// </summary>
    public enum DealDirection
    {
        None = 0,
        Buy = 1,
        Sell = 2
    }
}
