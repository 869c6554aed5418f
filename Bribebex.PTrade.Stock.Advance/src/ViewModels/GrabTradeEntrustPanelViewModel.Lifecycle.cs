/*
 * Holds the sell-side order fields of the grab-trade panel and manages the panel's lifecycle,
 * incoming messages and commands. Each property is stored through GetValue/SetValue, and several
 * setters pass a change callback such as a price or amount refresh. The constructor creates the
 * order queue, the lock and the quotation-panel link. OnOpened fills both sides' defaults, creates
 * the refresh timer without starting it and launches the queue consumer. Position double-clicks
 * and quote-bar messages write codes, prices and amounts into the buy or sell fields; code changes
 * are serialized on syncRoot. OnClosed stops the timer and completes the queue.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Timers;
using System.Collections.Concurrent;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        #region 卖出

        /// <summary>
        /// Filled in OnOpened by its own GetEntrustProps call, so the sell list is a separate
        /// collection from the buy list even though the arguments match.
        /// </summary>
        public ObservableCollection<ConfigItem> EntrustPropsSell
        {
            get { return GetValue(() => EntrustPropsSell); }
            set { SetValue(() => EntrustPropsSell, value); }
        }

        public string EntrustPropSell
        {
            get { return GetValue(() => EntrustPropSell); }
            set { SetValue(() => EntrustPropSell, value, SetEntrustPropSellIfEntrustPropsSellNotEmpty); }
        }

        public double? EntrustPriceSell
        {
            get { return GetValue(() => EntrustPriceSell); }
            // Price writes, including those from quote-bar Price and Amount events, run
            // RefreshEntrustAmountSell through SetValue's callback argument.
            set { SetValue(() => EntrustPriceSell, value, RefreshEntrustAmountSell); }
        }

        /// <summary>
        /// Set in OnOpened from TradeHelper.GetPriceStep with the same arguments as the buy side.
        /// </summary>
        public double EntrustPriceSellInterval
        {
            get { return GetValue(() => EntrustPriceSellInterval); }
            set { SetValue(() => EntrustPriceSellInterval, value); }
        }

        /// <summary>
        /// 价格精度
        /// </summary>
        public int SellPricePrecision
        {
            get { return GetValue(() => SellPricePrecision); }
            set { SetValue(() => SellPricePrecision, value); }
        }

        /// <summary>
        /// Written by MaxAmountSell and by quote-bar Amount events on the sell side; each write
        /// goes through OnEntrustAmountSellChanged.
        /// </summary>
        public int? EntrustAmountSell
        {
            get { return GetValue(() => EntrustAmountSell); }
            set { SetValue(() => EntrustAmountSell, value, OnEntrustAmountSellChanged); }
        }

        /// <summary>
        /// Rounding step for MaxAmountSell; a value of 0 or less disables every ratio except 1.
        /// </summary>
        public int EntrustAmountSellInterval
        {
            get { return GetValue(() => EntrustAmountSellInterval); }
            set { SetValue(() => EntrustAmountSellInterval, value); }
        }

        public double? EntrustBalanceSell
        {
            get { return GetValue(() => EntrustBalanceSell); }
            set { SetValue(() => EntrustBalanceSell, value, OnEntrustBalanceSellChanged); }
        }

        /// <summary>
        /// Null is read as 0 by MaxAmountSell, so a missing value yields an amount of 0 rather than
        /// an exception.
        /// </summary>
        public int? EnableAmountSell
        {
            get { return GetValue(() => EnableAmountSell); }
            set { SetValue(() => EnableAmountSell, value); }
        }

        public string EntrustAmountUnitSell
        {
            get { return GetValue(() => EntrustAmountUnitSell); }
            set { SetValue(() => EntrustAmountUnitSell, value); }
        }

        public bool IsWaitingSell
        {
            get { return GetValue(() => IsWaitingSell); }
            set { SetValue(() => IsWaitingSell, value); }
        }

        public SplitTypeEnum SplitTypeSell
        {
            get { return GetValue(() => SplitTypeSell); }
            set { SetValue(() => SplitTypeSell, value); }
        }

        public ObservableCollection<EntrustAmountType> EntrustAmountTypeSellList
        {
            get { return GetValue(() => EntrustAmountTypeSellList); }
            set { SetValue(() => EntrustAmountTypeSellList, value); }
        }

        public EntrustAmountType EntrustAmountTypeSell
        {
            get { return GetValue(() => EntrustAmountTypeSell); }
            set { SetValue(() => EntrustAmountTypeSell, value); }
        }

        public bool IsBuyRelation
        {
            get { return GetValue(() => IsBuyRelation); }
            set { SetValue(() => IsBuyRelation, value); }
        }

        #endregion

        /// <summary>
        /// The queue and lock are created here, not in OnOpened, so OnClosed can call
        /// CompleteAdding and the handlers can lock even if OnOpened never ran.
        /// </summary>
        public GrabTradeEntrustPanelViewModel()
        {
            entrustQueue = new BlockingCollection<EntrustQryResponse>();
            syncRoot = new object();
            stockNameBuy = string.Empty;
            stockNameSell = string.Empty;
            IsEnableBigFontSize = ReadEnableBigFontSize();
            // int.Parse throws FormatException if the constant is not a whole number.
            TradeMenuId = int.Parse(Constant.TOOL_GRAB_TRADE);
            // The panel and the quotation panel fetched below are both put in group 146.
            UpdateGroup(146);

            // A null lookup result passes the cast as null and is skipped by the ?. call; a
            // non-null plugin that does not implement IQuotationPanel makes the cast throw
            // InvalidCastException.
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            ((IPlugin)QuotationPanel)?.UpdateGroup(146);

            IsEnableBalanceSplit = TradeHelper.IsEnableBalanceSplit();
        }

        public override void OnOpened()
        {
            // Split support starts from the securities-account setting; the credit-account setting
            // is read but not used for IsSupportSplit here.
            User = SecuUser;
            IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);
            IsSupportCreditEntrustSplit = TradeHelper.GetTerminalConfig(1003);
            IsSupportSplit = IsSupportSecuEntrustSplit;

            EntrustPropsBuy =
                GetEntrustProps("1", "0").GoObservableCollection();
            // Index 0 is taken as the default, so GetEntrustProps must return at least one item
            // or this throws.
            EntrustPropBuy = EntrustPropsBuy[0].Key;

            EntrustPropsSell =
                GetEntrustProps("1", "0").GoObservableCollection();
            EntrustPropSell = EntrustPropsSell[0].Key;

            // Like the order properties, index 0 of each amount-type list is the default, so an
            // empty GetEntrustAmunts result throws here.
            EntrustAmountTypeBuyList = GetEntrustAmunts().GoObservableCollection();
            EntrustAmountTypeBuy = EntrustAmountTypeBuyList[0];

            EntrustAmountTypeSellList = GetEntrustAmunts().GoObservableCollection();
            EntrustAmountTypeSell = EntrustAmountTypeSellList[0];

            FocusedPanel = FocusedPanel.BuyPanel;
            FocusedElement = FocusedElement.StockCodeBuy;
            IsStockCodeRelation = true;

            // Both sides fetch step, price step and unit with identical arguments, so they start
            // with the same values.
            EntrustAmountBuyInterval =
                TradeHelper.GetAmountStep("0", "1", SecuUser.NodeType);
            EntrustPriceBuyInterval =
                TradeHelper.GetPriceStep("0", "1", SecuUser.NodeType);
            EntrustAmountUnitBuy = TradeHelper.GetAmountUnit("0", "1",
                SecuUser.NodeType);

            EntrustAmountSellInterval =
                TradeHelper.GetAmountStep("0", "1", SecuUser.NodeType);
            EntrustPriceSellInterval =
                TradeHelper.GetPriceStep("0", "1", SecuUser.NodeType);
            EntrustAmountUnitSell = TradeHelper.GetAmountUnit("0", "1",
                SecuUser.NodeType);
            //获取点位改交易面板值
            GetBoardPointChange();
            // The timer fires every 2000 ms and calls RefreshEnableAmounts. OnClosed stops it and
            // detaches the handler.
            refreshTimer = new System.Timers.Timer(2000);
            refreshTimer.Elapsed += Timer_Elapsed;
            // The order feed's consumer (it starts the timer on an order of the panel's codes).
            Task.Factory.StartNew(GrabEntrust, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// refreshTimer is null if OnOpened never ran, hence the check.
        /// </summary>
        public override void OnClosed()
        {
            if (refreshTimer != null)
            {
                refreshTimer.Stop();
                refreshTimer.Elapsed -= Timer_Elapsed;
            }
            base.OnClosed();
            // After CompleteAdding, a consumer blocked on the queue stops waiting once it is
            // drained, and any later Add throws InvalidOperationException.
            entrustQueue.CompleteAdding();
        }

        private void OnDoubleClickPositionReceived(PositionDoubleClickMessage message)
        {
            try
            {
                // This lock is also taken for quote-bar selections in OnStockMarketReceived. Both
                // paths write the code fields and then block on ChangeStockCodeAsync, so one
                // selection is not interleaved with another.
                Monitor.Enter(syncRoot);
                // With this setting on, a double-click always loads the sell panel and moves focus
                // there; otherwise it loads whichever panel already has focus.
                if (SettingService.Read<bool>(Constant.SETTING_POSITION_DOUBLECLICK_CLEAR_BOARD)) //持仓双击=清空买卖面板
                {
                    QuoteCodeSell = message.QuoteCode;
                    StockCodeSell = message.QuoteCode.ProdCode;
                    FocusedPanel = FocusedPanel.SellPanel;
                    // Wait blocks this handler's thread until the code change finishes; a failure
                    // arrives as an AggregateException, which the catch logs.
                    ChangeStockCodeAsync('2').Wait();
                }
                else
                {
                    if (FocusedPanel == FocusedPanel.BuyPanel)
                    {
                        QuoteCodeBuy = message.QuoteCode;
                        StockCodeBuy = message.QuoteCode.ProdCode;
                        ChangeStockCodeAsync('1').Wait();
                    }
                    else
                    {
                        QuoteCodeSell = message.QuoteCode;
                        StockCodeSell = message.QuoteCode.ProdCode;
                        ChangeStockCodeAsync('2').Wait();
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        private void OnStockMarketReceived(StockMarketMessage message)
        {

            // Price events go to the focused side and then move focus to that side's amount box.
            if (message.EventType == StockMarketEventType.Price)
            {
                if (FocusedPanel == FocusedPanel.BuyPanel)
                {
                    EntrustPriceBuy = message.Price;
                    FocusedElement = FocusedElement.EntrustAmountBuy;
                }
                else
                {
                    EntrustPriceSell = message.Price;
                    FocusedElement = FocusedElement.EntrustAmountSell;
                }
            }
            else if (message.EventType == StockMarketEventType.Amount)
            {
                // Amount events pick the side from the message's market type, not from focus, and
                // set price and amount together; other market types are ignored.
                if (message.StockMarktType == StockMarktType.Sell)
                {
                    EntrustPriceSell = message.Price;
                    EntrustAmountSell = message.Amount;
                    FocusedElement = FocusedElement.EntrustAmountSell;
                }
                else if (message.StockMarktType == StockMarktType.Buy)
                {
                    EntrustPriceBuy = message.Price;
                    EntrustAmountBuy = message.Amount;
                    FocusedElement = FocusedElement.EntrustAmountBuy;
                }
            }
            else if (message.EventType == StockMarketEventType.Code)
            {
                try
                {
                    // Same lock as the position double-click handler. The buy panel is forced to
                    // focus before ChangeStockCodeAsync runs, because that method picks its side from
                    // FocusedPanel, not from its argument.
                    Monitor.Enter(syncRoot);
                    //报价组件选中
                    FocusedPanel = FocusedPanel.BuyPanel;
                    QuoteCodeBuy = message.QuoteCode;
                    StockCodeBuy = message.QuoteCode.ProdCode;
                    ChangeStockCodeAsync('1').Wait();
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Returns without waiting, so LoadBoardPoint runs on a thread-pool task alongside the rest
        /// of OnOpened, and any exception it throws is not observed here.
        /// </summary>
        private void GetBoardPointChange()
        {
            Task.Factory.StartNew(LoadBoardPoint);
        }

        /// <summary>
        /// No SynchronizingObject is set, so this runs on a thread-pool thread every 2000 ms while
        /// the timer is running.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RefreshEnableAmounts();
        }

        /// <summary>
        /// These expression-bodied properties build a new command object on every read. The char
        /// argument selects the side, '1' for buy and '2' for sell, matching the handler calls
        /// above.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand => new AsyncCommand<char>(ChangeStockCodeAsync);

        public ICommand StockCodeChangedCommand => new DelegateCommand<char>(StockCodeChanged);

        public ICommand BuyAdjustEntrustRatioCommand => new DelegateCommand<int>(MaxAmountBuy);

        public ICommand SellAdjustEntrustRatioCommand => new DelegateCommand<int>(MaxAmountSell);

        public ICommand EntrustCommand => new AsyncCommand<char>(OnEntrust);

        public ICommand FocusedPanelCommand => new DelegateCommand<string>(OnFocusedPanelChanged);

        public ICommand SplitSettingCommand => new DelegateCommand(OnSplitSettingChanged);

        /// <summary>
        /// Only resets state for the given side; when the selected row is valid, nothing changes.
        /// </summary>
        private void StockCodeChanged(char entrustBS)
        {
            // Enter handling runs only when IsSelectedRowValid returns false. It then drops
            // quotation-panel focus and clears currentOperation.
            if (!IsSelectedRowValid(entrustBS))
            {
                ClearEntrustInfo(entrustBS);
                ClearInputConfirmResponse(entrustBS);
                currentOperation = null;
            }
        }

        /// <summary>
        /// 数量按比例调整
        /// </summary>
        private void MaxAmountBuy(int ratio)
        {
            // Ratio 1 copies the full available amount without rounding.
            if (ratio == 1)
            {
                EntrustAmountBuy = EnableAmountBuy ?? 0;
            }
            else if (ratio > 0 && EntrustAmountBuyInterval > 0)
            {
                EntrustAmountBuy = Utility.Round(((EnableAmountBuy ?? 0) / ratio), EntrustAmountBuyInterval);
            }
        }

        /// <summary>
        /// 数量按比例调整
        /// </summary>
        private void MaxAmountSell(int ratio)
        {
            // Ratio 1 copies the full available amount without rounding.
            if (ratio == 1)
            {
                EntrustAmountSell = EnableAmountSell ?? 0;
            }
            else if (ratio > 0 && EntrustAmountSellInterval > 0)
            {
                // EnableAmountSell is an int, so this is integer division: 1050 with ratio 2 gives
                // 525, and 1000 with ratio 3 gives 333. That quotient is then passed to
                // Utility.Round with EntrustAmountSellInterval as the step.
                EntrustAmountSell = Utility.Round(((EnableAmountSell ?? 0) / ratio), EntrustAmountSellInterval);
            }
        }

    }
}
