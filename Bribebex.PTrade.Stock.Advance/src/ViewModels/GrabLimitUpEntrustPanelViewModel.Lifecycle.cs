/*
 * Holds the sell-side bindable state, the commands and the open/close lifecycle of a two-sided
 * stock order panel, where side '1' is buy and side '2' is sell. The constructor creates the
 * shared lock, queue and market-code list, joins the quotation panel to the same group and does no
 * account-dependent work. OnOpened then reads the user, split flags, order property and amount
 * type lists and default steps, starts GetLimitUpDown, calls RegisterMessenger and creates a
 * two-second timer whose handler OnClosed detaches. Position and market-depth messages send a
 * code, price or amount to the side FocusedPanel names, and code loads run under _lock and are
 * waited on synchronously.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        #region Properties
        /// <summary>
        /// 报卖价调整幅度
        /// </summary>
        public double EntrustPriceSellInterval
        {
            get { return GetValue(() => EntrustPriceSellInterval); }
            set { SetValue(() => EntrustPriceSellInterval, value); }
        }

        /// <summary>
        /// 委托卖价格精度
        /// </summary>
        public int SellPricePrecision
        {
            get { return GetValue(() => SellPricePrecision); }
            set { SetValue(() => SellPricePrecision, value); }
        }

        /// <summary>
        /// 委托卖数量
        /// </summary>
        public int? EntrustAmountSell
        {
            get { return GetValue(() => EntrustAmountSell); }
            set
            {
                // Every set of the sell amount, including those from SellAdjustEntrustRatio and
                // from depth clicks, passes OnEntrustAmountSellChanged to SetValue as its
                // callback.
                SetValue(() => EntrustAmountSell, value, () =>
                {
                    OnEntrustAmountSellChanged();
                });
            }
        }

        /// <summary>
        /// 委托数量步长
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
            set
            {
                SetValue(() => EntrustBalanceSell, value, () =>
                {
                    // Passes '2', the sell-side key used throughout this class, so a new sell
                    // balance is handed to UpdateEntrustAmountByBalance for that side only.
                    UpdateEntrustAmountByBalance('2');
                });
            }
        }

        /// <summary>
        /// 可卖数量
        /// </summary>
        public int? EnableAmountSell
        {
            get { return GetValue(() => EnableAmountSell); }
            set { SetValue(() => EnableAmountSell, value); }
        }

        /// <summary>
        /// 委托数量单位
        /// </summary>
        public string EntrustAmountUnitSell
        {
            get { return GetValue(() => EntrustAmountUnitSell); }
            set { SetValue(() => EntrustAmountUnitSell, value); }
        }

        /// <summary>
        /// 查询分仓信息状态
        /// </summary>
        public bool IsWaitingSell
        {
            get { return GetValue(() => IsWaitingSell); }
            set { SetValue(() => IsWaitingSell, value); }
        }

        /// <summary>
        /// 卖出股份划分策略
        /// </summary>
        public SplitTypeEnum SplitTypeSell
        {
            get { return GetValue(() => SplitTypeSell); }
            set { SetValue(() => SplitTypeSell, value); }
        }

        /// <summary>
        /// Filled in OnOpened from GetEntrustAmountTypes as a collection separate from the buy
        /// list, so the two sides keep separate selections.
        /// </summary>
        public ObservableCollection<EntrustAmountType> EntrustAmountTypeSellList
        {
            get { return GetValue(() => EntrustAmountTypeSellList); }
            set { SetValue(() => EntrustAmountTypeSellList, value); }
        }

        /// <summary>
        /// Starts as the first entry of EntrustAmountTypeSellList when the panel opens.
        /// </summary>
        public EntrustAmountType EntrustAmountTypeSell
    {
            get { return GetValue(() => EntrustAmountTypeSell); }
            set { SetValue(() => EntrustAmountTypeSell, value); }
        }
        #endregion

        #region Command definitions
        /// <summary>
        /// 选中股票代码。
        /// </summary>
        public System.Windows.Input.ICommand QuoteCodeSelectedCommand { get { return new AsyncCommand<char>(QuoteCodeSelected); } }
        /// <summary>
        /// 股票代码变动。
        /// </summary>
        public System.Windows.Input.ICommand StockCodeChangedCommand { get { return new DelegateCommand<char>(StockCodeChanged); } }
        /// <summary>
        /// 调整委比，仅买。
        /// </summary>
        public System.Windows.Input.ICommand BuyAdjustEntrustRatioCommand { get { return new DelegateCommand<int>(BuyAdjustEntrustRatio); } }
        /// <summary>
        /// 调整委比，仅卖。
        /// </summary>
        public System.Windows.Input.ICommand SellAdjustEntrustRatioCommand { get { return new DelegateCommand<int>(SellAdjustEntrustRatio); } }
        /// <summary>
        /// 委托。
        /// </summary>
        public System.Windows.Input.ICommand EntrustCommand { get { return new AsyncCommand<char>(Entrust); } }
        /// <summary>
        /// 切换焦点面板。
        /// </summary>
        public System.Windows.Input.ICommand FocusedPanelCommand
        {
            // Like every command getter here, this builds a new command object on each read. The
            // string argument is a panel name checked in SetFocusedPanel.
            get { return new DelegateCommand<string>(SetFocusedPanel); }
        }
        /// <summary>
        /// 显示委托拆分配置界面。
        /// </summary>
        public System.Windows.Input.ICommand SplitSettingCommand { get { return new DelegateCommand(SplitSetting); } }

        #endregion

        #region Ctor
        public GrabLimitUpEntrustPanelViewModel()
        {
            #region Initialize properties
            // Fields are created before any message or timer can run, since the handlers lock
            // _lock and read _marketCodes.
            _consumerQueue = new BlockingCollection<EntrustQryResponse>();
            _lock = new object();
            TargetStockInfos = new List<MarginTargetStockInfoQryResponse>();
            _marketCodes = new List<string>();
            buyQueryId = string.Empty;
            sellQueryId = string.Empty;

            // int.Parse throws FormatException if the constant is not a plain integer, which would
            // fail construction.
            TradeMenuId = int.Parse(Constant.TOOL_GRAB_LIMIT_UP);

            // This panel and the quotation panel below both get group 203, so they end up in the
            // same group.
            this.UpdateGroup(203);

            // The direct cast throws InvalidCastException if the resolved plugin is not an
            // IQuotationPanel. The as/?. pair on the next line then skips UpdateGroup only when
            // the result is null.
            QuotationPanel = (IQuotationPanel)IoC.Get<IPlugin>("QuotationPanelViewModel");
            (QuotationPanel as IPlugin)?.UpdateGroup(203);

            #endregion
        }
        #endregion

        #region 公开事件以及回调处理

        /// <summary>
        /// Runs the account-dependent setup that the constructor leaves out. User must be set from
        /// SecuUser before the step and unit lookups below, which read SecuUser.NodeType.
        /// </summary>
        public override void OnOpened()
        {
            User = SecuUser;

            // Split support is read once per open from terminal configs 1002 and 1003, and
            // IsSupportSplit starts from the securities flag.
            IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);
            IsSupportCreditEntrustSplit = TradeHelper.GetTerminalConfig(1003);
            IsSupportSplit = IsSupportSecuEntrustSplit;

            // Indexing [0] requires EntrustPropConfigs to return at least one entry, otherwise
            // opening throws.
            EntrustPropsBuy = Ex.GoObservableCollection(EntrustPropConfigs("1", "0"));
            EntrustPropBuy = EntrustPropsBuy[0].Key;

            EntrustPropsSell = Ex.GoObservableCollection(EntrustPropConfigs("1", "0"));
            EntrustPropSell = EntrustPropsSell[0].Key;

            // Each side gets its own collection instance, so selecting an amount type on one side
            // does not change the other.
            EntrustAmountTypeBuyList = Ex.GoObservableCollection(GetEntrustAmountTypes());
            EntrustAmountTypeBuy = EntrustAmountTypeBuyList[0];

            EntrustAmountTypeSellList = Ex.GoObservableCollection(GetEntrustAmountTypes());
            EntrustAmountTypeSell = EntrustAmountTypeSellList[0];

            // A fresh panel starts with the buy side and its code box focused, which routes the
            // first price or code message to buy.
            FocusedPanel = FocusedPanel.BuyPanel;
            FocusedElement = FocusedElement.BuyQuoteCode;

            IsStockCodeRelation = true;

            // Steps and units use stock type "0" and exchange "1" for both sides until a code is
            // selected, as 028's MultiEntrustPanel does. The empty code and blank flag request the
            // default step, not one tied to a stock.
            EntrustAmountBuyInterval = TradeHelper.GetAmountStep("0", "1", SecuUser.NodeType, "", ' ');
            EntrustPriceBuyInterval = TradeHelper.GetPriceStep("0", "1", SecuUser.NodeType);
            EntrustAmountUnitBuy = TradeHelper.GetAmountUnit("0", "1", SecuUser.NodeType);

            EntrustAmountSellInterval = TradeHelper.GetAmountStep("0", "1", SecuUser.NodeType, "", ' ');
            EntrustPriceSellInterval = TradeHelper.GetPriceStep("0", "1", SecuUser.NodeType);
            EntrustAmountUnitSell = TradeHelper.GetAmountUnit("0", "1", SecuUser.NodeType);

            // GetLimitUpDown is started before the handlers are registered and the timer is
            // created.
            RegisterClientRequest();

            RegisterMessenger();

            //开启定时器批量查询验证标的股
            _targetStockTimer = new System.Timers.Timer(2000);
            // System.Timers.Timer raises Elapsed on thread-pool threads every 2000 ms while it is
            // enabled, so the handler runs off the UI thread.
            _targetStockTimer.Elapsed += TargetStockTimerElapsed;
        }

        /// <summary>
        /// 当面板关闭时执行的操作。
        /// </summary>
        public override void OnClosed()
        {
            // The timer is only created in OnOpened, so the null check covers a close that was not
            // preceded by an open.
            if (_targetStockTimer != null)
            {
                _targetStockTimer.Stop();
                // Detaching after Stop means the timer no longer holds a reference to this panel's
                // handler.
                _targetStockTimer.Elapsed -= TargetStockTimerElapsed;
            }
            base.OnClosed();
        }

        /// <summary>
        /// 买栏位搜索查询后的股票信息
        /// </summary>
        /// <param name="msg"></param>
        private void EntrustPanelViewModelPositionPositionChanged(PositionDoubleClickMessage msg)
        {
            // The whole fill runs under _lock so that a position double-click and a watchlist
            // double-click cannot interleave their code and quote updates. Monitor.Exit in finally
            // releases the lock even on the early returns and on exceptions.
            try
            {
                Monitor.Enter(_lock);
                //不在当前上下文中的不响应
                if (!_marketCodes.Contains(msg.QuoteCode.MarketCode))
                {
                    // _marketCodes is empty after construction, so every code is refused with this
                    // error until the list is filled.
                    MessageBox.Error("当前股票暂不能查询，请查询其他股票。", "提示");
                    return;
                }

                //是否仅买卖
                if (SettingService.Read<bool>(ConstantCodes.ONLYBUY))
                {
                    //仅买模式
                    QuoteCodeSell = msg.QuoteCode;
                    // With the ONLYBUY setting true, the code always goes to the sell side and
                    // focus moves to the sell panel, whatever FocusedPanel was before.
                    StockCodeSell = msg.QuoteCode.ProdCode;
                    FocusedPanel = FocusedPanel.SellPanel;
                    // Wait blocks while holding _lock until the quote load for side '2'
                    // completes, so the next message sees the loaded stock.
                    QuoteCodeSelected('2').Wait();
                    return;
                }
                //买卖模式
                if (FocusedPanel == FocusedPanel.BuyPanel)
                {
                    QuoteCodeBuy = msg.QuoteCode;
                    StockCodeBuy = msg.QuoteCode.ProdCode;
                    // Buy focus loads the code on side '1'. Any other FocusedPanel value falls
                    // through to the sell side below.
                    QuoteCodeSelected('1').Wait();
                    return;
                }
                QuoteCodeSell = msg.QuoteCode;
                StockCodeSell = msg.QuoteCode.ProdCode;
                QuoteCodeSelected('2').Wait();
            }
            catch (Exception ex)
            {
                // Exceptions from the load, including the AggregateException that Wait raises, are
                // logged and not rethrown to the message sender.
                UcfContext.LogException(ex);
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// 盘口行情点击处理函数。
        /// </summary>
        /// <param name="obj"></param>
        private void EntrustPanelViewModelMarketPriceChanged(StockMarketMessage obj)
        {
            //点盘口卖价时，盘口消息eventType=2
            if (obj.EventType == StockMarketEventType.Price)
            {
                //买
                if (FocusedPanel == FocusedPanel.BuyPanel)
                {
                    // A price click fills the price on whichever side has focus and moves focus to
                    // that side's price box.
                    EntrustPriceBuy = obj.Price;
                    FocusedElement = FocusedElement.BuyEntrutPrice;
                    return;
                }
                //卖
                EntrustPriceSell = obj.Price;
                FocusedElement = FocusedElement.SellEntrutPrice;
            }
            else if (obj.EventType == StockMarketEventType.SelectVol)
            {
                //点盘口卖价5档买入后发送   盘口行情类型:0-买盘，1-卖盘
                if (obj.StockMarktType == StockMarktType.Buy)
                {
                    // A click on the buy depth fills the sell side with its price and amount, and
                    // a click on the sell depth fills the buy side. For example, a bid of 10.5 for
                    // 300 becomes a sell order of 300 at 10.5. Any other StockMarktType changes
                    // nothing.
                    EntrustPriceSell = obj.Price;
                    EntrustAmountSell = obj.Amount;
                    FocusedElement = FocusedElement.SellEntrutPosition;
                    return;
                }
                //点盘口卖价5档买入后发送   盘口行情类型:0-买盘，1-卖盘
                if (obj.StockMarktType == StockMarktType.Sell)
                {
                    EntrustPriceBuy = obj.Price;
                    EntrustAmountBuy = obj.Amount;
                    FocusedElement = FocusedElement.BuyEntrustPosition;
                    return;
                }
            }
            else if (obj.EventType == StockMarketEventType.Code)
            {
                //自选Double Click事件
                try
                {
                    // A watchlist code always goes to the buy side: focus is forced to BuyPanel
                    // before the load, under the same _lock as the position handler.
                    Monitor.Enter(_lock);
                    FocusedPanel = FocusedPanel.BuyPanel;
                    QuoteCodeBuy = obj.QuoteCode;
                    StockCodeBuy = obj.QuoteCode.ProdCode;
                    QuoteCodeSelected('1').Wait();
                }
                catch (Exception ex)
                {
                    // As in the position handler, failures are logged and swallowed, and the lock
                    // is still released in finally.
                    LogHelper.LogException(ex);
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        /// <summary>
        /// 开启线程更新报价信息
        /// </summary>
        private void RegisterClientRequest()
        {
            // GetLimitUpDown runs on a thread-pool task, not the UI thread.
            Task.Factory.StartNew(GetLimitUpDown);
        }

        /// <summary>
        /// 股票代码变动处理
        /// </summary>
        /// <param name="entrustBS"></param>
        private void StockCodeChanged(char entrustBS)
        {
            // Only when HasInputConfirm returns false is the side cleared and reloaded.
            // QuoteCodeSelected's task is not awaited, so the command returns before the load
            // ends.
            if (!HasInputConfirm(entrustBS))
            {
                ClearSharesData(entrustBS);
                QuoteCodeSelected(entrustBS);
            }
        }

        /// <summary>
        /// 调整买入委托比例
        /// </summary>
        /// <param name="ratio"></param>
        private void BuyAdjustEntrustRatio(int ratio)
        {
            // Ratio 1 takes the whole available amount. Another positive ratio divides as integers
            // first: 1050 available and ratio 3 give 350, which Utility.Round then takes down by
            // EntrustAmountBuyInterval. A null available amount counts as 0. A ratio of 0 or less,
            // or a step of 0, leaves the amount unchanged.
            if (ratio == 1)
            {
                EntrustAmountBuy = EnableAmountBuy ?? 0;
            }
            else if (ratio > 0 && EntrustAmountBuyInterval > 0)
            {
                EntrustAmountBuy = Utility.Round((EnableAmountBuy ?? 0) / ratio, EntrustAmountBuyInterval, RoundType.Down);
            }
        }

        /// <summary>
        /// 调整卖出委托量
        /// </summary>
        /// <param name="ratio"></param>
        private void SellAdjustEntrustRatio(int ratio)
        {
            // Same rules as BuyAdjustEntrustRatio, using the sell available amount and sell step.
            // For example, 800 available and ratio 2 give 400 before rounding down.
            if (ratio == 1)
            {
                EntrustAmountSell = EnableAmountSell ?? 0;
            }
            else if (ratio > 0 && EntrustAmountSellInterval > 0)
            {
                EntrustAmountSell = Utility.Round((EnableAmountSell ?? 0) / ratio, EntrustAmountSellInterval, RoundType.Down);
            }
        }

        /// <summary>
        /// 切换当前焦点面板
        /// </summary>
        private void SetFocusedPanel(string focusedPanelName)
        {
            // nameof yields the member names, not the constants' values, so the argument must be
            // the identifier text itself. A name outside both groups leaves FocusedPanel
            // unchanged.
            switch (focusedPanelName)
            {
                //切换蓝色交易面板
                case nameof(ConstantCodes.G_TradeOne1):
                case nameof(ConstantCodes.J_TradeOne1):
                case nameof(ConstantCodes.ZQ_TradeOne1):
                case nameof(ConstantCodes.HG_TradeOne1):
                    FocusedPanel = FocusedPanel.BuyPanel;
                    break;
                //切换红色交易面板
                case nameof(ConstantCodes.G_TradeTwo1):
                case nameof(ConstantCodes.J_TradeTwo1):
                case nameof(ConstantCodes.ZQ_TradeTwo1):
                case nameof(ConstantCodes.HG_TradeTwo1):
                    FocusedPanel = FocusedPanel.SellPanel;
                    break;
            }
        }
        #endregion
    }
}
