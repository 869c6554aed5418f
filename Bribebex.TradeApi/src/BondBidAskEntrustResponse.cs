namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券询价委托应答。
    /// </summary>
    public class BondBidAskEntrustResponse : EntrustResponse
    {
        /// <summary>
        /// 构造方法。
        /// </summary>
        public BondBidAskEntrustResponse()
        {
        }
    }
}
