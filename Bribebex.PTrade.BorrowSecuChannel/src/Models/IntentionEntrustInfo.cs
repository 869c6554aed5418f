namespace Bribebex.PTrade.BorrowSecuChannel.Models
{
    /// <summary>
    /// 意向委托信息类
    /// </summary>
    public class IntentionEntrustInfo
    {
        /// <summary>
        /// 标的券代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 市场
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 借入天数
        /// </summary>
        public int EntrustTerm { get; set; }
        /// <summary>
        /// 借入费用
        /// </summary>
        public double EntrustRate { get; set; }
        /// <summary>
        /// 借入数量
        /// </summary>
        public int EntrustAmount { get; set; }
    }
}
