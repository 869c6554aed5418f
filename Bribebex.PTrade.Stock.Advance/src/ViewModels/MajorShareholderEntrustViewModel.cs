/*
 * Drives a trading window that places one-off stock orders for codes listed in a holding-change
 * plan. The constructor pulls a market view, a quotation panel, a plan manager and four query
 * panels from the container, then ties them to group 145. When the window opens, the plan manager
 * and query panels become the selectable tabs, filtered to drop BSC and DQ rows. Entering a code
 * copies the plan entry's details, reads a quote snapshot for the price and its tick size, and
 * publishes the code to quote listeners. The entrust path validates the fields, optionally asks
 * for confirmation, and sends the request through the user's trade API.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

using QUABERIX.Common.Models;
using System.ComponentModel.Composition;
using QUABERIX.Adapter.Quote;
using Bribebex.PTrade.Core;
using System.Windows.Controls;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MajorShareholderEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MajorShareholderEntrustViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        public IPlugin MarketPlugin
        {
            get { return GetValue(() => MarketPlugin); }
            set { SetValue(() => MarketPlugin, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        public QuoteCode StockCodeKey
        {
            get { return GetValue(() => StockCodeKey); }
            set { SetValue(() => StockCodeKey, value); }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public double? EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// Step used when nudging the price up or down; OnCodeCompleted derives it from the
        /// snapshot's price precision.
        /// </summary>
        public double EntrustPriceInterval
        {
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        /// <summary>
        /// Numeric format string for the price, kept in step with EntrustPriceInterval (for example
        /// "F2" with a step of 0.01).
        /// </summary>
        public String PriceStringFormat
        {
            get { return GetValue(() => PriceStringFormat); }
            set { SetValue(() => PriceStringFormat, value); }
        }

        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// Lot step for the amount, looked up from the stock type, market and node type each time a
        /// code is completed.
        /// </summary>
        public int AmountStep
        {
            get { return GetValue(() => AmountStep); }
            set { SetValue(() => AmountStep, value); }
        }


        /// <summary>
        /// Source of the plan entries that OnCodeCompleted searches; it is also the first tab added
        /// in OnOpened.
        /// </summary>
        public MajorShareholderPlanMgrViewModel PlanMgrPlugin
        {
            get { return GetValue(() => PlanMgrPlugin); }
            set { SetValue(() => PlanMgrPlugin, value); }
        }


        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        public IQueryPlugin QueryStockPosition

        {
            get { return GetValue(() => QueryStockPosition); }
            set { SetValue(() => QueryStockPosition, value); }
        }
        public IQueryPlugin QueryStockCapital

        {
            get { return GetValue(() => QueryStockCapital); }
            set { SetValue(() => QueryStockCapital, value); }
        }
        public IQueryPlugin QueryStockEntrust

        {
            get { return GetValue(() => QueryStockEntrust); }
            set { SetValue(() => QueryStockEntrust, value); }
        }

        public IQueryPlugin QueryStockDeal
        {
            get { return GetValue(() => QueryStockDeal); }
            set { SetValue(() => QueryStockDeal, value); }
        }

        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        /// <summary>
        /// Currently selected tab. Several shortcuts only act when this is the entrust query panel,
        /// and RefreshCommand refreshes only this one.
        /// </summary>
        public IQueryPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }

        public IPlugin OrdinaryAlgoPanel
        {
            get { return GetValue(() => OrdinaryAlgoPanel); }
            set { SetValue(() => OrdinaryAlgoPanel, value); }
        }

        /// <summary>
        /// Set once in InitializePlugins; OrdinaryAlgoPanel is resolved only when this is true,
        /// otherwise it stays null.
        /// </summary>
        public bool HasAlgoRight
        {
            get { return GetValue(() => HasAlgoRight); }
            set { SetValue(() => HasAlgoRight, value); }
        }
        
        /// <summary>
        /// InitializePlugins must run before UpdateGroup, because UpdateGroup calls into each child
        /// plugin and would fail on any that is still unassigned.
        /// </summary>
        public MajorShareholderEntrustViewModel()
        {
            EntrustBS = '1';
            Plugins = new ObservableCollection<IQueryPlugin>();
            InitializePlugins();
            UpdateGroup(145);
        }

        public override void OnOpened()
        {
            // Adding order fixes the tab order: plan manager, entrust, deal, position, capital.
            Plugins.Add(this.PlanMgrPlugin);
            Plugins.Add(this.QueryStockEntrust);
            Plugins.Add(this.QueryStockDeal);
            Plugins.Add(this.QueryStockPosition);
            Plugins.Add(this.QueryStockCapital);

            // Hands the tab list to the company object resolved for the current user before any
            // filters are set.
            CompanyService.Instance.GetCompany(this.SecuUser).GetMajorShareholderReductionPlugins(Plugins);

            if (this.QueryStockPosition != null)
            {
                // Only the position panel is refreshed here; the deal and entrust panels get their
                // filter but load on their own schedule.
                this.QueryStockPosition.Filter = it => (it as PositionQryResponse).ExchangeType != DicMarketCode.BSC && (it as PositionQryResponse).ExchangeType != DicMarketCode.DQ;
                this.QueryStockPosition.OnRefresh();
            }
            
            if (this.QueryStockDeal != null)
                this.QueryStockDeal.Filter = it => (it as DealQryResponse).ExchangeType != DicMarketCode.BSC && (it as DealQryResponse).ExchangeType != DicMarketCode.DQ;

            if (this.QueryStockEntrust != null)
                this.QueryStockEntrust.Filter = it => (it as EntrustQryResponse).ExchangeType != DicMarketCode.BSC && (it as EntrustQryResponse).ExchangeType != DicMarketCode.DQ;

            //股票策略界面刷新按钮隐藏
            foreach (var plugin in Plugins.Cast<IQueryPlugin>())
            {
                plugin.ShowRefresh = false;
            }
        }

        /// <summary>
        /// Returns true when the key is consumed. Paging, cancel and capital-query keys are
        /// forwarded only when the matching tab is selected; otherwise they drop through to the
        /// "next" check at the end and then return false.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                case "PageUp":
                case "PageUp1":
                case "PageUp2":
                    if (this.Plugin == this.QueryStockEntrust)
                    {
                        this.ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case "PageDown":
                case "PageDown1":
                case "PageDown2":
                    if (this.Plugin == this.QueryStockEntrust)
                    {
                        this.ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case "CodeFocus":
                    this.FocusedElement = FocusedElement.StockCode;
                    return true;
                case "EntrustPlugin":
                    this.Plugin = this.QueryStockEntrust;
                    return true;
                case "DealPlugin":
                    this.Plugin = this.QueryStockDeal;
                    return true;
                case "PositionPlugin":
                    this.Plugin = this.QueryStockPosition;
                    return true;
                case "CapitalPlugin":
                    this.Plugin = this.QueryStockCapital;
                    return true;
                case "CandelEntrust":
                    if (this.Plugin == this.QueryStockEntrust)
                    {
                        this.ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case "QueryCapital":
                    if (this.Plugin == this.QueryStockCapital)
                    {
                        this.ShortcutPublish(shortcut.Key);
                        return true;
                    }
                    break;
                case "Refresh":
                    // Refreshes every tab one after another, awaiting each before starting the
                    // next.
                    foreach (var plugin in this.Plugins.Cast<IQueryPlugin>())
                    {
                        await plugin.OnRefresh();
                    }
                    return true;
                case "MoveLeft":
                    MoveFocusHelper.MovePrevFocus(shortcut.Source);
                    return true;
                case "MoveRight":
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                    return true;
                case "Entrust":
                    OnEntrust();
                    return true;
            }
            if (shortcut.Value == "next")
            {
                MoveFocusHelper.MoveNextFocus(shortcut.Source);
                return true;
            }
            return false;
        }

        public ICommand CodeCompletedCommand
        {
            get { return new DelegateCommand(OnCodeCompleted); }
        }

        /// <summary>
        /// Runs when a code has been typed. Codes with no matching plan entry are ignored, so
        /// nothing else is filled in.
        /// </summary>
        public void OnCodeCompleted()
        {
            var item = this.PlanMgrPlugin.HoldingChangePlanInfos.FirstOrDefault(it => it.StockCode == this.StockCode);
            if (item == null) return;

            this.StockName = item.StockName;
            this.ExchangeType = item.ExchangeType;
            // First market code mapped from the exchange type, used as a fallback when no snapshot
            // is found.
            var market = this.ExchangeType.ExchangeTypeToMarketCodes().FirstOrDefault();
            this.EntrustBS = item.EntrustBS;
            this.StockType = DicStockType.AStock;

            // With a snapshot, the snapshot's market replaces the fallback, and the last price
            // becomes the default order price.
            var snapshot = QuoteHelper.GetSnapshot(StockCode, market);
            if (snapshot != null)
            {
                market = snapshot.MarketCode;
                StockType = market == Constant.STR_BOURSE_SH_INDEX ? Constant.STR_COMMON_qz : DicStockType.AStock;
                this.EntrustPrice = (double)snapshot.LastPrice;
                this.EntrustPriceInterval = 0.01;
                this.PriceStringFormat = String.Format("F{0}", 2);

                if (snapshot.MarketInfo != null)
                {
                    // Computes 10 raised to the precision. With PricePrecision 3 the loop runs
                    // three times, giving timepre 1000, a step of 0.001 and format "F3"; with
                    // precision 0 the step is 1 and the format "F0".
                    double timepre = 1;
                    for (int i = 0; i < snapshot.MarketInfo.PricePrecision; i++, timepre *= 10)
                    {
                    }
                    this.EntrustPriceInterval = 1 / timepre;
                    this.PriceStringFormat = String.Format("F{0}", snapshot.MarketInfo.PricePrecision);
                }
            }
            // The key is built even when no snapshot was found, so the order can still go through
            // with the fallback market and a hand-entered price.
            this.StockCodeKey = new QuoteCode { ProdCode = StockCode, MarketCode = market };
            // The amount is reset to 0 for each new code, and the entrust check rejects 0 until
            // the user types a quantity.
            this.EntrustAmount = 0;
            this.AmountStep = TradeHelper.GetAmountStep(StockType, market, this.SecuUser.NodeType);
            OnGetAdviceGuarantPrice(this.StockCodeKey);
            FocusedElement = FocusedElement.EntrustPrice;
        }

        public ICommand CodeClearCommand
        {
            get { return new DelegateCommand(OnCodeClear); }
        }

        /// <summary>
        /// Resets the looked-up fields so that StockCodeKey becomes null and OnEntrust refuses to
        /// submit. StockCode, EntrustBS and the price step are left unchanged.
        /// </summary>
        public virtual void OnCodeClear()
        {
            this.StockName = null;
            this.StockCodeKey = null;
            this.EntrustPrice = null;
            this.EntrustAmount = null;
            this.ExchangeType = string.Empty;
        }

        public ICommand EntrustCommand
        {
            get { return new DelegateCommand(OnEntrust); }
        }
        /// <summary>
        /// Validation order matters: code, then price, then amount. Each failure shows a prompt and
        /// moves focus to the offending field, so EntrustAsync can safely read the nullable values.
        /// </summary>
        private async void OnEntrust()
        {
            if (this.StockCodeKey == null)
            {
                MessageBox.Info("请输入证券代码", "提示");
                this.FocusedElement = FocusedElement.StockCode;
                return;
            }

            // A null price counts as 0 here, so missing and zero prices are rejected the same way.
            if (DoubleHelper.DoubleEquals(this.EntrustPrice.GetValueOrDefault(), 0))
            {
                MessageBox.Info("请输入委托价格", "提示");
                this.FocusedElement = FocusedElement.EntrustPrice;
                return;
            }

            if (!this.EntrustAmount.HasValue || this.EntrustAmount.Value == 0)
            {
                MessageBox.Info("请输入委托数量", "提示");
                this.FocusedElement = FocusedElement.EntrustAmount;
                return;
            }

            // Confirmation is a user setting. When it is on, the order goes out only if the dialog
            // returns exactly true, so a false or null result cancels.
            if (SettingService.Read<bool>(Constant.IS_ENTRUST_CONFIRM))
            {
                TradeConfirmInfo confirmInfo = new TradeConfirmInfo
                {
                    EntrustBS = this.EntrustBS,
                    ExchangeType = this.ExchangeType,
                    StockCode = this.StockCode,
                    StockName = this.StockName,
                    EntrustPrice = this.EntrustPrice.Value,
                    EntrustProp = EntrustPropConst.Normal,
                    EntrustAmount = this.EntrustAmount.Value,
                };
                if (this.WindowManager.ShowDialog(new EntrustConfirmViewModel() { EntrustInfo = confirmInfo, EntrustAmountContent = DicBusinessType.BusMenu_T1Entrust }) != true)
                    return;
            }

            var reply = await EntrustAsync();
            // On a failed reply, the error text from the API is shown and focus returns to the
            // code box for a fresh entry.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
                this.FocusedElement = FocusedElement.StockCode;
                return;
            }
            MessageBox.Success(String.Format("已申报\n合同编号：{0}", this.GetEntrustNoView(reply.Response.EntrustNo)), "提示");
        }

        /// <summary>
        /// Key handler for the trade grid. Only shortcuts of the module type are acted on. The
        /// "next" move applies only when no shortcut above has already handled the key.
        /// </summary>
        private void OnEntrust(KeyEventArgs e)
        {
            if (e.ShouldShield()) return;
            var shortcut = ShortcutService.FindShortcut(e);
            if (shortcut != null && shortcut.Type == "模块快捷键")
            {
                switch (shortcut.Key)
                {
                    case "MoveLeft":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Previous);
                        e.Handled = true;
                        break;
                    case "MoveRight":
                        MoveFocusHelper.MoveFocus(e, FocusNavigationDirection.Next);
                        e.Handled = true;
                        break;
                    case "Entrust":
                        OnEntrust();
                        e.Handled = true;
                        break;
                }
            }
            var shortcutValue = e.GetShortcut();
            if (!e.Handled && shortcutValue == "next")
            {
                MoveFocusHelper.MoveNextFocus(e);
                e.Handled = true;
            }
        }


        /// <summary>
        /// Runs after container composition has filled the imports, and gives each child panel its
        /// tab title.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.PlanMgrPlugin.Title = "计划管理";
            this.QueryStockCapital.Title = "资金查询";
            this.QueryStockPosition.Title = "持仓查询";
            this.QueryStockEntrust.Title = "当日委托";
            this.QueryStockDeal.Title = "当日成交";
        }

        public ICommand TradeGridPreviewKeyDownCommand
        {
            get { return new DelegateCommand<KeyEventArgs>(OnEntrust); }
        }

        /// <summary>
        /// 刷新事件
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new AsyncCommand(OnRefresh); }

        }

        /// <summary>
        /// Does nothing when no tab is selected.
        /// </summary>
        private async Task OnRefresh()
        {
            if (this.Plugin == null) return;
            await this.Plugin.OnRefresh();
        }

        /// <summary>
        /// Pushes the group id to this view and to every child. The algo panel is not included, and
        /// none of these calls is guarded against null.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);

            this.MarketPlugin.UpdateGroup(groupId);
            this.QuotationPanel.UpdateGroup(groupId);
            this.PlanMgrPlugin.UpdateGroup(groupId);
            this.QueryStockCapital.UpdateGroup(groupId);
            this.QueryStockPosition.UpdateGroup(groupId);
            this.QueryStockEntrust.UpdateGroup(groupId);
            this.QueryStockDeal.UpdateGroup(groupId);
        }

        /// <summary>
        /// All the plugins are resolved by contract name or type from the container. The plan
        /// manager, the market view and this view share one menu id parsed from a constant, and
        /// int.Parse throws if that constant is not numeric.
        /// </summary>
        private void InitializePlugins()
        {
            MarketPlugin = IoC.Get<IPlugin>("StockMarketViewModel");

            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");

            this.PlanMgrPlugin = IoC.Get<MajorShareholderPlanMgrViewModel>();
            this.QueryStockPosition = IoC.Get<IQueryPlugin>("QueryStockPositionViewModel");
            this.QueryStockCapital = IoC.Get<IQueryPlugin>("QueryStockCapitalViewModel");
            this.QueryStockEntrust = IoC.Get<IQueryPlugin>("QueryStockEntrustViewModel");
            this.QueryStockDeal = IoC.Get<IQueryPlugin>("QueryStockDealViewModel");

            this.PlanMgrPlugin.TradeMenuId = int.Parse(Constant.TOOL_MAJOR_SHARE_HOLDER_ENTRUST);
            this.MarketPlugin.TradeMenuId = int.Parse(Constant.TOOL_MAJOR_SHARE_HOLDER_ENTRUST);
            this.TradeMenuId = int.Parse(Constant.TOOL_MAJOR_SHARE_HOLDER_ENTRUST);
            // The entrust and position panels copy this view's menu id; the capital and deal
            // panels keep their own.
            this.QueryStockEntrust.TradeMenuId = this.TradeMenuId;
            this.QueryStockPosition.TradeMenuId = this.TradeMenuId;
            this.HasAlgoRight = RightHelper.HasMenuRight(Constant.TOOL_ALGO_BAR, Constant.MENU_INSTRUMENT);
            if (this.HasAlgoRight)
            {
                this.OrdinaryAlgoPanel = IoC.Get<IPlugin>("AlgoBarViewModel");
            }
        }

        /// <summary>
        /// Publishes the chosen code on the event aggregator with group 145, the same id passed to
        /// UpdateGroup in the constructor, for any subscriber to this message type. The optional
        /// flag is passed through unchanged.
        /// </summary>
        private
            
            void OnGetAdviceGuarantPrice(QuoteCode stockKey, bool isOnlyRefreshMarket = false)
        {
            var quoteCodeMessage = new H5QuoteCodeMessage
            {
                QuoteCode = stockKey,
                IsOnlyRefreshMarket = isOnlyRefreshMarket,
                GroupId = 145
            };
            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(quoteCodeMessage);
        }

        /// <summary>
        /// Only price-selection events are handled. The picked price overwrites EntrustPrice and
        /// focus moves to the price box; other event types are ignored.
        /// </summary>
        protected virtual void HandleStockMarketMessage(StockMarketMessage message)
        {
            if (message.EventType == StockMarketEventType.SelectPrice)
            {
                this.EntrustPrice = message.Price;
                this.FocusedElement = FocusedElement.EntrustPrice;
            }
        }

        /// <summary>
        /// Relies on OnEntrust having checked that the amount and price are set. Reading .Value on
        /// either would throw if this were called with them null.
        /// </summary>
        private async Task<Reply<EntrustResponse>> EntrustAsync()
        {
            EntrustRequest request = new EntrustRequest(this.SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, this.SecuUser),
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustAmount = this.EntrustAmount.Value,
                EntrustPrice = this.EntrustPrice.Value,
                EntrustBs = this.EntrustBS,
                EntrustProp = EntrustPropConst.Normal
            };
            // Fixed source id and the user's operator station are stamped on the request before it
            // is sent; the reply is passed back to OnEntrust unchanged.
            request.PtEntrustSrc = 503014;
            request.OpStation = GetOpStation(this.SecuUser);
            return await this.SecuUser.Api.Entrust(request);
        }
    }
}
