/*
 * Holds the state of a fast buy/sell trading panel plugin that MEF exports as an IPlugin under the
 * contract name "FastTradePanelViewModel", with a non-shared creation policy so each import gets
 * its own instance and its own field values. Settings are read on demand from SettingService,
 * while the bindable buy-side and sell-side order fields mirror each other and store their values
 * through the base class's GetValue/SetValue. Changing a side's order property or price runs
 * ErrorMsgWatch and that side's amount watch, while changing its amount runs only ErrorMsgWatch.
 * Thread-safe dictionaries and blocking queues, lock objects and a disconnect timer sit alongside
 * values saved when a buy or sell command is issued.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Messages;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("FastTradePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FastTradePanelViewModel : ToolPlugin
    {
        #region Fileds
        /// <summary>
        /// Concurrent dictionaries allow adds, reads and removes from several threads without an
        /// outside lock; _locks maps an int key to a string, and _quickEntrustInfoDict keys entrust
        /// query responses by a string.
        /// </summary>
        ConcurrentDictionary<int, string> _locks = new ConcurrentDictionary<int, string>();
        ConcurrentDictionary<string, EntrustQryResponse> _quickEntrustInfoDict = new ConcurrentDictionary<string, EntrustQryResponse>();

        /// <summary>
        /// A BlockingCollection is backed by a concurrent FIFO queue by default, so a consumer
        /// thread can block on Take until a producer adds an entrust response; this field has no
        /// initializer and stays null until it is assigned.
        /// </summary>
        BlockingCollection<EntrustQryResponse> _quickEntrustInfoCollection;

        //监听行情
        BlockingCollection<QuoteSnapshot> _shapshotCollection;
        /// <summary>
        /// Dedicated monitor object, kept readonly so its reference cannot be swapped; replacing it
        /// would let two threads lock different objects and enter the guarded code at the same
        /// time.
        /// </summary>
        readonly object _dealQuickEntrustLocker = new object();

        List<string> StockFilters;
        Char FilterKeepChar;

        string _backgroundForegound;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless SynchronizingObject is
        /// set, so its handlers run off the UI thread; _disconnectedLocker below is a monitor
        /// separate from _dealQuickEntrustLocker.
        /// </summary>
        System.Timers.Timer _timerDisconnected;
        readonly object _disconnectedLocker = new object();

        string _messageType;
        //快速交易点击买入/卖出下命令时暂存的属性值
        string _currentMessageType;
        /// <summary>
        /// Buy and sell keep separate confirm flags, prices and amounts here, but share a single
        /// confirm result, message type and tip.
        /// </summary>
        InputConfirmResponse _currentConfirmResult;
        //是否需要弹出委托确认窗
        bool _currentIsConfirmEntrustBuy;
        double? _currentEntrustPriceBuy;
        bool _currentIsConfirmEntrustSell;
        int? _currentEntrustAmountBuy;
        int? _currentEntrustAmountSell;
        string _currentInitTip;
        /// <summary>
        /// The _quick… fields form a second saved set parallel to the _current… ones: one confirm
        /// result, separate buy and sell confirm flags, and a single amount shared by both sides
        /// with no price.
        /// </summary>
        InputConfirmResponse _quickConfirmResult;
        bool _quickIsConfirmEntrustBuy;
        double? _currentEntrustPriceSell;
        bool _quickIsConfirmEntrustSell;
        int? _quickEntrustAmount;
        #endregion

        #region Settings
        /// <summary>
        /// Each settings getter calls SettingService.Read on every access and nothing is cached in
        /// this class; the key string is the only link between a property and its stored value.
        /// </summary>
        private bool IsAutoFillPrice
        {
            get { return SettingService.Read<bool>("FastTradeSettingKey1"); }
        }

        /// <summary>
        /// Buy and sell offsets use different keys, so the two sides can be configured
        /// independently.
        /// </summary>
        private double BuyPriceOffset
        {
            get { return SettingService.Read<double>("FastTradeSettingKey2"); }
        }

        private double SellPriceOffset
        {
            get { return SettingService.Read<double>("FastTradeSettingKey3"); }
        }

        private bool IsAutoFillAmount
        {
            get { return SettingService.Read<bool>("FastTradeSettingKey4"); }
        }

        private int DefaultEntrustAmount
        {
            get { return SettingService.Read<int>("FastTradeSettingKey5"); }
        }

        /// <summary>
        /// Buy and sell confirmation also use separate keys, matching the separate
        /// _currentIsConfirmEntrustBuy and _currentIsConfirmEntrustSell fields.
        /// </summary>
        private bool IsConfirmEntrustBuy
        {
            get { return SettingService.Read<bool>("FastTradeSettingKey6"); }
        }

        private bool IsConfirmEntrustSell
        {
            get { return SettingService.Read<bool>("FastTradeSettingKey7"); }
        }

        /// <summary>
        /// Fixed at 1 rather than read from settings; each side's EntrustPrice…Interval property
        /// holds its own step value.
        /// </summary>
        private double DefaultPriceInterval
        {
            get { return 1d; }
        }

        /// <summary>
        /// Constant focus targets for the buy and sell inputs; each access returns the same enum
        /// value.
        /// </summary>
        private FocusedElement BuyFocusedElement
        {
            get { return FocusedElement.FastTradeBuy; }
        }

        private FocusedElement SellFocusedElement
        {
            get { return FocusedElement.FastTradeSell; }
        }
        #endregion

        #region Properties

        #region 快速交易基础属性
        /// <summary>
        /// Bindable properties here have no backing field: the value is stored through the base
        /// class's GetValue/SetValue, passing a lambda that names the property.
        /// </summary>
        public FocusedPanel FocusedPanel
        {
            get { return GetValue(() => FocusedPanel); }
            set { SetValue(() => FocusedPanel, value); }
        }

        /// <summary>
        /// Interface-typed, so any implementation of IQuotationPanel or IQueryGroupPanel can be
        /// assigned.
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        public IQueryGroupPanel QueryPlugins
        {
            get { return GetValue(() => QueryPlugins); }
            set { SetValue(() => QueryPlugins, value); }
        }

        public bool IsStockCodeRelation
        {
            get => GetValue(() => IsStockCodeRelation);
            set => SetValue(() => IsStockCodeRelation, value, () =>
            {
            });
        }

        /// <summary>
        /// 是否出错
        /// </summary>
        public bool HasError
        {
            get { return GetValue(() => HasError); }
            set { SetValue(() => HasError, value); }
        }

        /// <summary>
        /// 快速交易插件提示信息
        /// </summary>
        public string InitTip
        {
            get { return GetValue(() => InitTip); }
            set { SetValue(() => InitTip, value); }
        }


        /// <summary>
        /// 是否处于注册中
        /// </summary>
        public bool IsRegistration
        {
            get { return GetValue(() => IsRegistration); }
            set { SetValue(() => IsRegistration, value); }
        }
        #endregion

        #region Buy Properties
        public QuoteCode QuoteCodeBuy
        {
            get { return GetValue(() => QuoteCodeBuy); }
            set { SetValue(() => QuoteCodeBuy, value); }
        }
        public string StockCodeBuy
        {
            get { return GetValue(() => StockCodeBuy); }
            set { SetValue(() => StockCodeBuy, value); }

        }

        public string ExchangeTypeBuy
        {
            get { return GetValue(() => ExchangeTypeBuy); }
            set { SetValue(() => ExchangeTypeBuy, value); }
        }

        public string StockTypeBuy
        {
            get { return GetValue(() => StockTypeBuy); }
            set { SetValue(() => StockTypeBuy, value); }
        }

        public ObservableCollection<ConfigItem> EntrustPropsBuy
        {
            get { return GetValue(() => EntrustPropsBuy); }
            set { SetValue(() => EntrustPropsBuy, value); }
        }

        /// <summary>
        /// Order property and price changes both pass a SetValue callback running ErrorMsgWatch and
        /// EntrustAmountBuyChangedWatch, so either input re-runs the buy amount watch.
        /// </summary>
        public string EntrustPropBuy
        {
            get { return GetValue(() => EntrustPropBuy); }
            set { SetValue(() => EntrustPropBuy, value, () =>
                  {
                      ErrorMsgWatch();
                      EntrustAmountBuyChangedWatch();
                  }); }
        }
        /// <summary>
        /// Nullable so the price can be empty; EntrustPriceBuyInterval and BuyPricePrecision are
        /// separate properties for the step and precision of this value.
        /// </summary>
        public double? EntrustPriceBuy
        {
            get { return GetValue(() => EntrustPriceBuy); }
            set { SetValue(() => EntrustPriceBuy, value, () =>
                  {
                      ErrorMsgWatch();
                      EntrustAmountBuyChangedWatch();
                  });
            }
        }
        public double EntrustPriceBuyInterval
        {
            get { return GetValue(() => EntrustPriceBuyInterval); }
            set { SetValue(() => EntrustPriceBuyInterval, value); }
        }
        public int BuyPricePrecision
        {
            get { return GetValue(() => BuyPricePrecision); }
            set { SetValue(() => BuyPricePrecision, value); }
        }

        /// <summary>
        /// Only ErrorMsgWatch runs here, so editing the amount itself does not trigger
        /// EntrustAmountBuyChangedWatch, which price and order-property changes do trigger.
        /// </summary>
        public int? EntrustAmountBuy
        {
            get { return GetValue(() => EntrustAmountBuy); }
            set { SetValue(() => EntrustAmountBuy, value, () =>
            {
                ErrorMsgWatch();
            }); }
        }



        /// <summary>
        /// 委托数量增加交易间隔
        /// </summary>
        public int EntrustAmountBuyInterval
        {
            get { return GetValue(() => EntrustAmountBuyInterval); }
            set { SetValue(() => EntrustAmountBuyInterval, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double? EntrustBalanceBuy
        {
            get { return GetValue(() => EntrustBalanceBuy); }
            set { SetValue(() => EntrustBalanceBuy, value); }
        }

        /// <summary>
        /// Nullable like EntrustAmountBuy and EntrustBalanceBuy, so the available amount can be
        /// shown as empty.
        /// </summary>
        public int? EnableAmountBuy
        {
            get { return GetValue(() => EnableAmountBuy); }
            set { SetValue(() => EnableAmountBuy, value); }
        }

        public string BuyEntrustShortcutValue
        {
            get { return GetValue(() => BuyEntrustShortcutValue); }
            set { SetValue(() => BuyEntrustShortcutValue, value); }
        }
        public string EntrustAmountUnitBuy
        {
            get { return GetValue(() => EntrustAmountUnitBuy); }
            set { SetValue(() => EntrustAmountUnitBuy, value); }
        }
        #endregion

        #region Sell Properties
        /// <summary>
        /// IsSellRelation has no buy-side counterpart among these properties.
        /// </summary>
        public bool IsSellRelation
        {
            get { return GetValue(() => IsSellRelation); }
            set { SetValue(() => IsSellRelation, value); }
        }

        public QuoteCode QuoteCodeSell
        {
            get { return GetValue(() => QuoteCodeSell); }
            set { SetValue(() => QuoteCodeSell, value); }
        }
        public string StockCodeSell
        {
            get { return GetValue(() => StockCodeSell); }
            set { SetValue(() => StockCodeSell, value); }
        }

        public string ExchangeTypeSell
        {
            get { return GetValue(() => ExchangeTypeSell); }
            set { SetValue(() => ExchangeTypeSell, value); }
        }

        public string StockTypeSell
        {
            get { return GetValue(() => StockTypeSell); }
            set { SetValue(() => StockTypeSell, value); }
        }

        public ObservableCollection<ConfigItem> EntrustPropsSell
        {
            get { return GetValue(() => EntrustPropsSell); }
            set { SetValue(() => EntrustPropsSell, value); }
        }

        /// <summary>
        /// Mirrors EntrustPropBuy but runs EntrustAmountSellChangedWatch, so sell-side inputs never
        /// trigger the buy-side amount watch.
        /// </summary>
        public string EntrustPropSell
        {
            get { return GetValue(() => EntrustPropSell); }
            set { SetValue(() => EntrustPropSell, value, () =>
                  {
                      ErrorMsgWatch();
                      EntrustAmountSellChangedWatch();
                  }); }
        }

        /// <summary>
        /// As on the buy side, a price change re-runs both the error check and the sell amount
        /// watch.
        /// </summary>
        public double? EntrustPriceSell
        {
            get { return GetValue(() => EntrustPriceSell); }
            set { SetValue(() => EntrustPriceSell, value, () =>
                  {
                      ErrorMsgWatch();
                      EntrustAmountSellChangedWatch();
                  }); }
        }
        public double EntrustPriceSellInterval
        {
            get { return GetValue(() => EntrustPriceSellInterval); }
            set { SetValue(() => EntrustPriceSellInterval, value); }
        }

        public int SellPricePrecision
        {
            get { return GetValue(() => SellPricePrecision); }
            set { SetValue(() => SellPricePrecision, value); }
        }

        /// <summary>
        /// As on the buy side, an amount change runs only ErrorMsgWatch.
        /// </summary>
        public int? EntrustAmountSell
        {
            get { return GetValue(() => EntrustAmountSell); }
            set { SetValue(() => EntrustAmountSell, value, () =>
            {
                ErrorMsgWatch();
            }); }
        }


        /// <summary>
        /// 委托数量增加交易间隔
        /// </summary>
        public int EntrustAmountSellInterval
        {
            get { return GetValue(() => EntrustAmountSellInterval); }
            set { SetValue(() => EntrustAmountSellInterval, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double? EntrustBalanceSell
        {
            get { return GetValue(() => EntrustBalanceSell); }
            set { SetValue(() => EntrustBalanceSell, value); }
        }

        public int? EnableAmountSell
        {
            get { return GetValue(() => EnableAmountSell); }
            set { SetValue(() => EnableAmountSell, value); }
        }

        public string SellEntrustShortcutValue
        {
            get { return GetValue(() => SellEntrustShortcutValue); }
            set { SetValue(() => SellEntrustShortcutValue, value); }
        }

        /// <summary>
        /// Each side keeps its own amount unit string, so the buy and sell units can differ.
        /// </summary>
        public string EntrustAmountUnitSell
        {
            get { return GetValue(() => EntrustAmountUnitSell); }
            set { SetValue(() => EntrustAmountUnitSell, value); }
        }
        #endregion
        #endregion
    }
}
