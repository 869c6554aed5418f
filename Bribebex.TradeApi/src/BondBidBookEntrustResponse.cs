namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券意向申报委托应答。
    /// </summary>
    public class BondBidBookEntrustResponse : EntrustResponse
    {
        /// <summary>
        /// 构造方法。
        /// </summary>
        public BondBidBookEntrustResponse()
        {
        }
    }
}
