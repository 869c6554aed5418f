using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Carries one margin contract together with its matching position, plus contract id, date and
    /// total debt copied out as separate fields.
    /// </summary>
    public class MarginQuoteMessage : MessageBase
    {
        /// <summary>
        /// 合约信息
        /// </summary>
        public MarginCompactQryResponse CompactInfo { get; set; }
        /// <summary>
        /// 证券持仓
        /// </summary>
        public PositionQryResponse PositionInfo { get; set; }
        /// <summary>
        /// 合约字符串
        /// </summary>
        public string CompactStr { get; set; }
        /// <summary>
        /// 合约号
        /// </summary>
        public string CompactId { get; set; }
        /// <summary>
        /// 合约日期
        /// </summary>
        public int CompactDate { get; set; }
        /// <summary>
        /// 负债总额
        /// </summary>
        public double TotalDebit { get; set; }
    }
}
