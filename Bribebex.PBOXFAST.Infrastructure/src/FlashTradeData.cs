using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Quick-order data: the quote, direction and price to submit.
    /// </summary>
    public class FlashTradeData
    {
        /// <summary>
        /// 行情代码
        /// </summary>
        public QuoteCode Quote { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBs { get; set; }

        /// <summary>
        /// 报单价格
        /// </summary>
        public double EntrustPrice { get; set; }
    }
}
