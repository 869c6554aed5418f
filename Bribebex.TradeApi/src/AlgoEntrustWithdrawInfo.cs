namespace Bribebex.TradeApi
{
    /// <summary>
    /// 通知算法撤单信息
    /// </summary>
    public class AlgoEntrustWithdrawInfo
    {
        /// <summary>
        /// 算法任务ID
        /// </summary>
        public string SchemeId { get; set; }
        /// <summary>
        /// 算法中子单流水号
        /// </summary>
        public string SchemeInsSerialNo { get; set; }
        /// <summary>
        /// 算法中子单的委托流水号
        /// </summary>
        public string AlgoOrdid { get; set; }
        /// <summary>
        /// 算法中子单算法中源的委托流水号
        /// </summary>
        public string OriginAlgoOrdid { get; set; }
    }
}
