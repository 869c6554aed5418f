/*
 * Drives a two-sided securities order panel. Each side, buy and sell, holds a selected quote code,
 * a server-confirmed stock record, a price, an amount, a balance and an enabled amount, and
 * property callbacks keep these values in step as the user types. Choosing a code runs a stock
 * check, then fills steps, precision, default price, entrust props, enabled amount and default
 * amount, in that order. Submitting passes local checks, suitability checks and a per-side waiting
 * flag, then sends one order or a split batch. Pushed entrust reports are queued and drained on a
 * background task; they can trigger a timed enabled-amount refresh and copy filled amounts to the
 * opposite side.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using ObjectHelper = Bribebex.Core.ObjectHelper;

#endregion

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// The side is passed as a char throughout: '1' selects the buy panel and '2' the sell panel.
    /// The ternaries in the helpers that take entrustBS treat any value other than '1' as the sell
    /// side.
    /// </summary>
    public class MultiEntrustPanel : ToolPlugin
    {
        /// <summary>
        /// Producer/consumer queue for pushed entrust reports. The update-message subscription adds
        /// to it, and the task started in HandleEntrustCocurrent takes items out one at a time, so
        /// reports are handled in arrival order off the message thread.
        /// </summary>
        public System.Collections.Concurrent.BlockingCollection<Bribebex.TradeApi.EntrustQryResponse> entrustReturns = new System.Collections.Concurrent.BlockingCollection<Bribebex.TradeApi.EntrustQryResponse>();

        /// <summary>
        /// Held while a code from a position double-click or a quote double-click is written into a
        /// panel and looked up. Two such arrivals therefore cannot interleave their writes to the
        /// quote code properties.
        /// </summary>
        private readonly object QuoteCodeLocker = new object();

        /// <summary>
        /// Market codes a double-clicked position may load. GetSupportMarketCodes replaces this
        /// list when the panel opens, and positions from any other market are rejected with an
        /// error box.
        /// </summary>
        private System.Collections.Generic.List<string> supportmarketCodes = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Created in OnOpened with a 2000 ms interval but not started there. HandleEntrustReturn
        /// starts it and EnableAmountUpdateHandler stops it after one refresh, so several matching
        /// reports that arrive within the window lead to a single enabled-amount refresh.
        /// </summary>
        private System.Timers.Timer enableAmountUpdateTimer;

        /// <summary>
        /// Entrust number of the last single order this panel sent. It is reset to null before each
        /// send and whenever a code stops being valid, so the back-calculation in
        /// HandleAmountRelationOnReply and HandleAmountRelationOnReturn reacts only to that one
        /// order.
        /// </summary>
        protected string LastestEntrustNo;
        /// <summary>
        /// Set from the selected side's EntrustType just before Entrust runs.
        /// </summary>
        protected char LastestEntrustType;
        /// <summary>
        /// Written by ConfirmAutoSplit and read by Entrust in the same HandleEntrust pass. When it
        /// is true, an order whose split type is NoSplit still goes down the split path.
        /// </summary>
        protected bool isAutoSplit;
        /// <summary>
        /// Server answer to the stock check for the buy code. IsValidCode requires it to be
        /// non-null, so a side with no confirmed result cannot submit, derive amounts or query
        /// enabled amounts.
        /// </summary>
        protected InputConfirmResponse InputConfirmResultBuy;
        /// <summary>
        /// Sell-side stock check result. Unlike the buy side, it is also the input to the
        /// enable-sell query, and UpdateEnableAmount refreshes it before each timed query.
        /// </summary>
        protected InputConfirmResponse InputConfirmResultSell;

        /// <summary>
        /// Account whose node type and risk fields the panel reads. It is overridable, and
        /// CorpRiskLevel and IsProfFlag follow whichever user it returns.
        /// </summary>
        protected virtual User CurrentUser => SecuUser;

        protected virtual int CorpRiskLevel => CurrentUser.CorpRiskLevel;

        /// <summary>
        /// A ProfFlag of '1' marks the user as professional, which skips the risk-matching branch
        /// of CheckAppropriate.
        /// </summary>
        protected virtual bool IsProfFlag => CurrentUser.ProfFlag == '1';

        /// <summary>
        /// The setting-backed properties below read SettingService on every access, so a changed
        /// system setting applies to the next order without reopening the panel.
        /// </summary>
        protected virtual string EntrustSuccessSoundFile
            => SettingService.Read<string>("SystemSetting/EntrustSuccessSound");

        protected virtual string EntrustFailedSoundFile => SettingService.Read<string>("SystemSetting/EntrustFailSound");

        protected virtual bool NeedLimitPrice => SettingService.Read<bool>("SystemSetting/IsPriceLimit");

        protected virtual double LimitBuyPrice => SettingService.Read<double>("SystemSetting/PriceBuyLimit");

        protected virtual double LimitSellPrice => SettingService.Read<double>("SystemSetting/PriceSellLimit");

        protected virtual bool NeedLimitAmount => SettingService.Read<bool>("SystemSetting/IsAmountLimit");

        protected virtual int LimitAmount => SettingService.Read<int>("SystemSetting/AmountLimit");

        protected virtual bool NeedConfirmEntrust => SettingService.Read<bool>("SystemSetting/IsEntrustConfirm");

        protected virtual bool NeedNotifyEntrustSuccess => SettingService.Read<bool>("SystemSetting/IsEntrustSuccess");

        /// <summary>
        /// Fallback price used wherever a side's price is null: in enabled-amount queries, and in
        /// GetEntrustPrice for the props that ignore the typed price.
        /// </summary>
        protected virtual double DefaultEntrustPrice => 1;

        protected virtual bool NeedAddOptional => SettingService.Read<bool>("SystemSetting/IsAddOptionalStock");

        protected virtual bool NeedClearInput => SettingService.Read<bool>("SystemSetting/IsClearStockInfo");

        protected virtual bool NeedClearCode => SettingService.Read<bool>("SystemSetting/IsClearStockCode");

        /// <summary>
        /// Focus target after a buy code is confirmed. OnQuoteCodeSelected uses the code box
        /// instead when no confirmed result exists.
        /// </summary>
        protected FocusedElement BuyCodeValidFocusedElement => FocusedElement.EntrustPriceBuy;

        protected FocusedElement SellCodeValidFocusedElement => FocusedElement.EntrustPriceSell;

        public bool IsSupportSplit
        {
            get { return GetValue(() => IsSupportSplit); }
            set { SetValue(() => IsSupportSplit, value); }
        }

        /// <summary>
        /// Decides which side shared inputs act on. Enter, order-book price clicks, code linking
        /// and double-clicked positions all choose their panel from it, and OnFocusedPanel sets it
        /// from the name of the focused control.
        /// </summary>
        public FocusedPanel FocusedPanel
        {
            get { return GetValue(() => FocusedPanel); }
            set { SetValue(() => FocusedPanel, value); }
        }

        /// <summary>
        /// 买卖关联
        /// </summary>
        public bool IsStockCodeRelation
        {
            // Reading goes through the property store. Setting the value calls
            // OnIsStockCodeRelationChanged, which copies the focused side's code to the other
            // side; OnOpened turns it on.
            get { return GetValue(() => IsStockCodeRelation); }
            set { SetValue(() => IsStockCodeRelation, value, OnIsStockCodeRelationChanged); }
        }

        /// <summary>
        /// Set as a side effect of GetEntrustPropFilter from a special-right lookup. When it is
        /// true, GetEntrustPrice, CheckEntrustPrice and SetDefaultEntrustPrice treat the listed
        /// market props on exchange type "1" differently.
        /// </summary>
        public bool IsRegistration
        {
            get { return GetValue(() => IsRegistration); }
            set { SetValue(() => IsRegistration, value); }
        }

        #region 买入

        /// <summary>
        /// The code picked from search or a message, while StockCodeBuy is the editable text.
        /// IsValidCode treats the buy side as usable only while that text still equals this code's
        /// ProdCode.
        /// </summary>
        public QuoteCode QuoteCodeBuy
        {
            get { return GetValue(() => QuoteCodeBuy); }
            set { this.SetValue(() => QuoteCodeBuy, value); }
        }

        public string StockCodeBuy
        {
            get { return GetValue(() => StockCodeBuy); }
            set { this.SetValue(() => StockCodeBuy, value); }
        }

        public string StockNameBuy
        {
            get { return GetValue(() => StockNameBuy); }
            set { this.SetValue(() => StockNameBuy, value); }
        }

        public string ExchangeTypeBuy
        {
            get { return GetValue(() => ExchangeTypeBuy); }
            set { this.SetValue(() => ExchangeTypeBuy, value); }
        }

        public string StockTypeBuy
        {
            get { return GetValue(() => StockTypeBuy); }
            set { this.SetValue(() => StockTypeBuy, value); }
        }

        public ObservableCollection<EntrustTypeInfo> EntrustTypesBuy
        {
            get { return GetValue(() => EntrustTypesBuy); }
            set { this.SetValue(() => EntrustTypesBuy, value); }
        }

        public EntrustTypeInfo EntrustTypeBuy
        {
            get { return GetValue(() => EntrustTypeBuy); }
            // Setting the type calls the virtual OnEntrustTypeBuyChanged, which does nothing in
            // this class.
            set { this.SetValue(() => EntrustTypeBuy, value, OnEntrustTypeBuyChanged); }
        }

        public ObservableCollection<ConfigItem> EntrustPropsBuy
        {
            get { return GetValue(() => EntrustPropsBuy); }
            set { this.SetValue(() => EntrustPropsBuy, value); }
        }

        public string EntrustPropBuy
        {
            get { return GetValue(() => EntrustPropBuy); }
            set
            {
                // The callback runs only for a non-empty key, so clearing the prop does not
                // reprice. A real change resets the buy price to its default and re-queries the
                // enabled amount through OnEntrustPropChanged.
                this.SetValue(() => EntrustPropBuy, value, () =>
                    {
                        if (!string.IsNullOrEmpty(EntrustPropBuy))
                            OnEntrustPropChanged('1');
                    });
            }
        }

        public double? EntrustPriceBuy
        {
            get { return GetValue(() => EntrustPriceBuy); }
            // Each price change re-queries the enabled amount. It then recomputes the balance in
            // fixed-amount mode, or recomputes the amount from the balance in fixed-balance mode.
            set { this.SetValue(() => EntrustPriceBuy, value, OnEntrustPriceBuyChanged); }
        }

        /// <summary>
        /// Price step for the buy input, filled from TradeHelper by stock and exchange type.
        /// UpdatePricePrecision falls back to this step's precision when no snapshot market info is
        /// available.
        /// </summary>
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

        public int? EntrustAmountBuy
        {
            get { return GetValue(() => EntrustAmountBuy); }
            // An amount change keeps the balance in step through UpdateEntrustBalance, but only
            // once a valid code is loaded.
            set { this.SetValue(() => EntrustAmountBuy, value, OnEntrustAmountBuyChanged); }
        }

        /// <summary>
        /// Lot step used to floor amounts derived from ratios, balances and default settings.
        /// </summary>
        public int EntrustAmountBuyInterval
        {
            get { return GetValue(() => EntrustAmountBuyInterval); }
            set { SetValue(() => EntrustAmountBuyInterval, value); }
        }

        public double? EntrustBalanceBuy
        {
            get { return GetValue(() => EntrustBalanceBuy); }
            // A balance change derives the amount from balance, price and unit, but only when the
            // amount type is FixedBalance.
            set { this.SetValue(() => EntrustBalanceBuy, value, () => OnEntrustBalanceChanged('1')); }
        }

        /// <summary>
        /// Enabled amount reported by the server for the current buy code and price. Each query
        /// clears it to null first, so a stale figure is not shown while waiting. The ratio buttons
        /// and SetDefaultEntrustAmount use it as the ceiling.
        /// </summary>
        public int? EnableAmountBuy
        {
            get { return GetValue(() => EnableAmountBuy); }
            set { this.SetValue(() => EnableAmountBuy, value); }
        }

        public string EntrustAmountUnitBuy
        {
            get { return GetValue(() => EntrustAmountUnitBuy); }
            set { SetValue(() => EntrustAmountUnitBuy, value); }
        }

        /// <summary>
        /// Set by CheckButtonEnable just before a buy order is sent and cleared when HandleEntrust
        /// finishes. While it is set, further buy submissions are dropped.
        /// </summary>
        public bool IsWaitingBuy
        {
            get { return GetValue(() => IsWaitingBuy); }
            set { SetValue(() => IsWaitingBuy, value); }
        }

        public SplitTypeEnum SplitTypeBuy
        {
            get { return GetValue(() => SplitTypeBuy); }
            // Any value other than NoSplit sends the buy order through TradeHelper's split list as
            // a batch.
            set
            {
                SetValue(() => SplitTypeBuy, value);
            }
        }

        public ObservableCollection<EntrustAmountType> EntrustAmountTypeBuyList
        {
            get { return GetValue(() => EntrustAmountTypeBuyList); }
            set { this.SetValue(() => EntrustAmountTypeBuyList, value); }
        }

        public EntrustAmountType EntrustAmountTypeBuy
        {
            get { return GetValue(() => EntrustAmountTypeBuy); }
            // FixedAmount makes the amount the input and the balance the derived value;
            // FixedBalance reverses the two.
            set { SetValue(() => EntrustAmountTypeBuy, value); }
        }

        /// <summary>
        /// 卖买关联
        /// </summary>
        public bool IsSellRelation
        {
            // When on, a fill on the last order, if that order was a buy of the code shown on the
            // sell side, copies the filled amount into the sell amount.
            get { return GetValue(() => IsSellRelation); }
            set { this.SetValue(() => IsSellRelation, value); }
        }

        #endregion

        #region 卖出

        public QuoteCode QuoteCodeSell
        {
            get { return GetValue(() => QuoteCodeSell); }
            set { this.SetValue(() => QuoteCodeSell, value); }
        }

        public string StockCodeSell
        {
            get { return GetValue(() => StockCodeSell); }
            set { this.SetValue(() => StockCodeSell, value); }
        }

        public string StockNameSell
        {
            get { return GetValue(() => StockNameSell); }
            set { this.SetValue(() => StockNameSell, value); }
        }

        public string ExchangeTypeSell
        {
            get { return GetValue(() => ExchangeTypeSell); }
            set { this.SetValue(() => ExchangeTypeSell, value); }
        }

        public string StockTypeSell
        {
            get { return GetValue(() => StockTypeSell); }
            set { this.SetValue(() => StockTypeSell, value); }
        }

        public ObservableCollection<EntrustTypeInfo> EntrustTypesSell
        {
            get { return GetValue(() => EntrustTypesSell); }
            set { this.SetValue(() => EntrustTypesSell, value); }
        }

        public EntrustTypeInfo EntrustTypeSell
        {
            get { return GetValue(() => EntrustTypeSell); }
            set { this.SetValue(() => EntrustTypeSell, value, OnEntrustTypeSellChanged); }
        }

        public ObservableCollection<ConfigItem> EntrustPropsSell
        {
            get { return GetValue(() => EntrustPropsSell); }
            set { this.SetValue(() => EntrustPropsSell, value); }
        }

        public string EntrustPropSell
        {
            get { return GetValue(() => EntrustPropSell); }
            set
            {
                this.SetValue(() => EntrustPropSell, value, () =>
                {
                    if (!string.IsNullOrEmpty(EntrustPropSell))
                        OnEntrustPropChanged('2');
                });
            }
        }

        public double? EntrustPriceSell
        {
            get { return GetValue(() => EntrustPriceSell); }
            // Unlike the buy side, the enabled-amount query triggered here is driven by the stored
            // InputConfirmResultSell rather than by code and exchange strings.
            set { this.SetValue(() => EntrustPriceSell, value, OnEntrustPriceSellChanged); }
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

        public int? EntrustAmountSell
        {
            get { return GetValue(() => EntrustAmountSell); }
            set { this.SetValue(() => EntrustAmountSell, value, OnEntrustAmountSellChanged); }
        }

        public int EntrustAmountSellInterval
        {
            get { return GetValue(() => EntrustAmountSellInterval); }
            set { SetValue(() => EntrustAmountSellInterval, value); }
        }

        public double? EntrustBalanceSell
        {
            get { return GetValue(() => EntrustBalanceSell); }
            set { this.SetValue(() => EntrustBalanceSell, value, () => OnEntrustBalanceChanged('2')); }
        }

        /// <summary>
        /// Filled by the company service's enable-sell query, and kept only while that query's
        /// confirm result still names the current sell code and exchange type.
        /// </summary>
        public int? EnableAmountSell
        {
            get { return GetValue(() => EnableAmountSell); }
            set { this.SetValue(() => EnableAmountSell, value); }
        }

        public string EntrustAmountUnitSell
        {
            get { return GetValue(() => EntrustAmountUnitSell); }
            set { SetValue(() => EntrustAmountUnitSell, value); }
        }

        /// <summary>
        /// Set and cleared by the sell branch of CheckButtonEnable and HandleEntrust, so a pending
        /// buy does not block a sell and vice versa.
        /// </summary>
        public bool IsWaitingSell
        {
            get { return GetValue(() => IsWaitingSell); }
            set { SetValue(() => IsWaitingSell, value); }
        }

        public SplitTypeEnum SplitTypeSell
        {
            get { return GetValue(() => SplitTypeSell); }
            set
            {
                SetValue(() => SplitTypeSell, value);
            }
        }

        public ObservableCollection<EntrustAmountType> EntrustAmountTypeSellList
        {
            get { return GetValue(() => EntrustAmountTypeSellList); }
            set { this.SetValue(() => EntrustAmountTypeSellList, value); }
        }

        public EntrustAmountType EntrustAmountTypeSell
        {
            get { return GetValue(() => EntrustAmountTypeSell); }
            set { SetValue(() => EntrustAmountTypeSell, value); }
        }

        /// <summary>
        /// 买卖关联
        /// </summary>
        public bool IsBuyRelation
        {
            // When on, a fill on the last order, if that order was a sell of the code shown on the
            // buy side, copies the filled amount into the buy amount.
            get { return GetValue(() => IsBuyRelation); }
            set { this.SetValue(() => IsBuyRelation, value); }
        }

        #endregion

        public override void OnOpened()
        {
            // Each side gets a one-entry type list, and index 0 is read at once, so an override of
            // InitEntrustTypes must return at least one item.
            EntrustTypesBuy = Ex.GoObservableCollection(InitEntrustTypes('1'));
            EntrustTypeBuy = EntrustTypesBuy[0];

            EntrustTypesSell = Ex.GoObservableCollection(InitEntrustTypes('2'));
            EntrustTypeSell = EntrustTypesSell[0];

            // Props start from the exchange "1", stock type "0" filter until a real code is
            // loaded. Setting the prop here fires its callback, which returns early because no
            // code is valid yet.
            EntrustPropsBuy = Ex.GoObservableCollection(InitialEntrustProps("1", "0"));
            EntrustPropBuy = EntrustPropsBuy[0].Key;

            EntrustPropsSell = Ex.GoObservableCollection(InitialEntrustProps("1", "0"));
            EntrustPropSell = EntrustPropsSell[0].Key;

            // FixedAmount is first in the list, so both sides open in fixed-amount mode.
            EntrustAmountTypeBuyList = Ex.GoObservableCollection(InitEntrustAmountTypes());
            EntrustAmountTypeBuy = EntrustAmountTypeBuyList[0];
            EntrustAmountTypeSellList = Ex.GoObservableCollection(InitEntrustAmountTypes());
            EntrustAmountTypeSell = EntrustAmountTypeSellList[0];

            // Placeholder steps and units for the same "0"/"1" pair. InitialStockCodeInfo replaces
            // them once a code is confirmed.
            EntrustAmountBuyInterval = TradeHelper.GetAmountStep("0", "1", CurrentUser.NodeType);
            EntrustPriceBuyInterval = TradeHelper.GetPriceStep("0", "1", CurrentUser.NodeType);
            EntrustAmountUnitBuy = TradeHelper.GetAmountUnit("0", "1", CurrentUser.NodeType);

            EntrustAmountSellInterval = TradeHelper.GetAmountStep("0", "1", CurrentUser.NodeType);
            EntrustPriceSellInterval = TradeHelper.GetPriceStep("0", "1", CurrentUser.NodeType);
            EntrustAmountUnitSell = TradeHelper.GetAmountUnit("0", "1", CurrentUser.NodeType);

            IsSupportSplit = TradeHelper.GetTerminalConfig(1002);

            // Setting this fires OnIsStockCodeRelationChanged, which returns immediately because
            // neither side has a valid code yet.
            IsStockCodeRelation = true;

            FocusedPanel = FocusedPanel.BuyPanel;
            FocusedElement = FocusedElement.StockCodeBuy;

            // Starts the background consumer that drains entrustReturns for as long as the
            // collection yields items.
            HandleEntrustCocurrent();

            GetSupportMarketCodes();

            // A System.Timers.Timer raises Elapsed on a thread-pool thread. The handler stops the
            // timer itself, so each start yields one refresh.
            enableAmountUpdateTimer = new System.Timers.Timer(2000);
            enableAmountUpdateTimer.Elapsed += EnableAmountUpdateHandler;
        }

        public override void OnClosed()
        {
            // Stopping and unhooking before base.OnClosed keeps a pending elapse from refreshing a
            // panel that has been closed.
            if (enableAmountUpdateTimer != null)
            {
                enableAmountUpdateTimer.Stop();
                enableAmountUpdateTimer.Elapsed -= EnableAmountUpdateHandler;
            }

            base.OnClosed();
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // The one-millisecond delay makes the method always complete asynchronously. Only
            // Enter is claimed; any other shortcut returns false and is left unhandled.
            await Task.Delay(1);
            var handled = false;

            if (!handled)
            {
                if (shortcut.Value == "Enter")
                {
                    HandleEnter(shortcut);
                    handled = true;
                }
            }

            return handled;
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // The handler only enqueues the report; the real work runs on the consumer task, so
            // the subscriber returns at once.
            this.SubscribeMessage<SecuEntrustUpdateMessage>(msg => { entrustReturns.Add(msg.EntrustInfo); });

            // Both subscriptions pass FilterMessage and run on the UI thread, so their handlers
            // can set bound properties and show message boxes directly.
            SubscribeMessage<PositionDoubleClickMessage>(HandlePositionDoubleClickMessage, FilterMessage, ThreadOption.UIThread);

            SubscribeMessage<StockMarketMessage>(HandleStockMarketMessage, FilterMessage, ThreadOption.UIThread);
        }

        private void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            try
            {
                // OnQuoteCodeSelected is waited on synchronously below, so the monitor is held for
                // the whole lookup. The finally releases it even after the early return for an
                // unsupported market.
                Monitor.Enter(QuoteCodeLocker);

                //过滤不支持的代码类型
                if (!supportmarketCodes.Contains(message.QuoteCode.MarketCode))
                {
                    MessageBox.Error("不支持该代码类别！", "错误");
                    return;
                }

                // With the click-to-sell setting on, a position always goes to the sell side and
                // moves the panel focus there. Otherwise it goes to whichever panel currently has
                // focus.
                if (SettingService.Read<bool>("SystemSetting/IsClickPositionToSell"))
                {
                    QuoteCodeSell = message.QuoteCode;
                    StockCodeSell = message.QuoteCode.ProdCode;
                    FocusedPanel = FocusedPanel.SellPanel;
                    OnQuoteCodeSelected('2').Wait();
                }
                else if (FocusedPanel == FocusedPanel.BuyPanel)
                {
                    QuoteCodeBuy = message.QuoteCode;
                    StockCodeBuy = message.QuoteCode.ProdCode;
                    OnQuoteCodeSelected('1').Wait();
                }
                else
                {
                    QuoteCodeSell = message.QuoteCode;
                    StockCodeSell = message.QuoteCode.ProdCode;
                    OnQuoteCodeSelected('2').Wait();
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                Monitor.Exit(QuoteCodeLocker);
            }
        }

        private void HandleStockMarketMessage(StockMarketMessage message)
        {
            // 行情回填
            if (message.EventType == StockMarketEventType.Price)
            {
                // A price click fills the price of the focused side and moves the keyboard focus
                // to that price box.
                if (FocusedPanel == FocusedPanel.BuyPanel)
                {
                    EntrustPriceBuy = message.Price;
                    FocusedElement = FocusedElement.EntrustPriceBuy;
                }
                else
                {
                    EntrustPriceSell = message.Price;
                    FocusedElement = FocusedElement.EntrustPriceSell;
                }
            }
            // 盘口数量回填
            else if (message.EventType == StockMarketEventType.Amount)
            {
                // Order-book clicks cross sides: a level on the book's buy side fills the sell
                // panel with its price and quantity, and a level on the book's sell side fills the
                // buy panel.
                if (message.StockMarktType == StockMarktType.Buy)
                {
                    EntrustPriceSell = message.Price;
                    EntrustAmountSell = message.Amount;
                    FocusedElement = FocusedElement.EntrustAmountSell;
                }
                else if (message.StockMarktType == StockMarktType.Sell)
                {
                    EntrustPriceBuy = message.Price;
                    EntrustAmountBuy = message.Amount;
                    FocusedElement = FocusedElement.EntrustAmountBuy;
                }
            }
                // 双击添加代码
            else if (message.EventType == StockMarketEventType.Code)
            {
                // A double-clicked code always loads into the buy panel, under the same lock as
                // position clicks.
                try
                {
                    Monitor.Enter(QuoteCodeLocker);

                    FocusedPanel = FocusedPanel.BuyPanel;
                    QuoteCodeBuy = message.QuoteCode;
                    StockCodeBuy = message.QuoteCode.ProdCode;
                    OnQuoteCodeSelected('1').Wait();
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                finally
                {
                    Monitor.Exit(QuoteCodeLocker);
                }
            }
        }

        private void HandleEntrustCocurrent()
        {
            // One long-lived task blocks in GetConsumingEnumerable until a report arrives. A
            // report that throws is logged and the loop moves on, so one bad report does not stop
            // later ones.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                foreach (var entrustReturn in entrustReturns.GetConsumingEnumerable())
                {
                    try
                    {
                        HandleEntrustReturn(entrustReturn);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError($"MultiEntrustPanel->HandleEntrustCocurrent报错：{ex.Message}");
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the consumer task, not the UI thread. If the timer is idle and the report
        /// matches the code and exchange type of either side, the timer is started; reports that
        /// arrive while it runs do not restart it. Every report then goes to
        /// HandleAmountRelationOnReturn, whether or not the timer was touched.
        /// </summary>
        protected virtual void HandleEntrustReturn(EntrustQryResponse entrustReturn)
        {
            //委托回报或者成交回报
            if (!enableAmountUpdateTimer.Enabled)
            {
                if ((entrustReturn.StockCode == StockCodeBuy && entrustReturn.ExchangeType == ExchangeTypeBuy) ||
                    (entrustReturn.StockCode == StockCodeSell && entrustReturn.ExchangeType == ExchangeTypeSell))
                {
                    enableAmountUpdateTimer.Start();
                }
            }

            HandleAmountRelationOnReturn(entrustReturn);
        }

        /// <summary>
        /// Refreshes each side that holds a valid code, buy first, then sell. The finally stops the
        /// timer even after a failure, so the next matching report can start it again. As an async
        /// void handler, this try/catch is the only place its exceptions are observed.
        /// </summary>
        private async void EnableAmountUpdateHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (IsValidCode('1'))
                {
                    await UpdateEnableAmount('1');
                }

                if (IsValidCode('2'))
                {
                    await UpdateEnableAmount('2');
                }
            }
            catch(Exception ex)
            {
                LogHelper.LogError($"MultiEntrustPanel->EnableAmountUpdateHandler报错：{ex.Message}");
            }
            finally
            {
                enableAmountUpdateTimer.Stop();
            }
        }

        #region Command

        /// <summary>
        /// Each command is created anew on every property read. It wraps one handler that receives
        /// the side char, the ratio factor or the control name from the command parameter.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand => new AsyncCommand<char>(OnQuoteCodeSelected);

        public ICommand StockCodeChangedCommand => new DelegateCommand<char>(OnStockCodeChanged);

        public ICommand BuyAdjustEntrustRatioCommand => new DelegateCommand<int>(OnBuyAdjustEntrustRatio);

        public ICommand SellAdjustEntrustRatioCommand => new DelegateCommand<int>(OnSellAdjustEntrustRatio);

        public ICommand EntrustCommand => new DelegateCommand<char>(OnEntrust);

        public ICommand FocusedPanelCommand => new DelegateCommand<string>(OnFocusedPanel);

        public ICommand SplitSettingCommand => new DelegateCommand(OnSplitSetting);

        private async Task OnQuoteCodeSelected(char entrustBS)
        {
            // The chosen code is published to the panel's quote group before the stock check, so
            // quotes can follow even if the check fails.
            PublistQuoteCodeMessage(entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell);
            await GetStockCodeInfo(entrustBS);
            // With linking on, a confirmed code on one side is copied to the other side and looked
            // up there too.
            if (IsStockCodeRelation)
            {
                OnIsStockCodeRelationChanged();
            }
            
            // When no confirmed result exists after the check, focus returns to the code box;
            // otherwise it moves to the side's price field.
            if (entrustBS == '1')
                FocusedElement = InputConfirmResultBuy == null ? FocusedElement.StockCodeBuy : BuyCodeValidFocusedElement;
            else
                FocusedElement = InputConfirmResultSell == null ? FocusedElement.StockCodeSell : SellCodeValidFocusedElement;
        }

        private void OnStockCodeChanged(char entrustBS)
        {
            // Runs as the code text changes. Once the text no longer matches the selected code,
            // price and amount are cleared and the confirm result is dropped, so IsValidCode stays
            // false until a new selection. The last entrust number is also forgotten, so fills of
            // an older order no longer write amounts.
            if (!IsValidCode(entrustBS))
            {
                ClearInput(entrustBS);
                ClearAuxiliary(entrustBS);
                LastestEntrustNo = null;
            }
        }

        private void OnBuyAdjustEntrustRatio(int factor)
        {
            // The factor is a divisor of the enabled amount. A factor of 1 takes all of it with no
            // rounding. Larger factors use integer division, then Utility.Round with the amount
            // step and Floor; for example, enabled 1000 with factor 3 gives 333 before rounding. A
            // zero or negative factor, or a zero step, leaves the amount unchanged.
            if (factor == 1)
            {
                EntrustAmountBuy = EnableAmountBuy ?? 0;
                return;
            }
            if (factor > 0 && EntrustAmountBuyInterval > 0)
            {
                EntrustAmountBuy = Utility.Round((EnableAmountBuy ?? 0) / factor, EntrustAmountBuyInterval, RoundType.Floor);
            }
        }

        private void OnSellAdjustEntrustRatio(int factor)
        {
            // Sell mirror of the buy ratio handler, using EnableAmountSell and the sell amount
            // step.
            if (factor == 1)
            {
                EntrustAmountSell = EnableAmountSell ?? 0;
                return;
            }
            if (factor > 0 && EntrustAmountSellInterval > 0)
            {
                EntrustAmountSell = Utility.Round((EnableAmountSell ?? 0) / factor, EntrustAmountSellInterval, RoundType.Floor);
            }
        }

        private async void OnEntrust(char entrustBS)
        {
            // Async void bridge from the button command to HandleEntrust. Enter on the amount
            // field reaches the same method through HandleEnter.
            await HandleEntrust(entrustBS);
        }

        private void OnFocusedPanel(string typeName)
        {
            // Maps a control name to its panel. Names that are not listed leave FocusedPanel
            // unchanged, so a new control on either side must be added here for focus on it to
            // switch panels.
            switch (typeName)
            {
                case "StockCodeBuy":
                case "EntrustTypeBuy":
                case "EntrustPropBuy":
                case "BuyEntrust":
                case "EntrustPriceBuy":
                case "EntrustAmountBuy":
                case "EntrustAmountTypeBuy":
                case "SplitTypeBuy":
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                case "StockCodeSell":
                case "EntrustTypeSell":
                case "EntrustPropSell":
                case "SellEntrust":
                case "EntrustPriceSell":
                case "EntrustAmountSell":
                case "EntrustAmountTypeSell":
                case "SplitTypeSell":
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
            }
        }

        private void OnSplitSetting()
        {
            var vm = IoC.Get<IScreen>("SystemSettingViewModel");
            // The menu-selection message is published before the modal dialog is shown, because
            // ShowDialog does not return until the dialog closes.
            var message = new SettingMenuSelectMessage { IsParentMenu = false, SelectMeunName = "StockSplitSettingViewModel" };
            this.EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);
            this.WindowManager.ShowDialog(vm,null,true,false);
        }

        #endregion

        #region PropertyChanged

        private async void OnIsStockCodeRelationChanged()
        {
            //联动输入股票代码
            if (this.FocusedPanel == FocusedPanel.BuyPanel)
            {
                // The source side must hold a valid code. The copy is a new QuoteCode carrying
                // only ProdCode and MarketCode, the code text is set to match, and the other side
                // then runs the full stock check.
                if (!IsValidCode('1')) return;

                QuoteCodeSell = new QuoteCode()
                {
                    ProdCode = QuoteCodeBuy.ProdCode,
                    MarketCode = QuoteCodeBuy.MarketCode
                };
                StockCodeSell = QuoteCodeSell.ProdCode;
                await GetStockCodeInfo('2');
            }
            else
            {
                if (!IsValidCode('2')) return;

                QuoteCodeBuy = new QuoteCode()
                {
                    ProdCode = QuoteCodeSell.ProdCode,
                    MarketCode = QuoteCodeSell.MarketCode
                };
                StockCodeBuy = QuoteCodeBuy.ProdCode;
                await GetStockCodeInfo('1');
            }
        }

        //联动计算金额
        private void OnEntrustBalanceChanged(char entrustBS)
        {
            // In fixed-balance mode, amount = balance / (price × unit), truncated to int and
            // passed to Utility.Round with the step and Floor. For example, price 10, unit 100 and
            // balance 5500 give 5500 / 1000 = 5.5, truncated to 5. A null or zero price gives
            // amount 0.
            if (!IsValidCode(entrustBS))
            {
                return;
            }

            if ((entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell) == EntrustAmountType.FixedBalance)
            {
                double? price = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
                double? balance = entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell;
                int step = entrustBS == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;
                var unit = TradeHelperBase.GetAmountUnitStep(entrustBS == '1' ? StockTypeBuy : StockTypeSell,
                    entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell, CurrentUser.NodeType);
                var multiplyPrice = price * unit;
                var amount = (multiplyPrice ?? 0) != 0 ? Utility.Round((int)((balance / multiplyPrice) ?? 0), step, RoundType.Floor) : 0;
                if (entrustBS == '1')
                {
                    EntrustAmountBuy = amount;
                }
                else
                {
                    EntrustAmountSell = amount;
                }
            }
        }

        //委托属性
        private async void OnEntrustPropChanged(char entrustBS)
        {
            // A prop change reprices the side from its default-price setting, then re-queries the
            // enabled amount with the new prop and price.
            if (!IsValidCode(entrustBS))
            {
                return;
            }

            if (entrustBS == '1')
            {
                EntrustPriceBuy = SetDefaultEntrustPrice(entrustBS);
            }
            else
            {
                EntrustPriceSell = SetDefaultEntrustPrice(entrustBS);
            }
            await UpdateEnableAmount(entrustBS);
        }

        //联动委托价格 变化查可委托数量
        private async void OnEntrustPriceBuyChanged()
        {
            if (!IsValidCode('1'))
                return;

            // The enabled amount is queried first. A null price falls back to DefaultEntrustPrice
            // here, but UpdateEnableBuyAmount still skips the query unless EntrustPriceBuy is
            // above zero.
            await UpdateEnableBuyAmount(StockCodeBuy, ExchangeTypeBuy, EntrustPriceBuy ?? DefaultEntrustPrice, EntrustPropBuy);
            // In fixed-amount mode the balance follows the new price. Otherwise the amount is
            // rederived from the held balance, for example a balance of 5000 at price 10 and unit
            // 100 gives 5 before rounding.
            if (EntrustAmountTypeBuy == EntrustAmountType.FixedAmount)
            {
                UpdateEntrustBalance('1');
            }
            else
            {
                var unit = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
                var multiPrice = EntrustPriceBuy * unit;
                EntrustAmountBuy = (multiPrice ?? 0) != 0 ? Utility.Round((int)((EntrustBalanceBuy / multiPrice) ?? 0), EntrustAmountBuyInterval, RoundType.Floor) : 0;
            }
        }

        //联动委托金额
        private void OnEntrustAmountBuyChanged()
        {
            // Keeps the buy balance matched to the new amount, but only once a valid code is
            // loaded.
            if (!IsValidCode('1'))
            {
                return;
            }

            UpdateEntrustBalance('1');
        }

        /// <summary>
        /// 委托类别修改
        /// </summary>
        protected virtual void OnEntrustTypeBuyChanged()
        {
        }

        //联动委托价格
        private async void OnEntrustPriceSellChanged()
        {
            if (!IsValidCode('2'))
            {
                return;
            }

            // Queries with the stored sell confirm result. A null price is replaced by
            // DefaultEntrustPrice for the query.
            await UpdateEnableSellAmount(InputConfirmResultSell, EntrustPriceSell ?? DefaultEntrustPrice, EntrustPropSell);
            if (EntrustAmountTypeSell == EntrustAmountType.FixedAmount)
            {
                UpdateEntrustBalance('2');
            }
            else
            {
                var unit = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
                var multiPrice = EntrustPriceSell * unit;
                EntrustAmountSell = (multiPrice ?? 0) != 0 ? Utility.Round((int)((EntrustBalanceSell / multiPrice) ?? 0), EntrustAmountSellInterval, RoundType.Floor) : 0;
            }
        }

        //联动委托金额
        private void OnEntrustAmountSellChanged()
        {
            // Keeps the sell balance matched to the new amount, but only once a valid code is
            // loaded.
            if (!IsValidCode('2'))
            {
                return;
            }

            UpdateEntrustBalance('2');
        }

        /// <summary>
        /// 切换委托类别
        /// </summary>
        protected virtual void OnEntrustTypeSellChanged()
        {
        }

        #endregion

        #region Helper Function

        /// <summary>
        /// Default lists hold a single ordinary buy or sell type. Overrides can add more, and
        /// OnOpened always selects the first entry.
        /// </summary>
        protected virtual List<EntrustTypeInfo> InitEntrustTypes(char entrustBs)
        {
            if (entrustBs == '1')
            {
                return new List<EntrustTypeInfo> { new EntrustTypeInfo() {EntrustBS = '1', EntrustType = '0', Description = "证券买入" } };
            }
            return new List<EntrustTypeInfo> { new EntrustTypeInfo() {EntrustBS = '2', EntrustType = '0', Description = "证券卖出" } };
        }

        /// <summary>
        /// 查询买可委托数量
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        protected virtual async Task UpdateEnableBuyAmount(string stockCode, string exchangeType, double entrustPrice, string entrustProp)
        {
            // Cleared before any check, so an invalid code or a non-positive price leaves the
            // enabled amount empty rather than stale.
            EnableAmountBuy = null;

            if (!IsValidCode('1')) return;

            // The lifted comparison is false for a null price, so no query is sent until the buy
            // price is positive.
            if (EntrustPriceBuy > 0)
            {
                var reply = await EnableBuyQuery(exchangeType, stockCode, entrustPrice, entrustProp);
                // The reply is applied only if the side still shows the code and exchange type the
                // query was sent for. A slower reply for a code the user has since replaced is
                // therefore dropped.
                if (!reply.HasError
                    && StockCodeBuy == stockCode && ExchangeTypeBuy == exchangeType)
                {
                    EnableAmountBuy = reply.Response.EnableBuyAmount;
                }
            }
        }

        /// <summary>
        /// 查询卖可委托数量
        /// </summary>
        /// <param name="inputConfirmResult"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustProp"></param>
        /// <returns></returns>
        protected virtual async Task UpdateEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // Cleared first so an invalid sell side shows no enabled amount.
            EnableAmountSell = null;

            if (!IsValidCode('2'))
                return;

            var amount = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(inputConfirmResult, entrustPrice, entrustProp);
            // The result is applied only while the confirm result passed in still names the
            // current sell code and exchange type, which discards replies for a code that has
            // since changed.
            if (inputConfirmResult.StockCode == StockCodeSell && inputConfirmResult.ExchangeType == ExchangeTypeSell)
            {
                EnableAmountSell = amount;
            }
        }

        /// <summary>
        /// Hook for a confirmation step, called only when the confirm-entrust setting is on. The
        /// base version always proceeds.
        /// </summary>
        protected virtual bool ConfirmEntrust(char entrustBS)
        {
            return true;
        }

        protected virtual async Task HandleEntrust(char entrustBS)
        {
            // The checks run in a fixed order: input, price limit, amount limit, split
            // confirmation, suitability, confirmation. The first check that fails has already
            // shown its message, so the method simply returns.
            if (!CheckInput(entrustBS))
            {
                return;
            }
            if (NeedLimitPrice && !CheckPriceLimit(entrustBS))
            {
                return;
            }
            if (NeedLimitAmount && !CheckAmountLimit(entrustBS))
            {
                return;
            }
            if (!ConfirmAutoSplit(entrustBS))
            {
                return;
            }
            // Suitability can reach the server and open dialogs, so it runs after the local checks
            // have passed.
            if (!await CheckAppropriate(entrustBS))
            {
                return;
            }
            if (NeedConfirmEntrust && !ConfirmEntrust(entrustBS))
            {
                return;
            }

            // The waiting flag is set here and cleared at the end of this method after the reply,
            // on both success and error; while it is set, a second press sends nothing.
            if (!CheckButtonEnable(entrustBS))
            {
                return;
            }

            // Cleared before sending, so a report for an earlier order cannot match while this one
            // is in flight. InitLastestEntrustNo fills it again from the reply.
            LastestEntrustNo = null;
            LastestEntrustType = entrustBS == '1' ? EntrustTypeBuy.EntrustType : EntrustTypeSell.EntrustType;

            // Entrust relies on isAutoSplit having been set by ConfirmAutoSplit earlier in this
            // same pass.
            var result = await Entrust(entrustBS);
            if (result.HasError)
            {
                Utility.PlaySound(EntrustFailedSoundFile);
                var msg = result.ErrorInfo;
                MessageBox.Error(msg, "错误");
            }
            else
            {
                // The success path records the entrust number, optionally notifies, plays the
                // success sound, and then applies the optional-stock and clearing settings.
                InitLastestEntrustNo(result);
                if (NeedNotifyEntrustSuccess)
                {
                    NotifyEntrustSuccess(result);
                }
                Utility.PlaySound(EntrustSuccessSoundFile);

                // Only buys add the code to the optional list.
                if (entrustBS == '1' && NeedAddOptional)
                {
                    AddOptional(entrustBS);
                }
                // With both clearing settings on, only the code text is cleared, which makes the
                // side invalid. With only the clear-input setting on, price and amount are cleared
                // and the code stays.
                if (NeedClearInput && NeedClearCode)
                {
                    ClearCode(entrustBS);
                }
                else if (NeedClearInput)
                {
                    ClearInput(entrustBS);
                }

                // A fill already recorded for the new entrust number can immediately update the
                // opposite side's amount.
                HandleAmountRelationOnReply();
            }

            if (entrustBS == '1')
                IsWaitingBuy = false;
            else
                IsWaitingSell = false;
        }

        protected virtual async Task<Reply> Entrust(char entrustBS)
        {
            string stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;
            SplitTypeEnum splitType = entrustBS == '1' ? SplitTypeBuy : SplitTypeSell;
            string stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            string exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            string entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            int entrustAmount = entrustBS == '1' ? EntrustAmountBuy ?? 0 : EntrustAmountSell ?? 0;
            EntrustTypeInfo entrustType = entrustBS == '1' ? EntrustTypeBuy : EntrustTypeSell;
            // A single request is sent only when no split type is chosen and the amount did not
            // require an automatic split. Every other case builds a batch.
            if (splitType == SplitTypeEnum.NoSplit && !isAutoSplit)
            {
                var request = new EntrustRequest(SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = GetEntrustPrice(entrustBS),
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBS,
                    EntrustProp = entrustProp
                };
                request.PtEntrustSrc = TradeMenuId;
                return await SecuUser.Api.Entrust(request);
            }

            // 拆单
            var splitAmounts = TradeHelper.GetSplitAmountList(splitType, SplitModeEnum.SecuSplit, stockType, exchangeType,
                entrustProp, entrustAmount, true, CurrentUser.NodeType);
            //获取配置的拆单数量上限
            var maxEntrustCoult = SettingService.Read<int>("SystemSetting/SplitTopLimit");
            // When the split list has more slices than the configured limit, an error reply is
            // returned without sending anything, and HandleEntrust shows it like a server error.
            // For example, 12 slices with a limit of 10 are refused.
            if (splitAmounts.Count > maxEntrustCoult)
            {
                Reply reply = new Reply();
                reply.SetError("拆单笔数大于拆单笔数上限，请重新设置拆单策略！");
                return reply;
            }

            // Every slice uses the same code, prop and price from GetEntrustPrice; only the amount
            // differs.
            var requests = splitAmounts.Select(i =>
            {
                var request = new EntrustRequest(SecuUser)
                {
                    ExchangeType = exchangeType,
                    EntrustBs = entrustBS,
                    StockCode = stockCode,
                    EntrustPrice = GetEntrustPrice(entrustBS),
                    EntrustAmount = i,
                    EntrustProp = entrustProp
                };
                request.PtEntrustSrc = TradeMenuId;
                return request;
            }).ToList();

            return await SecuUser.BatchEntrust(requests);
        }

        /// <summary>
        /// 委托应答时反算持仓
        /// </summary>
        protected virtual void HandleAmountRelationOnReply()
        {
            // Looks up the last order in the account's entrust dictionary. If it has a positive
            // filled amount, that amount is copied to the opposite side when the matching relation
            // flag is on and the stock code matches. For example, a buy of 1000 filled 600 sets
            // the sell amount to 600 when the sell panel shows the same code.
            if (string.IsNullOrEmpty(LastestEntrustNo))
                return;

            EntrustQryResponse entrustReturn;
            if (SecuUser.TradeData.EntrustDictionary.TryGetValue(LastestEntrustNo, out entrustReturn)
                && entrustReturn.BusinessAmount > 0)
            {
                if (IsSellRelation && entrustReturn.StockCode == StockCodeSell && entrustReturn.EntrustBS == '1')
                {
                    EntrustAmountSell = entrustReturn.BusinessAmount;
                }
                else if (IsBuyRelation && entrustReturn.StockCode == StockCodeBuy && entrustReturn.EntrustBS == '2')
                {
                    EntrustAmountBuy = entrustReturn.BusinessAmount;
                }
            }
        }

        /// <summary>
        /// 委托回报时反算持仓
        /// </summary>
        /// <param name="entrustReturn"></param>
        protected virtual void HandleAmountRelationOnReturn(EntrustQryResponse entrustReturn)
        {
            // Same rule as HandleAmountRelationOnReply, driven by a pushed report on the consumer
            // task. The report must carry the last entrust number and a positive filled amount.
            if (string.IsNullOrEmpty(LastestEntrustNo))
                return;

            if (LastestEntrustNo == entrustReturn.EntrustNo && entrustReturn.BusinessAmount > 0)
            {
                if (IsSellRelation && entrustReturn.StockCode == StockCodeSell && entrustReturn.EntrustBS == '1')
                {
                    EntrustAmountSell = entrustReturn.BusinessAmount;
                }
                else if (IsBuyRelation && entrustReturn.StockCode == StockCodeBuy && entrustReturn.EntrustBS == '2')
                {
                    EntrustAmountBuy = entrustReturn.BusinessAmount;
                }


            }
        }

        /// <summary>
        /// In fixed-balance mode, the amount implied by the balance is recomputed; the balance is
        /// rewritten only if it differs from the current amount. For example, price 10, unit 100
        /// and balance 5000 imply 5: an amount of 5 leaves the balance alone, while an amount of 3
        /// rewrites it to 3 × 1000 = 3000. In fixed-amount mode the balance is always amount × unit
        /// × price.
        /// </summary>
        protected void UpdateEntrustBalance(char entrustBS)
        {
            if ((entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell) == EntrustAmountType.FixedBalance)
            {
                if (entrustBS == '1')
                {
                    var unit = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
                    var multiPrice = EntrustPriceBuy * unit;
                    var amount = (multiPrice ?? 0) != 0 ? Utility.Round((int)((EntrustBalanceBuy / multiPrice) ?? 0), EntrustAmountBuyInterval, RoundType.Floor) : 0;
                    if (amount != EntrustAmountBuy)
                    {
                        EntrustBalanceBuy = EntrustAmountBuy * multiPrice;
                    }
                }
                else
                {
                    var unit = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
                    var multiPrice = EntrustPriceSell * unit;
                    var amount = (multiPrice ?? 0) != 0 ? Utility.Round((int)((EntrustBalanceSell / multiPrice) ?? 0), EntrustAmountSellInterval, RoundType.Floor) : 0;
                    if (amount != EntrustAmountSell)
                    {
                        EntrustBalanceSell = EntrustAmountSell * multiPrice;
                    }
                }
            }
            else
            {
                int unit;
                if (entrustBS == '1')
                {
                    unit = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
                    var multiPrice = EntrustAmountBuy * unit;
                    EntrustBalanceBuy = multiPrice * EntrustPriceBuy;
                }
                else
                {
                    unit = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
                    var multiPrice = EntrustAmountSell * unit;
                    EntrustBalanceSell = multiPrice * EntrustPriceSell;
                }
            }
        }

        /// <summary>
        /// A side is usable only when a code was selected, its text still equals that code's
        /// ProdCode, and a stock check result is held. For example, selecting 600000 and then
        /// typing 600001 makes it invalid.
        /// </summary>
        protected bool IsValidCode(char entrustBS)
        {
            if (entrustBS == '1')
                return QuoteCodeBuy != null && StockCodeBuy == QuoteCodeBuy.ProdCode && InputConfirmResultBuy != null;
            else
                return QuoteCodeSell != null && StockCodeSell == QuoteCodeSell.ProdCode && InputConfirmResultSell != null;
        }

        /// <summary>
        /// Stock types other than "e" and "g" with one of the listed market props send
        /// DefaultEntrustPrice instead of the typed price. The exception is the registration case
        /// on exchange "1" with a prop from the shorter list, which keeps the typed price. A null
        /// typed price becomes DefaultEntrustPrice in every case. string.Contains is a substring
        /// test, so an empty prop also matches the lists.
        /// </summary>
        protected double GetEntrustPrice(char entrustBS)
        {
            string exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            string stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            string entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var price = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var entrustPrice = price ?? DefaultEntrustPrice;
            if (stockType != "e" && stockType != "g")
            {
                if (!(IsRegistration && "QRSU".Contains(entrustProp) && exchangeType == "1"))
                {
                    if ("QRSTUV".Contains(entrustProp))
                    {
                        entrustPrice = DefaultEntrustPrice;
                    }
                }
            }

            return entrustPrice;
        }

        /// <summary>
        /// FixedAmount comes first and is the default selection for both sides.
        /// </summary>
        private List<EntrustAmountType> InitEntrustAmountTypes()
        {
            return new List<EntrustAmountType> { EntrustAmountType.FixedAmount, EntrustAmountType.FixedBalance };
        }

        /// <summary>
        /// Keeps the dictionary items whose key is a substring of the filter, in dictionary order.
        /// Each item is copied into a new ConfigItem, so relabelling key "0" does not alter the
        /// shared dictionary.
        /// </summary>
        private List<ConfigItem> InitialEntrustProps(string exchangeType,string stockType)
        {
            var filter = GetEntrustPropFilter(exchangeType, stockType);
            var parameters = Global.SystemConfig["Dictionary"]["EntrustProp"].Items;
            var temp = parameters.Where(i => filter.Contains(i.Key)).Select(c => new ConfigItem() { Key = c.Key, Name = c.Name });
            var list = new List<ConfigItem>();
            foreach (var conf in temp)
            {
                if (conf.Key == "0")
                {
                    conf.Name = "限价";
                }
                list.Add(conf);
            }
            return list;
        }

        private async Task GetStockCodeInfo(char entrustBS)
        {
            Reply<InputConfirmResponse> result;
            if (entrustBS == '1')
            {
                // The exchange type is derived from the market code before the check, and replaced
                // later by the value the server returns.
                ExchangeTypeBuy = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCodeBuy.MarketCode);
                result = await CheckStockCode(ExchangeTypeBuy, QuoteCodeBuy.ProdCode, EntrustPropBuy);
            }
            else
            {
                ExchangeTypeSell = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCodeSell.MarketCode);
                result = await CheckStockCode(ExchangeTypeSell, QuoteCodeSell.ProdCode, EntrustPropSell);
            }
            // On failure the previous confirm result is left as it was. One specific error number
            // also clears price and amount before the message is shown.
            if (result.HasError)
            {
                if (result.ErrorNo == 101015) // 证券代码和交易类型不匹配！
                {
                    ClearInput(entrustBS);
                }
                MessageBox.Error(result.ErrorInfo, "错误");
            }
            else
            {
                var inputConfirm = result.Response;
                await InitialStockCodeInfo(entrustBS, inputConfirm);
            }
        }

        /// <summary>
        /// Stores the confirm result and stock fields, then fills steps, units, precision, default
        /// price, props, enabled amount and default amount. The order matters: precision falls back
        /// to the price step, and the default amount needs the enabled amount.
        /// </summary>
        private async Task InitialStockCodeInfo(char entrustBS, InputConfirmResponse inputConfirm)
        {
            if (entrustBS == '1')
            {
                InputConfirmResultBuy = inputConfirm;
                StockNameBuy = inputConfirm.StockName;
                StockTypeBuy = inputConfirm.StockType;
                ExchangeTypeBuy = inputConfirm.ExchangeType;
            }
            else
            {
                InputConfirmResultSell = inputConfirm;
                StockNameSell = inputConfirm.StockName;
                StockTypeSell = inputConfirm.StockType;
                ExchangeTypeSell = inputConfirm.ExchangeType;
            }

            // The price interval must be set before UpdatePricePrecision, which uses it when no
            // snapshot market info exists.
            UpdateEntrustPriceInterval(entrustBS);
            UpdateEntrustAmountInterval(entrustBS);
            UpdateEntrustAmountUnit(entrustBS);
            UpdatePricePrecision(entrustBS);

            if (entrustBS == '1')
            {
                EntrustPriceBuy = SetDefaultEntrustPrice(entrustBS);
                // The prop lists are bound collections and this code may resume off the UI thread
                // after an await. Dispatcher.Invoke runs the rebuild synchronously on the UI
                // thread. Setting the prop fires OnEntrustPropChanged, which now sees a valid code
                // and reprices.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    EntrustPropsBuy = Ex.GoObservableCollection(InitialEntrustProps(ExchangeTypeBuy, StockTypeBuy));
                    EntrustPropBuy = EntrustPropsBuy[0].Key;
                });

                // The enabled amount is fetched before SetDefaultEntrustAmount, because ratio
                // defaults and the final cap both read it.
                await UpdateEnableBuyAmount(StockCodeBuy, ExchangeTypeBuy, EntrustPriceBuy ?? DefaultEntrustPrice, EntrustPropBuy);
            }
            else
            {
                EntrustPriceSell = SetDefaultEntrustPrice(entrustBS);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    EntrustPropsSell = Ex.GoObservableCollection(InitialEntrustProps(ExchangeTypeSell, StockTypeSell));
                    EntrustPropSell = EntrustPropsSell[0].Key;
                });

                await UpdateEnableSellAmount(InputConfirmResultSell, EntrustPriceSell ?? DefaultEntrustPrice, EntrustPropSell);
            }

            SetDefaultEntrustAmount(entrustBS);
        }

        /// <summary>
        /// Used by the timer and by prop changes. The buy side re-queries directly. The sell side
        /// first re-runs the stock check and stores the new confirm result, and a failed check
        /// leaves the sell enabled amount as it was.
        /// </summary>
        private async Task UpdateEnableAmount(char entrustBS)
        {
            if (!IsValidCode(entrustBS))
            {
                return;
            }
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var price = entrustBS == '1' ? (EntrustPriceBuy ?? DefaultEntrustPrice) : (EntrustPriceSell ?? DefaultEntrustPrice);
            if (entrustBS == '1')
            {
                await UpdateEnableBuyAmount(stockCode, exchangeType, price, entrustProp);
            }
            else
            {
                var inputConfirmResult = await CheckStockCode(exchangeType, stockCode, entrustProp);
                if (!inputConfirmResult.HasError)
                {
                    InputConfirmResultSell = inputConfirmResult.Response;
                    await UpdateEnableSellAmount(InputConfirmResultSell, price, entrustProp);
                }
            }
        }

        /// <summary>
        /// 设置默认委托价格
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns>委托价格</returns>
        private double? SetDefaultEntrustPrice(char entrustBS)
        {
            double? entrustPrice = null;
            // One shared default-price setting applies when trade relation is on; otherwise each
            // side reads its own key.
            var tradeRelation = SettingService.Read<bool>("SystemSetting/IsTradeRelation");
            var priceDefaultType =
                SettingService.Read<Handicap>(tradeRelation
                    ? "SystemSetting/DefaultPrice"
                    : (entrustBS == '1' ? "SystemSetting/DefaultBuyPrice" : "SystemSetting/DefaultSellPrice"));
            // Handicap.FixedPrice means no default price, so null is returned.
            if (priceDefaultType != Handicap.FixedPrice)
            {
                var code = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;
                if (code != null)
                {
                    var stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;
                    var marketCode = entrustBS == '1' ? QuoteCodeBuy?.MarketCode : QuoteCodeSell?.MarketCode;
                    // The price is written by the snapshot callback into the captured local, and
                    // the method returns whatever that local holds when GetSnapshot returns. With
                    // no selected code the result is null.
                    QuoteHelper.GetSnapshot(stockCode, marketCode,
                        snapshot =>
                        {
                            if (snapshot != null)
                            {
                                var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
                                var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
                                var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
                                // For the listed market props on stock types "e" or "g", or in the
                                // registration case on exchange "1", buys default to the up price
                                // and sells to the down price.
                                if (!string.IsNullOrEmpty(entrustProp) && "QRSTUV".Contains(entrustProp) &&
                                    (stockType == "e" || stockType == "g" ||
                                     (IsRegistration && exchangeType == "1")))
                                {
                                    entrustPrice = entrustBS == '1' ? (double)snapshot.UpPrice : (double)snapshot.DownPrice;
                                }
                                else
                                {
                                    // Otherwise the configured handicap price is used, falling
                                    // back to the previous close when that price is zero.
                                    var handicapPrice = QuoteHelper.GetHandicapPrice(snapshot, priceDefaultType);
                                    entrustPrice = Bribebex.Core.DoubleHelper.DoubleEquals(handicapPrice, 0) ? (double)snapshot.PreClose : handicapPrice;
                                }
                            }

                        });
                }
            }

            return entrustPrice;
        }

        /// <summary>
        /// 设置默认委托数量
        /// </summary>
        /// <param name="entrustBS"></param>
        private void SetDefaultEntrustAmount(char entrustBS)
        {
            // The default amount comes from one of three settings kinds, chosen by type number: 1
            // is a fixed amount, 2 is a ratio of the enabled amount, and 3 or anything else is
            // fixed money divided by price. The result is raised to the minimum or floored to the
            // step, then capped by the enabled amount.
            var entrustAmount = 0;
            var enableAmount = entrustBS == '1' ? EnableAmountBuy : EnableAmountSell;
            var entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var amountStep = entrustBS == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;
            var entrustAmountType = entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell;
            var tradeRelation = SettingService.Read<bool>("SystemSetting/IsTradeRelation");
            var numberDefaultType =
                SettingService.Read<int>(tradeRelation ? "SystemSetting/DefaultAmountType"
                    : (entrustBS == '1' ? "SystemSetting/DefaultBuyAmountType" : "SystemSetting/DefaultSellAmountType"));
            // Fixed-balance mode with type 3 writes the configured money into the balance and
            // returns early. The balance callback derives the amount, so the minimum and cap below
            // are not applied.
            if (entrustAmountType == EntrustAmountType.FixedBalance && numberDefaultType == 3)
            {
                var balance =
                    SettingService.Read<double>(tradeRelation ? "SystemSetting/DefaultFixedMoney"
                        : (entrustBS == '1' ? "SystemSetting/DefaultBuyFixedMoney" : "SystemSetting/DefaultSellFixedMoney"));
                if (entrustBS == '1')
                {
                    EntrustBalanceBuy = balance;
                }
                else
                {
                    EntrustBalanceSell = balance;
                }
                return;
            }

            if (numberDefaultType == 1)
            {
                entrustAmount = SettingService.Read<int>(tradeRelation ? "SystemSetting/DefaultFixedAmount"
                    : (entrustBS == '1' ? "SystemSetting/DefaultBuyFixedAmount" : "SystemSetting/DefaultSellFixedAmount"));
            }
            else if (numberDefaultType == 2)
            {
                var ratio =
                    SettingService.Read<double>(tradeRelation ? "SystemSetting/DefaultPositionRatio"
                        : (entrustBS == '1' ? "SystemSetting/DefaultBuyPositionRatio" : "SystemSetting/DefaultSellPositionRatio"));
                // For example, a ratio of 0.5 of an enabled 1000 gives 500; a null enabled amount
                // gives 0.
                entrustAmount = (int)((enableAmount ?? 0) * ratio);
            }
            else
            {
                var balance =
                    SettingService.Read<double>(tradeRelation ? "SystemSetting/DefaultFixedMoney"
                        : (entrustBS == '1' ? "SystemSetting/DefaultBuyFixedMoney" : "SystemSetting/DefaultSellFixedMoney"));
                // For example, 10000 at price 12.5 gives 800. A null price makes the quotient
                // null, which becomes 0.
                var amount = balance / entrustPrice;
                entrustAmount = (int)(amount ?? 0);
            }

            if (entrustAmount != 0)
            {
                var amountMin = TradeHelper.GetAmountMin(stockType, exchangeType, CurrentUser.NodeType);
                // A non-zero amount below the minimum is raised to it, and any other non-zero
                // amount is floored to the step. Zero stays zero.
                entrustAmount = entrustAmount < amountMin ? amountMin : Utility.Round(entrustAmount, amountStep, RoundType.Floor);
            }

            // The cap works as follows. A negative enabled amount gives 0. Otherwise the smaller
            // of amount and enabled amount is taken; for example, 500 with an enabled 300 gives
            // 300. A null enabled amount makes the comparison false and the null-coalesce yields
            // 0.
            var amount2 = (enableAmount < 0) ? 0 : ((entrustAmount < enableAmount) ? entrustAmount : (enableAmount ?? 0));

            //若持仓可用为0，也设置为0
            if (entrustBS == '1')
            {
                EntrustAmountBuy = amount2;
            }
            else
            {
                EntrustAmountSell = amount2;
            }
        }

        private void UpdateEntrustAmountInterval(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // The amount step depends on the confirmed stock and exchange types, so this runs
                // only after the confirm result is stored.
                EntrustAmountBuyInterval = TradeHelper.GetAmountStep(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
            }
            else
            {
                EntrustAmountSellInterval = TradeHelper.GetAmountStep(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
            }
        }

        private void UpdateEntrustAmountUnit(char entrustBS)
        {
            if (entrustBS == '1')
            {
                EntrustAmountUnitBuy = TradeHelper.GetAmountUnit(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
            }
            else
            {
                EntrustAmountUnitSell = TradeHelper.GetAmountUnit(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
            }
        }

        private void UpdateEntrustPriceInterval(char entrustBS)
        {
            if (entrustBS == '1')
            {
                EntrustPriceBuyInterval = TradeHelper.GetPriceStep(StockTypeBuy, ExchangeTypeBuy, CurrentUser.NodeType);
            }
            else
            {
                EntrustPriceSellInterval = TradeHelper.GetPriceStep(StockTypeSell, ExchangeTypeSell, CurrentUser.NodeType);
            }
        }

        private void UpdatePricePrecision(char entrustBS)
        {
            if (entrustBS == '1')
            {
                var quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCodeBuy.ProdCode, QuoteCodeBuy.MarketCode);
                // The snapshot's market precision is preferred; otherwise the precision is derived
                // from the price step set just before.
                BuyPricePrecision = (quoteSnapshot != null && quoteSnapshot.MarketInfo != null)
                    ? quoteSnapshot.MarketInfo.PricePrecision
                    : Utility.GetPrecision(EntrustPriceBuyInterval);
            }
            else
            {
                var quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCodeSell.ProdCode, QuoteCodeSell.MarketCode);
                SellPricePrecision = (quoteSnapshot != null && quoteSnapshot.MarketInfo != null)
                    ? quoteSnapshot.MarketInfo.PricePrecision
                    : Utility.GetPrecision(EntrustPriceSellInterval);
            }
        }
        #endregion

        #region 检查

        private bool CheckInput(char entrustBS)
        {
            // Stops at the first failing check. Each check shows its own message and moves focus
            // to the field at fault.
            return CheckStockCode(entrustBS) && CheckEntrustPrice(entrustBS) && CheckEntrustAmount(entrustBS);
        }
        private bool CheckStockCode(char entrustBS)
        {
            if (!IsValidCode(entrustBS))
            {
                // Submitting without a valid side points the user back to that side's code box.
                MessageBox.Info("请输入正确的股票代码！", "提示");
                FocusedElement = entrustBS == '1' ? FocusedElement.StockCodeBuy : FocusedElement.StockCodeSell;
                return false;
            }

            return true;
        }

        private bool CheckEntrustPrice(char entrustBS)
        {
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var code = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;

            // The listed market props need special price rules. Anything else falls through to the
            // plain non-empty price check at the end.
            if ("QRSTUV".Contains(entrustProp))
            {
                // For stock types other than "e", "g" and "z", outside the registration case on
                // exchange "1", these props need no typed price at all.
                if (stockType != "e" && stockType != "g" && stockType != "z" && !(IsRegistration && "QRSU".Contains(entrustProp) && exchangeType == "1"))
                {
                    return true;
                }

                // In the registration case, a protective price of 10000 or more, or of zero or
                // less, is queried against the snapshot. If either limit price is positive, the
                // user must confirm to proceed. A missing snapshot, or limits that are both zero,
                // fall through to the plain check.
                if (IsRegistration && "QRSU".Contains(entrustProp) && exchangeType == "1"
                    && (Bribebex.Core.DoubleHelper.DoubleGreaterThanEquals(entrustPrice ?? 0, 10000.0) || Bribebex.Core.DoubleHelper.DoubleLessThanEquals(entrustPrice ?? 0, 0)))
                {
                    var snapshot = QuoteHelper.GetSnapshot(code.ProdCode, code.MarketCode);
                    if (snapshot != null)
                    {
                        if (snapshot.UpPrice > 0 || snapshot.DownPrice > 0)
                        {
                            if (MessageBox.Confirm("保护限价超过上/下限价，是否继续委托？", "操作确认") == MessageBoxResult.Yes)
                            {
                                return true;
                            }

                            FocusedElement = entrustBS == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
                            return false;
                        }
                    }
                }
            }

            // A null or zero price is rejected. For the "e", "g" and "z" stock types this applies
            // even with market props.
            if (entrustPrice == null || Bribebex.Core.DoubleHelper.DoubleEquals(entrustPrice.Value, 0))
            {
                MessageBox.Info("请输入委托价格！", "提示");
                FocusedElement = entrustBS == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
                return false;
            }

            return true;
        }

        private bool CheckEntrustAmount(char entrustBS)
        {
            var entrustAmountType = entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell;
            var entrustAmount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            var entrustBalance = entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell;

            // In fixed-balance mode, an empty balance is reported first. A balance that floors to
            // an amount of 0, for example one too small for a single step, gets its own message
            // pointing back at the balance box.
            if (entrustAmountType == EntrustAmountType.FixedBalance)
            {
                if (entrustBalance == null || entrustBalance == 0)
                {
                    MessageBox.Info("请输入委托金额！", "提示");
                    FocusedElement = entrustBS == '1' ? FocusedElement.EntrustBalanceBuy : FocusedElement.EntrustBalanceSell;
                    return false;
                }
                if (entrustAmount == null || entrustAmount == 0)
                {
                    MessageBox.Info("委托金额有误，请重新输入！", "提示");
                    FocusedElement = entrustBS == '1' ? FocusedElement.EntrustBalanceBuy : FocusedElement.EntrustBalanceSell;
                    return false;
                }
            }

            if (entrustAmount == null || entrustAmount == 0)
            {
                MessageBox.Info("请输入委托数量！", "提示");
                FocusedElement = entrustBS == '1' ? FocusedElement.EntrustAmountBuy : FocusedElement.EntrustAmountSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the price against the previous close widened by the configured ratio. For
        /// example, with a close of 10 and a ratio of 0.1, a buy above 11 or a sell below 9 is
        /// refused. A null price counts as 0, which can never exceed the buy limit but falls under
        /// a positive sell limit.
        /// </summary>
        private bool CheckPriceLimit(char entrustBS)
        {
            var stockCode = entrustBS == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            var marketCode = entrustBS == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;

            var snapshot = QuoteHelper.GetSnapshot(stockCode, marketCode);
            // With no snapshot or a zero previous close the limit cannot be computed, so the user
            // chooses whether to skip it.
            if (snapshot == null || snapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("获取昨收盘价失败，是否跳过价格限制，继续委托？", "操作确认") == MessageBoxResult.Yes)
                {
                    return true;
                }

                FocusedElement = entrustBS == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
                return false;
            }

            bool beyondPriceLimit = false;
            double? price;
            if (entrustBS == '1')
            {
                var priceLimit = (double)snapshot.PreClose * (1 + LimitBuyPrice);
                price = EntrustPriceBuy;
                if (Bribebex.Core.DoubleHelper.DoubleGreaterThan(price ?? 0, priceLimit)) { beyondPriceLimit = true; }
            }
            else
            {
                var priceLimit = (double)snapshot.PreClose * (1 - LimitSellPrice);
                price = EntrustPriceSell;
                if (Bribebex.Core.DoubleHelper.DoubleLessThan(price ?? 0, priceLimit)) { beyondPriceLimit = true; }
            }
            if (beyondPriceLimit)
            {
                MessageBox.Error("委托价格超过价格限制，请重新输入！", "错误");
                FocusedElement = entrustBS == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
                return false;
            }

            return true;
        }

        private bool CheckAmountLimit(char entrustBS)
        {
            var amount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            var limitAmount = LimitAmount;
            // A null amount makes the lifted comparison false, but CheckInput has already rejected
            // null and zero amounts before this check runs.
            if (amount > limitAmount)
            {
                MessageBox.Error("委托数量超过数量限制，请重新输入！", "错误");
                FocusedElement = entrustBS == '1' ? FocusedElement.EntrustAmountBuy : FocusedElement.EntrustAmountSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Test-and-set on the side's waiting flag. A second press while an order is pending
        /// returns false and sends nothing.
        /// </summary>
        private bool CheckButtonEnable(char entrustBS)
        {
            //防止双击
            if (entrustBS == '1')
            {
                if (IsWaitingBuy)
                {
                    return false;
                }
                IsWaitingBuy = true;
            }
            else
            {
                if (IsWaitingSell)
                {
                    return false;
                }
                IsWaitingSell = true;
            }
            return true;
        }

        //是否自动拆单
        private bool ConfirmAutoSplit(char entrustBS)
        {
            // Stores isAutoSplit for Entrust. If the amount needs splitting and the user declines,
            // HandleEntrust stops before the waiting flag is set.
            var splitType = entrustBS == '1' ? SplitTypeBuy : SplitTypeSell;
            var splitMode = SplitModeEnum.SecuSplit;
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var entrustAmount = entrustBS == '1' ? EntrustAmountBuy ?? 0 : EntrustAmountSell ?? 0;

            isAutoSplit = TradeHelper.IsAutoSplit(splitType, splitMode, stockType, exchangeType,
                entrustProp, entrustAmount, CurrentUser.NodeType);
            if (isAutoSplit)
            {
                if (MessageBox.Confirm("委托数量超过交易数量上限，点击是则进行自动拆单，点击否则取消，请选择", "提示") != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> CheckAppropriate(char entrustBS)
        {
            string message = string.Empty;
            //卖出及信用、QDS节点不做此验证
            if (entrustBS != '1' || CurrentUser.NodeType == NodeType.CreditApp || CurrentUser.NodeType == NodeType.QdsApp)
            {
                return true;
            }
            // After the early return only buys reach this point, so the buy-side confirm result is
            // the one used.
            InputConfirmResponse inputConfirm = entrustBS == '1' ? InputConfirmResultBuy : InputConfirmResultSell;
            // Stock types in this list go through the electronic agreement flow; all others go
            // through risk matching.
            if ("16AJKLMNTijklr".Contains(inputConfirm.StockType))
            {
                if (!SettingService.Read<bool>("DefaultConfig/EnableFundApproprateCheck"))
                {
                    return true;
                }

                // 交易账户产品服务约束准入
                if (inputConfirm.ConstractFlag == 0
                    || inputConfirm.ConstractFlag == '0'
                    || inputConfirm.ConstractFlag == '1')
                {
                    return true;
                }
                if (inputConfirm.ConstractctrlStr == null)
                {
                    return true;
                }
                // Only a control string whose third character is '1' requires an agreement.
                // Shorter strings skip the check.
                if (!CheckFundConstractctrlStr(inputConfirm.ConstractctrlStr))
                {
                    return true;
                }

                //查询风险书，弹框提示
                Reply<ExteilgOfAgreementModelQryResponse> approperRisk = await QryExteilgOfAgreementModel(inputConfirm.ExchangeType, inputConfirm.StockCode);
                // A failed template query or an empty template list blocks the order, and the
                // first template is the one used.
                if (approperRisk.HasError)
                {
                    MessageBox.Error($"场内电子协议模板查询失败：{approperRisk.ErrorInfo}", "错误");
                    return false;
                }
                if (approperRisk.Result.Count == 0)
                {
                    MessageBox.Error($"场内电子协议模板查询失败：无场内电子协议模板信息！", "错误");
                    return false;
                }
                ExteilgOfAgreementModelQryResponse model = approperRisk.Result[0];

                //场内电子协议查询
                Reply<ExteilgOfAgreementQryResponse> approperRiskResult = await QryExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                if (approperRiskResult.HasError)
                {
                    MessageBox.Error($"场内电子协议查询失败：{approperRiskResult.ErrorInfo}", "错误");
                    return false;
                }
                // An existing signed agreement lets the order proceed without showing anything.
                if (approperRiskResult.Result.Count > 0)
                {
                    string agreementId = approperRiskResult.Result[0].AgreementId;
                    return true;
                }
                else
                {
                    //无风险书
                    IPlugin vm = IoC.Get<IPlugin>("UrlNoticeViewModel");
                    // With no agreement, a notice dialog shows the template's home page. Declining
                    // blocks the order.
                    UrlNoticeParam param = new UrlNoticeParam();
                    param.Title = "风险警示书";
                    param.UrlNoticeInfos = new List<UrlNoticeInfo>() { new UrlNoticeInfo() { Url = model.HomePageUrl } };
                    param.PreNotice = "您需要仔细阅读并签署以下风险警示书后，才能继续进行委托。";
                    param.PostNotice = "我已充分阅读上述风险警示书，同意签署并继续委托！";
                    vm.UpdateParam(param);
                    bool result = WindowManager.ShowDialog(vm, null, true, false) == true;
                    if (!result)
                    {
                        return false;
                    }

                    //场内签署补充协议 签署
                    Reply<ExteilgOfAgreementSignResponse> signResult = await SignExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                    // After signing, the agreements are queried again, and an empty result still
                    // blocks the order.
                    if (signResult.HasError)
                    {
                        MessageBox.Error($"场内电子协议签署失败：{signResult.ErrorInfo}", "错误");
                        return false;
                    }

                    //场内电子协议查询
                    approperRiskResult = await QryExteilgOfAgreement(inputConfirm.ExchangeType, inputConfirm.StockCode, model.AgreeModelNo);
                    if (approperRiskResult.HasError)
                    {
                        MessageBox.Error($"场内电子协议查询失败：{approperRiskResult.ErrorInfo}", "错误");
                        return false;
                    }
                    if (approperRiskResult.Result.Count <= 0)
                    {
                        MessageBox.Error($"场内电子协议查询失败！", "错误");
                        return false;
                    }

                    string agreementId = approperRiskResult.Result[0].AgreementId;
                }
            }
            else
            {
                //专业投资者不做感知/风险匹配
                if (IsProfFlag)
                {
                    return true;
                }
                if (!SettingService.Read<bool>("DefaultConfig/EnableApproprateCheck"))
                {
                    return true;
                }

                // A disabled flag or a required video step blocks the order outright, with no
                // option to continue.
                if (inputConfirm.EnableFlag == '0')
                {
                    MessageBox.Info("您的风险水平不允许对此代码进行委托！", "提示");
                    return false;
                }

                if (inputConfirm.NeedVideoFlag == '1')
                {
                    MessageBox.Info("您需要完成双录才可对此代码进行委托！", "提示");
                    return false;
                }

                // Any one ineligible flag shows the risk notice and asks whether to continue
                // buying.
                if (inputConfirm.EligRiskFlag == '0' || inputConfirm.EligInvestkindFlag == '0' || inputConfirm.EligTermFlag == '0')
                {
                    StringBuilder builder = new StringBuilder();
                    try
                    {
                        // The notice text comes from a file under the working directory, read with
                        // Encoding.Default. A read error blocks the order, and an empty file falls
                        // back to a built-in text.
                        using (var reader = new System.IO.StreamReader("Config\\Risk.txt", Encoding.Default))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                builder.AppendLine(line);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex);
                        MessageBox.Error($"获取风险揭示书失败，{ex.Message}", "错误");
                        return false;
                    }
                    var riskBook = builder.ToString();
                    if (string.IsNullOrEmpty(riskBook))
                        riskBook = "您的风险评级结果为[CorpRiskLevel]，与此代码的风险类型不匹配！";

                    // The placeholder is replaced with the dictionary name for the user's risk
                    // level, or "--" when no entry matches.
                    var riskLevel = Global.SystemConfig["Dictionary"]["CorpRiskLevel"].Items.FirstOrDefault(i => i.Key == CorpRiskLevel.ToString())?.Name;
                    if (MessageBox.Confirm($"{riskBook.Replace("[CorpRiskLevel]", riskLevel ?? "--")}\r\n\r\n是否继续买入？", "不适当性警示") == MessageBoxResult.Yes)
                    {
                        // Continuing records a suitability journal and, if that reply has no
                        // error, an information record keyed by the journal's batch number. Errors
                        // in either reply do not stop the order.
                        await Task.Run(async () =>
                        {
                            var reply = await SecutradeJour(inputConfirm);
                            if (!reply.HasError)
                            {
                                await ImformationRecord(reply.Response.InstrBatchNo);
                            }
                        });
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Short strings return false. For example, "001" returns true and "01" returns false.
        /// </summary>
        private bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            if (constractctrlStr.Length < 3)
            {
                return false;
            }
            return constractctrlStr[2] == '1';
        }
        #endregion

        #region 工具

        private void NotifyEntrustSuccess(Reply reply)
        {
            // For a batch, one entrust number is shown only when exactly one slice succeeded;
            // otherwise the success count is shown. Any reply that is not a batch is treated as
            // Reply<EntrustResponse>.
            if (reply is Reply<BatchEntrustResponse>)
            {
                var result = reply as Reply<BatchEntrustResponse>;
                if (result.Response.SuccessNum == 1)
                {
                    MessageBox.Success($"委托成功！委托编号：{GetEntrustNoView(result.Response.Responses[0].EntrustNo)}", "成功");
                }
                else
                {
                    MessageBox.Success($"批量委托成功！委托笔数：{result.Response.SuccessNum}", "成功");
                }
            }
            else
            {
                var result = (reply as Reply<EntrustResponse>).Response;
                MessageBox.Success($"委托成功！委托编号：{GetEntrustNoView(result.EntrustNo)}", "成功");
            }
        }

        private void InitLastestEntrustNo(Reply reply)
        {
            // A batch with any success count other than one leaves LastestEntrustNo null, as
            // HandleEntrust set it, so back-calculation follows only single orders.
            if (reply is Reply<BatchEntrustResponse>)
            {
                var result = reply as Reply<BatchEntrustResponse>;
                if (result.Response.SuccessNum == 1)
                {
                    LastestEntrustNo = result.Response.Responses[0].EntrustNo;
                }
            }
            else
            {
                var result = reply as Reply<EntrustResponse>;
                LastestEntrustNo = result.Response.EntrustNo;
            }
        }

        /// <summary>
        /// Only price and amount are cleared. The code, the confirm result and the balance stay.
        /// </summary>
        private void ClearInput(char entrustBS)
        {
            if (entrustBS == '1')
            {
                EntrustPriceBuy = null;
                EntrustAmountBuy = null;
            }
            else
            {
                EntrustPriceSell = null;
                EntrustAmountSell = null;
            }
        }

        /// <summary>
        /// Dropping the confirm result makes IsValidCode false for that side until another stock
        /// check succeeds.
        /// </summary>
        private void ClearAuxiliary(char entrustBS)
        {
            if (entrustBS == '1')
            {
                InputConfirmResultBuy = null;
            }
            else
            {
                InputConfirmResultSell = null;
            }
        }

        /// <summary>
        /// Only the code text is cleared. IsValidCode then fails because the text no longer equals
        /// ProdCode.
        /// </summary>
        private void ClearCode(char entrustBS)
        {
            if (entrustBS == '1')
            {
                StockCodeBuy = null;
            }
            else
            {
                StockCodeSell = null;
            }
        }

        private void AddOptional(char entrustBS)
        {
            // Asks the optional-stock list to add the side's current quote code.
            EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage
            {
                QuoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell,
                EventType = EventType.Add
            });
        }

        private string GetEntrustPropFilter(string exchangeType, string stockType)
        {
            var filter = string.Empty;
            // Codes that do not allow market orders get the limit prop "0" only.
            if (!TradeHelper.GetIsMarketEntrust(stockType, exchangeType, CurrentUser.NodeType))
            {
                filter = "0";
            }
            else
            {
                // The registration right is read here and kept in IsRegistration, which later
                // price rules depend on.
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, "1");
                filter = IsRegistration ? "0QSRU" : "0RU";

                // Exchange type "2" replaces the filter before the stock-type override is
                // considered; stock types "e" and "g" get their own list on other exchanges.
                if (exchangeType == "2")
                {
                    filter = "0QSTUV";
                }
                else if (stockType == "e" || stockType == "g")
                {
                    filter = "0QSRU";
                }
            }

            return filter;
        }

        /// <summary>
        /// 处理全局回车
        /// </summary>
        private async void HandleEnter(IShortcut shortcut)
        {
            // Enter on a side's amount field submits that side. Anywhere else on that side it
            // moves focus to the next control. With neither panel focused it does nothing.
            if (FocusedPanel == FocusedPanel.BuyPanel)
            {
                if (FocusedElement == FocusedElement.EntrustAmountBuy)
                {
                    await HandleEntrust('1');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
            else if (FocusedPanel == FocusedPanel.SellPanel)
            {
                if (FocusedElement == FocusedElement.EntrustAmountSell)
                {
                    await HandleEntrust('2');
                }
                else
                {
                    MoveFocusHelper.MoveNextFocus(shortcut.Source);
                }
            }
        }

        private void PublistQuoteCodeMessage(QuoteCode code)
        {
            // The message is tagged with the panel's GroupId.
            var message = new H5QuoteCodeMessage
            {
                QuoteCode = code,
                GroupId = GroupId
            };
            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        private void GetSupportMarketCodes()
        {
            // Replaces any previous list with two fixed market codes, which position double-clicks
            // must match exactly.
            supportmarketCodes = new List<string>();
            supportmarketCodes.Add("XSHG");
            supportmarketCodes.Add("XSHE");
        }
        #endregion

        #region Trade Api
        private async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode, string entrustProp)
        {
            // Server stock check tagged with TradeMenuId as the entrust source. Its response
            // supplies the name, type, exchange type and the flags read by CheckAppropriate.
            var request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = entrustProp
            };
            request.PtEntrustSrc = TradeMenuId;
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }

        protected async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(string exchangeType, string stockCode, double price, string entrustProp)
        {
            // Buy-side enabled-amount query for a given price and prop, always sent with EntrustBs
            // '1'.
            var request = new EnableBuyQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = '1',
            };
            request.PtEntrustSrc = TradeMenuId;
            return await CompanyService.Instance.GetCompany(SecuUser).GetEnableBuyQuery(request);
        }


        //查询风险书
        private async Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(string exchangeType, string stockCode)
        {
            // The account exchange type is "A0" followed by the exchange type, so "1" gives "A01".
            // The agreement type is fixed at "00".
            var request = new ExteilgOfAgreementModelQryRequest(SecuUser)
            {
                AcctExchType = $"A0{exchangeType}",
                StockCode = stockCode,
                OfAgreeType = "00"
            };
            return await SecuUser.Api.QryExteilgOfAgreementModel(request);
        }

        //场内电子协议查询
        private async Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // Uses the same account exchange type and agreement type as the template query,
            // narrowed to one template number.
            var request = new ExteilgOfAgreementQryRequest(SecuUser)
            {
                AcctExchType = $"A0{exchangeType}",
                StockCode = stockCode,
                OfAgreeType = "00",
                AgreeModelNo = agreeModelNo
            };

            return await SecuUser.Api.QryExteilgOfAgreement(request);
        }

        //场内签署补充协议
        private async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            // The sign date and begin date are today as a yyyyMMdd integer, and the end date is 30
            // days later. The stock account is looked up for the exchange type, and the user's
            // risk level is sent with SubRiskFlag '1'.
            ExteilgOfAgreementSignRequest request = new ExteilgOfAgreementSignRequest(SecuUser);
            request.AgreeModelNo = agreeModelNo;
            request.AcctExchType = $"A0{exchangeType}";
            request.OfAgreeType = "00";
            request.SignDate = ObjectHelper.CastTo<int>(DateTime.Now.ToString("yyyyMMdd"), 0);
            request.StockCode = stockCode;
            request.StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType);
            request.SubRiskFlag = '1';
            request.RiskLevel = SecuUser.CorpRiskLevel;
            request.CsfcBeginDate = ObjectHelper.CastTo<int>(DateTime.Now.ToString("yyyyMMdd"), 0);
            request.CsfcEndDate = ObjectHelper.CastTo<int>(DateTime.Now.AddDays(30).ToString("yyyyMMdd"), 0);
            return await SecuUser.Api.SignExteilgOfAgreement(request);
        }

        private async Task<Reply<AppropriateSecutradeJourResponse>> SecutradeJour(InputConfirmResponse inputConfirm)
        {
            // Copies the stock's eligibility flags and business risk level into the journal
            // request.
            var request = new AppropriateSecutradeJourRequest(SecuUser)
            {
                StockCode = inputConfirm.StockCode,
                ExchangeType = inputConfirm.ExchangeType,
                EligRiskFlag = inputConfirm.EligRiskFlag,
                EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
                EligTermFlag = inputConfirm.EligTermFlag,
                BusiRiskLevel = inputConfirm.BusiRiskLevel,
            };

            return await SecuUser.Api.JourAppropriateSecutrade(request);
        }

        private async Task<Reply<AppropriateImformationRecordResponse>> ImformationRecord(int instrBatchNo)
        {
            // Links the information record to the journal through its batch number.
            var request = new AppropriateImformationRecordRequest(SecuUser)
            {
                InstrBatchNo = instrBatchNo
            };

            return await SecuUser.Api.RecordAppropriateImformation(request);
        }

        #endregion
    }
}
