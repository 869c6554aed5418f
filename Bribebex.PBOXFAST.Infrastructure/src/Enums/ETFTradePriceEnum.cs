/*
 * Price choices for ETF trading, each labelled through Description. Values run from FreePrice at 0
 * through the ask levels (SellFivePrice 1 to SellOnePrice 5), LastPrice 6, the bid levels
 * (BuyOnePrice 7 to BuyFivePrice 11), then UpPrice 12 and DownPrice 13.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    public enum ETFTradePriceEnum
    {
        /// <summary>
        /// FreePrice is 0 and so the default. Names shared with BasketEntrustPriceEnum hold other
        /// numbers here, so convert between the two by name.
        /// </summary>
        [System.ComponentModel.Description("自由盘口")]
        FreePrice,
        [System.ComponentModel.Description("卖五价")]
        SellFivePrice,
        [System.ComponentModel.Description("卖四价")]
        SellFourPrice,
        [System.ComponentModel.Description("卖三价")]
        SellThreePrice,
        [System.ComponentModel.Description("卖二价")]
        SellTwoPrice,
        [System.ComponentModel.Description("卖一价")]
        SellOnePrice,
        [System.ComponentModel.Description("最新价")]
        LastPrice,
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
        [System.ComponentModel.Description("涨停价")]
        UpPrice,
        [System.ComponentModel.Description("跌停价")]
        DownPrice

    }
}
