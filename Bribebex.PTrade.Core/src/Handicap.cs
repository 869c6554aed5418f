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
        /// None 的别名（033 融资融券持仓清仓以此表示不取盘口价）
        /// </summary>
        NO_HANDICAP = None,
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
        PreClose = 24,
        /// <summary>
        /// 018 快速委托按档取价的名字：最新价、涨停价、跌停价同上；第一至第五档按买卖方向取买价或卖价（本版本没有设置它们的地方）
        /// </summary>
        New = LastPrice,
        UpperLimit = UpPrice,
        LimitDown = DownPrice,
        Pan1 = 45,
        Pan2 = 46,
        Pan3 = 47,
        Pan4 = 48,
        Pan5 = 49,
        /// <summary>
        /// BidPrice1 的别名
        /// </summary>
        [Description("买一价")]
        Buy1 = BidPrice1,
        /// <summary>
        /// BidPrice2 的别名
        /// </summary>
        [Description("买二价")]
        Buy2 = BidPrice2,
        /// <summary>
        /// BidPrice3 的别名
        /// </summary>
        [Description("买三价")]
        Buy3 = BidPrice3,
        /// <summary>
        /// BidPrice4 的别名
        /// </summary>
        [Description("买四价")]
        Buy4 = BidPrice4,
        /// <summary>
        /// BidPrice5 的别名
        /// </summary>
        [Description("买五价")]
        Buy5 = BidPrice5,
        /// <summary>
        /// BidPrice6 的别名
        /// </summary>
        [Description("买六价")]
        Buy6 = BidPrice6,
        /// <summary>
        /// BidPrice7 的别名
        /// </summary>
        [Description("买七价")]
        Buy7 = BidPrice7,
        /// <summary>
        /// BidPrice8 的别名
        /// </summary>
        [Description("买八价")]
        Buy8 = BidPrice8,
        /// <summary>
        /// BidPrice9 的别名
        /// </summary>
        [Description("买九价")]
        Buy9 = BidPrice9,
        /// <summary>
        /// BidPrice10 的别名
        /// </summary>
        [Description("买十价")]
        Buy10 = BidPrice10,
        /// <summary>
        /// OfferPrice1 的别名
        /// </summary>
        [Description("卖一价")]
        Sell1 = OfferPrice1,
        /// <summary>
        /// OfferPrice2 的别名
        /// </summary>
        [Description("卖二价")]
        Sell2 = OfferPrice2,
        /// <summary>
        /// OfferPrice3 的别名
        /// </summary>
        [Description("卖三价")]
        Sell3 = OfferPrice3,
        /// <summary>
        /// OfferPrice4 的别名
        /// </summary>
        [Description("卖四价")]
        Sell4 = OfferPrice4,
        /// <summary>
        /// OfferPrice5 的别名
        /// </summary>
        [Description("卖五价")]
        Sell5 = OfferPrice5,
        /// <summary>
        /// OfferPrice6 的别名
        /// </summary>
        [Description("卖六价")]
        Sell6 = OfferPrice6,
        /// <summary>
        /// OfferPrice7 的别名
        /// </summary>
        [Description("卖七价")]
        Sell7 = OfferPrice7,
        /// <summary>
        /// OfferPrice8 的别名
        /// </summary>
        [Description("卖八价")]
        Sell8 = OfferPrice8,
        /// <summary>
        /// OfferPrice9 的别名
        /// </summary>
        [Description("卖九价")]
        Sell9 = OfferPrice9,
        /// <summary>
        /// OfferPrice10 的别名
        /// </summary>
        [Description("卖十价")]
        Sell10 = OfferPrice10,
        /// <summary>
        /// 对手价
        /// </summary>
        [Description("对手价")]
        BidAskPrice = 25,
        /// <summary>
        /// 批量卖出的另一种报价（074 QueryStockPositionViewModel 只比较此项）
        /// </summary>
        ABidPrice1 = 26,
        /// <summary>
        /// 018 快速委托设置的两种价格选项（只列出和保存，不参与定价）
        /// </summary>
        SELLPRICE1UP = 27,
        SELLPRICE1DOWN = 28,
        /// <summary>
        /// 026 监控项按此档取价（本版本没有设置它的地方）
        /// </summary>
        Price1 = 29,
        /// <summary>
        /// 025 RSI 持仓界面比较的价格选项（本版本没有设置它的地方）
        /// </summary>
        AheadFive = 30,
        // The price choices 017's fast-order shortcut page lists and saves (no quote code prices them).
        Self = 39,
        Af1 = 40,
        Af2 = 41,
        Af3 = 42,
        Af4 = 43,
        Af5 = 44,
        // The volume choices and two price choices of 018's time-momentum sell settings (no quote code prices them).
        BuyVolume = 31,
        SellVolume = 32,
        BuyVolume2 = 33,
        BuyVolume3 = 34,
        BuyVolume4 = 35,
        BuyVolume5 = 36,
        FivePaiYiJiaBuyPrice = 37,
        // The fixed-price choices of 018's fast-trade panel that it prices from the snapshot itself (no setting page lists them).
        OpenPrice = 45,
        HighestPrice = 46,
        MinimumPrice = 47,
        PledgeMortgageRate = 48,
        FiveShouJiaSellPrice = 38
    }
}
