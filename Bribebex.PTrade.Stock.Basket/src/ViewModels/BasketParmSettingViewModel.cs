/*
 * Settings page plugin for basket trading defaults and for the Hong Kong buy and sell price
 * choices. OnOpened builds the buy and sell price-type lists from the system configuration, builds
 * a price-level list for each side from the chosen price type, then reads the stored selections;
 * SaveConfig writes every selection back under its own SettingService key. The lists are filled
 * before loadConfig runs, and setting a side's price type hands SetValue a callback that rebuilds
 * that side's level list. Global.SystemConfig is only read; SettingService is the one store for
 * values that persist.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Windows;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// MEF exports this under the contract name "BasketParmSettingViewModel" as an IConfigPlugin,
    /// and NonShared makes each import get a fresh instance.
    /// </summary>
    [Export("BasketParmSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BasketParmSettingViewModel : ConfigPlugin
    {
        public string DefaultEntrustPriceType
        {
            get { return GetValue(() => DefaultEntrustPriceType); }
            set { SetValue(() => DefaultEntrustPriceType, value); }
        }
        public string DefaultOverPriceType
        {
            get { return GetValue(() => DefaultOverPriceType); }
            set { SetValue(() => DefaultOverPriceType, value); }
        }
        public decimal? DefaultOverPriceValue
        {
            get { return GetValue(() => DefaultOverPriceValue); }
            set { SetValue(() => DefaultOverPriceValue, value); }
        }
        public string DefaultEntrustType
        {
            get { return GetValue(() => DefaultEntrustType); }
            set { SetValue(() => DefaultEntrustType, value); }
        }

        public double DefaultEntrustBalance
        {
            get { return GetValue(() => DefaultEntrustBalance); }
            set { SetValue(() => DefaultEntrustBalance, value); }
        }
        public double DefaultEntrustAmount
        {
            get { return GetValue(() => DefaultEntrustAmount); }
            set { SetValue(() => DefaultEntrustAmount, value); }
        }

        #region HK

        public ObservableCollection<ConfigItem> HKBuyEntrustProps
        {
            get { return GetValue(() => HKBuyEntrustProps); }
            set { SetValue(() => HKBuyEntrustProps, value); }
        }
        public string HKBuyEntrustProp
        {
            get { return GetValue(() => HKBuyEntrustProp); }
            // The callback rebuilds HKBuyPriceLevelInfos, because the allowed levels depend on
            // whether the buy price type is BidPrice.
            set { SetValue(() => HKBuyEntrustProp, value, () => { getPriceLevelProp('1'); }); }
        }
        public ObservableCollection<ConfigItem> HKBuyPriceLevelInfos
        {
            get { return GetValue(() => HKBuyPriceLevelInfos); }
            set { SetValue(() => HKBuyPriceLevelInfos, value); }
        }
        public string HKBuyPriceLevelInfo
        {
            get { return GetValue(() => HKBuyPriceLevelInfo); }
            set { SetValue(() => HKBuyPriceLevelInfo, value); }
        }
        public ObservableCollection<ConfigItem> HKSellEntrustProps
        {
            get { return GetValue(() => HKSellEntrustProps); }
            set { SetValue(() => HKSellEntrustProps, value); }
        }
        public string HKSellEntrustProp
        {
            get { return GetValue(() => HKSellEntrustProp); }
            // Same as the buy side, but rebuilds HKSellPriceLevelInfos through action '2'.
            set { SetValue(() => HKSellEntrustProp, value, () => { getPriceLevelProp('2'); }); }
        }
        public ObservableCollection<ConfigItem> HKSellPriceLevelInfos
        {
            get { return GetValue(() => HKSellPriceLevelInfos); }
            set { SetValue(() => HKSellPriceLevelInfos, value); }
        }
        public string HKSellPriceLevelInfo
        {
            get { return GetValue(() => HKSellPriceLevelInfo); }
            set { SetValue(() => HKSellPriceLevelInfo, value); }
        }
        #endregion
        /// <summary>
        /// The order matters here: loadPriceList and both getPriceLevelProp calls fill the option
        /// lists before loadConfig assigns the stored selections.
        /// </summary>
        public override void OnOpened()
        {
            loadPriceList();
            getPriceLevelProp('1');
            getPriceLevelProp('2');
            loadConfig();
        }
        public override void SaveConfig()
        {
            save();
        }
        /// <summary>
        /// 获取并加载行情数据项
        /// </summary>
        private void loadPriceList()
        {
            // Enumerable.First throws InvalidOperationException if either key is missing from the
            // HSGTPriceList items, so that configuration must hold both keys.
            var findkeys = new string[] { StockKeys.AskPrice, StockKeys.BidPrice };
            var askprice = Global.SystemConfig[PageKeys.Trans][PageKeys.HSGTPriceList].Items;
            List<ConfigItem> pris = new List<ConfigItem>();
            foreach (string item in findkeys)
            {
                var t = askprice.First(e => e.Key == item);
                pris.Add(t);
            }

            // The buy side offers only AskPrice, while the sell side offers AskPrice then
            // BidPrice, in the order of findkeys.
            HKBuyEntrustProps = new ObservableCollection<ConfigItem>(pris.Where(p => p.Key == StockKeys.AskPrice));
            HKSellEntrustProps = new ObservableCollection<ConfigItem>(pris);
        }
        /// <summary>
        /// 获取价格档位相关
        /// </summary>
        private void getPriceLevelProp(char action)
        {
            var priceLevelInfos = new List<ConfigItem>();
            // If the side's price type is BidPrice, the HKPriceLvl entry is left out of the level
            // list. A null or any other value keeps the full BidLevelInfos list.
            if ((action == '1' ? HKBuyEntrustProp : HKSellEntrustProp) == StockKeys.BidPrice)
            {
                priceLevelInfos = Global.SystemConfig[PageKeys.Trans][PageKeys.BidLevelInfos].Items.Where(i => i.Key != StockKeys.HKPriceLvl).ToList();
            }
            else
            {
                priceLevelInfos = Global.SystemConfig[PageKeys.Trans][PageKeys.BidLevelInfos].Items;
            }
            var items = new List<ConfigItem>();
            // Each matching item is copied into a new list, and a new ObservableCollection is
            // built from it, so the bound list is replaced rather than changed in place.
            foreach (var item in priceLevelInfos)
            {
                items.Add(item);
            }
            if (action == '1')
            {
                HKBuyPriceLevelInfos = new ObservableCollection<ConfigItem>(items);
            }
            else
            {
                HKSellPriceLevelInfos = new ObservableCollection<ConfigItem>(items);
            }
        }
        private void loadConfig()
        {
            DefaultEntrustPriceType = SettingService.Read<string>(SettingKeys.Basket_DefaultEntrustPriceType);
            DefaultOverPriceType = SettingService.Read<string>(SettingKeys.Basket_DefaultOverPriceType);
            // Read<decimal> returns a non-nullable value, so DefaultOverPriceValue is never null
            // right after loading.
            DefaultOverPriceValue = SettingService.Read<decimal>(SettingKeys.Basket_DefaultOverPriceValue);
            DefaultEntrustType = SettingService.Read<string>(SettingKeys.Basket_DefaultEntrustType);
            DefaultEntrustBalance = SettingService.Read<double>(SettingKeys.Basket_DefaultEntrustBalance);
            DefaultEntrustAmount = SettingService.Read<double>(SettingKeys.Basket_DefaultEntrustAmount);

            // Each side's price type is set before its price-level choice, so the callback
            // rebuilds the level list for the stored type before the stored level is applied.
            HKBuyEntrustProp = SettingService.Read<string>(SettingKeys.Basket_HKBuyEntrustProp);
            HKBuyPriceLevelInfo = SettingService.Read<string>(SettingKeys.Basket_HKBuyPriceLevelInfo);
            HKSellEntrustProp = SettingService.Read<string>(SettingKeys.Basket_HKSellEntrustProp);
            HKSellPriceLevelInfo = SettingService.Read<string>(SettingKeys.Basket_HKSellPriceLevelInfo);
        }
        private void save()
        {
            SettingService.Save(SettingKeys.Basket_DefaultEntrustPriceType, DefaultEntrustPriceType);
            SettingService.Save(SettingKeys.Basket_DefaultOverPriceType, DefaultOverPriceType);
            // DefaultOverPriceValue is saved as it stands and may be null if the field was cleared
            // without the lost-focus command running.
            SettingService.Save(SettingKeys.Basket_DefaultOverPriceValue, DefaultOverPriceValue);
            SettingService.Save(SettingKeys.Basket_DefaultEntrustType, DefaultEntrustType);
            SettingService.Save(SettingKeys.Basket_DefaultEntrustBalance, DefaultEntrustBalance);
            SettingService.Save(SettingKeys.Basket_DefaultEntrustAmount, DefaultEntrustAmount);

            SettingService.Save(SettingKeys.Basket_HKBuyEntrustProp, HKBuyEntrustProp);
            SettingService.Save(SettingKeys.Basket_HKBuyPriceLevelInfo, HKBuyPriceLevelInfo);
            SettingService.Save(SettingKeys.Basket_HKSellEntrustProp, HKSellEntrustProp);
            SettingService.Save(SettingKeys.Basket_HKSellPriceLevelInfo, HKSellPriceLevelInfo);
        }

        /// <summary>
        /// A new DelegateCommand is built each time the property is read. When the field loses
        /// focus, it turns an empty over-price value into 0.
        /// </summary>
        public DelegateCommand DefaultOverPriceValueLostFocusCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (!DefaultOverPriceValue.HasValue)
                    {
                        DefaultOverPriceValue = 0;
                    }
                });
            }
        }
    }
}
