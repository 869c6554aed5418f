// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
namespace Bribebex.PTrade.Stock.Basket
{
    internal static class SettingKeys
    {
        internal const string Basket_DefaultEntrustPriceType = "SettingKeys.Basket_DefaultEntrustPriceType";
        internal const string Basket_DefaultOverPriceType = "SettingKeys.Basket_DefaultOverPriceType";
        internal const string Basket_DefaultOverPriceValue = "SettingKeys.Basket_DefaultOverPriceValue";
        internal const string Basket_DefaultEntrustType = "SettingKeys.Basket_DefaultEntrustType";
        internal const string Basket_DefaultEntrustBalance = "SettingKeys.Basket_DefaultEntrustBalance";
        internal const string Basket_DefaultEntrustAmount = "SettingKeys.Basket_DefaultEntrustAmount";
        internal const string Basket_HKBuyEntrustProp = "SettingKeys.Basket_HKBuyEntrustProp";
        internal const string Basket_HKBuyPriceLevelInfo = "SettingKeys.Basket_HKBuyPriceLevelInfo";
        internal const string Basket_HKSellEntrustProp = "SettingKeys.Basket_HKSellEntrustProp";
        internal const string Basket_HKSellPriceLevelInfo = "SettingKeys.Basket_HKSellPriceLevelInfo";
    }

    internal static class PageKeys
    {
        internal const string Trans = "PageKeys.Trans";
        internal const string HSGTPriceList = "PageKeys.HSGTPriceList";
        internal const string BidLevelInfos = "PageKeys.BidLevelInfos";
    }

    internal static class StockKeys
    {
        internal const string AskPrice = "StockKeys.AskPrice";
        internal const string BidPrice = "StockKeys.BidPrice";
        internal const string HKPriceLvl = "StockKeys.HKPriceLvl";
    }
}
