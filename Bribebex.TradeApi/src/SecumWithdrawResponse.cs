namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券提取
    /// </summary>
    public class SecumWithdrawResponse : Response
    {
        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 委托号
        /// </summary>
        public int SerialNo { get; set; }
        /// <summary>
        /// 信用合同编号
        /// </summary>
        public string AllotnoOut { get; set; }
    }
}
