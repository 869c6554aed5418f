using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// The basket defaults of the parameter page: the six that the basket order screen reads (and
    /// reloads on their change message) under the names it reads them; the HK ones under the
    /// setting keys 001 Constant names for them.
    /// </summary>
    internal static partial class SettingKeys
    {
        internal const string Basket_DefaultEntrustPriceType = DefaultEntrustPriceType;
        internal const string Basket_DefaultOverPriceType = LocalConfigKeyConst.OverPriceType;
        internal const string Basket_DefaultOverPriceValue = LocalConfigKeyConst.OverPriceValue;
        internal const string Basket_DefaultEntrustType = LocalConfigKeyConst.EntrustType;
        internal const string Basket_DefaultEntrustBalance = LocalConfigKeyConst.InterestAmount;
        internal const string Basket_DefaultEntrustAmount = LocalConfigKeyConst.BasketAmount;
        internal const string Basket_HKBuyEntrustProp = Constant.BASKET_HKBUY_DEFAULT_ENTRUST_RPOP;
        internal const string Basket_HKBuyPriceLevelInfo = Constant.BASKET_HKBUY_DEFAULT_PRICELEVEL;
        internal const string Basket_HKSellEntrustProp = Constant.BASKET_HKSELL_DEFAULT_ENTRUST_RPOP;
        internal const string Basket_HKSellPriceLevelInfo = Constant.BASKET_HKSELL_DEFAULT_PRICELEVEL;
    }

    // Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    internal static class PageKeys
    {
        internal const string Trans = "PageKeys.Trans";
        internal const string HSGTPriceList = "PageKeys.HSGTPriceList";
        internal const string BidLevelInfos = "PageKeys.BidLevelInfos";
    }

    // Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    internal static class StockKeys
    {
        internal const string AskPrice = "StockKeys.AskPrice";
        internal const string BidPrice = "StockKeys.BidPrice";
        internal const string HKPriceLvl = "StockKeys.HKPriceLvl";
    }
}
