/*
 * Runs a quick-trade panel with a buy side and a sell side. Every side-specific method takes a
 * char: '1' means buy and any other value means sell. The constructor puts the panel, its quote
 * panel and its query plugins in one group, copies the account's entrusts into _viewDictionary and
 * builds the send-way list. OnOpened resets both sides' form state, starts ChartData on a
 * background task and creates a 2-second timer whose handler refreshes buy orders and then sell
 * orders. OnClosed detaches the handlers, stops the timer, closes the query panels and completes
 * the blocking collections.
 */
using DevExpress.Xpf.Charts;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 快速交易面板，继承自ToolPlugin抽象基类，可尝试设置TradeMenuId得到一个功能菜单
    /// </summary>
    public partial class FastTradePanelViewModel : ToolPlugin
    {
        /// <summary>
        /// Quote snapshots pushed by OnQuoteSnapshotChanged are queued here. A BlockingCollection
        /// lets a consumer block on Take until an item arrives. Once OnClosed calls CompleteAdding,
        /// any later Add throws InvalidOperationException.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> _quotes = new BlockingCollection<QuoteSnapshot>();


        /// <summary>
        /// Guards appends to ErrorMsgs in UpdateErrorInformation, so concurrent error callbacks
        /// each add their own formatted line.
        /// </summary>
        private object _displayErrorLock = new object();
        /// <summary>
        /// OnPositionSelected holds this monitor for its whole code switch. Two position
        /// double-clicks are therefore handled one after the other, and their QuoteCode and
        /// StockCode writes never interleave.
        /// </summary>
        private object _msgAction = new object();

        /// <summary>
        /// FocusedPanelChanged copies the current price or amount into these fields when the
        /// matching text box gains focus. PricePreviewKeyUp compares the current price against the
        /// saved value to tell whether the user really changed it.
        /// </summary>
        private double? _lastPriceBuy = 0d;
        private int? _lastAmountBuy = 0;
        private double? _lastPriceSell = 0d;
        private int? _lastAmountSell = 0;

        #region 属性

        /// <summary>
        /// Stored through the base class's GetValue/SetValue by property expression. OnOpened
        /// resets it to false.
        /// </summary>
        public bool IsBuyRelation
        {
            get { return GetValue<bool>(() => IsBuyRelation); }
            set { SetValue(() => IsBuyRelation, value); }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="groupId">联动组</param>
        public FastTradePanelViewModel(int groupId)
        {
            // The same group id goes to this panel, the quote panel and the query plugins.
            this.UpdateGroup(groupId);
            // The 'as' cast yields null when the resolved plugin is not an IQuotationPanel, which
            // is why the null check follows.
            QuotationPanel = IoC.Get<IPlugin>(Constant.ModuleName_Quote) as IQuotationPanel;
            if (QuotationPanel != null)
            {
                QuotationPanel.UpdateGroup(groupId);
            }
            // These collections must exist before the entrust loop below fills _viewDictionary.
            ErrorMsgLists = new ConcurrentDictionary<int, string>();
            _displayItems = new BlockingCollection<List<EntrustQryResponse>>();
            _viewDictionary = new ConcurrentDictionary<string, EntrustQryResponse>();

            // Copies each existing entrust into the view dictionary except those with exchange
            // type "115" or "121". TryAdd keeps the first value stored for a key.
            foreach (var item in this.SecuUser.TradeData.EntrustDictionary)
            {
                if (item.Value.ExchangeType != "115" && item.Value.ExchangeType != "121")
                {
                    _viewDictionary.TryAdd(item.Key, item.Value);
                }
            }

            #region 发送方式
            // Each login response with a non-blank IP becomes a send way. Its key is the
            // response's index, not a running count. For example, if only entries 0 and 2 have
            // IPs, the keys are "0" and "2", so a key still points back to its response. The
            // display name drops every "MX_" from the process name.
            for (int i = 0; i < this.IntralogincResponse.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(this.IntralogincResponse[i].IP))
                {
                    entrustWays.Add(new ConfigItem
                    {
                        Key = i.ToString(),
                        Name = this.IntralogincResponse[i].WayConfig.ProcessName.Replace("MX_", ""),
                    });
                }
            }

            #endregion
            FillAmountAndPriceList();
            FillRatioList();
            this.UpdateMenu(60911);
            // int.Parse throws FormatException if the constant is not a numeric string.
            this.TradeMenuId = int.Parse(Constant.TOOL_MULTI_ENTRUST);

            // The null-conditional call skips the group update when there are no query plugins.
            QueryPlugins?.UpdateGroup(groupId);
        }

        #region 交易的一些方法和属性

        /// <summary>
        /// 窗口打开时
        /// </summary>
        public override void OnOpened()
        {
            //菜单委托方式
            SendWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser);
            //xtOpStation
            HostName = GetOpStation(SecuUser);
            // Clears the error indicator and rebuilds both sides' form state each time the panel
            // opens.
            HasError = false;
            //ComboBox初始化控件：委托属性
            EntrustPropsBuy = GetEntrustProps("", "").GoObservableCollection();
            // Indexing [0] requires GetEntrustProps to return at least one item. On an empty
            // collection it throws ArgumentOutOfRangeException. The first item becomes the default
            // property for each side.
            EntrustPropBuy = EntrustPropsBuy[0].Key;
            EntrustPropsSell = GetEntrustProps("", "").GoObservableCollection();
            EntrustPropSell = EntrustPropsSell[0].Key;
            // The buy panel and the buy code box start focused. Of the relation flags, only the
            // stock-code relation starts on.
            FocusedPanel = FocusedPanel.BuyPanel;
            this.FocusedElement = FocusedElement.StockCodeBuy;
            SetPromptMsgForProdCode("");
            IsSellRelation = false;
            IsBuyRelation = false;
            IsStockCodeRelation = true;
            // Steps and units are computed with empty code arguments, so at this point they depend
            // only on SecuUser.NodeType.
            EntrustAmountBuyInterval = TradeHelper.GetAmountStep("", "", SecuUser.NodeType, "");
            EntrustPriceBuyInterval = TradeHelper.GetPriceStep("", "", SecuUser.NodeType);
            EntrustAmountUnitBuy = TradeHelper.GetAmountUnit("", "", SecuUser.NodeType);
            EntrustAmountSellInterval = TradeHelper.GetAmountStep("", "", SecuUser.NodeType, "");
            EntrustPriceSellInterval = TradeHelper.GetPriceStep("", "", SecuUser.NodeType);
            EntrustAmountUnitSell = TradeHelper.GetAmountUnit("", "", SecuUser.NodeType);
            BuyEntrustShortcutValue = ShortcutService.ShortcutRead("TradeMsg_BuyEntrustShortcutValue").Value;
            SellEntrustShortcutValue = ShortcutService.ShortcutRead("TradeMsg_SellEntrustShortcutValue").Value;
            //委托业务
            InitMoniter();
            InitQuote();
            // System.Timers.Timer raises Elapsed on a thread-pool thread every 2000 ms while it is
            // running.
            timer = new Timer(2000);
            timer.Elapsed += Timer_Elapsed;

            InitTip = "快速交易面板加载成功";
            // IsReady is set last, so Timer_Elapsed skips its refreshes until every step above has
            // run.
            IsReady = true;
        }

        public override void OnClosed()
        {
            // Decrements the shared count of open quick-trade panels.
            Global.FastTradeOpenedCount--;

            // Handlers are detached before the collections are completed. A snapshot arriving
            // after CompleteAdding would otherwise make Add throw.
            QuaberixContext.QuoteAdapter.OnPublished -= OnQuoteSnapshotChanged;
            UfxCallback.OnErrorResponse -= UpdateErrorInformation;

            // The null check covers a close that happens before OnOpened has created the timer.
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= Timer_Elapsed;
            }

            if (QueryPlugins != null)
            {
                // Each query sub-panel is closed before the base close runs.
                foreach (IQueryPlugin panel in QueryPlugins.Panels)
                {
                    panel.OnClosed();
                }
            }

            base.OnClosed();
            // Ends the order and snapshot feeds once no message adds to them.
            _quickEntrustInfoCollection.CompleteAdding();
            _quotes.CompleteAdding();
        }

        #endregion

        #region 快速交易

        /// <summary>
        /// 行情快照推送的事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="snap"></param>
        private void OnQuoteSnapshotChanged(object sender, QuoteSnapshot snap)
        {
            _quotes.Add(snap);
        }

        /// <summary>
        /// Recomputes form values when a panel setting changes. Each branch first requires Check to
        /// pass for the side it updates. A SearchGridBuy change passes both the first test and the
        /// general test below, so the buy amount is calculated in each.
        /// </summary>
        private void OnSearchGridRelationChanged(ConfigChangedMessage message)
        {
            if (message.ConfigName == "SearchGridBuy" && Check('1'))
            {
                EntrustAmountBuy = CalculateEnableAmount('1');
            }

            // A change to the code, buy or sell grid setting recomputes the enable amount on both
            // sides, but only for a side whose Check passes.
            if (message.ConfigName == "SearchGridStock" || message.ConfigName == "SearchGridBuy" || message.ConfigName == "SearchGridSell")
            {
                if (Check('1'))
                {
                    EntrustAmountBuy = CalculateEnableAmount('1');
                }
                if (Check('2'))
                {
                    EntrustAmountSell = CalculateEnableAmount('2');
                }
            }

            if (message.ConfigName == "SearchGridPriceBuy" && Check('1'))
            {
                EntrustPriceBuy = CalcutePrice('1');
            }

            if (message.ConfigName == "SearchGridPriceSell" && Check('2'))
            {
                EntrustPriceSell = CalcutePrice('2');
            }

            // A QuickTradeShowTradeInfo change refreshes the account prompt only when the buy side
            // passes Check.
            if (message.ConfigName == "QuickTradeShowTradeInfo" && Check('1'))
            {
                SetPromptMsgForAccount();
            }
        }

        private void OnPositionSelected(PositionDoubleClickMessage message)
        {
            try
            {
                System.Threading.Monitor.Enter(_msgAction);

                // When PositionDoubleClickChecked is true, a double-clicked position always loads
                // into the sell side and moves focus there. Otherwise it loads into whichever side
                // currently has focus. Wait blocks until QuoteCodeSelected finishes, so the lock
                // stays held for the whole load.
                if(SettingService.Read<bool>("PositionDoubleClickChecked"))
                {
                    this.QuoteCodeSell = message.QuoteCode;
                    StockCodeSell = message.QuoteCode.ProdCode;
                    this.FocusedPanel = FocusedPanel.SellPanel;
                    QuoteCodeSelected('2').Wait();
                }
                else
                {
                    if (this.FocusedPanel == FocusedPanel.BuyPanel)
                    {
                        this.QuoteCodeBuy = message.QuoteCode;
                        StockCodeBuy = message.QuoteCode.ProdCode;
                        QuoteCodeSelected('1').Wait();
                    }
                    else
                    {
                        this.QuoteCodeSell = message.QuoteCode;
                        StockCodeSell = message.QuoteCode.ProdCode;
                        QuoteCodeSelected('2').Wait();
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, including failures that Wait wraps in an
                // AggregateException.
                LogHelper.LogException(ex);
            }
            finally
            {
                // Exit runs in finally, so the monitor is released on every path.
                System.Threading.Monitor.Exit(_msgAction);
            }
        }

        /// <summary>
        /// Refreshes both order lists, buy before sell, only while the entrust list is open.
        /// Otherwise a withdrawal changes nothing here.
        /// </summary>
        private async void OnWithdrawSuccessUpdate(WithdrawSuccessMessage message)
        {
            if (EntrustListOpened)
            {
                await GetOrderData('1', 0);
                await GetOrderData('2', 0);
            }
        }

        /// <summary>
        /// A Price event sets only the price of the focused side. An Amount event picks its side
        /// from StockMarktType and sets both price and amount. For example, a Sell amount message
        /// with price 10.5 and amount 300 sets EntrustPriceSell to 10.5 and EntrustAmountSell to
        /// 300. Any other StockMarktType leaves both sides unchanged.
        /// </summary>
        private void OnStockMarketMessageUpdate(StockMarketMessage message)
        {
            //NULL
            if (message.EventType == StockMarketEventType.Price)
            {
                if (FocusedPanel == FocusedPanel.BuyPanel)
                {
                    EntrustPriceBuy = message.Price;
                    IsBuyChanged = true;
                    this.FocusedElement = FocusedElement.EntrustPriceBuy;
                    SetPromptMsgForProdCode("买入点击.NULL");
                }
                else
                {
                    EntrustPriceSell = message.Price;
                    IsSellChanged = true;
                    this.FocusedElement = FocusedElement.EntrustPriceSell;
                    SetPromptMsgForProdCode("卖出点击.NULL");
                }
            }

            //Htl
            if (message.EventType == StockMarketEventType.Amount)
            {
                if (message.StockMarktType == StockMarktType.Sell)
                {
                    EntrustPriceSell = message.Price;
                    EntrustAmountSell = message.Amount;
                    IsSellChanged = true;
                    this.FocusedElement = FocusedElement.EntrustAmountSell;
                    SetPromptMsgForProdCode("卖出.Htl");
                }
                else if (message.StockMarktType == StockMarktType.Buy)
                {
                    EntrustPriceBuy = message.Price;
                    EntrustAmountBuy = message.Amount;
                    IsBuyChanged = true;
                    this.FocusedElement = FocusedElement.EntrustAmountBuy;
                    SetPromptMsgForProdCode("买入.Htl");
                }
            }
        }

        private void InitQuote()
        {
            // StartNew runs ChartData on a background task and is not awaited, so OnOpened
            // continues at once.
            System.Threading.Tasks.Task.Factory.StartNew(ChartData);
        }

        /// <summary>
        /// Only errors whose FromWho key exists in ErrorMsgLists are shown. Each line is the source
        /// name, a colon, then the message; for example, the name "Buy" with the message "rejected"
        /// gives "Buy:rejected". HasError is set before the lock is taken.
        /// </summary>
        private void UpdateErrorInformation(int entrustWay, string str, int status, int FromWho)
        {
            if (ErrorMsgLists.ContainsKey(FromWho))
            {
                HasError = true;
                lock (_displayErrorLock)
                {
                    string item = string.Format("{0}:{1}", ErrorMsgLists[FromWho], str);

                    ErrorMsgs.Add(item);
                }
            }
        }

        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Refreshes are skipped entirely while IsReady is false. Buy orders are queried before
            // sell orders, each awaited in turn.
            if (IsReady == false)
            {
                return;
            }

            await GetOrderData('1', 0);

            await GetOrderData('2', 0);

        }

        /// <summary>
        /// Each getter builds a new command object on every read. The char parameter selects the
        /// side, with '1' meaning buy. AsyncCommand wraps the handlers that return a Task.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand
        {
            get { return new AsyncCommand<char>(QuoteCodeSelected); }
        }

        public ICommand StockCodeChangedCommand
        {
            get { return new DelegateCommand<char>(StockCodeChanged); }
        }

        public ICommand BuyAdjustEntrustRatioCommand
        {
            get { return new DelegateCommand<int>(AdjustEntrustRatioBuy); }
        }

        public ICommand SellAdjustEntrustRatioCommand
        {
            get { return new DelegateCommand<int>(AdjustEntrustRatioSell); }
        }

        public ICommand EntrustCommand
        {
            get { return new AsyncCommand<char>(Entrust); }
        }

        public ICommand FocusedPanelCommand
        {
            get { return new DelegateCommand<string>(FocusedPanelChanged); }
        }

        public ICommand PriceClickCommand
        {
            get { return new DelegateCommand<char>(PriceClick); }
        }

        public ICommand PricePreviewKeyUpCommand
        {
            get { return new DelegateCommand<char>(PricePreviewKeyUp); }
        }

        public ICommand AmountClickCommand
        {
            get { return new DelegateCommand<char>(ChangeHoldFlag); }
        }

        public ICommand AmountPreviewKeyUpCommand
        {
            get { return new DelegateCommand<char>(ChangeEntrustAmount); }
        }

        public ICommand ErrorInfoDoubleClickCommand
        {
            get { return new DelegateCommand(ShowErrorList); }
        }

        public ICommand DataUpdateCommand
        {
            get { return new DelegateCommand(RefreshData); }
        }

        private async Task QuoteCodeSelected(char entrustBs)
        {
            // Both branches mirror each other. Clearing the errors is wrapped in try, so a failure
            // there is logged and the order refresh still runs.
            if (entrustBs == '1')
            {
                try
                {
                    //股票变更时清空错误信息
                    ErrorMsgs.Clear();
                    HasError = false;
                    SetPromptMsgForProdCode("");
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                await GetOrderData('1');
                SetPromptMsgForAccount();
                OnPropertyChanged("BuyCanEntrust");

                //初始化价格下拉框
                if (QuoteCodeBuy != null)
                {
                    // Adds price rows keyed "0" to "10" in steps of two. Each value comes from
                    // GetRateBy_LastClose using the code's last price and previous close.
                    DataGridBuyPrice.Add(new Config("0", TradeHelper.GetRateBy_LastClose(QuoteCodeBuy.Last, QuoteCodeBuy.LastClose, 0)));
                    DataGridBuyPrice.Add(new Config("2", TradeHelper.GetRateBy_LastClose(QuoteCodeBuy.Last, QuoteCodeBuy.LastClose, 2)));
                    DataGridBuyPrice.Add(new Config("4", TradeHelper.GetRateBy_LastClose(QuoteCodeBuy.Last, QuoteCodeBuy.LastClose, 4)));
                    DataGridBuyPrice.Add(new Config("6", TradeHelper.GetRateBy_LastClose(QuoteCodeBuy.Last, QuoteCodeBuy.LastClose, 6)));
                    DataGridBuyPrice.Add(new Config("8", TradeHelper.GetRateBy_LastClose(QuoteCodeBuy.Last, QuoteCodeBuy.LastClose, 8)));
                    DataGridBuyPrice.Add(new Config("10", TradeHelper.GetRateBy_LastClose(QuoteCodeBuy.Last, QuoteCodeBuy.LastClose, 10)));
                }

                //清空买入价格、数量
                EntrustPriceBuy = EntrustAmountBuy = 0;

                // The flag is set for this side and cleared for the other, so only the newly
                // selected side counts as edited.
                IsBuyChanged = true;
                IsSellChanged = false;
                this.FocusedElement = FocusedElement.EntrustPriceBuy;

                DataGridBuyPrice.Clear();
            }
            else
            {
                try
                {
                    //股票变更时清空错误信息
                    ErrorMsgs.Clear();
                    HasError = false;
                    SetPromptMsgForProdCode("");
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                await GetOrderData('2');
                SetPromptMsgForAccount();
                OnPropertyChanged("SellCanEntrust");

                //初始化价格下拉框
                if (QuoteCodeSell != null)
                {
                    DataGridSellPrice.Add(new Config("0", TradeHelper.GetRateBy_LastClose(QuoteCodeSell.Last, QuoteCodeSell.LastClose, 0)));
                    DataGridSellPrice.Add(new Config("2", TradeHelper.GetRateBy_LastClose(QuoteCodeSell.Last, QuoteCodeSell.LastClose, 2)));
                    DataGridSellPrice.Add(new Config("4", TradeHelper.GetRateBy_LastClose(QuoteCodeSell.Last, QuoteCodeSell.LastClose, 4)));
                    DataGridSellPrice.Add(new Config("6", TradeHelper.GetRateBy_LastClose(QuoteCodeSell.Last, QuoteCodeSell.LastClose, 6)));
                    DataGridSellPrice.Add(new Config("8", TradeHelper.GetRateBy_LastClose(QuoteCodeSell.Last, QuoteCodeSell.LastClose, 8)));
                    DataGridSellPrice.Add(new Config("10", TradeHelper.GetRateBy_LastClose(QuoteCodeSell.Last, QuoteCodeSell.LastClose, 10)));
                }

                //清空卖出价格、数量
                EntrustPriceSell = EntrustAmountSell = 0;

                IsSellChanged = true;
                IsBuyChanged = false;
                this.FocusedElement = FocusedElement.EntrustPriceSell;

                DataGridSellPrice.Clear();
            }
        }

        /// <summary>
        /// When the side's code fails Check, both that side's confirm screen and its entrust info
        /// are cleared. A code that passes Check leaves both untouched.
        /// </summary>
        private void StockCodeChanged(char entrustBs)
        {
            if (!Check(entrustBs))
            {
                ClearConfirmScreen(entrustBs);
                ClearEntrustInfo(entrustBs);
            }
        }

        /// <summary>
        /// A ratio of 1 takes the whole enable amount. A larger ratio divides the enable amount and
        /// passes the result to Round with the step and RoundType.Floor; for example, an enable
        /// amount of 1250 with ratio 2 gives 625 before rounding. A zero or negative ratio, or a
        /// zero step, leaves the amount unchanged. The ratio &gt; 0 test also rules out dividing by
        /// zero. A null enable amount counts as 0.
        /// </summary>
        private void AdjustEntrustRatioBuy(int ratio)
        {
            if (ratio == 1)
            {
                EntrustAmountBuy = EnableAmountBuy ?? 0;
            }
            else if (ratio > 0 && EntrustAmountBuyInterval > 0)
            {
                EntrustAmountBuy = Bribebex.PTrade.Core.Utility.Round((EnableAmountBuy ?? 0) / ratio, EntrustAmountBuyInterval, RoundType.Floor);
            }
        }

        /// <summary>
        /// Same rules as the buy side, applied to the sell enable amount and the sell step.
        /// </summary>
        private void AdjustEntrustRatioSell(int ratio)
        {
            if (ratio == 1)
            {
                EntrustAmountSell = EnableAmountSell ?? 0;
            }
            else if (ratio > 0 && EntrustAmountSellInterval > 0)
            {
                EntrustAmountSell = Bribebex.PTrade.Core.Utility.Round((EnableAmountSell ?? 0) / ratio, EntrustAmountSellInterval, RoundType.Floor);
            }
        }

        /// <summary>
        /// 委托操作
        /// </summary>
        /// <returns></returns>
        private async Task Entrust(char entrustBs)
        {
            // Any value other than '1' places a sell.
            if (entrustBs == '1')
            {
                await Buy();
            }
            else
            {
                await Sell();
            }
        }

        /// <summary>
        /// Maps the name of the control that gained focus to a side. The price and amount boxes
        /// also save the current value into the _last fields, which PricePreviewKeyUp compares
        /// against later. Unknown names leave FocusedPanel unchanged.
        /// </summary>
        private void FocusedPanelChanged(string panelName)
        {
            switch (panelName)
            {
                case "SearchBuyCodeTextBox":
                case "f12":
                case "TradeMsg_BuyEntrustShortcutValue":
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "SearchBuyPriceTextBox":
                    _lastPriceBuy = EntrustPriceBuy;
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "SearchBuyAmountTextBox":
                    _lastAmountBuy = EntrustAmountBuy;
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "SearchSellCodeTextBox":
                case "f3":
                case "TradeMsg_SellEntrustShortcutValue":
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
                case "SearchSellPriceTextBox":
                    _lastPriceSell = EntrustPriceSell;
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
                case "SearchSellAmountTextBox":
                    _lastAmountSell = EntrustAmountSell;
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
            }
        }

        /// <summary>
        /// A click on a price box always marks that side as changed.
        /// </summary>
        private void PriceClick(char entrustBs)
        {
            if (entrustBs == '1')
            {
                IsBuyChanged = true;
                return;
            }

            IsSellChanged = true;
        }

        /// <summary>
        /// Marks the side as changed only when the typed price differs from the value saved on
        /// focus; this method never sets the flag back to false. For example, if the price was
        /// 10.00 on focus, typing 10.00 again leaves it unchanged, while 10.01 marks it changed.
        /// Under nullable comparison, null and 0 count as different.
        /// </summary>
        private void PricePreviewKeyUp(char entrustBs)
        {
            if (entrustBs == '1')
            {
                if (!IsBuyChanged && _lastPriceBuy != EntrustPriceBuy)
                {
                    IsBuyChanged = true;
                }
                return;
            }

            if (!IsSellChanged && _lastPriceSell != EntrustPriceSell)
            {
                IsSellChanged = true;
            }
        }
        #endregion
    }
}
