using System.ComponentModel;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 盘口类型
    /// </summary>
    public enum Handicap
    {
        /// <summary>
        /// 不取盘口价（价格留空）
        /// </summary>
        None = -1,
        /// <summary>
        /// 指定价
        /// </summary>
        [Description("指定价")]
        FixedPrice = 0,
        /// <summary>
        /// 最新价
        /// </summary>
        [Description("最新价")]
        LastPrice = 1,
        /// <summary>
        /// 卖十价
        /// </summary>
        [Description("卖十价")]
        OfferPrice10 = 2,
        /// <summary>
        /// 卖九价
        /// </summary>
        [Description("卖九价")]
        OfferPrice9 = 3,
        /// <summary>
        /// 卖八价
        /// </summary>
        [Description("卖八价")]
        OfferPrice8 = 4,
        /// <summary>
        /// 卖七价
        /// </summary>
        [Description("卖七价")]
        OfferPrice7 = 5,
        /// <summary>
        /// 卖六价
        /// </summary>
        [Description("卖六价")]
        OfferPrice6 = 6,
        /// <summary>
        /// 卖五价
        /// </summary>
        [Description("卖五价")]
        OfferPrice5 = 7,
        /// <summary>
        /// 卖四价
        /// </summary>
        [Description("卖四价")]
        OfferPrice4 = 8,
        /// <summary>
        /// 卖三价
        /// </summary>
        [Description("卖三价")]
        OfferPrice3 = 9,
        /// <summary>
        /// 卖二价
        /// </summary>
        [Description("卖二价")]
        OfferPrice2 = 10,
        /// <summary>
        /// 卖一价
        /// </summary>
        [Description("卖一价")]
        OfferPrice1 = 11,
        /// <summary>
        /// 买一价
        /// </summary>
        [Description("买一价")]
        BidPrice1 = 12,
        /// <summary>
        /// 买二价
        /// </summary>
        [Description("买二价")]
        BidPrice2 = 13,
        /// <summary>
        /// 买三价
        /// </summary>
        [Description("买三价")]
        BidPrice3 = 14,
        /// <summary>
        /// 买四价
        /// </summary>
        [Description("买四价")]
        BidPrice4 = 15,
        /// <summary>
        /// 买五价
        /// </summary>
        [Description("买五价")]
        BidPrice5 = 16,
        /// <summary>
        /// 买六价
        /// </summary>
        [Description("买六价")]
        BidPrice6 = 17,
        /// <summary>
        /// 买七价
        /// </summary>
        [Description("买七价")]
        BidPrice7 = 18,
        /// <summary>
        /// 买八价
        /// </summary>
        [Description("买八价")]
        BidPrice8 = 19,
        /// <summary>
        /// 买九价
        /// </summary>
        [Description("买九价")]
        BidPrice9 = 20,
        /// <summary>
        /// 买十价
        /// </summary>
        [Description("买十价")]
        BidPrice10 = 21,
        /// <summary>
        /// 涨停价
        /// </summary>      
        [Description("涨停价")]
        UpPrice = 22,
        /// <summary>
        /// 跌停价
        /// </summary>     
        [Description("跌停价")]
        DownPrice = 23,
        /// <summary>
        /// 前收价
        /// </summary>     
        [Description("昨收价")]
        PreClose = 24
    }
}
