/*
 * Price choices for basket orders, each with a Chinese label in its Description attribute. No
 * member sets a value, so each number follows from position: SellOnePrice is 0, LastPrice 5,
 * BuyFivePrice 10, RivalPrice 12 and CustomizePrice 16.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 篮子下单时委托价格类型
    /// </summary>
    [System.Serializable]
    public enum BasketEntrustPriceEnum
    {
        /// <summary>
        /// Inserting or reordering a member shifts the number of every member after it, so any
        /// stored value would then read back as another price.
        /// </summary>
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
        //↓↓↓  这两个值计算委托价格需要特殊处理，不可直接设置
        [System.ComponentModel.Description("挂单价")]
        WaitPrice,
        /// <summary>
        /// RivalPrice is 12 and comes right before UpPrice (13).
        /// </summary>
        [System.ComponentModel.Description("对手价")]
        RivalPrice,
        //↑↑↑
        [System.ComponentModel.Description("涨停价")]
        UpPrice,
        [System.ComponentModel.Description("跌停价")]
        DownPrice,
        [System.ComponentModel.Description("昨收价")]
        PreClose,
        /// <summary>
        /// CustomizePrice is the last member, at value 16; the default value of this enum is
        /// SellOnePrice.
        /// </summary>
        [System.ComponentModel.Description("自定义")]
        CustomizePrice
    }   
}
