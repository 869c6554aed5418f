/*
 * Loads the stock order defaults and the risk-limit switches from SettingService into bindable
 * properties, and writes them back when the settings are saved. The constructor builds the
 * Handicaps price-source list once. OnOpened reads all four groups: base, buy, sell, and
 * price/limit. SaveConfig writes either the shared base group or the separate buy and sell groups,
 * depending on IsTradeRelation, and then always writes the price/limit group. Ratio settings are
 * shown as percentages: they are multiplied by 100 on load and divided by 100 on save. The class
 * is exported as a NonShared IConfigPlugin, so each import gets its own instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// 股票风控设置
    /// </summary>
    [Export("StockLimitSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockLimitSettingViewModel : ConfigPlugin
    {
        #region Property

        /// <summary>
        /// 五档盘口
        /// </summary>
        public ObservableCollection<object> Handicaps
        {
            // Storage and retrieval go through the ConfigPlugin base's GetValue/SetValue, keyed by
            // the property named in the lambda. Every property in this region follows the same
            // pattern.
            get { return GetValue(() => Handicaps); }
            set { SetValue(() => Handicaps, value); }
        }

        /// <summary>
        /// 是否联动设置
        /// </summary>
        public bool IsTradeRelation
        {
            get { return GetValue(() => IsTradeRelation); }
            set { SetValue(() => IsTradeRelation, value); }
        }

        /// <summary>
        /// 默认价格
        /// </summary>
        public Handicap DefaultPrice
        {
            get { return GetValue(() => DefaultPrice); }
            set { SetValue(() => DefaultPrice, value); }
        }

        /// <summary>
        /// 买入价格
        /// </summary>
        public Handicap BuyPrice
        {
            get { return GetValue(() => BuyPrice); }
            set { SetValue(() => BuyPrice, value); }
        }

        /// <summary>
        /// 卖出价格
        /// </summary>
        public Handicap SellPrice
        {
            get { return GetValue(() => SellPrice); }
            set { SetValue(() => SellPrice, value); }
        }

        /// <summary>
        /// 是否固定手数
        /// </summary>
        public int DefaultAmountIndex
        {
            // Despite its summary, this is an int selector, not a bool. It is read from and saved
            // to DEFAULT_AMOUNT_TYPE as an integer.
            get { return GetValue(() => DefaultAmountIndex); }
            set { SetValue(() => DefaultAmountIndex, value); }
        }

        /// <summary>
        /// 固定手数
        /// </summary>
        public int FixedAmountDefault
        {
            get { return GetValue(() => FixedAmountDefault); }
            set { SetValue(() => FixedAmountDefault, value); }
        }

        /// <summary>
        /// 按仓位比例
        /// </summary>
        public double PositionRatioDefault
        {
            // Held as a percentage for display, while the store keeps a fraction. For example, a
            // stored 0.3 shows as 30, and entering 30 saves 0.3.
            get { return GetValue(() => PositionRatioDefault); }
            set { SetValue(() => PositionRatioDefault, value); }
        }

        /// <summary>
        /// 固定金额
        /// </summary>
        public double FixedMoneyDefault
        {
            get { return GetValue(() => FixedMoneyDefault); }
            set { SetValue(() => FixedMoneyDefault, value); }
        }

        /// <summary>
        /// 买入手数选项
        /// </summary>
        public int AmountBuyIndex
        {
            get { return GetValue(() => AmountBuyIndex); }
            set { SetValue(() => AmountBuyIndex, value); }
        }

        /// <summary>
        /// 固定手数
        /// </summary>
        public int FixedAmountBuy
        {
            get { return GetValue(() => FixedAmountBuy); }
            set { SetValue(() => FixedAmountBuy, value); }
        }
        
        /// <summary>
        /// 按仓位比例
        /// </summary>
        public double PositionRatioBuy
        {
            get { return GetValue(() => PositionRatioBuy); }
            set { SetValue(() => PositionRatioBuy, value); }
        }
        
        /// <summary>
        /// 按固定金额
        /// </summary>
        public double FixedMoneyBuy
        {
            get { return GetValue(() => FixedMoneyBuy); }
            set { SetValue(() => FixedMoneyBuy, value); }
        }

        /// <summary>
        /// 卖出手数操作
        /// </summary>
        public int AmountSellIndex
        {
            get { return GetValue(() => AmountSellIndex); }
            set { SetValue(() => AmountSellIndex, value); }
        }

        /// <summary>
        /// 固定手数
        /// </summary>
        public int FixedAmountSell
        {
            get { return GetValue(() => FixedAmountSell); }
            set { SetValue(() => FixedAmountSell, value); }
        }
        
        /// <summary>
        /// 按仓位比例
        /// </summary>
        public double PositionRatioSell
        {
            get { return GetValue(() => PositionRatioSell); }
            set { SetValue(() => PositionRatioSell, value); }
        }
        
        /// <summary>
        /// 按固定金额
        /// </summary>
        public double FixedMoneySell
        {
            get { return GetValue(() => FixedMoneySell); }
            set { SetValue(() => FixedMoneySell, value); }
        }
        
        /// <summary>
        /// 风控开关-买入价格限制
        /// </summary>
        public bool IsPriceLimit
        {
            get { return GetValue(() => IsPriceLimit); }
            set { SetValue(() => IsPriceLimit, value); }
        }

        /// <summary>
        /// 买入价格上限
        /// </summary>
        public double PriceBuyLimit
        {
            // Percentage form of the stored buy price limit. A stored 0.05 appears here as 5, and
            // PriceSellLimit is scaled the same way.
            get { return GetValue(() => PriceBuyLimit); }
            set { SetValue(() => PriceBuyLimit, value); }
        }

        /// <summary>
        /// 卖出价格下线
        /// </summary>
        public double PriceSellLimit
        {
            get { return GetValue(() => PriceSellLimit); }
            set { SetValue(() => PriceSellLimit, value); }
        }

        /// <summary>
        /// 风控开关-下单数量上限
        /// </summary>
        public bool IsAmountLimit
        {
            get { return GetValue(() => IsAmountLimit); }
            set { SetValue(() => IsAmountLimit, value); }
        }

        /// <summary>
        /// 单笔下单数量限制
        /// </summary>
        public int AmountLimit
        {
            get { return GetValue(() => AmountLimit); }
            set { SetValue(() => AmountLimit, value); }
        }

        /// <summary>
        /// 当日操作方向改变后价格限
        /// </summary>
        public double PriceStepRatio
        {
            // Typed double but loaded through Read<int>, so a freshly loaded value is always
            // whole. Unlike PriceBuyLimit, it is not scaled by 100 on load or save.
            get { return GetValue(() => PriceStepRatio); }
            set { SetValue(() => PriceStepRatio, value); }
        }

        /// <summary>
        /// 当日操作方向改变后数量限
        /// </summary>
        public int AmountStepRatio
        {
            get { return GetValue(() => AmountStepRatio); }
            set { SetValue(() => AmountStepRatio, value); }
        }
                
        /// <summary>
        /// 一键清仓默认报价
        /// </summary>
        public Handicap ClearPositionPrice
        {
            // The only setting persisted under a literal key rather than a Constant. The same
            // string must be used in InitPriceConfig and SavePriceConfig.
            get { return GetValue(() => ClearPositionPrice); }
            set { SetValue(() => ClearPositionPrice, value); }
        }

        #endregion Property

        #region Constructor

        /// <summary>
        /// Handicaps is filled here rather than in OnOpened, so the list is built once per instance
        /// and is not rebuilt on each open.
        /// </summary>
        public StockLimitSettingViewModel()
        {
            InitOrderTypes();
        }

        #endregion Constructor

        #region Function

        /// <summary>
        /// 打开窗体操作
        /// </summary>
        public override void OnOpened()
        {
            // Every open rereads all four groups from the store, overwriting any unsaved edits
            // left in the properties. Both the base and the buy/sell groups are loaded whatever
            // IsTradeRelation is, so toggling it in the window shows populated values for either
            // mode.
            InitBaseConfig();
            InitBuyConfig();
            InitSellConfig();
            InitPriceConfig();
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public override void SaveConfig()
        {
            // When IsTradeRelation is true, only the base keys are written and the stored buy/sell
            // keys keep their previous values. When it is false, the base keys are left untouched.
            if (IsTradeRelation)
            {
                SaveBaseConfig();
            }
            else
            {
                SaveBuyConfig();
                SaveSellConfig();
            }
            // Runs in both branches, and it is where IS_TRADE_RELATION itself is persisted, so the
            // chosen mode is stored on every save.
            SavePriceConfig();
        }

        #endregion Function

        #region Private Function

        /// <summary>
        /// 加载成交方式
        /// </summary>
        private void InitOrderTypes()
        {
            // The items are anonymous objects typed as object, so consumers can only reach Type
            // and Description by property name. List order is display order, with FixedPrice at
            // index 0 as the marker notes. FixedPrice takes a literal label, while every other
            // entry takes its label from EnumHelper.GetDescription.
            this.Handicaps = new ObservableCollection<object>
            {
                    new { Type = Handicap.FixedPrice, Description = "限价" },//0
                    new { Type = Handicap.LastPrice, Description = EnumHelper.GetDescription(Handicap.LastPrice) },
                    new { Type = Handicap.OfferPrice1, Description = EnumHelper.GetDescription(Handicap.OfferPrice1) },
                    new { Type = Handicap.OfferPrice2, Description = EnumHelper.GetDescription(Handicap.OfferPrice2) },
                    new { Type = Handicap.OfferPrice3, Description = EnumHelper.GetDescription(Handicap.OfferPrice3) },
                    new { Type = Handicap.OfferPrice4, Description = EnumHelper.GetDescription(Handicap.OfferPrice4) },
                    new { Type = Handicap.OfferPrice5, Description = EnumHelper.GetDescription(Handicap.OfferPrice5) },
                    new { Type = Handicap.BidPrice1, Description = EnumHelper.GetDescription(Handicap.BidPrice1) },
                    new { Type = Handicap.BidPrice2, Description = EnumHelper.GetDescription(Handicap.BidPrice2) },
                    new { Type = Handicap.BidPrice3, Description = EnumHelper.GetDescription(Handicap.BidPrice3) },
                    new { Type = Handicap.BidPrice4, Description = EnumHelper.GetDescription(Handicap.BidPrice4) },
                    new { Type = Handicap.BidPrice5, Description = EnumHelper.GetDescription(Handicap.BidPrice5) },
                    new { Type = Handicap.UpPrice, Description = EnumHelper.GetDescription(Handicap.UpPrice) },
                    new { Type = Handicap.DownPrice, Description = EnumHelper.GetDescription(Handicap.DownPrice) },
            };
        }

        /// <summary>
        /// 加载项目配置
        /// </summary>
        private void InitBaseConfig()
        {
            // Each value comes from SettingService under the key the order panels read it by (028
            // EntrustPanel, 001 Constant). The keys here and in the save methods must match exactly.
            this.IsTradeRelation = SettingService.Read<bool>(Constant.IS_TRADE_RELATION);
            // Read<Handicap> must turn the stored text back into the enum. Saves write it with
            // Handicap.ToString, which produces the member name, for example "LastPrice".
            this.DefaultPrice = SettingService.Read<Handicap>(Constant.DEFAULT_PRICE);
            this.DefaultAmountIndex = SettingService.Read<int>(Constant.DEFAULT_AMOUNT_TYPE);
            this.FixedAmountDefault = SettingService.Read<int>(Constant.DEFAULT_FIXED_AMOUNT);
            // Converts the stored fraction to a percentage; a stored 0.25 becomes 25.
            this.PositionRatioDefault = SettingService.Read<double>(Constant.DEFAULT_POSITION_RATIO) * 100.0;
            this.FixedMoneyDefault = SettingService.Read<double>(Constant.DEFAULT_FIXED_MONEY);
        }

        /// <summary>
        /// 加载买入配置
        /// </summary>
        private void InitBuyConfig()
        {
            this.BuyPrice = SettingService.Read<Handicap>(Constant.DEFAULT_BUY_PRICE);
            this.AmountBuyIndex = SettingService.Read<int>(Constant.DEFAULT_BUY_AMOUNT_TYPE);
            this.FixedAmountBuy = SettingService.Read<int>(Constant.DEFAULT_BUY_FIXED_AMOUNT);
            // Same fraction-to-percentage conversion as the base group. A stored 0.1 shows as 10.
            this.PositionRatioBuy = SettingService.Read<double>(Constant.DEFAULT_BUY_POSITION_RATIO) * 100.0;
            this.FixedMoneyBuy = SettingService.Read<double>(Constant.DEFAULT_BUY_FIXED_MONEY);
        }

        /// <summary>
        /// 加载卖出配置
        /// </summary>
        private void InitSellConfig()
        {
            this.SellPrice = SettingService.Read<Handicap>(Constant.DEFAULT_SELL_PRICE);
            this.AmountSellIndex = SettingService.Read<int>(Constant.DEFAULT_SELL_AMOUNT_TYPE);
            this.FixedAmountSell = SettingService.Read<int>(Constant.DEFAULT_SELL_FIXED_AMOUNT);
            // Same scaling for the sell ratio. It is undone by the division in SaveSellConfig.
            this.PositionRatioSell = SettingService.Read<double>(Constant.DEFAULT_SELL_POSITION_RATIO) * 100.0;
            this.FixedMoneySell = SettingService.Read<double>(Constant.DEFAULT_SELL_FIXED_MONEY);
        }

        /// <summary>
        /// 价格资金限制
        /// </summary>
        private void InitPriceConfig()
        {
            this.IsPriceLimit = SettingService.Read<bool>(Constant.IS_PRICE_LIMIT);
            // Both price limits are stored as fractions and shown as percentages. A stored 0.02
            // shows as 2.
            this.PriceBuyLimit = SettingService.Read<double>(Constant.PRICE_BUY_LIMIT) * 100.0;
            this.PriceSellLimit = SettingService.Read<double>(Constant.PRICE_SELL_LIMIT) * 100.0;
            this.IsAmountLimit = SettingService.Read<bool>(Constant.IS_AMOUNT_LIMIT);
            this.AmountLimit = SettingService.Read<int>(Constant.AMOUNT_LIMIT);
            // Read as int and widened to double, with no ×100 scaling. This matches
            // SavePriceConfig, which writes the value unscaled.
            this.PriceStepRatio = SettingService.Read<int>(Constant.PRICE_STEP_LENGTH);
            this.AmountStepRatio = SettingService.Read<int>(Constant.AMOUNT_STEP_LENGTH);
            // This literal key must match the one written in SavePriceConfig. The two have no
            // shared constant to keep them in step.
            this.ClearPositionPrice = SettingService.Read<Handicap>("ClearPositionPrice");
        }

        /// <summary>
        /// 保存项目基础配置
        /// </summary>
        private void SaveBaseConfig()
        {
            // Most values are saved as strings via ToString, so bool, int and enum values
            // round-trip as text. For example, true becomes "True", and an enum value becomes its
            // member name.
            SettingService.Save(Constant.DEFAULT_PRICE, this.DefaultPrice.ToString());
            SettingService.Save(Constant.DEFAULT_AMOUNT_TYPE, this.DefaultAmountIndex.ToString());
            SettingService.Save(Constant.DEFAULT_FIXED_AMOUNT, this.FixedAmountDefault.ToString());
            // The ratio is passed as a double rather than a string, after dividing the percentage
            // back to a fraction. For example, 30 is saved as 0.3.
            SettingService.Save(Constant.DEFAULT_POSITION_RATIO, (this.PositionRatioDefault / 100.0));
            SettingService.Save(Constant.DEFAULT_FIXED_MONEY, this.FixedMoneyDefault.ToString());
        }

        /// <summary>
        /// 保存买入配置
        /// </summary>
        private void SaveBuyConfig()
        {
            // These are the buy-specific keys, written only when IsTradeRelation is false. They
            // mirror InitBuyConfig key for key.
            SettingService.Save(Constant.DEFAULT_BUY_PRICE, this.BuyPrice.ToString());
            SettingService.Save(Constant.DEFAULT_BUY_AMOUNT_TYPE, this.AmountBuyIndex.ToString());
            SettingService.Save(Constant.DEFAULT_BUY_FIXED_AMOUNT, this.FixedAmountBuy.ToString());
            // Converts the displayed percentage back to a fraction; 10 is saved as 0.1.
            SettingService.Save(Constant.DEFAULT_BUY_POSITION_RATIO, (this.PositionRatioBuy / 100.0));
            SettingService.Save(Constant.DEFAULT_BUY_FIXED_MONEY, this.FixedMoneyBuy.ToString());
        }

        /// <summary>
        /// 保存卖出配置
        /// </summary>
        private void SaveSellConfig()
        {
            // These are the sell-specific keys, written under the same condition as the buy keys.
            // They mirror InitSellConfig.
            SettingService.Save(Constant.DEFAULT_SELL_PRICE, this.SellPrice.ToString());
            SettingService.Save(Constant.DEFAULT_SELL_AMOUNT_TYPE, this.AmountSellIndex.ToString());
            SettingService.Save(Constant.DEFAULT_SELL_FIXED_AMOUNT, this.FixedAmountSell.ToString());
            // Same percentage-to-fraction conversion as the buy and base ratios.
            SettingService.Save(Constant.DEFAULT_SELL_POSITION_RATIO,(this.PositionRatioSell / 100.0));
            SettingService.Save(Constant.DEFAULT_SELL_FIXED_MONEY, this.FixedMoneySell.ToString());
        }

        /// <summary>
        /// 保存价格配置
        /// </summary>
        private void SavePriceConfig()
        {
            // IS_TRADE_RELATION is read in InitBaseConfig but saved here, which keeps the mode
            // flag stored in both save branches.
            SettingService.Save(Constant.IS_TRADE_RELATION, this.IsTradeRelation.ToString());
            SettingService.Save(Constant.IS_PRICE_LIMIT, this.IsPriceLimit.ToString());
            // Undoes the ×100 from InitPriceConfig. A displayed 5 is stored as 0.05.
            SettingService.Save(Constant.PRICE_BUY_LIMIT, (this.PriceBuyLimit / 100.0));
            SettingService.Save(Constant.PRICE_SELL_LIMIT, (this.PriceSellLimit / 100.0));
            SettingService.Save(Constant.IS_AMOUNT_LIMIT, this.IsAmountLimit.ToString());
            SettingService.Save(Constant.AMOUNT_LIMIT, this.AmountLimit.ToString());
            // Stored as the plain ToString of the double, without division, so a value of 2 is
            // saved as "2". It is loaded back through Read<int>.
            SettingService.Save(Constant.PRICE_STEP_LENGTH, this.PriceStepRatio.ToString());
            SettingService.Save(Constant.AMOUNT_STEP_LENGTH, this.AmountStepRatio.ToString());
            // The literal key here must match the read in InitPriceConfig.
            SettingService.Save("ClearPositionPrice",this.ClearPositionPrice.ToString());
        }

        #endregion Private Function
    }
}
