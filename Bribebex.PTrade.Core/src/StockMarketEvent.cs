using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Carries a market event. The nullable side, amount and price stay null when the event does
    /// not supply them.
    /// </summary>
    public class StockMarketMessage : MessageBase
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public StockMarketEventType EventType { get; set; }

        /// <summary>
        /// 市场类型
        /// </summary>
        public StockMarktType StockMarktType { get; set; }

        /// <summary>
        /// 证券代码
        /// </summary>
        public QuoteCode QuoteCode { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char? EntrustBS { get; set; }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int? Amount { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double? Price { get; set; }
    }

    /// <summary>
    /// Sent when a holding is double-clicked. EntrustBS and EntrustOC are nullable, so either may
    /// be absent.
    /// </summary>
    public class PositionDoubleClickMessage : MessageBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public QuoteCode QuoteCode { get; set; }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public char? EntrustBS { get; set; }

        public char? EntrustOC { get; set; }

        public string StockAccount { get; set; }
    }

}
