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
        /// <summary>
        /// 点选盘口价格
        /// </summary>
        SelectPrice,
        /// <summary>
        /// 点选盘口数量
        /// </summary>
        SelectVol,
        /// <summary>
        /// 点选卖盘
        /// </summary>
        Ask,
        /// <summary>
        /// 点选买盘
        /// </summary>
        Bid,
        /// <summary>
        /// 订阅代码行情
        /// </summary>
        Subscribe,
        /// <summary>
        /// 代码来源变化
        /// </summary>
        ResourceChanged,
        /// <summary>
        /// 收到代码行情
        /// </summary>
        ReceiveLevel,
    }
}
