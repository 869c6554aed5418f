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

        public ObservableCollection<ConfigItem> EntrustPropsSell
        {
            get { return GetValue(() => EntrustPropsSell); }
            set { SetValue(() => EntrustPropsSell, value); }
        }

        public string EntrustPropSell
        {
            get { return GetValue(() => EntrustPropSell); }
            set { SetValue(() => EntrustPropSell, value, OnEntrustPropSellChanged); }
        }

        public double? EntrustPriceSell
        {
            get { return GetValue(() => EntrustPriceSell); }
            set { SetValue(() => EntrustPriceSell, value, OnEntrustPriceSellChanged); }
        }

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

        public int? EntrustAmountSell
        {
            get { return GetValue(() => EntrustAmountSell); }
            set { SetValue(() => EntrustAmountSell, value, OnEntrustAmountSellChanged); }
        }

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

        public GrabTradeEntrustPanelViewModel()
        {
            U1kshArwYO = new BlockingCollection<EntrustQryResponse>();
            LLBsNm5nhK = new object();
            hxGsBifjYJ = string.Empty;
            T9asaMLRv4 = string.Empty;
            IsEnableBigFontSize = SettingService.Read<bool>(Constant.GRABTRADE_IS_ENABLE_BIG_FONT);
            TradeMenuId = int.Parse(Constant.TOOL_GRAB_TRADE);
            // Group 146 is also given to the quotation panel, so both plugins share one group.
            UpdateGroup(146);

            // The null-conditional call allows for the quotation panel not being an IPlugin.
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            ((IPlugin)QuotationPanel)?.UpdateGroup(146);

            IsEnableBalanceSplit = TradeHelper.IsEnableBalanceSplit();
        }

        public override void OnOpened()
        {
            User = SecuUser;
            IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);
            IsSupportCreditEntrustSplit = TradeHelper.GetTerminalConfig(1003);
            // Split support starts from the ordinary account setting. The credit setting is read
            // here but not applied.
            IsSupportSplit = IsSupportSecuEntrustSplit;

            EntrustPropsBuy =
                LoadEntrustProps((int)StockTradeMenu.股票买入, (int)FocusedPanel.买入面板).GoObservableCollection();
            // Index 0 is taken as the default, so LoadEntrustProps must return at least one item
            // or this throws.
            EntrustPropBuy = EntrustPropsBuy[0].Key;

            EntrustPropsSell =
                LoadEntrustProps((int)StockTradeMenu.股票买入, (int)FocusedPanel.买入面板).GoObservableCollection();
            EntrustPropSell = EntrustPropsSell[0].Key;

            EntrustAmountTypeBuyList = CreateEntrustAmountTypes().GoObservableCollection();
            // The amount-type lists must be non-empty, because the first entry is the default.
            EntrustAmountTypeBuy = EntrustAmountTypeBuyList[0];

            EntrustAmountTypeSellList = CreateEntrustAmountTypes().GoObservableCollection();
            EntrustAmountTypeSell = EntrustAmountTypeSellList[0];

            FocusedPanel = FocusedPanel.买入面板;
            FocusedElement = FocusedElement.SECU_ENTRUST_BUY_CODE;
            IsStockCodeRelation = true;

            EntrustAmountBuyInterval =
                TradeHelper.GetAmountStep((int)FocusedPanel.买入面板, (int)StockTradeMenu.股票买入, SecuUser.NodeType);
            EntrustPriceBuyInterval =
                TradeHelper.GetPriceStep((int)FocusedPanel.买入面板, (int)StockTradeMenu.股票买入, SecuUser.NodeType);
            EntrustAmountUnitBuy = TradeHelper.GetAmountUnit((int)FocusedPanel.买入面板, (int)StockTradeMenu.股票买入,
                SecuUser.NodeType);

            EntrustAmountSellInterval =
                TradeHelper.GetAmountStep((int)FocusedPanel.买入面板, (int)StockTradeMenu.股票买入, SecuUser.NodeType);
            EntrustPriceSellInterval =
                TradeHelper.GetPriceStep((int)FocusedPanel.买入面板, (int)StockTradeMenu.股票买入, SecuUser.NodeType);
            EntrustAmountUnitSell = TradeHelper.GetAmountUnit((int)FocusedPanel.买入面板, (int)StockTradeMenu.股票买入,
                SecuUser.NodeType);
            //获取点位改交易面板值
            GetBoardPointChange();
            // The timer fires every 2000 ms and calls SetFocusBorder. OnClosed stops it and
            // detaches the handler.
            xV4sMQppUh = new System.Timers.Timer(2000);
            xV4sMQppUh.Elapsed += Timer_Elapsed;
        }
        public override void OnClosed()
        {
            // OnClosed can run before OnOpened has created the timer, hence the null check.
            if (xV4sMQppUh != null)
            {
                xV4sMQppUh.Stop();
                xV4sMQppUh.Elapsed -= Timer_Elapsed;
            }
            base.OnClosed();
        }

        //快捷键处理
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            var command = shortcut.Command;
            switch (command)
            {
                case CMD.转入报价面板:
                    FocusedPanel = FocusedPanel.买入面板;
                    EventMessenger.Default.Publish(new TurnIntoQuoteMessage(IsSupportSplit));

                    EventMessenger.Default.Publish(new FocusedElementMessage(FocusedElement.TRADE_PANEL_QUOTE_SEARCH));
                    return true;
                case CMD.撤单页面:
                    //撤销委托信息
                    StockHelper.EntrustWithDraw(this);
                    return true;
                case CMD.闪电买入:
                    //闪电买入委托
                    StockHelper.FlashOrder('1', this);
                    return true;
                case CMD.闪电卖出:
                    //闪电卖出委托
                    StockHelper.FlashOrder('2', this);
                    return true;
                case CMD.设置下一个买卖价格:
                    ChangeBoardPoint(CMD.设置下一个买卖价格);
                    return true;
                case CMD.设置上一个买卖价格:
                    ChangeBoardPoint(CMD.设置上一个买卖价格);
                    return true;
                case CMD.设置下一个买卖数量:
                    ChangeBoardPoint(CMD.设置下一个买卖数量);
                    return true;
                case CMD.设置上一个买卖数量:
                    ChangeBoardPoint(CMD.设置上一个买卖数量);
                    return true;
                case CMD.交易板块主要指数:
                    //处理板块主要指数
                    MarketCode marketCode = null;
                    // A non-string or null value becomes an empty string and falls through to the
                    // default case.
                    var sValue = shortcut.Value as string ?? "";
                    switch (sValue) { 
                        case "沪深A股":
                            // Each label maps to one index product code. An unknown label leaves
                            // marketCode null, and no quote is published.
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "000001");
                            break;
                        case "深市A股":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "399001");
                            break;
                        case "科创板":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "688089");
                            break;
                        case "创业板":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "399006");
                            break;
                        case "B股":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "200022");
                            break;
                        default:
                            marketCode = null;
                            break;
                    }
                    // The focused element is selected before the index quote is published, so the
                    // quick-quote message lands on the panel state set here.
                    QuoteCodeSelectedCommand.Execute(shortcut.FocusedElement);
                    if (marketCode != null)
                    {
                        var query = new GetMarketDataQuery(SecuUser.UserID);
                        IQuote quote = query.GetQuote(SecuUser.PandoraID.Value, marketCode);
                        if (quote != null)
                        {
                            EventMessenger.Default.Publish(new StockMarketMessage()
                            {
                                EventType = StockMarketEventType.快捷报价,
                                QuoteCode = quote.QuoteCode,
                                Price = quote.CurrPrice
                            });
                        }
                    }
                    return true;
                default:
                    return false;
            }
        }

        private void OnDoubleClickPositionReceived(PositionDoubleClickMessage message)
        {
            try
            {
                // This lock is also taken for quote-bar selections in OnStockMarketReceived. Both
                // paths write the code fields and then block on QuoteCodeSelected, so one
                // selection is not interleaved with another.
                Monitor.Enter(LLBsNm5nhK);
                if (SettingService.Read<bool>(Constant.SETTING_POSITION_DOUBLECLICK_CLEAR_BOARD)) //持仓双击=清空买卖面板
                {
                    QuoteCodeSell = message.QuoteCode;
                    StockCodeSell = message.QuoteCode.ProdCode;
                    FocusedPanel = FocusedPanel.卖出面板;
                    // Wait blocks this thread until the quote lookup, the price fill and any auto
                    // entrust finish, so the lock is held for the whole call.
                    QuoteCodeSelected('2').Wait();
                }
                else
                {
                    // When the setting is off, the double-clicked code goes to whichever panel has
                    // focus.
                    if (FocusedPanel == FocusedPanel.买入面板)
                    {
                        QuoteCodeBuy = message.QuoteCode;
                        StockCodeBuy = message.QuoteCode.ProdCode;
                        QuoteCodeSelected('1').Wait();
                    }
                    else
                    {
                        QuoteCodeSell = message.QuoteCode;
                        StockCodeSell = message.QuoteCode.ProdCode;
                        QuoteCodeSelected('2').Wait();
                    }
                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
            }
            finally
            {
                // The lock is released in finally, so an exception in the selection is logged and
                // does not leave the lock held.
                Monitor.Exit(LLBsNm5nhK);
            }
        }

        private void OnStockMarketReceived(StockMarketMessage message)
        {

            // A quick quote fills only the price of the focused panel and moves focus to its
            // amount field, ready for quantity entry.
            if (message.EventType == StockMarketEventType.快捷报价)
            {
                if (FocusedPanel == FocusedPanel.买入面板)
                {
                    EntrustPriceBuy = message.Price;
                    FocusedElement = FocusedElement.SECU_ENTRUST_BUY_AMOUNT;
                }
                else
                {
                    EntrustPriceSell = message.Price;
                    FocusedElement = FocusedElement.SECU_ENTRUST_SELL_AMOUNT;
                }
            }
            else if (message.EventType == StockMarketEventType.盘口报价)
            {
                // An order-book click fills both price and amount on the side named by the
                // message, whatever panel has focus. It also moves focus to the matching gear
                // element.
                if (message.StockMarktType == StockMarktType.卖盘)
                {
                    EntrustPriceSell = message.Price;
                    EntrustAmountSell = message.Amount;
                    FocusedElement = FocusedElement.TRADE_GEAR_QUOTE_SELL;
                }
                else if (message.StockMarktType == StockMarktType.买盘)
                {
                    EntrustPriceBuy = message.Price;
                    EntrustAmountBuy = message.Amount;
                    FocusedElement = FocusedElement.TRADE_GEAR_QUOTE_BUY;
                }
            }
            else if (message.EventType == StockMarketEventType.报价栏选中)
            {
                try
                {
                    // Same lock as the position double-click handler. The buy panel is forced to
                    // focus before QuoteCodeSelected runs, because that method picks its side from
                    // FocusedPanel, not from its argument.
                    Monitor.Enter(LLBsNm5nhK);
                    //报价组件选中
                    FocusedPanel = FocusedPanel.买入面板;
                    QuoteCodeBuy = message.QuoteCode;
                    StockCodeBuy = message.QuoteCode.ProdCode;
                    QuoteCodeSelected('1').Wait();
                }
                catch (Exception e)
                {
                    LogHelper.LogException(e);
                }
                finally
                {
                    Monitor.Exit(LLBsNm5nhK);
                }
            }
        }

        private void GetBoardPointChange()
        {
            // Board points load on a worker thread so OnOpened does not block on them.
            Task.Factory.StartNew(LoadBoardPoint);
        }

        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            SetFocusBorder();
        }

        /// <summary>
        /// Each read of these properties builds a new command instance.
        /// </summary>
        public ICommand QuoteCodeSelectedCommand => new AsyncCommand<char>(QuoteCodeSelected);

        public ICommand StockCodeChangedCommand => new DelegateCommand<char>(StockCodeChanged);

        public ICommand BuyAdjustEntrustRatioCommand => new DelegateCommand<int>(MaxAmountBuy);

        public ICommand SellAdjustEntrustRatioCommand => new DelegateCommand<int>(MaxAmountSell);

        public ICommand EntrustCommand => new AsyncCommand<char>(OnEntrust);

        public ICommand FocusedPanelCommand => new DelegateCommand<string>(OnFocusedPanelChanged);

        public ICommand SplitSettingCommand => new DelegateCommand(OnSplitSettingChanged);
        /// <summary>
        /// 委托价格等信息
        /// </summary>
        private async Task QuoteCodeSelected(char entrustBS)
        {
            // The side is chosen from FocusedPanel. The char argument is only passed on to
            // OnEntrust, so callers must set FocusedPanel before calling.
            if (FocusedPanel == FocusedPanel.买入面板)
            {
                if (QuoteCodeBuy == null)
                {
                    return;
                }

                MarketCode stockBuy =
                    await StockHelper.GetMarketCode(StockTradeMenu.股票买入, QuoteCodeBuy) as MarketCode;
                if (stockBuy == null)
                {
                    return;
                }
                // The quote is fetched before the entrust property is refreshed. A null quote
                // returns only after that refresh, so the property still updates for a code
                // without a quote.
                IQuote quoteBuy = _query.GetQuote(SecuUser.PandoraID.Value, stockBuy);
                await EntrustPropBuy_Changed();
                if (quoteBuy == null)
                {
                    return;
                }
                var priceValues = StockHelper.GetPriceForEntrust(StockTradeMenu.股票买入, quoteBuy);
                EntrustPriceBuy = priceValues.EntrustPrice;

                EntrustAmountBuy = StockHelper.GetAmountForEntrust(StockTradeMenu.股票买入, quoteBuy);

                // When auto-entrust is on, selecting a code submits the order at once with the
                // price and quantity just filled in.
                if (Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Bribebex.PBOXFAST.Infrastructure.Constant.GENERAL_SETTING_IS_AUTOENTRUST))
                {
                    await OnEntrust(entrustBS);
                }
            }
            else
            {
                if (QuoteCodeSell == null)
                {
                    return;
                }

                MarketCode stockSell =
                    await StockHelper.GetMarketCode(StockTradeMenu.股票卖出, QuoteCodeSell) as MarketCode;
                if (stockSell == null)
                {
                    return;
                }

                // Sell side mirrors the buy side: fetch the quote, refresh the entrust property,
                // and return on a null quote before any price or quantity is set.
                IQuote quoteSell = _query.GetQuote(SecuUser.PandoraID.Value, stockSell);
                await EntrustPropSell_Changed();
                if (quoteSell == null)
                {
                    return;
                }
                var priceValues = StockHelper.GetPriceForEntrust(StockTradeMenu.股票卖出, quoteSell);
                EntrustPriceSell = priceValues.EntrustPrice;

                EntrustAmountSell = StockHelper.GetAmountForEntrust(StockTradeMenu.股票卖出, quoteSell);

                if (Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Bribebex.PBOXFAST.Infrastructure.Constant.GENERAL_SETTING_IS_AUTOENTRUST))
                {
                    await OnEntrust(entrustBS);
                }
            }
        }

        private void StockCodeChanged(char entrustBS)
        {
            // Enter handling runs only when OnStockCodeInput returns false. It then drops
            // quotation-panel focus and clears Co3sUSqUu3.
            if (!OnStockCodeInput(entrustBS))
            {
                OnStockCodeEnter(entrustBS);
                QuotationPanelLoseFocus(entrustBS);
                Co3sUSqUu3 = null;
            }
        }

        /// <summary>
        /// 数量按比例调整
        /// </summary>
        private void MaxAmountBuy(int ratio)
        {
            if (ratio == 1)
            {
                // A ratio of 1 takes the whole available quantity, skipping the step rounding, so
                // a full position is not cut down to a step multiple. A null available quantity
                // becomes 0.
                EntrustAmountBuy = EnableAmountBuy ?? 0;
            }
            else if (ratio > 0 && EntrustAmountBuyInterval > 0)
            {
                // Integer division truncates before the result goes to Utility.Round with the
                // step. With 1000 shares available and ratio 3, the value passed is 333. A ratio
                // of zero or less, or a step of zero or less, leaves the quantity as it is and
                // never divides by zero.
                EntrustAmountBuy = Utility.Round(((EnableAmountBuy ?? 0) / ratio), EntrustAmountBuyInterval);
            }
        }

        /// <summary>
        /// 数量按比例调整
        /// </summary>
        private void MaxAmountSell(int ratio)
        {
            if (ratio == 1)
            {
                // Ratio 1 takes the full available sell quantity without rounding, and null
                // becomes 0.
                EntrustAmountSell = EnableAmountSell ?? 0;
            }
            else if (ratio > 0 && EntrustAmountSellInterval > 0)
            {
                // Same rule as the buy side: integer division by the ratio, then rounding to
                // EntrustAmountSellInterval. With 1000 available and ratio 4, the value passed is
                // 250.
                EntrustAmountSell = Utility.Round(((EnableAmountSell ?? 0) / ratio), EntrustAmountSellInterval);
            }
        }

    }
}
