namespace Bribebex.TradeApi
{
    /// <summary>
    /// Margin order reply. Unlike the records above, these are auto-properties, so changing them
    /// raises no change notification to bound views.
    /// </summary>
    public class MarginEntrustResponse : EntrustResponse
    {
        /// <summary>
        /// 合约编号
        /// </summary>
        public string CompactId { get; set; }
        /// <summary>
        /// 合同序号
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 原合同序号
        /// </summary>
        public string OrigOrderId { get; set; }
        /// <summary>
        /// 申报编号
        /// </summary>
        public int ReportNo { get; set; }
        /// <summary>
        /// 交易所席位
        /// </summary>
        public string SeatNo { get; set; }
    }
}
