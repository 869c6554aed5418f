using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 日内回转 额度分配成交数据
    /// </summary>
    public class DayTradeQuotaDistributionTradeData
    {
        /// <summary>
        /// 行情对象
        /// </summary>
        public QuoteCode QuoteCode { get; set; }
        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS { get; set; }
    }
}
