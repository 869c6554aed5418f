/*
 * Backs a limit-up buy/sell order panel as a MEF plugin. The class is exported under the contract
 * name "GrabLimitUpEntrustPanelViewModel" as IPlugin, and CreationPolicy.NonShared gives each
 * import its own instance, so two panels never share this state. Bindable values are kept by
 * GetValue/SetValue, keyed by a lambda that names the property, and several setters hand SetValue
 * a callback that reacts to the new value. Buy and sell sides have parallel properties for quote,
 * code, exchange, stock type, order property and price. Account-dependent values come from
 * SelectedUser, which switches on UseCredit, and the split and flag settings are read from
 * SettingService on every access rather than cached.
 */
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Windows;
using System.Windows.Forms;
using System.Timers;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared), Export("GrabLimitUpEntrustPanelViewModel", typeof(IPlugin))]
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// Queue of order query responses. BlockingCollection lets one thread add items while
        /// another blocks until an item can be taken.
        /// </summary>
        private BlockingCollection<EntrustQryResponse> _consumerQueue;
        /// <summary>
        /// Fully qualified because System.Threading, System.Windows.Forms and System.Timers are all
        /// imported and each defines a Timer type, so a bare Timer would not compile as ambiguous.
        /// </summary>
        private System.Timers.Timer _queryTimer;
        /// <summary>
        /// Readonly so the monitor object can never be replaced. A lock taken on a swapped object
        /// would not exclude threads still holding the old one.
        /// </summary>
        private readonly object _lock = new object();
        private bool _isStart;

        /// <summary>
        /// 股票数据
        /// </summary>
        public List<MarginTargetStockInfoQryResponse> TargetStockInfos = new List<MarginTargetStockInfoQryResponse>();
        /// <summary>
        /// 页面的禁买列表
        /// </summary>
        private List<string> banStockCodes = new List<string>();
        /// <summary>
        /// 标记买入最新的查询信号
        /// </summary>
        private string buyQueryId;
        /// <summary>
        /// 买入回调信号
        /// </summary>
        private InputConfirmResponse buyRsp;
        /// <summary>
        /// 标记卖出最新的查询信号
        /// </summary>
        private string sellQueryId;
        /// <summary>
        /// 卖出回调信号
        /// </summary>
        private InputConfirmResponse sellRsp;
        /// <summary>
        /// 当前登录的用户
        /// </summary>
        public User User
        {
            // The value is not held in a field of this class: GetValue and SetValue store it under
            // the property named by the lambda, and every bindable property below follows the same
            // pattern.
            get { return GetValue<User>(() => User); }
            set { SetValue(() => User, value); }
        }

        /// <summary>
        /// 当前使用的账户（融资或现货）
        /// </summary>
        private User SelectedUser { get { return UseCredit ? CreUser : SecuUser; } }
        /// <summary>
        /// Flipping this switches SelectedUser between CreUser and SecuUser, so CorpRiskLevel and
        /// ENABLE_PROF follow the new account at once.
        /// </summary>
        public bool UseCredit
        {
            get { return GetValue<bool>(() => UseCredit); }
            // InitAccountExec is passed as the change callback, so account setup runs again
            // whenever the credit/cash choice changes.
            set { SetValue(() => UseCredit, value, () => InitAccountExec()); }
        }

        /// <summary>
        /// 是否支持委托拆单
        /// </summary>
        public bool IsSupportSplit
        {
            // Generic split switch; the cash-account and credit-account variants below are stored
            // separately, so each account type keeps its own setting.
            get { return GetValue<bool>(() => IsSupportSplit); }
            set { SetValue(() => IsSupportSplit, value); }
        }

        /// <summary>
        /// 是否支持现货委托拆单
        /// </summary>
        public bool IsSupportSecuEntrustSplit
        {
            get { return GetValue<bool>(() => IsSupportSecuEntrustSplit); }
            set { SetValue(() => IsSupportSecuEntrustSplit, value); }
        }

        /// <summary>
        /// 是否支持融资委托拆单
        /// </summary>
        public bool IsSupportCreditEntrustSplit
        {
            get { return GetValue<bool>(() => IsSupportCreditEntrustSplit); }
            set { SetValue(() => IsSupportCreditEntrustSplit, value); }
        }
        /// <summary>
        /// 当前账户的风险等级
        /// </summary>
        private int CorpRiskLevel { get { return SelectedUser.CorpRiskLevel; } }
        /// <summary>
        /// True only when the selected account's ProfFlag is the char '1'; any other char gives
        /// false. Because it reads through SelectedUser, the result changes when UseCredit does.
        /// </summary>
        private bool ENABLE_PROF { get { return SelectedUser.ProfFlag == '1'; } }

        /// <summary>
        /// 拆单开关
        /// </summary>
        private bool ENABLE_SPLIT { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("ENABLE_SPLIT"); } }

        /// <summary>
        /// 默认拆单数量
        /// </summary>
        private double DEFAULT_SPLIT_NUM { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<double>("DEFAULT_SPLIT_NUM"); } }
        /// <summary>
        /// 默认拆单间距
        /// </summary>
        private double DEFAULT_SPLIT_INTERVAL { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<double>("DEFAULT_SPLIT_INTERVAL"); } }
        /// <summary>
        /// 拆单功能禁单联动
        /// </summary>
        private bool DEFAULT_SPLIT_LINKAGE { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("DEFAULT_SPLIT_LINKAGE"); } }
        /// <summary>
        /// 委托方向
        /// 0表示拆单方向一致
        /// 1表示顺向拆单
        /// -1表示逆向拆单
        /// </summary>
        private int DEFAULT_SPLIT_TYPE { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<int>("DEFAULT_SPLIT_TYPE"); } }
        /// <summary>
        /// 拆单默认使用触发方式
        /// </summary>
        private bool DEFAULT_ENABLE_SPLIT_TRIGGER { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("DEFAULT_ENABLE_SPLIT_TRIGGER"); } }
        /// <summary>
        /// 拆单是否需要确认
        /// </summary>
        private bool DEFAULT_SPLIT_CONFIRM { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("DEFAULT_SPLIT_CONFIRM"); } }

        /// <summary>
        /// Returns the constant 1 whatever the account, stock or side.
        /// </summary>
        private double GetIncrement { get { return 1; } }

        /// <summary>
        /// Like the split settings above, these three flags call SettingService.Read on every get,
        /// so a changed setting is seen on the next read without any reload here.
        /// </summary>
        private bool SETTING_FLAG_1 { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("SETTING_FLAG_1"); } }
        private bool SETTING_FLAG_2 { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("SETTING_FLAG_2"); } }
        private bool SETTING_FLAG_3 { get { return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("SETTING_FLAG_3"); } }

        /// <summary>
        /// 买入区域的焦点元素
        /// </summary>
        private FocusedElement BuyFocusedElement { get { return FocusedElement.GrabLimitUpBuy; } }
        /// <summary>
        /// 卖出区域的焦点元素
        /// </summary>
        private FocusedElement SellFocusedElement { get { return FocusedElement.GrabLimitUpSell; } }

        /// <summary>
        /// 当前焦点面板
        /// </summary>
        public FocusedPanel FocusedPanel
        {
            // Tracks which panel has focus, while BuyFocusedElement and SellFocusedElement always
            // return their fixed GrabLimitUp values regardless of this.
            get { return GetValue<FocusedPanel>(() => FocusedPanel); }
            set { SetValue(() => FocusedPanel, value); }
        }

        /// <summary>
        /// 行情面板
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            // Typed as the IQuotationPanel interface, so any implementation can be assigned.
            get { return GetValue<IQuotationPanel>(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        /// <summary>
        /// 是否联动证券代码
        /// </summary>
        public bool IsStockCodeRelation
        {
            get { return GetValue<bool>(() => IsStockCodeRelation); }
            // Each change runs OnIsStockCodeRelationChanged through SetValue's callback.
            set { SetValue(() => IsStockCodeRelation, value, () => OnIsStockCodeRelationChanged()); }
        }
        /// <summary>
        /// 快捷购买是否启用
        /// </summary>
        public bool IsRegistration
        {
            // Plain flag with no change callback, unlike the linkage switch above.
            get { return GetValue<bool>(() => IsRegistration); }
            set { SetValue(() => IsRegistration, value); }
        }

        /// <summary>
        /// 买入阶段：当前报价
        /// </summary>
        public QuoteCode QuoteCodeBuy
        {
            // Buy-side quote; the sell side keeps its own QuoteCodeSell, so the two sides can show
            // different stocks.
            get { return GetValue<QuoteCode>(() => QuoteCodeBuy); }
            set { SetValue(() => QuoteCodeBuy, value); }
        }
        /// <summary>
        /// 买入股票代码
        /// </summary>
        public string StockCodeBuy
        {
            get { return GetValue<string>(() => StockCodeBuy); }
            set { SetValue(() => StockCodeBuy, value); }
        }

        /// <summary>
        /// 买入交易所类型
        /// </summary>
        public string ExchangeTypeBuy
        {
            get { return GetValue<string>(() => ExchangeTypeBuy); }
            set { SetValue(() => ExchangeTypeBuy, value); }
        }

        /// <summary>
        /// 买入股票交易类型
        /// </summary>
        public string StockTypeBuy
        {
            get { return GetValue<string>(() => StockTypeBuy); }
            set { SetValue(() => StockTypeBuy, value); }
        }
        /// <summary>
        /// 买入-委托属性集合
        /// </summary>
        public ObservableCollection<ConfigItem> EntrustPropsBuy
        {
            // The whole collection is replaced through the setter; the bound list changes only
            // when a new collection is assigned or items are edited in place.
            get { return GetValue<ObservableCollection<ConfigItem>>(() => EntrustPropsBuy); }
            set { SetValue(() => EntrustPropsBuy, value); }
        }
        /// <summary>
        /// 买入-委托属性
        /// </summary>
        public string EntrustPropBuy
        {
            get { return GetValue<string>(() => EntrustPropBuy); }
            // Shares EntrustPropSellChangedExec with the sell side. The buy setter passes '1' and
            // EntrustPropSell passes '2', so the one handler can tell which side changed.
            set { SetValue(() => EntrustPropBuy, value, () => EntrustPropSellChangedExec('1')); }
        }
        /// <summary>
        /// 买入-委托价格
        /// </summary>
        public double? EntrustPriceBuy
        {
            // Nullable, so the price can be empty. Each change runs OnEntrustPriceBuyChanged.
            get { return GetValue<double?>(() => EntrustPriceBuy); }
            set { SetValue(() =>
                 EntrustPriceBuy, value, () => OnEntrustPriceBuyChanged()); }
        }
        /// <summary>
        /// 买入价格输入最小间距
        /// </summary>
        public double EntrustPriceBuyInterval
        {
            // Pairs with BuyPricePrecision: this sets the spacing between valid price inputs, and
            // the precision sets how many decimals are allowed.
            get { return GetValue<double>(() => EntrustPriceBuyInterval); }
            set { SetValue(() => EntrustPriceBuyInterval, value); }
        }

        /// <summary>
        /// 买入价格输入精度
        /// </summary>
        public int BuyPricePrecision
        {
            get { return GetValue<int>(() => BuyPricePrecision); }
            set { SetValue(() => BuyPricePrecision, value); }
        }
        /// <summary>
        /// 买入-委托数量
        /// </summary>
        public int? EntrustAmountBuy
        {
            // Nullable int, so the amount can be empty. The upper limit is int.MaxValue, which is
            // 2,147,483,647. Each change runs OnEntrustAmountBuyChanged.
            get { return GetValue<int?>(() => EntrustAmountBuy); }
            set { SetValue(() => EntrustAmountBuy, value, () => OnEntrustAmountBuyChanged()); }
        }
        /// <summary>
        /// 买入委托数量输入最小间距
        /// </summary>
        public int EntrustAmountBuyInterval
        {
            // Step used by the amount input, separate from the price step above.
            get { return GetValue<int>(() => EntrustAmountBuyInterval); }
            set { SetValue(() => EntrustAmountBuyInterval, value); }
        }
        /// <summary>
        /// 买入-委托金额
        /// </summary>
        public double? EntrustBalanceBuy
        {
            get { return GetValue<double?>(() => EntrustBalanceBuy); }
            // A balance edit is routed to UpdateEntrustAmountByBalance with the buy marker '1',
            // the same char the buy order property passes, so the amount can be derived from money
            // rather than typed in.
            set { SetValue(() => EntrustBalanceBuy, value, () => { UpdateEntrustAmountByBalance('1'); }); }
        }
        /// <summary>
        /// 买入-可委托数量
        /// </summary>
        public int? EnableAmountBuy
        {
            // Nullable with no callback, so it is only shown and is not pushed back into other
            // fields by this setter.
            get { return GetValue<int?>(() => EnableAmountBuy); }
            set { SetValue(() => EnableAmountBuy, value); }
        }
        /// <summary>
        /// 买入委托数量单位（一手N股）
        /// 在下单时以委托数量除以此单位得出下单手数
        /// </summary>
        public string EntrustAmountUnitBuy
        {
            // Stored as a string, so the lot division described above needs a numeric parse. For
            // example, amount 500 with unit "100" gives 5 lots.
            get { return GetValue<string>(() => EntrustAmountUnitBuy); }
            set { SetValue(() => EntrustAmountUnitBuy, value); }
        }

        /// <summary>
        /// 买入交易按钮是否处于倒计时状态
        /// </summary>
        public bool IsWaitingBuy
        {
            // Set with no callback, so flipping it triggers nothing in this class beyond what
            // SetValue itself does.
            get { return GetValue<bool>(() => IsWaitingBuy); }
            set { SetValue(() => IsWaitingBuy, value); }
        }
        /// <summary>
        /// 买入拆单操作类型，默认方式委托
        /// </summary>
        public SplitTypeEnum SplitTypeBuy
        {
            get { return GetValue<SplitTypeEnum>(() => SplitTypeBuy); }
            // Unlike the settings-backed DEFAULT_SPLIT_TYPE, this value is per panel and bindable.
            set { SetValue(() => SplitTypeBuy, value); }
        }
        /// <summary>
        /// 买入委托数量类型集合
        /// </summary>
        public ObservableCollection<EntrustAmountType> EntrustAmountTypeBuyList
        {
            get { return GetValue<ObservableCollection<EntrustAmountType>>(() => EntrustAmountTypeBuyList); }
            // The list of choices, and EntrustAmountTypeBuy below holds the chosen one. Neither
            // setter has a callback.
            set { SetValue(() => EntrustAmountTypeBuyList, value); }
        }
        /// <summary>
        /// 买入委托数量类型
        /// </summary>
        public EntrustAmountType EntrustAmountTypeBuy
        {
            get { return GetValue<EntrustAmountType>(() => EntrustAmountTypeBuy); }
            set { SetValue(() => EntrustAmountTypeBuy, value); }
        }
        /// <summary>
        /// 卖出阶段：当前报价
        /// </summary>
        public QuoteCode QuoteCodeSell
        {
            // Sell-side counterpart of QuoteCodeBuy.
            get { return GetValue<QuoteCode>(() => QuoteCodeSell); }
            set { SetValue(() => QuoteCodeSell, value); }
        }

        /// <summary>
        /// 卖出阶段：证券代码
        /// </summary>
        public string StockCodeSell
        {
            // Kept apart from StockCodeBuy so the sell side can hold a different stock from the
            // buy side.
            get { return GetValue<string>(() => StockCodeSell); }
            set { SetValue(() => StockCodeSell, value); }
        }

        /// <summary>
        /// 卖出阶段：交易所类别
        /// </summary>
        public string ExchangeTypeSell
        {
            // Exchange for the sell side, set independently of ExchangeTypeBuy.
            get { return GetValue<string>(() => ExchangeTypeSell); }
            set { SetValue(() => ExchangeTypeSell, value); }
        }


        /// <summary>
        /// 卖出阶段：证券交易类别
        /// </summary>
        public string StockTypeSell
        {
            // Sell-side stock type, the counterpart of StockTypeBuy.
            get { return GetValue<string>(() => StockTypeSell); }
            set { SetValue(() => StockTypeSell, value); }
        }

        /// <summary>
        /// 卖出阶段：当前委托属性集合
        /// </summary>
        public ObservableCollection<ConfigItem> EntrustPropsSell
        {
            // Separate from EntrustPropsBuy, so each side can offer a different set of order
            // properties.
            get { return GetValue<ObservableCollection<ConfigItem>>(() => EntrustPropsSell); }
            set { SetValue(() => EntrustPropsSell, value); }
        }

        /// <summary>
        /// 卖出阶段：委托属性
        /// </summary>
        public string EntrustPropSell
        {
            get { return GetValue<string>(() => EntrustPropSell); }
            // Passes '2', the sell marker, into the same handler the buy side calls with '1'.
            set { SetValue(() => EntrustPropSell, value, () => EntrustPropSellChangedExec('2')); }
        }

        /// <summary>
        /// 卖出阶段：委托价格
        /// </summary>
        public double? EntrustPriceSell
        {
            get { return GetValue<double?>(() => EntrustPriceSell); }
            // Each change runs OnEntrustPriceSellChanged, mirroring OnEntrustPriceBuyChanged on
            // the buy side.
            set { SetValue(() => EntrustPriceSell, value, () => OnEntrustPriceSellChanged()); }
        }

    }
}
