/*
 * Order price choices labelled through Description, numbered by position: NullPrice 0, bid levels
 * 1 to 5, ask levels 6 to 10, LastPrice 11, UpPrice 12 and DownPrice 13.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    public enum EntrustPriceEnum
    {
        /// <summary>
        /// 空
        /// </summary>
        [System.ComponentModel.Description("空")]
        NullPrice,

        /// <summary>
        /// BuyOnePrice is 1 here, but in ETFTradePriceEnum 7 and in BasketEntrustPriceEnum 6, so an
        /// integer cast between these enums picks the wrong price.
        /// </summary>
        [System.ComponentModel.Description("买一价")]
        BuyOnePrice,
        [System.ComponentModel.Description("买二价")]
        BuyTwoPrice,
        [System.ComponentModel.Description("买三价")]
        BuyThreePrice,
        [System.ComponentModel.Description("买四价")]
        BuyFourPrice,
        [System.ComponentModel.Description("买五价")]
        BuyFivePrice,

        [System.ComponentModel.Description("卖一价")]
        SellOnePrice,
        [System.ComponentModel.Description("卖二价")]
        SellTwoPrice,
        [System.ComponentModel.Description("卖三价")]
        SellThreePrice,
        [System.ComponentModel.Description("卖四价")]
        SellFourPrice,
        [System.ComponentModel.Description("卖五价")]
        SellFivePrice,
        /// <summary>
        /// 最新价
        /// </summary>
        [System.ComponentModel.Description("最新价")]
        LastPrice,

        /// <summary>
        /// UpPrice and DownPrice come last, at 12 and 13.
        /// </summary>
        [System.ComponentModel.Description("涨停价")]
        UpPrice,

        [System.ComponentModel.Description("跌停价")]
        DownPrice
    }
}
