using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Which order field raised a change event.
    /// </summary>
    public enum StockMarketEventType
    {
        /// <summary>
        /// Code事件
        /// </summary>
        [Description("代码")]
        Code,

        /// <summary>
        /// Amount事件
        /// </summary>
        [Description("数量")]
        Amount,

        /// <summary>
        /// Price事件
        /// </summary>
        [Description("价格")]
        Price,
    }
}
