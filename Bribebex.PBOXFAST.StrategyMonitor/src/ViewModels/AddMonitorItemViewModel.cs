/*
 * Backs a dialog that adds or updates one monitor item: the user picks a strategy, a security, a
 * monitor type (buy, sell, margin variants or cancel), a price rule and either an amount or a
 * balance, and OK publishes an AddMonitorMessage that carries the view model itself. Property
 * setters pass change actions to SetValue, so choosing a strategy creates a Strategy by reflection
 * and filters the monitor types, while price, price-rule and monitor-type changes start a new
 * available-amount query. Setting the balance converts it into an amount, and ratio buttons or an
 * amount-type switch convert back. The opener sets QuoteCodeInternal, StockCodeInternal,
 * AddMonitorWindowType and selectMonitorItem before OnOpened copies them into the bound
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using Bribebex.PBOXFAST.StrategyMonitor.Messages;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PBOXFAST.StrategyMonitor.ViewModels
{
    /// <summary>
    /// CreationPolicy.NonShared makes MEF build a new instance for every request under this
    /// contract, so each opened dialog has its own selections and its own Strategy object.
    /// </summary>
    [Export("AddMonitorItemViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddMonitorItemViewModel : Plugin
    {
        #region Property

        /// <summary>
        /// System config section whose items list the selectable strategies; InitTradeStrategyInfos
        /// reads each item's Name and the attribute named by StrategyClassAttribute.
        /// </summary>
        private const string StrategyConfigName = "StrategyConfigName";
        /// <summary>
        /// Item attribute holding the type name that InitStrategy passes to
        /// Assembly.CreateInstance.
        /// </summary>
        private const string StrategyClassAttribute = "StrategyClassAttribute";
        /// <summary>
        /// StockType value for which UpdateEntrustBalance and UpdateEntrustAmount use the
        /// thousand-based conversion instead of price times unit step.
        /// </summary>
        private const string ThousandUnitStockType = "ThousandUnitStockType";

        /// <summary>
        /// Every monitor type the account may use, built once by InitMonitorTypeList;
        /// RefreshMonitorTypeList filters it into MonitorTypeList, which holds these same objects.
        /// </summary>
        List<MonitorType> _monitorTypeList;
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        public ObservableCollection<StrategyInfo> TradeStrategyInfos
        {
            get { return GetValue(() => TradeStrategyInfos); }
            set { SetValue(() => TradeStrategyInfos, value); }
        }

        public StrategyInfo TradeStrategyInfo
        {
            get { return GetValue(() => TradeStrategyInfo); }
            // SetValue receives InitStrategy as the change action, so picking a strategy creates a
            // new Strategy object and filters the monitor types again.
            set { SetValue(() => TradeStrategyInfo, value, () => InitStrategy()); }
        }

        public bool IsAdd
        {
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        /// <summary>
        /// Staging value set by whoever opens the dialog; OnOpened copies it into QuoteCode.
        /// </summary>
        public QuoteCode QuoteCodeInternal { get; set; }

        /// <summary>
        /// Staging value copied into StockCode by OnOpened.
        /// </summary>
        public string StockCodeInternal { get; set; }

        /// <summary>
        /// Filled from the stock lookup reply after a code is chosen, or derived from the market
        /// code in UpdateAmountInfo while still empty; HandleOkCommand copies it onto Strategy.
        /// </summary>
        public string ExchangeType { get; private set; }

        public string StockType { get; set; }

        /// <summary>
        /// Key is the strategy class name and Value the display name, in config order; InitStrategy
        /// matches on Value.
        /// </summary>
        public IList<KeyValuePair<string, string>> strategyTypes { get; set; }

        /// <summary>
        /// Pair chosen by InitStrategy; its Key is used again to create a fresh Strategy when
        /// continuous input resets the form.
        /// </summary>
        public KeyValuePair<string, string> strategyType { get; set; }

        /// <summary>
        /// Passed unchanged into AddMonitorMessage.MonitorItem on OK.
        /// </summary>
        public MonitorItem selectMonitorItem { get; set; }

        /// <summary>
        /// Set before the dialog opens; only AddMonitorWindowType.Update turns IsAdd off in
        /// OnOpened.
        /// </summary>
        public AddMonitorWindowType AddMonitorWindowType { get; set; }

        public string StockCode
        {
            get
            {
                return GetValue(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }

        public QuoteCode QuoteCode
        {
            get
            {
                return GetValue(() => QuoteCode);
            }
            set
            {
                SetValue(() => QuoteCode, value);
            }
        }

        public IStrategy Strategy
        {
            get
            {
                return GetValue(() => Strategy);
            }
            set
            {
                SetValue(() => Strategy, value);
            }
        }

        public ObservableCollection<MonitorType> MonitorTypeList
        {
            get
            {
                return GetValue(() => MonitorTypeList);
            }
            set
            {
                SetValue(() => MonitorTypeList, value);
            }
        }

        public MonitorType MonitorType
        {
            get
            {
                return GetValue(() => MonitorType);
            }
            set
            {
                // ChangeMonitorType runs after each change, because buy and sell offer different
                // HK order types and the available amount depends on direction and account.
                SetValue(() => MonitorType, value, () => ChangeMonitorType());
            }
        }

        public EntrustPriceType EntrustPriceType
        {
            get
            {
                return GetValue(() => EntrustPriceType);
            }
            set
            {
                // Price rule, price and offset all feed the price used by the amount queries, so a
                // change to any of them starts UpdateAmountInfo again.
                SetValue(() => EntrustPriceType, value, () => UpdateAmountInfo());
            }
        }

        public Double EntrustPrice
        {
            get
            {
                return GetValue(() => EntrustPrice);
            }
            set
            {
                SetValue(() => EntrustPrice, value, () => UpdateAmountInfo());
            }
        }

        public Int32 EntrustPriceOffset
        {
            get
            {
                return GetValue(() => EntrustPriceOffset);
            }
            set
            {
                SetValue(() => EntrustPriceOffset, value, () => UpdateAmountInfo());
            }
        }

        public EntrustAmountType EntrustAmountType
        {
            get
            {
                return GetValue(() => EntrustAmountType);
            }
            set
            {
                // ChangeEntrustAmountType recomputes the other figure, so switching between fixed
                // amount and fixed balance keeps the two in step.
                SetValue(() => EntrustAmountType, value, () => ChangeEntrustAmountType());
            }
        }

        public ObservableCollection<EntrustAmountType> EntrustAmountTypeList
        {
            get
            {
                return GetValue(() => EntrustAmountTypeList);
            }
            set
            {
                SetValue(() => EntrustAmountTypeList, value);
            }
        }

        public Int32 EntrustAmount
        {
            get
            {
                return GetValue(() => EntrustAmount);
            }
            set
            {
                // No change action here: a typed amount does not update EntrustBalance; only the
                // ratio buttons and an amount-type switch recompute the balance.
                SetValue(() => EntrustAmount, value);
            }
        }

        public Double EntrustBalance
        {
            get
            {
                return GetValue(() => EntrustBalance);
            }
            set
            {
                // UpdateEntrustAmount runs after each change and sets EntrustAmount, which has no
                // change action, so the pair does not loop.
                SetValue(() => EntrustBalance, value, () => UpdateEntrustAmount());
            }
        }

        public bool IsContinuous
        {
            get
            {
                return GetValue(() => IsContinuous);
            }
            set
            {
                // When true, OK publishes the item, clears part of the inputs and leaves the
                // dialog open for the next entry instead of closing it.
                SetValue(() => IsContinuous, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return GetValue(() => IsEnabled);
            }
            set
            {
                SetValue(() => IsEnabled, value);
            }
        }

        /// <summary>
        /// 合并拆分类型
        /// </summary>
        public SplitTypeEnum SplitType
        {
            get
            {
                return GetValue(() => SplitType);
            }
            set
            {
                SetValue(() => SplitType, value);
            }
        }

        /// <summary>
        /// 证券委托合并拆分是否支持
        /// </summary>
        public bool IsSupportSecuEntrustSplit
        {
            get
            {
                return GetValue(() => IsSupportSecuEntrustSplit);
            }
            set
            {
                SetValue(() => IsSupportSecuEntrustSplit, value);
            }
        }

        /// <summary>
        /// 融资融券委托拆分是否支持
        /// </summary>
        public bool IsSupportCrdtEntrustSplit
        {
            get
            {
                return GetValue(() => IsSupportCrdtEntrustSplit);
            }
            set
            {
                SetValue(() => IsSupportCrdtEntrustSplit, value);
            }
        }

        /// <summary>
        /// true：港股
        /// </summary>
        public bool IsHKCode
        {
            // Set in HandleStockCodeSelectedCommand when the exchange type is SEHK or SZHK;
            // InputService, UpdateAmountInfo and ChangeMonitorType branch on it.
            get { return GetValue(() => IsHKCode); }
            set { SetValue(() => IsHKCode, value); }
        }

        /// <summary>
        /// 港股委托类型
        /// </summary>
        public ObservableCollection<ConfigItem> HKEntrustProps
        {
            get { return GetValue(() => HKEntrustProps); }
            set { SetValue(() => HKEntrustProps, value); }
        }

        public string HKEntrustProp
        {
            get { return GetValue(() => HKEntrustProp); }
            set
            {
                // OnHKEntrustPropChanged reloads the price level list, which depends on the order
                // type, and recalculates the available amount.
                SetValue(() => HKEntrustProp, value, () => OnHKEntrustPropChanged());
            }
        }

        /// <summary>
        /// 港股买入盘价挡位
        /// </summary>
        public ObservableCollection<ConfigItem> HKPriceLevelInfos
        {
            get { return GetValue(() => HKPriceLevelInfos); }
            set { SetValue(() => HKPriceLevelInfos, value); }
        }

        public string HKPriceLevelInfo
        {
            get { return GetValue(() => HKPriceLevelInfo); }
            set
            {
                // Holds a config item key; QueryEnableBuyAmount parses it with int.Parse into
                // MaxPriceLevels for HK buy queries.
                SetValue(() => HKPriceLevelInfo, value);
            }
        }

        /// <summary>
        /// 可用数量
        /// </summary>
        public Int32? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            // Null means unknown: UpdateAmountInfo clears it first and sets it only when a query
            // succeeds, and the full-ratio button treats null as 0.
            set { SetValue(() => EnableAmount, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The order of steps matters: _monitorTypeList must exist before a strategy is selected,
        /// because selecting the first strategy runs InitStrategy and RefreshMonitorTypeList, which
        /// also sets MonitorType; setting EntrustAmountType later runs UpdateEntrustAmount, which
        /// reads MonitorType.
        /// </summary>
        public AddMonitorItemViewModel()
        {
            // This view model and the quotation panel below are both put in group 193, and quote
            // code messages carry this.GroupId.
            UpdateGroup(193);
            // If the lookup returns null, the cast keeps null and the ?. call skips UpdateGroup.
            this.QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            ((IPlugin)QuotationPanel)?.UpdateGroup(193);

            this.InitMonitorTypeList();
            this.InitTradeStrategyInfos();
            // Setting the price type runs UpdateAmountInfo; with no stock code yet, IsValidInput
            // fails and the call only clears EnableAmount.
            this.EntrustPriceType = EntrustPriceType.FixedPrice;
            this.EntrustAmountTypeList = new ObservableCollection<EntrustAmountType>() { EntrustAmountType.FixedAmount, EntrustAmountType.FixedBalance };
            this.EntrustAmountType = EntrustAmountType.FixedAmount;
            this.SplitType = SplitTypeEnum.NoSplit;

            // Both split flags are read once here; HandleOkCommand rejects a split on margin types
            // '9' and '7' when the credit flag is false.
            this.IsSupportSecuEntrustSplit = Bribebex.PTrade.Core.TradeHelper.GetTerminalConfig(1002);
            this.IsSupportCrdtEntrustSplit = Bribebex.PTrade.Core.TradeHelper.GetTerminalConfig(1003);
            this.IsContinuous = false;
            this.IsEnabled = true;
        }
        #endregion

        #region Override

        /// <summary>
        /// Runs when the dialog opens, after the opener has set the staging properties. Setting
        /// QuoteCode and StockCode directly starts no stock lookup, so StockType stays unset until
        /// a code is selected, and UpdateAmountInfo derives ExchangeType from the market code when
        /// needed.
        /// </summary>
        public override void OnOpened()
        {
            this.QuoteCode = this.QuoteCodeInternal;
            this.StockCode = this.StockCodeInternal;

            if (this.QuoteCode != null)
            {
                // Publishes the preset code at once, the same way a user selection does.
                SetH5QuoteCode(QuoteCode);
            }
            this.IsAdd = (this.AddMonitorWindowType == AddMonitorWindowType.Update) ? false : true;
            if (IsAdd)
            {
                this.FocusedElement = FocusedElement.StockCode;
            }

            // Filters against the current Strategy while keeping a matching selection, then builds
            // the HK order type and price level lists; these read MonitorType.EntrustBS and take
            // First or index 0, so the config must hold the needed entries.
            RefreshMonitorTypeList();
            InitHKEntrustProps();
            InitHKPriceLevelInfoProps();
        }

        #endregion

        #region Commands

        public DelegateCommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(HandleStockCodeSelectedCommand);
            }
        }

        /// <summary>
        /// Runs when a code is picked in the quote input. It rejects exchange types that
        /// IsVaildToolCode refuses, publishes the code, looks up the stock info and, on success,
        /// stores code, exchange type and stock type before refreshing the available amount. Being
        /// async void, any exception it raises is not returned to the command.
        /// </summary>
        private async void HandleStockCodeSelectedCommand()
        {
            var quoteCode = this.QuoteCode;
            if (quoteCode != null)
            {
                // Converts the quote's market code into the trading exchange type used by every
                // later query.
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(quoteCode.MarketCode);
                if (!CompanyService.Instance.GetCompany(this.SecuUser).IsVaildToolCode(exchangeType))
                {
                    MessageBox.Error("合约有误，不能下单。");
                    return;
                }

                this.SetH5QuoteCode(quoteCode);
                // Set before InputService, which takes the HK lookup path when this is true.
                this.IsHKCode = (exchangeType == "SEHK" || exchangeType == "SZHK");

                var response = await InputService(quoteCode.ProdCode, exchangeType);
                if (!response.HasError)
                {
                    // StockCode now equals QuoteCode.ProdCode, which IsValidInput requires before
                    // any amount query runs.
                    this.StockCode = quoteCode.ProdCode;
                    // Exchange type and stock type come from the server reply and drive the step
                    // lookups in the amount and balance conversions.
                    this.ExchangeType = response.Response.ExchangeType;
                    this.StockType = response.Response.StockType;

                    // Called explicitly because these property setters have no change action.
                    UpdateAmountInfo();
                }
                else
                {
                    // On failure StockCode, ExchangeType and StockType keep their previous values.
                    MessageBox.Error(response.ErrorInfo);
                }
            }
        }

        /// <summary>
        /// 设置委托监控界面的当前行情代码
        /// </summary>
        private void SetH5QuoteCode(QuoteCode quoteCode)
        {
            //发布事件通知委托监控界面设置当前行情代码
            var eventAction = new H5QuoteCodeMessage
            {
                QuoteCode = quoteCode,
                GroupId = this.GroupId
            };

            // Subscribers to H5QuoteCodeMessage receive the code together with this view model's
            // GroupId.
            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(eventAction);
        }

        public ICommand StockCodeChangedCommand
        {
            get
            {
                return new DelegateCommand(OnStockCodeChanged);
            }
        }

        /// <summary>
        /// Bound to edits of the stock code box: once the text no longer matches the selected
        /// quote, the stale EnableAmount is cleared, and nothing is queried again until a code is
        /// selected.
        /// </summary>
        protected virtual void OnStockCodeChanged()
        {
            if (!IsValidInput())
            {
                EnableAmount = null;
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(HandleOkCommand);
            }
        }

        /// <summary>
        /// Checks the form in a fixed order and stops at the first failure with a message; on
        /// success it hands the whole view model to subscribers through AddMonitorMessage, then
        /// either closes the dialog or resets it for the next item.
        /// </summary>
        private void HandleOkCommand()
        {
            // IsIdle stays false through validation and publishing; every return path sets it back
            // to true.
            this.IsIdle = false;

            if (!IsValidInput())
            {
                MessageBox.Warn("请输入在证券信息区输入合约。", "添加监控");
                this.IsIdle = true;
                return;
            }
            // Only FixedPrice needs a typed price; the quote-based types compute theirs from the
            // snapshot.
            if (EntrustPriceType == EntrustPriceType.FixedPrice && EntrustPrice <= 0)
            {
                MessageBox.Warn("请输入有效的价格。", "添加监控");
                this.IsIdle = true;
                return;
            }
            // In FixedBalance mode the amount is derived from the balance, so a zero amount is not
            // rejected here.
            if (EntrustAmountType == EntrustAmountType.FixedAmount && EntrustAmount <= 0)
            {
                MessageBox.Warn("请输入有效的委托数量。", "添加监控");
                this.IsIdle = true;
                return;
            }

            // When margin split is not supported, entrust types '9' and '7' may only be placed
            // with NoSplit.
            if (!IsSupportCrdtEntrustSplit && SplitType != SplitTypeEnum.NoSplit && new[] { '9', '7' }.Contains(MonitorType.EntrustType))
            {
                MessageBox.Info("融资融券委托不能使用合并委托。", "添加监控");
                this.IsIdle = true;
                return;
            }

            // Any entrust type other than '0' is a margin type and needs the credit account.
            if (MonitorType.EntrustType != '0' && this.CreUser == null)
            {
                MessageBox.Info("当前所属节点未设置融资融券账户！", "添加监控");
                this.IsIdle = true;
                return;
            }

            // Exchange type and stock type from the last successful stock lookup are copied onto
            // the strategy just before publishing.
            this.Strategy.ExchangeType = ExchangeType;
            this.Strategy.StockType = StockType;

            // The message carries this view model, so subscribers read every setting from it; in
            // continuous mode several properties are reset right after Publish returns, and
            // Strategy is replaced by a new object.
            var eventAction = new AddMonitorMessage
            {
                AddMonitorItemViewModel = this,
                AddMonitorWindowType = AddMonitorWindowType,
                MonitorItem = selectMonitorItem
            };

            this.EventAggregator.GetEvent<PubSubEvent<AddMonitorMessage>>().Publish(eventAction);
            if (!IsContinuous)
            {
                // TryClose(true) closes the dialog with a positive result, while Cancel closes it
                // with false.
                TryClose(true);
            }
            else
            {
                // Only code, split, price, offset and amount are reset; strategy, monitor type,
                // price and amount types, balance and HK choices carry over to the next item.
                // Setting price and offset runs UpdateAmountInfo, which only clears EnableAmount
                // because the code is now empty.
                this.QuoteCode = null;
                this.StockCode = null;
                this.SplitType = SplitTypeEnum.NoSplit;
                this.EntrustPrice = 0;
                this.EntrustPriceOffset = 0;
                this.EntrustAmount = 0;

                // QuoteCode is null at this point, so a null code is published to clear the quote
                // shown for the previous item.
                this.SetH5QuoteCode(QuoteCode);

                // A new Strategy of the same class is created, so the next item does not share the
                // object already handed to subscribers.
                Assembly asm = typeof(IStrategy).Assembly;
                this.Strategy = asm.CreateInstance(strategyType.Key) as Bribebex.PBOXFAST.Strategy.Strategy;

                this.FocusedElement = FocusedElement.StockCode;
            }
            this.IsIdle = true;
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(HandleCancelCommand);
            }
        }

        /// <summary>
        /// Closes with a negative result and publishes nothing.
        /// </summary>
        private void HandleCancelCommand()
        {
            TryClose(false);
        }

        public ICommand SplitSettingCommand
        {
            get
            {
                return new DelegateCommand(HandleSplitSettingCommand);
            }
        }

        /// <summary>
        /// Opens the system settings dialog on the entrust split page; the menu message is
        /// published before ShowDialog, which shows the dialog modally, so the page choice is sent
        /// before the dialog appears.
        /// </summary>
        void HandleSplitSettingCommand()
        {
            var view = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);

            var message = new SettingMenuSelectMessage()
            {
                IsParentMenu = false,
                SelectMeunName = TradeConstants.EntrustSplitSettingView
            };

            this.EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);

            this.WindowManager.ShowDialog(view);
        }

        public ICommand AdjustEntrustRatioCommand
        {
            get
            {
                return new DelegateCommand<int>(HandleAdjustEntrustRatioCommand);
            }
        }

        /// <summary>
        /// Fills EntrustAmount with a share of the available amount. Ratio 1 takes EnableAmount as
        /// it is; other ratios divide it with integer division and round down by the amount step of
        /// the account's node type. For example, EnableAmount 1000 with ratio 3 gives 333 before
        /// step rounding, and a null EnableAmount counts as 0.
        /// </summary>
        private void HandleAdjustEntrustRatioCommand(int ratio)
        {
            if (ratio == 1)
            {
                EntrustAmount = EnableAmount ?? 0;
            }
            else
            {
                var nodeType = this.SecuUser.NodeType;
                // Margin types follow the step rules of the credit account's node.
                if (MonitorType.EntrustType != '0' && this.CreUser != null)
                {
                    nodeType = this.CreUser.NodeType;
                }

                var unitStep = TradeHelper.GetAmountStep(StockType, ExchangeType, nodeType);
                // A zero or negative ratio, or a step that is not positive, leaves EntrustAmount
                // unchanged and avoids a division by zero.
                if (ratio > 0 && unitStep > 0)
                {
                    EntrustAmount = Utility.Round((EnableAmount ?? 0) / ratio, unitStep, RoundType.Floor);
                }
            }

            // In fixed balance mode the balance is recomputed from the new amount; setting
            // EntrustBalance then runs UpdateEntrustAmount, which derives the amount from that
            // balance again.
            if (EntrustAmountType == EntrustAmountType.FixedBalance)
            {
                UpdateEntrustBalance();
            }
        }

        /// <summary>
        /// 计算可用数量
        /// </summary>
        private async void UpdateAmountInfo()
        {
            // Recomputes EnableAmount for the selected code, monitor type and price. Plain types
            // ('0') query the buyable amount for buys, or look up the stock info and then the
            // sellable amount for any other direction; margin types ask the credit account for its
            // maximum. Several setters start it without awaiting, so calls can overlap and the
            // last one to finish sets the value. It is cleared first so an old figure is not shown
            // while queries run or after they fail.
            EnableAmount = null;

            // 只有选中合约时，才会看可买
            // 当前是卖出状态时，需要查询可卖
            if (IsValidInput() && MonitorType != null)
            {
                // A code set through OnOpened has no exchange type yet, so it is derived from the
                // market code here.
                if (string.IsNullOrEmpty(this.ExchangeType))
                {
                    this.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.QuoteCode.MarketCode);
                }

                if (this.MonitorType.EntrustType == '0')
                {
                    // Quote-based price types compute the price from the snapshot with the
                    // securities account's node type.
                    double entrustPrice = EntrustPriceType == EntrustPriceType.FixedPrice ? this.EntrustPrice : CalculateEntrustPrice(this.SecuUser.NodeType);
                    if (MonitorType.EntrustBS == '1')
                    {
                        // A zero price, from an empty fixed price or a missing quote level, skips
                        // the query and leaves EnableAmount null.
                        if (entrustPrice > 0)
                        {
                            // HK codes send the chosen HK order type; all other codes send "P".
                            var enableBuyQueryResponse = await this.QueryEnableBuyAmount(this.ExchangeType, this.StockCode, entrustPrice, this.IsHKCode ? this.HKEntrustProp : "P", '1');
                            if (!enableBuyQueryResponse.HasError)
                            {
                                this.EnableAmount = enableBuyQueryResponse.Response.EnableBuyAmount;
                            }
                        }
                    }
                    else
                    {
                        // Reached for any EntrustBS other than '1', so cancel ('3') also gets a
                        // sellable amount; this path does not require a positive price.
                        var stockInfoResponse = await this.InputService(this.StockCode, this.ExchangeType);
                        if (!stockInfoResponse.HasError)
                        {
                            var enableSellResponse = await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableSellAmount(stockInfoResponse.Response, entrustPrice, this.IsHKCode ? this.HKEntrustProp : "P");
                            EnableAmount = enableSellResponse;
                        }
                        else
                        {
                            EnableAmount = null;
                        }
                    }
                }
                else
                {
                    if (this.CreUser != null)
                    {
                        var entrustPrice = EntrustPriceType == EntrustPriceType.FixedPrice ? this.EntrustPrice : CalculateEntrustPrice(this.CreUser.NodeType);
                        if (entrustPrice > 0)
                        {
                            // The margin query always sends "P" and takes both direction and
                            // entrust type from the monitor type.
                            var enableBuyQueryResponse = await this.QueryFinancingEnableBuyAmount(this.ExchangeType, this.StockCode, entrustPrice, "P", MonitorType.EntrustBS, MonitorType.EntrustType);
                            if (!enableBuyQueryResponse.HasError)
                            {
                                // Buy results are rounded down by the credit account's amount
                                // step; sell results are used unchanged.
                                var unitStep = TradeHelper.GetAmountStep(StockType, ExchangeType, CreUser.NodeType);
                                if (MonitorType.EntrustBS == '1')
                                {
                                    EnableAmount = Utility.Round(enableBuyQueryResponse.Response.EnableBuyAmount, unitStep, RoundType.Floor);
                                }
                                else
                                {
                                    EnableAmount = enableBuyQueryResponse.Response.EnableAmount;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Shown every time a margin type needs the amount while no credit account
                        // is set, so it can repeat as prices change.
                        MessageBox.Info("当前所属节点未设置融资融券账户！", "添加监控");
                    }
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Builds the full monitor type list: nine entries with credit rights and three without.
        /// Each Description must match the description of an ActionType value exactly, because
        /// RefreshMonitorTypeList pairs them only by that text.
        /// </summary>
        private void InitMonitorTypeList()
        {
            if (this.Global.HasCreditRight)
            {
                _monitorTypeList = new List<MonitorType>()
                {
                    new MonitorType()
                    {
                        // EntrustBS '1' buys, '2' sells and '3' cancels; EntrustType '0' uses the
                        // securities account, while '9', '6' and '7' need the credit account.
                        EntrustBS = '1',
                        EntrustType = '0',
                        Description = "买入",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '2',
                        EntrustType = '0',
                        Description = "卖出",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '1',
                        EntrustType = '9',
                        Description = "担保品买入",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '2',
                        EntrustType = '9',
                        Description = "担保品卖出",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '1',
                        EntrustType = '6',
                        Description = "融资买入",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '2',
                        EntrustType = '6',
                        Description = "卖券还款",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '2',
                        EntrustType = '7',
                        Description = "卖券还款和融券偿还",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '1',
                        EntrustType = '7',
                        Description = "买券还券",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '3',
                        EntrustType = '0',
                        Description = "撤单",
                    },
                };
            }
            else
            {
                _monitorTypeList = new List<MonitorType>()
                {
                    new MonitorType()
                    {
                        // Without credit rights this list holds only EntrustType '0' entries, so
                        // these entries never reach the margin checks and credit queries.
                        EntrustBS = '1',
                        EntrustType = '0',
                        Description = "买入",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '2',
                        EntrustType = '0',
                        Description = "卖出",
                    },

                    new MonitorType()
                    {
                        EntrustBS = '3',
                        EntrustType = '0',
                        Description = "撤单",
                    },
                };
            }
        }

        /// <summary>
        /// Loads the strategy choices from system config and selects the first one, which creates
        /// the Strategy through InitStrategy; with an empty config nothing is selected and Strategy
        /// stays unset.
        /// </summary>
        private void InitTradeStrategyInfos()
        {
            this.TradeStrategyInfos = new ObservableCollection<StrategyInfo>();
            // Cast to the concrete Global to reach its SystemConfig indexer.
            var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>(null);
            // Each config item gives its class attribute as Key and its Name as Value.
            this.strategyTypes = global.SystemConfig[StrategyConfigName].Items
                .Select(i => new KeyValuePair<string, string>(i.GetAttribute(StrategyClassAttribute), i.Name)).ToList();

            var strategyInfos = new List<StrategyInfo>();
            for (int i = 0; i < this.strategyTypes.Count; i++)
            {
                var strategyInfo = new StrategyInfo()
                {
                    StrategyName = this.strategyTypes[i].Value,
                    StrategyValue = this.strategyTypes[i].Key
                };
                strategyInfos.Add(strategyInfo);
            }

            this.TradeStrategyInfos = new ObservableCollection<StrategyInfo>(strategyInfos);
            if (this.TradeStrategyInfos.Count > 0)
            {
                // This assignment runs InitStrategy through the setter's change action.
                this.TradeStrategyInfo = this.TradeStrategyInfos[0];
            }
        }

        /// <summary>
        /// Matches the selected entry by display name, so with duplicate names the first config
        /// entry wins. Assembly.CreateInstance looks the class up in the assembly that defines
        /// IStrategy, and the as cast yields null if the type is missing or is not a Strategy. The
        /// monitor types are then filtered by the new strategy's allowed actions.
        /// </summary>
        private void InitStrategy()
        {
            if (this.TradeStrategyInfo == null)
            {
                return;
            }

            // A name not in strategyTypes leaves the current Strategy and strategyType as they
            // were.
            if (!this.strategyTypes.Any(x => x.Value == this.TradeStrategyInfo.StrategyName))
            {
                return;
            }

            this.strategyType = this.strategyTypes.First(x => x.Value == this.TradeStrategyInfo.StrategyName);
            Assembly asm = typeof(Bribebex.PBOXFAST.Strategy.IStrategy).Assembly;
            this.Strategy = asm.CreateInstance(this.strategyType.Key) as Bribebex.PBOXFAST.Strategy.Strategy;

            this.RefreshMonitorTypeList();
        }

        /// <summary>
        /// HK order types are rebuilt only for HK codes, since the buy side offers fewer of them;
        /// the available amount is recomputed on every change.
        /// </summary>
        private void ChangeMonitorType()
        {
            if (IsHKCode)
            {
                InitHKEntrustProps();
            }
            UpdateAmountInfo();
        }

        /// <summary>
        /// The price level list depends on the order type, and the HK order type is part of the
        /// amount query.
        /// </summary>
        private void OnHKEntrustPropChanged()
        {
            InitHKPriceLevelInfoProps();
            UpdateAmountInfo();
        }

        /// <summary>
        /// 根据委托数量计算委托金额
        /// </summary>
        private void UpdateEntrustBalance()
        {
            // Derives EntrustBalance from EntrustAmount, using the node type of whichever account
            // the monitor type trades through.
            var nodeType = this.SecuUser.NodeType;
            if (MonitorType.EntrustType != '0' && this.CreUser != null)
            {
                nodeType = this.CreUser.NodeType;
            }

            double entrustPrice = EntrustPriceType == EntrustPriceType.FixedPrice ? this.EntrustPrice : CalculateEntrustPrice(nodeType);
            // Thousand-unit types ignore price: the balance is amount times 1000 divided by the
            // amount step, floored to the balance step. Amount 25 with step 10 gives 2500, which a
            // balance step of 1000 floors to 2000. A zero amount leaves EntrustBalance unchanged.
            if (StockType == ThousandUnitStockType)
            {
                int amountStep = TradeHelper.GetAmountStep(StockType, ExchangeType, nodeType, "P", MonitorType.EntrustBS);
                double balance = EntrustAmount == 0 ? 0 : EntrustAmount * 1000d / amountStep;
                if (balance != 0)
                {
                    int balanceStep = TradeHelper.GetBalanceStep(StockType, ExchangeType, nodeType);
                    // Setting EntrustBalance runs UpdateEntrustAmount, which rewrites the amount
                    // from this floored balance.
                    EntrustBalance = Math.Floor(balance / balanceStep) * balanceStep;
                    return;
                }
            }
            else
            {
                // Other types multiply amount, unit step and price; for example 3 × 100 × 10.5 =
                // 3150, and a price of 0 gives a balance of 0.
                int unitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, nodeType);
                EntrustBalance = EntrustAmount * unitStep * entrustPrice;
            }
        }

        /// <summary>
        /// 根据委托金额计算委托数量
        /// </summary>
        private void UpdateEntrustAmount()
        {
            // Converts EntrustBalance back into EntrustAmount, using the same account choice for
            // the node type as UpdateEntrustBalance; it runs whenever EntrustBalance changes.
            var nodeType = this.SecuUser.NodeType;
            if (MonitorType.EntrustType != '0' && this.CreUser != null)
            {
                nodeType = this.CreUser.NodeType;
            }

            // Thousand-unit types: balance 2000 with amount step 10 gives 2000 / 1000 × 10 = 20,
            // truncated to an int.
            if (StockType == ThousandUnitStockType)
            {
                int amountStep = TradeHelper.GetAmountStep(StockType, ExchangeType, nodeType, "P", MonitorType.EntrustBS);
                EntrustAmount = (int)(EntrustBalance / 1000d * amountStep);
                return;
            }

            int unitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, nodeType);
            // Other types divide the balance by price times unit step, truncate, then round down
            // with a fixed step of 100; balance 10000 at price 10.5 and unit step 1 gives 952
            // before that rounding. A zero unit balance, such as no price yet, yields 0 instead of
            // a division by zero.
            double unitBalance = (EntrustPriceType == EntrustPriceType.FixedPrice ? this.EntrustPrice : CalculateEntrustPrice(nodeType)) * unitStep;
            EntrustAmount = unitBalance == 0 ? 0 : Utility.Round((int)(EntrustBalance / unitBalance), 100, RoundType.Floor);
        }

        /// <summary>
        /// Switching to fixed balance recomputes the balance from the current amount; switching to
        /// fixed amount recomputes the amount from the current balance.
        /// </summary>
        private void ChangeEntrustAmountType()
        {
            if (EntrustAmountType == EntrustAmountType.FixedBalance)
            {
                UpdateEntrustBalance();
            }
            else
            {
                UpdateEntrustAmount();
            }
        }

        /// <summary>
        /// Rebuilds MonitorTypeList from the ActionType values that Strategy.AllowActionType
        /// allows, in enum order, matching each one to _monitorTypeList by description; values with
        /// no matching entry, such as margin types without credit rights, are dropped. A selection
        /// with the same EntrustBS and EntrustType stays selected, otherwise index 0 is taken, so
        /// at least one entry must remain.
        /// </summary>
        private void RefreshMonitorTypeList()
        {
            List<MonitorType> mts = new List<MonitorType>();

            foreach (ActionType item in Enum.GetValues(typeof(ActionType)))
            {
                if (Strategy.AllowActionType.HasFlag(item))
                {
                    var mt = _monitorTypeList.FirstOrDefault(i => i.Description == EnumHelper.GetDescription(item));
                    if (mt != null)
                        mts.Add(mt);
                }
            }

            MonitorTypeList = new ObservableCollection<MonitorType>(mts);

            if (MonitorType == null)
            {
                MonitorType = MonitorTypeList[0];
            }
            else
            {
                if (MonitorTypeList.Any(s => s.EntrustBS == MonitorType.EntrustBS && s.EntrustType == MonitorType.EntrustType))
                {
                    MonitorType = MonitorTypeList.FirstOrDefault(s => s.EntrustBS == MonitorType.EntrustBS && s.EntrustType == MonitorType.EntrustType);
                }
                else
                {
                    MonitorType = MonitorTypeList[0];
                }
            }
        }

        /// <summary>
        /// 初始化 港股委托类型
        /// </summary>
        private void InitHKEntrustProps()
        {
            // Offers limit and auction orders from the system entrust prop config; each key must
            // exist there, since First throws otherwise.
            var entrustPropKeys = new string[] { TradeDomain.EntrustProp.限价盘, TradeDomain.EntrustProp.竞价盘 };

            var allEntrustPropConfigItems = this.Global.SystemConfig[SystemConfigNames.System][SystemConfigKeys.Sys_EntrustProp].Items;

            var configItems = new List<ConfigItem>();
            foreach (var item in entrustPropKeys)
            {
                var configItem = allEntrustPropConfigItems.First(e => e.Key == item);
                configItems.Add(configItem);
            }

            //买入只使用限价盘
            if (this.MonitorType.EntrustBS == '1')
                HKEntrustProps = new ObservableCollection<ConfigItem>(configItems.Where(p => p.Key == TradeDomain.EntrustProp.限价盘));
            else
                HKEntrustProps = new ObservableCollection<ConfigItem>(configItems);

            // An HK order type chosen earlier is kept while the list still offers it. Otherwise
            // the first entry is used.
            if (string.IsNullOrEmpty(this.HKEntrustProp) || !HKEntrustProps.Any(p => p.Key == this.HKEntrustProp))
            {
                // Setting the key runs OnHKEntrustPropChanged, which refreshes the price levels
                // and the amount.
                this.HKEntrustProp = HKEntrustProps[0].Key;
            }
        }

        /// <summary>
        /// 初始化 港股买入盘价挡位
        /// </summary>
        private void InitHKPriceLevelInfoProps()
        {
            // An auction order offers only the price level item keyed "P"; other order types offer
            // every item. A value already chosen is kept as it is, and only an empty one takes the
            // first entry, which needs a non-empty list.
            var configItems = new List<ConfigItem>();

            if (this.HKEntrustProp == TradeDomain.EntrustProp.竞价盘)
            {
                configItems = this.Global.SystemConfig[SystemConfigNames.System][SystemConfigKeys.Sys_HKBuyMaxGear]
                    .Items.Where(i => i.Key == "P").ToList();
            }
            else
            {
                configItems = this.Global.SystemConfig[SystemConfigNames.System][SystemConfigKeys.Sys_HKBuyMaxGear].Items;
            }

            var configItemList = new List<ConfigItem>();
            foreach (var item in configItems)
            {
                configItemList.Add(item);
            }
            HKPriceLevelInfos = new ObservableCollection<ConfigItem>(configItemList);

            if (string.IsNullOrEmpty(this.HKPriceLevelInfo))
            {
                this.HKPriceLevelInfo = HKPriceLevelInfos[0].Key;
            }
        }

        /// <summary>
        /// 是否有效输入，选中品种
        /// </summary>
        /// <returns></returns>
        private bool IsValidInput()
        {
            // True only when a quote is selected and the code box text equals its ProdCode
            // exactly, e.g. "000001" against ProdCode "000001"; editing the text to anything else
            // makes it false until a code is selected again.
            return !string.IsNullOrEmpty(StockCode) && this.QuoteCode != null && StockCode == this.QuoteCode.ProdCode;
        }

        /// <summary>
        /// Computes a price from the current quote snapshot for the quote-based price types,
        /// shifted by EntrustPriceOffset with the node's price step. Any EntrustBS other than '1',
        /// cancel included, is priced as a sell. FixedPrice, any type not listed in the switch and
        /// a missing QuoteCode all return 0, which callers treat as no price.
        /// </summary>
        private double CalculateEntrustPrice(NodeType nodeType)
        {
            double entrustPrice = 0;
            if (this.QuoteCode == null)
            {
                return entrustPrice;
            }

            // The price step depends on stock type, exchange type and the node of the account in
            // use.
            double priceStep = TradeHelper.GetPriceStep(StockType, ExchangeType, nodeType);
            var entrustBs = MonitorType.EntrustBS == '1' ? Bribebex.PTrade.Core.EntrustBS.Buy : Bribebex.PTrade.Core.EntrustBS.Sell;
            var snapshot = QuoteHelper.GetSnapshot(this.QuoteCode.ProdCode, this.QuoteCode.MarketCode);
            switch (EntrustPriceType)
            {
                case EntrustPriceType.对手时价:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidAskPrice, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;

                case EntrustPriceType.申卖:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice10, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.申买:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice10, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;

                case EntrustPriceType.AskPrice5:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice5, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice4:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice4, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice3:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice3, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice2:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice2, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.AskPrice1:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice1:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice2:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice2, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice3:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice3, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice4:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice4, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
                case EntrustPriceType.BidPrice5:
                    entrustPrice = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice5, entrustBs, OffsetType.Value, EntrustPriceOffset, priceStep);
                    break;
            }

            return entrustPrice;
        }

        /// <summary>
        /// 查询输入证券信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> InputService(string stockCode, string exchangeType)
        {
            // Looks up stock info by one of three paths: HK codes use the HK lookup with the
            // chosen order type whatever the monitor type; plain types use the securities account
            // with "P"; margin types use the credit account. Without a credit account it returns
            // an error reply instead of querying, which callers either show or treat as no amount.
            if (this.IsHKCode)
            {
                return await CompanyService.Instance.GetCompany(this.SecuUser).GetHKStockInfo(stockCode, exchangeType, this.HKEntrustProp);
            }

            if (this.MonitorType.EntrustType == '0')
            {
                var request = new InputConfirmRequest(this.SecuUser) { ExchangeType = exchangeType, StockCode = stockCode, EntrustProp = "P" };
                return await CompanyService.Instance.GetCompany(this.SecuUser).GetStockInfo(request);
            }

            if (this.CreUser == null)
            {
                var reply = new Reply<InputConfirmResponse>();
                reply.SetError("当前节点未设置融资融券账户！");
                return reply;
            }

            var creRequest = new SecuCodeEnterRequest(this.CreUser)
            {
                EntrustProp = "P",
                AssetProp = this.CreUser.AssetProp,
                StockCode = stockCode,
                EntrustBs = this.MonitorType.EntrustBS,
                ExchangeType = exchangeType
            };

            return await CompanyService.Instance.GetCompany(this.CreUser).GetMarglorneVexInfo(creRequest);
        }

        /// <summary>
        /// 查询可买
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> QueryEnableBuyAmount(string exchangeType, string stockCode, double price, string entrustProp, char entrustBs)
        {
            // Builds one request for the securities account and sends it to the HK or the regular
            // buyable-amount query by exchange type; for SEHK and SZHK, HKPriceLevelInfo must hold
            // an integer string, since int.Parse throws otherwise.
            var Request = new EnableBuyQryRequest(this.SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs,
            };

            if (exchangeType == "SEHK" || exchangeType == "SZHK")
            {
                Request.MaxPriceLevels = int.Parse(this.HKPriceLevelInfo);
                return await CompanyService.Instance.GetCompany(this.SecuUser).GetHKEnableBuyQuery(Request);
            }
            else
            {
                return await CompanyService.Instance.GetCompany(this.SecuUser).GetEnableBuyQuery(Request);
            }
        }

        /// <summary>
        /// 融资融券可买
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> QueryFinancingEnableBuyAmount(string exchangeType, string stockCode, double price, string entrustProp, char entrustBs, char entrustType)
        {
            // Queries the credit account's Api directly; callers read EnableBuyAmount for buys and
            // EnableAmount for sells from the same reply. CreUser must be set, which
            // UpdateAmountInfo checks before calling.
            var query = new SecuMaxBuyQryRequest(this.CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustBs = entrustBs,
                EntrustProp = entrustProp,
                EntrustType = entrustType,
                AssetProp = this.CreUser.AssetProp,
                CashGroupProp = '1'
            };
            return await this.CreUser.Api.QuerySecuMaxBuy(query);
        }

        #endregion
    }
}
