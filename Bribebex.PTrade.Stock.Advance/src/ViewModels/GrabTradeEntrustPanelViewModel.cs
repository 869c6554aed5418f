/*
 * Holds the bindable state of a buy/sell order entry panel and is exported to MEF under a named
 * contract as an IPlugin; NonShared gives each import its own instance. Every public property
 * stores its value through the base GetValue/SetValue pair, keyed by a lambda that names the
 * property. Some setters also pass an Action (RefreshUser, SyncStockCode, and the buy price,
 * amount, balance and order-type handlers) as a change callback. Private helpers read persisted
 * settings by string key from SettingService and pick the active account through UseCredit.
 */
using QUABERIX.Common.Models;
using System;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{ 
    [Export("GrabTradeEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {  
        /// <summary>
        /// The default BlockingCollection constructor wraps a ConcurrentQueue, so responses come
        /// out in FIFO order and can be added and taken from different threads. No capacity is
        /// given, so Add never blocks.
        /// </summary>
        private System.Collections.Concurrent.BlockingCollection<Bribebex.TradeApi.EntrustQryResponse> entrustQueue = new System.Collections.Concurrent.BlockingCollection<Bribebex.TradeApi.EntrustQryResponse>();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless SynchronizingObject is
        /// set, which it is not here. It stays disabled until it is started and uses the 100 ms
        /// default interval unless Interval is changed.
        /// </summary>
        private System.Timers.Timer refreshTimer = new System.Timers.Timer();
        /// <summary>
        /// The lock object is private and readonly, so outside code cannot take this lock and the
        /// reference cannot be swapped mid-use.
        /// </summary>
        private readonly object syncRoot = new object(); 
        private string currentOperation;
        private char currentOperationFlag;
        private bool confirmFlag;
        /// <summary>
        /// Buy and sell each keep their own key and response pair, so storing a pending
        /// confirmation for one side leaves the other side's pair untouched.
        /// </summary>
        private string buyConfirmKey;
        private Bribebex.TradeApi.InputConfirmResponse buyConfirmResponse;
        private string sellConfirmKey;
        private Bribebex.TradeApi.InputConfirmResponse sellConfirmResponse;

        private Bribebex.PBOXFAST.Infrastructure.User GetCurrentUser()
        {
            // Both accessors resolve the account through this method, so flipping UseCredit
            // switches every derived value between the credit user and the regular securities user
            // on the next read; RefreshUser runs when UseCredit is set.
            return this.UseCredit ? base.CreUser : base.SecuUser;
        }

        /// <summary>
        /// Re-evaluated on every read rather than cached, so it follows whichever account UseCredit
        /// selects at that moment.
        /// </summary>
        private int CorpRiskLevel => GetCurrentUser().CorpRiskLevel;

        private bool IsProfessionalInvestor()
        {
            // Only the char '1' counts as professional. '0', any other character and the default
            // '\0' all give false.
            return GetCurrentUser().ProfFlag == '1';
        }

        /// <summary>
        /// Each Read* helper queries SettingService on every call, with no caching. Keys for this
        /// panel carry the "GrabTradeEntrustPanelViewModel." prefix.
        /// </summary>
        private bool ReadEnableBigFontSize() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("GrabTradeEntrustPanelViewModel.IsEnableBigFontSize");
                
        private double ReadAdditionalPriceBuy() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<double>("GrabTradeEntrustPanelViewModel.AdditionalPriceBuy");
        
        private double ReadAdditionalPriceSell() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<double>("GrabTradeEntrustPanelViewModel.AdditionalPriceSell");
        
        private bool ReadEnableBalanceSplit() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("GrabTradeEntrustPanelViewModel.IsEnableBalanceSplit");
        
        /// <summary>
        /// This key uses the "BalanceModel." prefix, unlike the panel's own keys. It returns the
        /// raw int, and nothing here converts it to SplitTypeEnum.
        /// </summary>
        private int ReadSplitType() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<int>("BalanceModel.SplitType");
        
        private bool ReadSupportSecuEntrustSplit() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("GrabTradeEntrustPanelViewModel.IsSupportSecuEntrustSplit");
        
        private bool ReadSupportCreditEntrustSplit() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("GrabTradeEntrustPanelViewModel.IsSupportCreditEntrustSplit");
        
        /// <summary>
        /// A constant 1.0, not read from settings.
        /// </summary>
        private double GetDefaultFactor() => 1.0;

        /// <summary>
        /// The three split-type flags are separate bool keys read independently, so more than one
        /// can be true at once; nothing here chooses between them.
        /// </summary>
        private bool ReadSplitTypeBalance() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("SplitTypeEnum.Balance");
        
        private bool ReadSplitTypeOrderedBySuccAmount() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("SplitTypeEnum.OrderedBySuccAmount") ;
        
        private bool ReadSplitTypeDefault() => Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("SplitTypeEnum.Default");

        /// <summary>
        /// The buy and sell focus targets are fixed enum values, not settings.
        /// </summary>
        private FocusedElement GetBuyFocusedElement() => Bribebex.PBOXFAST.Infrastructure.FocusedElement.UcEntrustBuyInfoApex;

        private FocusedElement GetSellFocusedElement() => Bribebex.PBOXFAST.Infrastructure.FocusedElement.UcEntrustSellInfoApex;

        /// <summary>
        /// 字体设置为超大（只对主面板设置生效）
        /// </summary>
        public bool IsEnableBigFontSize {
            // Getter and setter pass the same lambda, which names the property to the base class;
            // every other property in the class follows this pattern.
            get => GetValue<bool>(() => IsEnableBigFontSize);
            set => SetValue(() => IsEnableBigFontSize, value); 
        }

        public Bribebex.PBOXFAST.Infrastructure.User User {
            // Stored independently of GetCurrentUser, so its value can differ from the account
            // that UseCredit currently selects.
            get => GetValue<Bribebex.PBOXFAST.Infrastructure.User>(() => User);
            set => SetValue(() => User, value); 
        }

        /// <summary>
        /// 跟随启用信用账户
        /// </summary>
        public bool UseCredit {
            get => GetValue<bool>(() => UseCredit);
            // Setting the same value again raises no callback when SetValue skips unchanged
            // values; the account switch logic lives in RefreshUser.
            set => SetValue(() => UseCredit, value, new Action(RefreshUser)); 
        }

        /// <summary>
        /// 是否支持批量委托拆分
        /// </summary>
        public bool IsSupportSplit {
            // Kept apart from IsSupportSecuEntrustSplit and IsSupportCreditEntrustSplit; none of
            // these three setters updates the others.
            get => GetValue<bool>(() => IsSupportSplit);
            set => SetValue(() => IsSupportSplit, value); 
        }

        /// <summary>
        /// 是否支持普通批量委托拆分
        /// </summary>
        public bool IsSupportSecuEntrustSplit {
            get => GetValue<bool>(() => IsSupportSecuEntrustSplit);
            set => SetValue(() => IsSupportSecuEntrustSplit, value); 
        }

        /// <summary>
        /// 是否支持信用批量委托拆分
        /// </summary>
        public bool IsSupportCreditEntrustSplit {
            get => GetValue<bool>(() => IsSupportCreditEntrustSplit);
            set => SetValue(() => IsSupportCreditEntrustSplit, value); 
        }

        /// <summary>
        /// Panel对象
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.FocusedPanel FocusedPanel {
            // A plain stored reference with no change callback.
            get => GetValue<Bribebex.PBOXFAST.Infrastructure.FocusedPanel>(() => FocusedPanel);
            set => SetValue(() => FocusedPanel, value); 
        }

        /// <summary>
        /// 行情面板对象
        /// </summary>
        public Bribebex.PTrade.Core.IQuotationPanel QuotationPanel {
            // Stored like any other property; assigning it does not subscribe to or query the
            // panel here.
            get => GetValue<Bribebex.PTrade.Core.IQuotationPanel>(() => QuotationPanel);
            set => SetValue(() => QuotationPanel, value); 
        }
        
        /// <summary>
        /// 是否启用关联码表
        /// </summary>
        public bool IsStockCodeRelation {
            get => GetValue<bool>(() => IsStockCodeRelation);
            // SyncStockCode runs after the new value is stored.
            set => SetValue(() => IsStockCodeRelation, value, new Action(SyncStockCode)); 
        }
        /// <summary>
        /// 是否启用上市登记功能
        /// </summary>
        public bool IsRegistration {
            // A plain flag with no callback.
            get => GetValue<bool>(() => IsRegistration);
            set => SetValue(() => IsRegistration, value); 
        }        

        #region 买窗口属性 
        /// <summary>
        /// 开启均衡拆分
        /// </summary>
        public bool IsEnableBalanceSplit {
            // Holds its own value; the setting of the same name is read only through
            // ReadEnableBalanceSplit, and this setter does not write it back.
            get => GetValue<bool>(() => IsEnableBalanceSplit);
            set => SetValue(() => IsEnableBalanceSplit, value); 
        }        
        /// <summary>
        /// 买行情编码
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode QuoteCodeBuy 
        {
            // QuoteCodeBuy, StockCodeBuy, ExchangeTypeBuy and StockTypeBuy are stored separately,
            // and none of their setters derives one from another.
            get => GetValue<QUABERIX.Common.Models.QuoteCode>(() => QuoteCodeBuy);
            set => SetValue(() => QuoteCodeBuy, value); 
        }

        /// <summary>
        /// 当前买入操作股票代码
        /// </summary>
        public string StockCodeBuy
        {
            get => GetValue<string>(() => StockCodeBuy);
            set => SetValue(() => StockCodeBuy, value); 
        }

        /// <summary>
        /// 当前买入操作股票交易市场
        /// </summary>
        public string ExchangeTypeBuy 
        {
            get => GetValue<string>(() => ExchangeTypeBuy);
            set => SetValue(() => ExchangeTypeBuy, value); 
        }

        /// <summary>
        /// 当前买入操作股票类型
        /// </summary>
        public string StockTypeBuy 
        {
            get => GetValue<string>(() => StockTypeBuy);
            set => SetValue(() => StockTypeBuy, value); 
        }
        /// <summary>
        /// 买入委托属性列表
        /// </summary>
        public ObservableCollection<ConfigItem> EntrustPropsBuy 
        {
            // Assigning a new collection raises a change for this property, while adding or
            // removing items is reported by the ObservableCollection itself.
            get => GetValue<ObservableCollection<ConfigItem>>(() => EntrustPropsBuy);
            set => SetValue(() => EntrustPropsBuy, value); 
        }
        /// <summary>
        /// 买入委托属性[USE]
        /// </summary>
        public string EntrustPropBuy 
        {
            get => GetValue<string>(() => EntrustPropBuy);
            // Changing the order type triggers SetEntrustPropBuyIfEntrustPropsBuyNotEmpty, which can reset dependent
            // price or amount fields.
            set => SetValue(() => EntrustPropBuy, value, new Action(SetEntrustPropBuyIfEntrustPropsBuyNotEmpty)); 
        }
        /// <summary>
        /// 买入价格
        /// </summary>
        public double? EntrustPriceBuy 
        {
            get => GetValue<double?>(() => EntrustPriceBuy);
            // Null means no price entered; RefreshEntrustAmountBuy runs on every change,
            // including to null.
            set => SetValue(() => EntrustPriceBuy, value, new Action(RefreshEntrustAmountBuy)); 
        } 
        /// <summary>
        /// 价格额外加价 
        /// </summary>
        public double EntrustPriceBuyInterval
        {
            // Non-nullable, unlike EntrustPriceBuy, so it always holds a number and never a "not
            // entered" state.
            get => GetValue<double>(() => EntrustPriceBuyInterval);
            set => SetValue(() => EntrustPriceBuyInterval, value); 
        } 
         /// <summary>
        /// 买委托价格精度
        /// </summary>
        public int BuyPricePrecision
        {
            // Stored as given; this setter does not reformat EntrustPriceBuy.
            get => GetValue<int>(() => BuyPricePrecision);
            set => SetValue(() => BuyPricePrecision, value); 
        } 
        /// <summary>
        /// 买入数量
        /// </summary>
        public int? EntrustAmountBuy 
        {
            get => GetValue<int?>(() => EntrustAmountBuy);
            // Null means no amount has been entered, which is distinct from 0.
            // OnEntrustAmountBuyChanged is passed as the change callback.
            set => SetValue(() => EntrustAmountBuy, value, new Action(OnEntrustAmountBuyChanged)); 
        }
         /// <summary>
        /// 买数量额外增加
        /// </summary>
        public int EntrustAmountBuyInterval
        {
            get => GetValue<int>(() => EntrustAmountBuyInterval);
            // An int, so fractional increments cannot be stored.
            set => SetValue(() => EntrustAmountBuyInterval, value); 
        }
        /// <summary>
        /// 买入委托金额
        /// </summary>
        public double? EntrustBalanceBuy 
        {
            get => GetValue<double?>(() => EntrustBalanceBuy);
            // Passes OnEntrustBalanceBuyChanged as its callback, so amount and balance each have
            // their own handler.
            set => SetValue(() => EntrustBalanceBuy, value, new Action(OnEntrustBalanceBuyChanged)); 
        }

        /// <summary>
        /// 买入操作时的可用数量
         /// </summary>
        public int? EnableAmountBuy 
        {
            get => GetValue<int?>(() => EnableAmountBuy);
            // Null here is distinct from zero available, and the setter passes no callback.
            set => SetValue(() => EnableAmountBuy, value); 
        } 
        /// <summary>
        /// 买入数量字符串格式
        /// </summary>
        public string EntrustAmountUnitBuy
        {
            get => GetValue<string>(() => EntrustAmountUnitBuy);
            set => SetValue(() => EntrustAmountUnitBuy, value); 
        }
        /// <summary>
        /// 买入是否处于等待委托的状态，
        /// 买入全仓状态满力度执行成功后就不能够操作了
        /// </summary>
        public bool IsWaitingBuy 
        {
            get => GetValue<bool>(() => IsWaitingBuy);
            // A plain flag; the setter passes no callback.
            set => SetValue(() => IsWaitingBuy, value); 
        }
        /// <summary>
        /// 买入数量类型（分数和默认）
        /// </summary>
        public SplitTypeEnum SplitTypeBuy {
            // The this. prefix behaves the same as the bare GetValue/SetValue calls elsewhere.
            get => this.GetValue<SplitTypeEnum>(() => SplitTypeBuy);
            set => this.SetValue(() => SplitTypeBuy, value);
        }
        /// <summary>
        /// 买入数量类型列表
        /// </summary>
        public ObservableCollection<EntrustAmountType> EntrustAmountTypeBuyList
        {
            get => GetValue<ObservableCollection<EntrustAmountType>>(() => EntrustAmountTypeBuyList); 
            // Replacing the list does not touch EntrustAmountTypeBuy, so the selected item may be
            // missing from a newly assigned list.
            set => SetValue(() => EntrustAmountTypeBuyList, value); 
        }
        /// <summary>
        /// 买入数量类型（分数和默认）
        /// </summary>
        public EntrustAmountType EntrustAmountTypeBuy
        {
            get => GetValue<EntrustAmountType>(() => EntrustAmountTypeBuy);
            // Holds the selected amount type and is stored separately from SplitTypeBuy.
            set => SetValue(() => EntrustAmountTypeBuy, value); 
        }             
        #endregion
        
        #region 卖窗口属性
        /// <summary>
        /// 开启卖出关联
        /// </summary>
        public bool IsSellRelation {
            get => GetValue<bool>(() => IsSellRelation);
            // Unlike several buy-side properties, no sell-side setter here passes a change
            // callback.
            set => SetValue(() => IsSellRelation, value);
        }
        /// <summary>
        /// 卖行情编码
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode QuoteCodeSell
        {
            get => GetValue<QUABERIX.Common.Models.QuoteCode>(() => QuoteCodeSell);
            // Stored separately from StockCodeSell and ExchangeTypeSell; no setter here keeps them
            // consistent.
            set => SetValue(() => QuoteCodeSell, value);
        }
        /// <summary>
        /// 当前卖入操作股票代码
        /// </summary>
        public string StockCodeSell
        {
            get => GetValue<string>(() => StockCodeSell);
            // Set independently of StockCodeBuy, so buy and sell can hold different codes.
            set => SetValue(() => StockCodeSell, value);
        }
        /// <summary>
        /// 当前卖入操作股票交易市场
        /// </summary>
        public string ExchangeTypeSell
        {
            get => GetValue<string>(() => ExchangeTypeSell);
            // Stored as a plain string with no validation in the setter.
            set => SetValue(() => ExchangeTypeSell, value);
        }
        /// <summary>
        /// 当前卖入操作股票类型
        /// </summary>
        public string StockTypeSell
        {
            get => GetValue<string>(() => StockTypeSell);
            // Mirrors StockTypeBuy for the sell side, with no callback.
            set => SetValue(() => StockTypeSell, value);
        } 
        #endregion        
    }
} 
