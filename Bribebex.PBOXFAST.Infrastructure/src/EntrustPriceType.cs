namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 委托价格类型
    /// </summary>
    public enum EntrustPriceType
    {
        /// <summary>
        /// 空
        /// </summary>
        [System.ComponentModel.Description("空")]
        NullPrice,
        /// <summary>
        /// 固定价
        /// </summary>
        [System.ComponentModel.Description("固定价")]
        FixedPrice = 0x1,
        /// <summary>
        /// 最新价
        /// </summary>
        [System.ComponentModel.Description("最新价")]
        LastPrice = 0x2,
        /// <summary>
        /// 买一价
        /// </summary>
        [System.ComponentModel.Description("买一价")]
        BidPrice1 = 0x3,
        /// <summary>
        /// 买二价
        /// </summary>
        [System.ComponentModel.Description("买二价")]
        BidPrice2 = 0x4,
        /// <summary>
        /// 买三价
        /// </summary>
        [System.ComponentModel.Description("买三价")]
        BidPrice3 = 0x5,
        /// <summary>
        /// 买四价
        /// </summary>
        [System.ComponentModel.Description("买四价")]
        BidPrice4 = 0x6,
        /// <summary>
        /// 买五价
        /// </summary>
        [System.ComponentModel.Description("买五价")]
        BidPrice5 = 0x7,
        /// <summary>
        /// 卖一价
        /// </summary>
        [System.ComponentModel.Description("卖一价")]
        AskPrice1 = 0x8,
        /// <summary>
        /// 卖二价
        /// </summary>
        [System.ComponentModel.Description("卖二价")]
        AskPrice2 = 0x9,
        /// <summary>
        /// 卖三价
        /// </summary>
        [System.ComponentModel.Description("卖三价")]
        AskPrice3 = 0xA,
        /// <summary>
        /// 卖四价
        /// </summary>
        [System.ComponentModel.Description("卖四价")]
        AskPrice4 = 0xB,
        /// <summary>
        /// 卖五价
        /// </summary>
        [System.ComponentModel.Description("卖五价")]
        AskPrice5 = 0xC,
        /// <summary>
        /// 涨停价
        /// </summary>
        [System.ComponentModel.Description("涨停价")]
        UpPrice = 0xD,
        /// <summary>
        /// 跌停价
        /// </summary>
        [System.ComponentModel.Description("跌停价")]
        DownPrice = 0xE,
        /// <summary>
        /// 026 监控项比较的价格类型（本版本没有设置它的地方）
        /// </summary>
        BuySellPrice1 = 0xF,
        /// <summary>
        /// 026 监控对话框比较的价格类型（本版本没有设置它们的地方）
        /// </summary>
        对手时价,
        申卖,
        申买
    }
}
