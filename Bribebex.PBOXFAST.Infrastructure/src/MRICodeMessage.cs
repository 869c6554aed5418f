using QUABERIX.Common.Models;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// MRI代码更新触发消息
    /// </summary>
    public class MRICodeMessage : MessageBase
    {
        /// <summary>
        /// 最新的证券代码
        /// </summary>
        public QuoteCode QuoteCode { get; set; }
        /// <summary>
        /// 触发事件类型
        /// </summary>
        public EventType EventType { get; set; }
        /// <summary>
        /// 菜单类型
        /// </summary>
        public MarketMenuType MarketMenuType { get; set; }
        /// <summary>
        /// 是否指定图表
        /// </summary>
        public bool IsSpecifyChart { get; set; }
    }
}
