namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券事项下单
    /// </summary>
    public class SecumEntrustResponse : Response, ISecumEntrustResponse
    {
        /// <summary>
        /// 委托日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public int SerialNo { get; set; }

        /// <summary>
        /// 申报号
        /// </summary>
        public string AllotNo { get; set; }
    }
}
