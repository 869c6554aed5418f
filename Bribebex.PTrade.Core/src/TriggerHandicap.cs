using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Quote level used as the trigger reference. Values start at 1, so 0 matches no member. Ask
    /// levels run from 5 down to 1, then bid levels from 1 to 5, then the limit-up and limit-down
    /// prices.
    /// </summary>
    public enum TriggerHandicap
    {
        /// <summary>
        /// 最新价
        /// </summary>
        [Description("最新价")]
        LastPrice = 1,

        /// <summary>
        /// 卖五价
        /// </summary>
        [Description("卖五价")]
        OfferPrice5 = 2,

        /// <summary>
        /// 卖四价
        /// </summary>
        [Description("卖四价")]
        OfferPrice4 = 3,

        /// <summary>
        /// 卖三价
        /// </summary>
        [Description("卖三价")]
        OfferPrice3 = 4,

        /// <summary>
        /// 卖二价
        /// </summary>
        [Description("卖二价")]
        OfferPrice2 = 5,

        /// <summary>
        /// 卖一价
        /// </summary>
        [Description("卖一价")]
        OfferPrice1 = 6,

        /// <summary>
        /// 买一价
        /// </summary>
        [Description("买一价")]
        BidPrice1 = 7,

        /// <summary>
        /// 买二价
        /// </summary>
        [Description("买二价")]
        BidPrice2 = 8,

        /// <summary>
        /// 买三价
        /// </summary>
        [Description("买三价")]
        BidPrice3 = 9,

        /// <summary>
        /// 买四价
        /// </summary>
        [Description("买四价")]
        BidPrice4 = 10,

        /// <summary>
        /// 买五价
        /// </summary>
        [Description("买五价")]
        BidPrice5 = 11,

        /// <summary>
        /// 涨停价
        /// </summary>
        [Description("涨停价")]
        UpPrice = 12,

        /// <summary>
        /// 跌停价
        /// </summary>
        [Description("跌停价")]
        DownPrice = 13
    }
}
