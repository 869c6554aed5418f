namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券应价委托应答。
    /// </summary>
    public class BondBidAnsEntrustResponse : EntrustQryResponse
    {
        /// <summary>
        /// 构造方法。
        /// </summary>
        public BondBidAnsEntrustResponse()
        {
        }
    }
}
