/*
 * Keeps one underlying's grid-trading monitor: its price levels, position and fill totals, and the
 * commands and quote handling that place and cancel orders on those levels. Subscribe attaches a
 * quote handler. During trade time, each snapshot for UnderlyingCode is queued on oEventQueue
 * under QuoteEventId and passed to UpdateSnapshot, which Start also queues once. UpdateSnapshot
 * first tests the stop-loss band against the outermost levels and hands a breach to BreakDeal.
 * Once after each start, tracked by _isPrepared, it withdraws excess orders, then fires
 * UpTrigger/DownTrigger on levels either inline or through TradeAword. Fill reports go to
 * GTUpdateResponse, which keeps the cumulative amounts, balances and average prices.
 */
namespace SELLAFEN.GridTrade
{
    using SELLAFEN.DataCenter;
    using Response = SELLAFEN.Response;
    using TORREBEX.Log;
    using TORREBEX.WPF.Core;
    using QUABERIX.Common.Models;
    using QUABERIX.Component.Quote;
    using QUABERIX.Core;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// 标的管理项
    /// </summary>
    public class GTMonitorItem : Setting, ICloneable, IUpdateResponse
    {
        /// <summary>
        /// 网格交易事件标识
        /// </summary>
        private const int TradeEventId = 10000;
        /// <summary>
        /// 行情推送事件标识
        /// </summary>
        private const int QuoteEventId = 10001;
        /// <summary>
        /// 普通操作事件标识
        /// </summary>
        private const int DefaultEventId = 0;

        /// <summary>
        /// Lock object taken by Start, so two concurrent starts cannot interleave their stop-loss
        /// check, confirmation and state changes; it is created in the constructor.
        /// </summary>
        private object _syncRoot;
        /// <summary>
        /// 标识启动后的初始撤单处理是否已完成
        /// </summary>
        private bool _isPrepared;
        /// <summary>
        /// Assigned in SetContainer from the container cast to GridTrade; it carries JsonIgnore, so
        /// it is not written to JSON. The other members reach the container through this.Container
        /// casts instead.
        /// </summary>
        [CloneIgnore]
        [JsonIgnore]
        private GridTrade _gridTrade;

        /// <summary>
        /// 交易账户
        /// </summary>
        public Account TradeAccount { get; set; }
        /// <summary>
        /// 标识修改规则后是否停止执行
        /// </summary>
        public bool isBreak { get; set; }
        /// <summary>
        /// 保存时间
        /// </summary>
        public DateTime SaveTime { get; set; }
        /// <summary>
        /// 设置交易规则
        /// </summary>
        public GTTradePrepareSetting TradePrepareSetting { get; set; }
        /// <summary>
        /// 导入相关
        /// </summary>
        [CloneIgnore]
        [JsonIgnore]
        public GTDealImportSetting DealImportSetting { get; set; }
        /// <summary>
        /// Grid levels. ModifTriggerList orders them from highest to lowest TriggerValue, so index
        /// 0 is the top level and the last index the bottom, with the Init level between the High
        /// levels (smaller indices) and the Low levels (larger indices). UpdateSnapshot,
        /// TradeAword, ChekeWithdraOrdersBbyAmount and GetEndProfitValue index the list on that
        /// assumption.
        /// </summary>
        public ObservableCollection<GTTriggerItem> TriggerList
        {
            // Stored through the base class GetValue/SetValue pair keyed by the property
            // expression, like the other bound properties below.
            get { return GetValue(() => TriggerList); }
            set { SetValue(() => TriggerList, value); }
        }
        /// <summary>
        /// 当前修改操作的触发项
        /// </summary>
        public GTTriggerItem TriggerItem
        {
            get { return GetValue(() => TriggerItem); }
            set { SetValue(() => TriggerItem, value); }
        }
        /// <summary>
        /// 初始触发点在触发列表中的索引
        /// </summary>
        public int InitItemIndex { get; set; }

        public double LastSnapPrice { get; set; }
        /// <summary>
        /// 监控项所属的管理器
        /// </summary>
        [JsonIgnore]
        public object Owner { get; set; }
        /// <summary>
        /// 标的证券代码
        /// </summary>
        public string UnderlyingCode
        {
            get { return GetValue(() => UnderlyingCode); }
            set { SetValue(() => UnderlyingCode, value); }
        }
        public string OrderCode
        {
            get { return GetValue(() => OrderCode); }
            set { SetValue(() => OrderCode, value); }
        }
        /// <summary>
        /// 标的证券市场
        /// </summary>
        public string Market { get; set; }
        /// <summary>
        /// 标的证券名称
        /// </summary>
        public string UnderlyingName
        {
            get { return GetValue(() => UnderlyingName); }
            set { SetValue(() => UnderlyingName, value); }
        }
        /// <summary>
        /// 操作Operator
        /// </summary>
        public string Opertor
        {
            get { return GetValue(() => Opertor); }
            set { SetValue(() => Opertor, value); }
        }
        /// <summary>
        /// 运行情况
        /// </summary>
        public RunOpertor RunStatus
        {
            get { return GetValue(() => RunStatus); }
            set { SetValue(() => RunStatus, value); }
        }
        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            // Written by UpdateSnapshot from every snapshot, even while stopped; the price
            // comparisons in UpdateSnapshot and ChekeWithdraOrdersBbyAmount read this value rather
            // than the snapshot.
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
        /// <summary>
        /// 做多持仓量
        /// </summary>
        public double Position
        {
            get { return GetValue(() => Position); }
            set { SetValue(() => Position, value); }
        }
        /// <summary>
        /// 做空持仓量
        /// </summary>
        public double SellPosition
        {
            get { return GetValue(() => SellPosition); }
            set { SetValue(() => SellPosition, value); }
        }
        /// <summary>
        /// 做多可用量
        /// </summary>
        public double AvailablePosition
        {
            get { return GetValue(() => AvailablePosition); }
            set { SetValue(() => AvailablePosition, value); }
        }
        /// <summary>
        /// 做空可用量
        /// </summary>
        public double SellAvailablePosition
        {
            get { return GetValue(() => SellAvailablePosition); }
            set { SetValue(() => SellAvailablePosition, value); }
        }
        /// <summary>
        /// 做多成交量
        /// </summary>
        public double CumulativeBuyAmount
        {
            // Increased only by the fill deltas computed in GTUpdateResponse and reset to zero by
            // Cancel.
            get { return GetValue(() => CumulativeBuyAmount); }
            set { SetValue(() => CumulativeBuyAmount, value); }
        }
        /// <summary>
        /// 做多委托量
        /// </summary>
        public double CumulativeBuyEntrustAmount { get; set; }
        /// <summary>
        /// 做空委托量
        /// </summary>
        public double CumulativeSellEntrustAmount { get; set; }
        /// <summary>
        /// 做空成交量
        /// </summary>
        public double CumulativeSellAmount
        {
            get { return GetValue(() => CumulativeSellAmount); }
            set { SetValue(() => CumulativeSellAmount, value); }
        }
        /// <summary>
        /// 做多成交额
        /// </summary>
        public double CumulativeBuyBalance
        {
            // Running sum of amount × price × ContractMultiplier over buy fills; AverageBuyPrice
            // divides this back by both the amount and the multiplier.
            get { return GetValue(() => CumulativeBuyBalance); }
            set { SetValue(() => CumulativeBuyBalance, value); }
        }
        /// <summary>
        /// 做空成交额
        /// </summary>
        public double CumulateiveSellBalance
        {
            get { return GetValue(() => CumulateiveSellBalance); }
            set { SetValue(() => CumulateiveSellBalance, value); }
        }
        /// <summary>
        /// 标识监控在执行过程中，是否允许被编辑
        /// </summary>
        public bool IsAllowEditor
        {
            get { return GetValue(() => IsAllowEditor); }
            set { SetValue(() => IsAllowEditor, value); }
        }
        /// <summary>
        /// 做多的平均价格标识
        /// </summary>
        public double AverageBuyPrice
        {
            // Recomputed after each buy fill; e.g. 300 filled for a balance of 3000 with
            // multiplier 1 gives 3000 / 300 / 1 = 10.
            get { return GetValue(() => AverageBuyPrice); }
            set { SetValue(() => AverageBuyPrice, value); }
        }
        /// <summary>
        /// 做空的平均价格标识
        /// </summary>
        public double AverageSellPrice
        {
            get { return GetValue(() => AverageSellPrice); }
            set { SetValue(() => AverageSellPrice, value); }
        }
        /// <summary>
        /// 网格轮动数值
        /// </summary>
        public int RotationNumber
        {
            get { return GetValue(() => RotationNumber); }
            set { SetValue(() => RotationNumber, value); }
        }
        /// <summary>
        /// 网格轮动盈亏
        /// </summary>
        public double RotaryProfitLoss
        {
            get { return GetValue(() => RotaryProfitLoss); }
            set { SetValue(() => RotaryProfitLoss, value); }
        }
        /// <summary>
        /// 增减持计次记录
        /// </summary>
        public int IncreaseDecreaseClairegoebel
        {
            get { return GetValue(() => IncreaseDecreaseClairegoebel); }
            set { SetValue(() => IncreaseDecreaseClairegoebel, value); }
        }
        /// <summary>
        /// 历史成交引入日期
        /// </summary>
        public int LastInitTradeDate
        {
            get { return GetValue(() => LastInitTradeDate); }
            set { SetValue(() => LastInitTradeDate, value); }
        }
        /// <summary>
        /// 历史成交引入日期
        /// </summary>
        public int InitTradeDate
        {
            get { return GetValue(() => InitTradeDate); }
            set { SetValue(() => InitTradeDate, value); }
        }
        /// <summary>
        /// 标的历史成交总和单子
        /// </summary>
        public List<StockHistEntrustQueryResponse> HistStockDealResponse { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public GTMonitorItem() : base()
        {

            // Every instance, including the one built by Clone, starts here with its own lock,
            // empty order map, history list, signal list and event queue.
            _syncRoot = new object();
            _isPrepared = false;
            this.TradePrepareSetting = new GTTradePrepareSetting();
            this.DealImportSetting = new GTDealImportSetting();
            this.EntrustManager = new ConcurrentDictionary<string, GTEntrustInfo>();
            
            this.HistStockDealResponse = new List<StockHistEntrustQueryResponse>();
            oEventQueue = new OEventQueue();
            OrderInfos = new List<AnomalySignal>();
            // Only the trade and quote ids are registered this way; the manual commands queue
            // their actions under DefaultEventId, which is not registered here.
            oEventQueue.RegisterEventOnce(TradeEventId);
            oEventQueue.RegisterEventOnce(QuoteEventId);
            MonitorResponses = new List<QueryResponse>();
            // A new item starts without a break; BreakDeal sets this flag and Start clears it
            // again.
            isBreak = false;
        }
        /// <summary>
        /// 重写剩余可下买单接口
        /// </summary>
        /// <returns></returns>
        internal virtual int GetPendingOrdeAmount(EntrustBS entrustBS)
        {
            // Sums EntrustAmount over every level's BuyManger for buys and over every level's
            // SellManger for any other side. A null TriggerList makes Sum throw; an empty one
            // gives 0.
            if (entrustBS == EntrustBS.Buy)
            {
                return TriggerList.Sum(g => g.BuyManger.EntrustAmount);
            }
            else
            {
                return TriggerList.Sum(g => g.SellManger.EntrustAmount);
            }
        }
        /// <summary>
        /// 重写更新方法
        /// </summary>
        /// <param name="before"></param>
        /// <param name="after"></param>
        internal virtual void GTUpdateResponse(Response before, Response after)
        {
            // before is the previous report for an order and after the new one; both are cast to
            // QueryResponse, so any other Response type throws InvalidCastException. before may be
            // null on the first report, and then the whole fill counts as new.
            var b = (QueryResponse)before;
            var a = (QueryResponse)after;
            // Example: before BusinessAmount 100, after 300, so addAmount is 200; with no earlier
            // report it would be 300.
            int addAmount = a.BusinessAmount - (b == null ? 0 : b.BusinessAmount);
            // Change in filled value. With multiplier 1, before 100 @ 10.0 and after 300 @ 10.2
            // give 3060 − 1000 = 2060, because each report's own BusinessPrice prices its whole
            // filled quantity.
            double addBalnce = a.BusinessAmount * a.BusinessPrice * (this.TradePrepareSetting.ContractMultiplier) - (b == null ? 0 : b.BusinessAmount * b.BusinessPrice * (this.TradePrepareSetting.ContractMultiplier));
            if (a.EntrustBS == EntrustBS.Buy)
            {
                CumulativeBuyAmount += addAmount;
                // Filled quantity leaves the outstanding entrust total, which AddEntrustAmount
                // raised when the order was sent.
                CumulativeBuyEntrustAmount -= addAmount;
                CumulativeBuyBalance += addBalnce;
                // The zero check keeps the average at 0 instead of dividing by zero when no buy
                // has filled.
                this.AverageBuyPrice =
                    this.CumulativeBuyAmount == 0 ? 0 :
                    this.CumulativeBuyBalance / this.CumulativeBuyAmount / this.TradePrepareSetting.ContractMultiplier;

                // For failed, illegal or partly cancelled orders the unfilled remainder is also
                // taken off the outstanding total; e.g. entrust 500 with 300 filled removes a
                // further 200.
                if (a.EntrustStatus == EntrustStatus.Fail || a.EntrustStatus == EntrustStatus.Illegal || a.EntrustStatus == EntrustStatus.PartlyCanceldOrder)
                {
                    this.CumulativeBuyEntrustAmount -= a.EntrustAmount - a.BusinessAmount;
                }
            }
            else
            {
                // Any side other than Buy is counted here on the sell totals, mirroring the buy
                // branch.
                CumulativeSellAmount += addAmount;
                CumulateiveSellBalance += addBalnce;
                CumulativeSellEntrustAmount -= addAmount;
                this.AverageSellPrice =
                    this.CumulativeSellAmount == 0 ? 0 :
                    this.CumulateiveSellBalance / this.CumulativeSellAmount / this.TradePrepareSetting.ContractMultiplier;
                if (a.EntrustStatus == EntrustStatus.Fail || a.EntrustStatus == EntrustStatus.Illegal || a.EntrustStatus == EntrustStatus.PartlyCanceldOrder)
                {
                    this.CumulativeSellEntrustAmount -= a.EntrustAmount - a.BusinessAmount;
                }
            }
        }
        /// <summary>
        /// 事件队列
        /// </summary>
        [CloneIgnore]
        [JsonIgnore]
        public OEventQueue oEventQueue { get; set; }
        /// <summary>
        /// 委托管理
        /// </summary>
        public ConcurrentDictionary<string, GTEntrustInfo> EntrustManager { get; set; }
        /// <summary>
        /// 当前行情状况
        /// </summary>
        public List<QueryResponse> MonitorResponses { get; set; }
        /// <summary>
        /// 逆向趋势交易
        /// </summary>
        /// <param name="shot"></param>
        public virtual void ReverseTrendTrade(QuoteSnapshot shot, bool isUpper) { }
        /// <summary>
        /// 击穿交易
        /// </summary>
        /// <param name="shot"></param>
        public virtual void BreakDeal(QuoteSnapshot shot, bool isUpper)
        {
            // Break handling runs only while the item is running, so a second breach reported
            // after Stop does nothing.
            if (RunStatus != RunOpertor.Runing)
            {
                return;
            }
            // The comparison price comes from StopLossStyle, not always the last price; see
            // GetBreakPrice.
            var breakPrice = this.GetBreakPrice(shot, isUpper);
            // Label used only in the log text: future, ETF, or stock for any other type.
            var stypeStr = TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.Future ? "期指品种" : (TradePrepareSetting.UnderlyingCodeType == UnderlyingTypeEnum.ETF ? "ETF" : "个股");
            // The direction in the log is found by comparing against the top (first) and bottom
            // (last) level. A price between them logs nothing, but the stop, withdraw and break
            // steps below still run.
            if (breakPrice >= TriggerList.First().TriggerValue)
            {
                ((QCControl)this.Container).LogRegion.AddLog($"【{UnderlyingCode}：{shot.LastPrice}】行情上突破【{breakPrice}】{stypeStr}击穿委托", HSLogLevel.Trace);
            }
            else if (breakPrice < TriggerList.Last().TriggerValue)
            {
                ((QCControl)this.Container).LogRegion.AddLog($"【{UnderlyingCode}：{shot.LastPrice}】行情下突破【{breakPrice}】{stypeStr}击穿委托", HSLogLevel.Trace);
            }

            // Stop sets RunStatus to Stop before orders are withdrawn, so snapshots that arrive
            // meanwhile return early in UpdateSnapshot and place no new grid orders; isBreak then
            // marks the stop as a break.
            this.Stop();
            this.isBreak = true;
            // Every level is withdrawn in a first pass, and only then does each receive
            // BreakTrigger in a second pass.
            foreach (var r in TriggerList)
            {
                r.Withdraw();
            }
            foreach (var r in TriggerList)
            {
                r.BreakTrigger();
            }
            // A reverse-trend trade starts on a background task only in the entrust style of break
            // handling and with OverTargetAmount of at least 1. The base ReverseTrendTrade is
            // empty, so this has an effect only where a subclass overrides it.
            if (this.TradePrepareSetting.ThroughProcess == ThroughProcess.EntrustProcess && this.TradePrepareSetting.OverTargetAmount >= 1)
            {
                Task.Factory.StartNew(() =>
                {
                    this.ReverseTrendTrade(shot, isUpper);
                });
            }
        }

        /// <summary>
        /// 订阅
        /// </summary>
        public void Subscribe()
        {
            // Removing the handler before adding it leaves one attached handler even when
            // Subscribe is called again, so each snapshot is queued once per call chain.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.Subscribe(UnderlyingCode, Market, this, SubscribeType.Trust);
            // StockCodeKey is assigned here and later stamped on each chart signal by AddPoint.
            StockCodeKey = new QuoteCode() {
                ProdCode = UnderlyingCode,
                MarketCode = Market,
            };
        }
        /// <summary>
        /// 取消订阅
        /// </summary>
        public void UnSubscribe()
        {
            // Detaches the quote handler and sends an empty code list with SubscribeType.Suspend.
            // It then cancels the entrust-data subscription of this item and of each trigger
            // level, since the levels subscribe in their own right.
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;
            QuaberixContext.QuoteAdapter.Subscribe(new List<QuoteCode>() { }, this, SubscribeType.Suspend);
            SELLAFENContext.EntrustData.CancelSubscriber("", this, SubscriberLevel.Advanced);
            foreach (var item in TriggerList)
            {
                SELLAFENContext.EntrustData.CancelSubscriber("", item, SubscriberLevel.Advanced);
            }

        }
        /// <summary>
        /// 手动刷新命令
        /// </summary>
        [JsonIgnore]
        public ICommand ManualRefreshCommand
        {
            get
            {
                // A new command object is built on every read of the property. It refreshes every
                // level and has no run-status or trade-time check.
                return new RelayCommand(() =>
                {
                    foreach (var item in this.TriggerList)
                    {
                        item.ManualRefresh();
                    }
                });
            }
        }
        /// <summary>
        /// 逆向交易命令
        /// </summary>
        [JsonIgnore]
        public ICommand ReverseTradingCommand
        {
            get
            {
                // Checks run in order: the start-up withdraw pass is done (_isPrepared), the item
                // is stopped, a level is selected, that level has filled more than its
                // RotationNumber, and quotes and trade time are available. Only then is
                // ReverseEntrust(true) queued. The command is enabled only while RunStatus is
                // Stop.
                return new RelayCommand(() =>
                {
                    if (!_isPrepared)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3670));
                    }
                    else if (this.RunStatus != RunOpertor.Stop)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3702));
                    }
                    else
                    {
                        // Clears TradePrepareSetting.isStart before the manual action, as Start
                        // and Cancel also do.
                        this.TradePrepareSetting.isStart = false;
                        if (this.TriggerItem == null)
                        {
                            return;
                        }
                        // Example: BusinessAmount 200 and RotationNumber 200 shows the message and
                        // sends nothing; 300 against 200 goes on.
                        if (this.TriggerItem.BusinessAmount <= this.TriggerItem.RotationNumber)
                        {
                            ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3742));
                        }
                        else
                        {
                            if (!IsTradable())
                            {
                                return;
                            }
                            SELLAFENUserContext.Logger.LogInfo(string.Format(ResourceStrings.StringTable.Get(3776), this.TriggerItem?.TriggerValue));
                            // The action is handed to oEventQueue instead of being called
                            // directly. TriggerItem is read again when the queued action runs and
                            // may be null by then, hence the ?. call.
                            this.oEventQueue.AddEvent(DefaultEventId, null, (e) =>
                            {
                                this.TriggerItem?.ReverseEntrust(true);
                            });
                        }
                    }
                }, () => this.RunStatus == RunOpertor.Stop);
            }
        }
        /// <summary>
        /// 逆向平仓命令
        /// </summary>
        [JsonIgnore]
        public ICommand ReverseTradingCloseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // This command does not test _isPrepared or the level's fills. It refuses
                    // while the item is not stopped or when ReverseAmount is OrderAmout.None, and
                    // otherwise queues ReverseEntrust(false) after the trade-time check.
                    if (this.RunStatus != RunOpertor.Stop)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3896));
                    }
                    else
                    {
                        this.TradePrepareSetting.isStart = false;
                        if (this.TradePrepareSetting.ReverseAmount == OrderAmout.None)
                        {
                            ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3940));
                        }
                        else
                        {
                            if (!IsTradable())
                            {
                                return;
                            }
                            // Same deferral as the reverse trade: TriggerItem is resolved only
                            // when the queued action runs.
                            this.oEventQueue.AddEvent(DefaultEventId, null, (e) =>
                            {
                                this.TriggerItem?.ReverseEntrust(false);
                            });
                        }
                    }
                }, () => this.RunStatus == RunOpertor.Stop);
            }
        }
        /// <summary>
        /// 后台抢单交易
        /// </summary>
        [JsonIgnore]
        public ICommand RealTimePendingCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same guards as the reverse trade apart from the fill test; here IsTradable
                    // runs before isStart is cleared, so a failed quote or session check leaves
                    // isStart unchanged.
                    if (!_isPrepared)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3974));
                    }
                    else if (this.RunStatus != RunOpertor.Stop)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(4006));
                    }
                    else
                    {
                        if (!IsTradable())
                        {
                            return;
                        }
                        this.TradePrepareSetting.isStart = false;
                        SELLAFENUserContext.Logger.LogInfo(string.Format(ResourceStrings.StringTable.Get(4046), this.TriggerItem?.TriggerValue));
                        this.oEventQueue.AddEvent(DefaultEventId, null, (e) =>
                        {
                            // RushEntrust is called on whatever level is selected when the queued
                            // action runs; with none selected nothing happens.
                            this.TriggerItem?.RushEntrust();
                        });
                    }
                }, () => this.RunStatus == RunOpertor.Stop);
            }
        }
        /// <summary>
        /// 撤单命令
        /// </summary>
        [JsonIgnore]
        public ICommand WithdrawCommand
        {
            get
            {
                // Same guard chain as the rush command; the queued action withdraws only the
                // selected level's orders, not the whole grid.
                return new RelayCommand(() =>
                {
                    if (!_isPrepared)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(4110));
                    }
                    else if (this.RunStatus != RunOpertor.Stop)
                    {
                        ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(4138));
                    }
                    else
                    {
                        if (!IsTradable())
                        {
                            return;
                        }
                        this.TradePrepareSetting.isStart = false;
                        SELLAFENUserContext.Logger.LogInfo(string.Format(ResourceStrings.StringTable.Get(4174), this.TriggerItem?.TriggerValue));
                        this.oEventQueue.AddEvent(DefaultEventId, null, (e) =>
                        {
                            this.TriggerItem?.Withdraw();
                        });
                    }
                }, () => this.RunStatus == RunOpertor.Stop);
            }
        }
        /// <summary>
        /// 检查当前是否有行情且处于交易时间
        /// </summary>
        /// <returns></returns>
        private bool IsTradable()
        {
            // Needs a current snapshot and an open trade session. Each failure shows its own
            // message and returns false, so callers just return.
            var shot = QuoteHelper.GetSnapshot(this.UnderlyingCode, this.Market);
            if (shot == null)
            {
                ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3840));
                return false;
            }
            // shot.MarketInfo is read without a null check; the session list comes from the
            // snapshot itself, not from the tradeSections property.
            if (Utility.IsTradeTime(shot.MarketInfo.TradeSections) != true)
            {
                ((QCControl)this.Container).MessageBox.Show(ResourceStrings.StringTable.Get(3870));
                return false;
            }
            return true;
        }
        /// <summary>
        /// 增加命令
        /// </summary>
        [JsonIgnore]
        public ICommand AddCommand
        {
            get
            {
                // Opens the price editor with null as the trigger item, where ModifyCommand passes
                // TriggerItem. On confirm, ModifTriggerList(true) re-sorts and retypes the levels.
                // Any exception inside is caught and ignored.
                return new RelayCommand(() =>
                {
                    try
                    {
                        dynamic dialogOption = new System.Dynamic.ExpandoObject();
                        dialogOption.ResizeMode = ResizeMode.NoResize;
                        dialogOption.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dialogOption.Title = "网格价格";
                        var container = (QCControl)this.Container;
                        var region = new GTHandicapValueEditor();
                        region.SetContainer(container);
                        region.SetTriggerItem(null, this);
                        var panel = WindowHelper.ShowDialog(container.WindowType, region, SELLAFEN.GridTrade.Themes.GridTradeThemeKeys.GTHandicapAddModifyRegionTemplateKey, dialogOption);
                        // The dialog result is cast to bool; only a false result skips the
                        // re-sort.
                        if ((bool)panel == false)
                        {
                            return;
                        }
                        this.ModifTriggerList(true);
                    }
                    catch { }
                });
            }
        }
        /// <summary>
        /// 删除命令
        /// </summary>
        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The Init level cannot be removed, because ModifTriggerList retypes every
                    // level against it and fails without one. ModifTriggerList also runs when
                    // nothing was removed.
                    if (TriggerItem != null && TriggerItem.TriggerType != TriggersType.Init)
                    {
                        this.TriggerList.Remove(TriggerItem);
                    }
                    this.ModifTriggerList(true);
                });
            }
        }
        /// <summary>
        /// 修改命令
        /// </summary>
        [JsonIgnore]
        public ICommand ModifyCommand
        {
            get
            {
                // Same editor flow as AddCommand, but for the selected level and with no
                // try/catch. It is enabled only while stopped.
                return new RelayCommand(() =>
                {
                    dynamic dialogOption = new System.Dynamic.ExpandoObject();
                    dialogOption.ResizeMode = ResizeMode.NoResize;
                    dialogOption.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dialogOption.Title = "网格价格";
                    var container = (QCControl)this.Container;
                    var region = new GTHandicapValueEditor();
                    region.SetContainer(container);
                    region.SetTriggerItem(TriggerItem, this);
                    var panel = WindowHelper.ShowDialog(container.WindowType, region, SELLAFEN.GridTrade.Themes.GridTradeThemeKeys.GTHandicapAddModifyRegionTemplateKey, dialogOption);
                    if ((bool)panel == false)
                    {
                        return;
                    }
                    this.ModifTriggerList(true);
                }, () => RunStatus == RunOpertor.Stop);
            }
        }
        /// <summary>
        /// 停止操作
        /// </summary>
        public void Stop()
        {
            if (this.RunStatus == RunOpertor.Runing)
                ((QCControl)this.Container).LogRegion.AddLog($"{this.UnderlyingCode}标的不在运行状态中，无需终止操作！！", HSLogLevel.Trace);
            // Stopping clears _isPrepared, so after the next Start the first running snapshot
            // repeats the one-time withdraw pass in UpdateSnapshot.
            this.RunStatus = RunOpertor.Stop;
            this.Opertor = "启动";
            _isPrepared = false;
        }
        /// <summary>
        /// 启动操作
        /// </summary>
        public void Start()
        {
            // isBreak is cleared before the lock is taken, so a break from the previous run no
            // longer shows once Start begins.
            isBreak = false;
            lock (_syncRoot)
            {
                // Trade time is judged from the configured underlying type and decides below
                // whether a first snapshot is queued at once.
                var istradeTime = Utility.IsTradeTime(this.TradePrepareSetting.UnderlyingCodeType, this.UnderlyingCode, this.Market);

                var shot = QuoteHelper.GetSnapshot(this.UnderlyingCode, this.Market);
                bool isFormat = false;

                // Except in break-up mode, the stop-loss prices from the snapshot are checked
                // against the outermost levels. E.g. with levels from 10.5 down to 9.5, a
                // sell-side stop price of 10.6 is at or above 10.5 and sets isFormat. TriggerList
                // needs at least one level here or the index throws.
                if (this.TradePrepareSetting.ThroughProcess != ThroughProcess.BreakupProcess)
                {
                    if (this.TradePrepareSetting.StopLoss(shot, EntrustBS.Sell) >= this.TriggerList[0].TriggerValue)
                    {
                        isFormat = true;
                    }
                    if (this.TradePrepareSetting.StopLoss(shot, EntrustBS.Buy) <= this.TriggerList.Last().TriggerValue)
                    {
                        isFormat = true;
                    }
                }
                if (isFormat)
                {
                    // A breach asks the user; No leaves the item stopped with the start caption,
                    // and Yes carries on into the running state.
                    var diagres = ((QCControl)this.Container).MessageBox.Show($"{this.UnderlyingCode}：当前行情已经突破了策略的止损线，是否继续操作？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (diagres == MessageBoxResult.No)
                    {
                        this.RunStatus = RunOpertor.Stop;
                        this.Opertor = "启动";
                        return;
                    }
                }

                // Entering the running state locks editing and clears _isPrepared, so the first
                // snapshot does the withdraw pass before any level fires.
                this.RunStatus = RunOpertor.Runing;
                TradePrepareSetting.isStart = false;
                IsAllowEditor = false;
                _isPrepared = false;
                // Position of the Init level. With no Init level, FirstOrDefault gives null and
                // IndexOf returns -1; the trigger loops start from InitItemIndex ± 1.
                InitItemIndex = TriggerList.IndexOf(this.TriggerList.Where(w => w.TriggerType == TriggersType.Init)?.FirstOrDefault());
                // During trade time a first snapshot is queued at once, so trading starts without
                // waiting for the next quote push.
                if (istradeTime == true)
                {
                    this.oEventQueue.AddEvent(DefaultEventId, null, (e) =>
                    {
                        this.UpdateSnapshot(QuoteHelper.GetSnapshot(this.UnderlyingCode, this.Market));
                    });
                }
            }
        }
        /// <summary>
        /// 重置操作
        /// </summary>
        public void Cancel()
        {
            // _isPrepared is cleared at once; the rest runs on a background task. The signal list
            // is always cleared, but the levels are withdrawn and cancelled and the totals zeroed
            // only when at least one level exists. Positions are left as they are.
            _isPrepared = false;
            Task.Factory.StartNew(() =>
            {
                OrderInfos.Clear();
                if (TriggerList != null && TriggerList.Count > 0)
                {
                    foreach (var r in TriggerList)
                    {
                        r.Withdraw();
                        r.Cancel();
                    }
                    RotationNumber = 0;
                    CumulativeBuyAmount = 0;
                    CumulativeBuyBalance = 0;
                    CumulativeBuyEntrustAmount = 0;
                    CumulativeSellAmount = 0;
                    CumulativeSellEntrustAmount = 0;
                    CumulateiveSellBalance = 0;
                    RotaryProfitLoss = 0;
                    AverageBuyPrice = 0;
                    AverageSellPrice = 0;
                    IncreaseDecreaseClairegoebel = 0;
                    TradePrepareSetting.isStart = false;
                }
            });
        }
        /// <summary>
        /// 订阅行情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void QuoteAdapter_OnPublished(object sender, QuoteSnapshot e)
        {
            // A GTStockMonitorItem checks trade time as a stock and any other type as a future.
            // Snapshots whose ProdCode differs from UnderlyingCode, or that arrive outside trade
            // time, are dropped.
            var isStockCode = false;
            if (this is GTStockMonitorItem)
                isStockCode = true;
            if (e.ProdCode == this.UnderlyingCode && Utility.IsTradeTime(isStockCode ? UnderlyingTypeEnum.Stock : UnderlyingTypeEnum.Future, this.UnderlyingCode, this.Market) == true)
                this.oEventQueue.AddEvent(QuoteEventId, null, (c) =>
                {
                    this.UpdateSnapshot(e);
                });
        }
        /// <summary>
        /// 主题编码
        /// </summary>
        [JsonIgnore]
        [CloneIgnore]
        public QuoteCode StockCodeKey
        {
            get { return GetValue(() => StockCodeKey); }
            set { SetValue(() => StockCodeKey, value); }
        }

        /// <summary>
        /// 交易所天内交易时间集合
        /// </summary>
        public List<TradeSection> tradeSections { get; set; }
        /// <summary>
        /// Chart signal points added by AddPoint, one per call; Cancel clears them.
        /// </summary>
        public List<AnomalySignal> OrderInfos { get; set; }
        /// <summary>
        /// 初始化触发器
        /// </summary>
        public virtual void InitTriggerList()
        {
            // The base version only withdraws every level's orders and leaves the list itself
            // unchanged.
            if (TriggerList != null && TriggerList.Count > 0)
            {
                foreach (var r in TriggerList)
                    r.Withdraw();
            }
        }
        /// <summary>
        /// 默认委托响应
        /// </summary>
        /// <param name="response"></param>
        public virtual void UpdateResponse(QueryResponse response)
        {
        }
        /// <summary>
        /// 重写响应
        /// </summary>
        /// <param name="withdrawInfo"></param>
        /// <param name="queryResponse"></param>
        public virtual void UpdateResponse(WithdrawInfo withdrawInfo, QueryResponse queryResponse)
        {
        }
        /// <summary>
        /// 关闭的动作
        /// </summary>
        public virtual void Closed()
        {
        }
        /// <summary>
        /// 增加委托
        /// </summary>
        /// <param name="EntrustAmount"></param>
        public virtual void AddEntrustAmount(int EntrustAmount, EntrustBS entrustBS, FuturesDirection? futuresDirection = null)
        {
            // Raises the outstanding entrust total when an order is sent. GTUpdateResponse lowers
            // it by fills and by the unfilled remainder of failed or partly cancelled orders. Any
            // side other than Buy counts as sell, and futuresDirection is not used in this
            // version.
            if (entrustBS == EntrustBS.Buy)
            {
                CumulativeBuyEntrustAmount += EntrustAmount;
            }
            else
            {
                CumulativeSellEntrustAmount += EntrustAmount;
            }
        }
        /// <summary>
        /// 修改交易列表
        /// </summary>
        public virtual void ModifTriggerList(bool isStart)
        {
            // Does nothing when isStart is false. Otherwise it rebuilds TriggerList as a new
            // collection sorted from highest to lowest TriggerValue and retypes each level against
            // the Init level. E.g. Init 10.0 with levels 10.5 and 9.5 gives High, Init, Low; a
            // level equal to Init keeps its type. Without an Init level bs is null and the loop
            // throws.
            if (isStart)
            {
                var triggerList = this.TriggerList.OrderByDescending(g => g.TriggerValue).ToList();
                this.TriggerList.Clear();
                this.TriggerList = new ObservableCollection<GTTriggerItem>(triggerList);

                var bs = this.TriggerList.FirstOrDefault(l => l.TriggerType == TriggersType.Init);
                foreach (var tg in this.TriggerList)
                {
                    if (bs.TriggerValue > tg.TriggerValue)
                    {
                        tg.TriggerType = TriggersType.Low;
                    }
                    else if (bs.TriggerValue < tg.TriggerValue)
                    {
                        tg.TriggerType = TriggersType.High;
                    }
                }
                (((GridTrade)this.Container)).TLineChart.SetMonitorItem((((GridTrade)this.Container)).MonitorManagerRegion.MonitorItem);
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void Init()
        {
            // Zeroes both long and short position and available amounts; the fill totals are left
            // alone.
            this.Position = 0;
            this.AvailablePosition = 0;
            this.SellPosition = 0;
            this.SellAvailablePosition = 0;
        }
        /// <summary>
        /// 重新操作
        /// </summary>
        public virtual void ReOpen()
        {
            // Each level resubscribes before holdings are refreshed with UpdateHold; any exception
            // stops the loop early and is ignored.
            try
            {
                foreach (var er in this.TriggerList)
                {
                    er.ReSubscribe();
                }
                this.UpdateHold();
            }
            catch { }

        }

        /// <summary>
        /// 重写克隆接口
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is always a plain GTMonitorItem whatever the runtime type. Only the listed
            // values are set and both settings objects are cloned through their own Clone;
            // TriggerList, Market and TradeAccount stay at their defaults, so the copy has no
            // levels.
            var obj = new GTMonitorItem()
            {
                AvailablePosition = this.AvailablePosition,
                AverageBuyPrice = this.AverageBuyPrice,
                AverageSellPrice = this.AverageSellPrice,
                CumulativeBuyAmount = this.CumulativeBuyAmount,
                CumulativeSellAmount = this.CumulativeSellAmount,
                IncreaseDecreaseClairegoebel = this.IncreaseDecreaseClairegoebel,
                Opertor = this.Opertor,
                Position = this.Position,
                LastPrice = this.LastPrice,
                RotaryProfitLoss = this.RotaryProfitLoss,
                RotationNumber = this.RotationNumber,
                RunStatus = this.RunStatus,
                UnderlyingCode = this.UnderlyingCode,
                UnderlyingName = this.UnderlyingName,
                DealImportSetting = (GTDealImportSetting)this.DealImportSetting.Clone(),
                TradePrepareSetting = (GTTradePrepareSetting)this.TradePrepareSetting.Clone(),

            };
            return obj;
        }

        /// <summary>
        /// The container is passed on to both settings objects, while each trigger level gets this
        /// monitor item, not the container, as its container.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            _gridTrade = (GridTrade)container;
            this.TradePrepareSetting.SetContainer(container);
            this.DealImportSetting.SetContainer(container);
            if (this.TriggerList != null)
                foreach (var item in this.TriggerList)
                {
                    item.SetContainer(this);

                }
        }
        /// <summary>
        /// 添加图表点
        /// </summary>
        /// <param name="entrustBS"></param>
        public void AddPoint(EntrustBS entrustBS, FuturesDirection? direction, DateTime time, double price)
        {
            // The point is stamped with StockCodeKey, which Subscribe assigns, kept in OrderInfos
            // and drawn at once on the GridTrade chart.
            var item = new AnomalySignal()
            {
                QuoteCode = this.StockCodeKey,
                EntrustBS=entrustBS,
                Directions= direction,
                Time = time,
                Price = price,
            };
            this.OrderInfos.Add(item);
            SELLAFENUserContext.Logger.LogDebug($"添加锚点{item.index}，时间{time}，价格{item.Price}，标的{UnderlyingCode}，方向{entrustBS}");

            ((GridTrade)this.Container).TLineChart.DrawSignalPoint(this, item);
        }
        /// <summary>
        /// 添加委托信息
        /// </summary>
        public void AddDealInfo(int EntrsutTime, EntrustBS entrustBS,FuturesDirection? futuresDirection, int EntrustAmount, double EntrustPrice, string key, int BusinessAmount, double BusinessPrice, GridTradeOrderType Describer, Account account)
        {
            // Forwards the deal with this item's code, market and the item itself; a missing
            // region is skipped through ?., and any exception is logged instead of thrown.
            try
            {
                (((GridTrade)this.Container)).EntrustHoldMonitorRegion?.AddDealInfo(EntrsutTime, entrustBS,futuresDirection, EntrustAmount, EntrustPrice, key, BusinessAmount, BusinessPrice, UnderlyingCode, Market, Describer, account, this);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }

        }
        /// <summary>
        /// 获取突破价
        /// </summary>
        /// <param name="shot">行情切片</param>
        /// <param name="isUppder">是否向上突破价格</param>
        /// <returns></returns>
        public double GetBreakPrice(QuoteSnapshot shot, bool isUppder)
        {
            // Chooses the price compared against the outermost levels by StopLossStyle. For
            // BidPrice and SidePrice an upward break is priced as a sell and a downward one as a
            // buy. An unknown style returns 0, which BreakDeal logs as a downward break.
            switch (TradePrepareSetting.StopLossStyle)
            {
                case StopLossMode.NewestPrice:
                    return (double)shot.LastPrice;
                // Only the first book level of each side is used, so an empty bid or offer list
                // throws here.
                case StopLossMode.MedianPrice:
                    // The mid price is rounded to the price tick (ChangedUnit).
                    return Utility.RoundPrice((double)((shot.BidInfos[0].Price + shot.OfferInfos[0].Price) / 2), this.TradePrepareSetting.ChangedUnit);
                case StopLossMode.BidPrice:
                    var vtDirection1 = isUppder ? EntrustBS.Sell : EntrustBS.Buy;
                    return ArbitrageHelper.GetEntrustPrice(shot, vtDirection1, CommissionType.PrioritySide);
                case StopLossMode.SidePrice:
                    var vtDirection2 = isUppder ? EntrustBS.Sell : EntrustBS.Buy;
                    return ArbitrageHelper.GetEntrustPrice(shot, vtDirection2, CommissionType.Counterparty);
                default: return 0d;
            }
        }
        /// <summary>
        /// 获取结束的目标
        /// </summary>
        /// <param name="price"></param>
        /// <param name="entrustBS"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public double GetEndProfitValue(double price, EntrustBS entrustBS, GTTriggerItem item)
        {
            // Gives the take-profit price for an order placed at price on item: a sell on a High
            // level targets lower and a buy on a Low level targets higher, never past the
            // neighbouring level toward the centre. Any other side and type returns -1, as does
            // any exception, such as an index past either end of the list.
            try
            {
                var index = TriggerList.IndexOf(item);
                if (entrustBS == EntrustBS.Sell && item.TriggerType == TriggersType.High)
                {
                    if (this.TradePrepareSetting.StopProfitValue == null)
                    {
                        // With no profit value, the target is the next level down; index + 1
                        // because the list runs from high to low.
                        return TriggerList[index + 1].TriggerValue;
                    }
                    else
                    {
                        // Ratio example: price 10.00 and value 2 give 10 × 0.98 = 9.80. Tick
                        // example: value 3 and tick 0.01 give 9.97. Against a next level of 9.90,
                        // 9.97 stands; against 9.98 it is raised to 9.98.
                        var targetValue = TradePrepareSetting.StopProfitType == OffsetType.Ratio ? price * (1 - (this.TradePrepareSetting.StopProfitValue.Value / 100.0)) : Utility.RoundPrice(price - (this.TradePrepareSetting.StopProfitValue.Value * this.TradePrepareSetting.ChangedUnit), this.TradePrepareSetting.ChangedUnit);
                        targetValue = Utility.RoundPrice(targetValue, this.TradePrepareSetting.ChangedUnit);
                        return targetValue < TriggerList[index + 1].TriggerValue ? TriggerList[index + 1].TriggerValue : targetValue;
                    }
                }
                if (entrustBS == EntrustBS.Buy && item.TriggerType == TriggersType.Low)
                {
                    if (this.TradePrepareSetting.StopProfitValue == null)
                    {
                        return TriggerList[index - 1].TriggerValue;
                    }
                    else
                    {
                        // Buy mirror: price 10.00 and 2% give 10.20, which is capped at the level
                        // above (index − 1), e.g. 10.10.
                        var targetValue = TradePrepareSetting.StopProfitType == OffsetType.Ratio ? price * (1 + (this.TradePrepareSetting.StopProfitValue.Value / 100.0)) : Utility.RoundPrice(price + (this.TradePrepareSetting.StopProfitValue.Value * this.TradePrepareSetting.ChangedUnit), this.TradePrepareSetting.ChangedUnit);
                        targetValue = Utility.RoundPrice(targetValue, this.TradePrepareSetting.ChangedUnit);
                        return targetValue > TriggerList[index - 1].TriggerValue ? TriggerList[index - 1].TriggerValue : targetValue;
                    }
                }
                // -1f is a float literal and is returned as the double -1.
                return -1f;

            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                return -1f;
            }
        }
        /// <summary>
        /// 更改交易列表显示
        /// </summary>
        /// <param name="opertor"></param>
        public void ChangeShow(RunOpertor opertor)
        {
            // While running the levels cannot be modified; any other status makes them modifiable.
            bool isModify = true;
            if (opertor == RunOpertor.Runing)
            {
                isModify = false;
            }
            foreach (var item in TriggerList)
            {
                item.HandicapIsModify = isModify;
            }
        }
        /// <summary>
        /// 最新价更新
        /// </summary>
        /// <param name="shot"></param>
        public void UpdateSnapshot(QuoteSnapshot shot)
        {
            //更新最新价
            LastPrice = (double)shot.LastPrice;
            // LastPrice is updated before the run check, so the displayed price moves even while
            // stopped.
            if (RunStatus != RunOpertor.Runing)
            {
                return;
            }
            if (TriggerList == null || TriggerList.Count == 0)
            {
                return;
            }
            // The stop-loss test comes before everything else; a breach hands over to BreakDeal
            // and nothing else is done for this snapshot.
            if (TradePrepareSetting.ThroughProcess != ThroughProcess.BreakupProcess)
            {
                if (TradePrepareSetting.StopLoss(shot, EntrustBS.Sell) >= TriggerList[0].TriggerValue)
                {
                    this.BreakDeal(shot, true);
                    return;
                }
                if (TradePrepareSetting.StopLoss(shot, EntrustBS.Buy) <= TriggerList.Last().TriggerValue)
                {
                    this.BreakDeal(shot, false);
                    return;
                }
            }
            // One-time pass after each start. The outermost levels are withdrawn (except in
            // break-up mode), then each level runs EndProfitOrder and is withdrawn when in Pursue
            // mode or when its pending amount on its working side is above PlanAmount; e.g. a High
            // level with 300 pending sells and plan 200.
            if (!_isPrepared)
            {
                if (this.TradePrepareSetting.ThroughProcess != ThroughProcess.BreakupProcess)
                {
                    TriggerList.FirstOrDefault()?.Withdraw();
                    TriggerList.LastOrDefault().Withdraw();
                }
                foreach (var item in TriggerList)
                {
                    item.EndProfitOrder();
                    // The working side is SellManger for High levels and BuyManger for every other
                    // type, the Init level included.
                    if (TradePrepareSetting.OrderMode == OrderMode.Pursue || (item.TriggerType == TriggersType.High ? item.SellManger.EntrustAmount : item.BuyManger.EntrustAmount) > item.PlanAmount)
                    {
                        item.Withdraw(true);
                    }
                }
                _isPrepared = true;
            }

            // In Pursue mode levels fire inline on this call, and only once price has reached
            // them. E.g. levels 10.5, 10.2, 10.0 (Init), 9.8, 9.5 have InitItemIndex 2; a
            // LastPrice of 10.3 fires index 1 but not index 0.
            if (TradePrepareSetting.OrderMode == OrderMode.Pursue)
            {
                for (int i = InitItemIndex - 1; i >= 0; i--)
                {
                    var item = TriggerList[i];
                    if (item.TriggerType == TriggersType.High)
                    {
                        if (LastPrice >= item.TriggerValue)
                        {
                            // && binds tighter than ||, so index 0, the outermost level, fires
                            // only in break-up mode and any inner level always may.
                            if (i == 0 && TradePrepareSetting.ThroughProcess == ThroughProcess.BreakupProcess || i > 0)
                                try
                                {
                                    item.UpTrigger();
                                    this.UpdateHold();
                                }
                                catch (OrderErrorException)
                                {
                                    // An order error stops the item and ends this loop; the Low
                                    // loop below still runs.
                                    this.Stop();
                                    break;
                                }
                        }
                    }
                }
                for (int i = InitItemIndex + 1; i < TriggerList.Count; i++)
                {
                    var item = TriggerList[i];
                    if (item.TriggerType == TriggersType.Low)
                    {
                        if (LastPrice <= item.TriggerValue)
                        {
                            if (i == TriggerList.Count - 1 && TradePrepareSetting.ThroughProcess == ThroughProcess.BreakupProcess || i < TriggerList.Count - 1)
                                try
                                {
                                    item.DownTrigger();
                                    this.UpdateHold();
                                }
                                catch (OrderErrorException)
                                {
                                    this.Stop();
                                    break;
                                }
                        }
                    }
                }
            }
            else
            {
                // Outside Pursue mode the work is queued as TradeAword under TradeEventId instead
                // of running on this call.
                this.oEventQueue.AddEvent(TradeEventId, null, (c) =>
                {
                    TradeAword();
                });
            }
        }

        /// <summary>
        /// First trims orders against the per-side caps, then calls UpTrigger on every High level
        /// above Init and DownTrigger on every Low level below it, the outermost ones only in
        /// break-up mode; it does not compare LastPrice itself. An order error in the High loop
        /// ends that loop and the Low loop still runs; one in the Low loop returns.
        /// </summary>
        private void TradeAword()
        {

            var pendingOrders1 = new List<GTTriggerItem>();
            // Levels above Init, from the nearest outward; with InitItemIndex 2 of 5 this gives
            // indices 1, 0.
            for (int i = InitItemIndex - 1; i >= 0; i--)
            {
                pendingOrders1.Add(TriggerList[i]);
            }
            ChekeWithdraOrdersBbyAmount(pendingOrders1, TriggersType.High);

            // Init and the levels below it, from Init outward; in the same example, indices 2, 3,
            // 4.
            var pendingOrders2 = new List<GTTriggerItem>();
            for (int i = InitItemIndex; i < TriggerList.Count; i++)
            {
                pendingOrders2.Add(TriggerList[i]);
            }
            ChekeWithdraOrdersBbyAmount(pendingOrders2, TriggersType.Low);

            for (int i = InitItemIndex - 1; i >= 0; i--)
            {
                var item = TriggerList[i];
                if (item.TriggerType == TriggersType.High)
                {
                    if (i == 0 && TradePrepareSetting.ThroughProcess == ThroughProcess.BreakupProcess || i > 0)
                        try
                        {
                            item.UpTrigger();
                            this.UpdateHold();
                        }
                        catch (OrderErrorException)
                        {
                            this.Stop();
                            break;
                        }
                }
            }
            for (int i = InitItemIndex + 1; i < TriggerList.Count; i++)
            {
                var item = TriggerList[i];
                if (item.TriggerType == TriggersType.Low)
                {
                    if (i == TriggerList.Count - 1 && TradePrepareSetting.ThroughProcess == ThroughProcess.BreakupProcess || i < TriggerList.Count - 1)
                        try
                        {
                            item.DownTrigger();
                            this.UpdateHold();
                        }
                        catch (OrderErrorException)
                        {
                            this.Stop();
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// 撤销不在限额内的订单
        /// </summary>
        /// <param name="c"></param>
        /// <param name="e"></param>
        private void ChekeWithdraOrdersBbyAmount(List<GTTriggerItem> c, TriggersType e)
        {
            // Cap in shares: e.g. SellAmount 5 with a minimum lot of 100 gives 500. With no value
            // set, the fixed constant 0x3FFFFFFF is used; the Low side uses BuyAmount instead.
            int pendingOrderAmount = !TradePrepareSetting.SellAmount.HasValue ? 0x3FFFFFFF : (int)TradePrepareSetting.SellAmount.Value * QuoteHelper.GetMinAmount(UnderlyingCode, Market);
            if (e == TriggersType.Low)
            {
                pendingOrderAmount = !TradePrepareSetting.BuyAmount.HasValue ? 0x3FFFFFFF : (int)TradePrepareSetting.BuyAmount.Value * QuoteHelper.GetMinAmount(UnderlyingCode, Market);
            }

            // Net filled amount of every level above Init is taken off the cap for either side;
            // e.g. 500 less 100 and 50 leaves 350.
            for (int i = InitItemIndex - 1; i >= 0; i--)
            {
                var item = TriggerList[i];

                pendingOrderAmount -= item.BusinessAmount - item.RotationNumber; //已成交数量
            }

            var capReached = false;
            // Walks c from the level nearest Init outward. planAmount counts only for a level that
            // price has reached and whose ValueStatus is 0; e.g. plan 200, filled 50, pending 100,
            // rotation 0 gives 50.
            for (int i = 0; i < c.Count; ++i)
            {
                GTTriggerItem itm = c[i];
                int planAmount = 0;
                if (LastPrice >= itm.TriggerValue && e == TriggersType.High)
                {
                    if (itm.ValueStatus == 0)
                    {
                        planAmount = itm.PlanAmount - itm.BusinessAmount - itm.SellManger.EntrustAmount + itm.RotationNumber;//委托数量
                    }
                }
                else if (LastPrice <= itm.TriggerValue && e == TriggersType.Low && itm.ValueStatus == 0)
                {
                    planAmount = itm.PlanAmount - itm.BusinessAmount - itm.BuyManger.EntrustAmount + itm.RotationNumber;//委托数量
                }

                //已经在计划委托的 且 网格有委托单子的，要撤单
                if (capReached == true && (e == TriggersType.Low ? itm.BuyManger.ActualEntrustAmount : itm.SellManger.ActualEntrustAmount) > 0)
                {
                    itm.Withdraw();
                }
                else
                {
                    int entrustAmount = itm.SellManger.EntrustAmount;
                    if (e == TriggersType.Low)
                        entrustAmount = itm.BuyManger.EntrustAmount;

                    // A level keeps its orders only while the remaining cap is larger than its
                    // planned amount. Its live entrust and its planned amount are then taken off
                    // the cap. The first level that does not fit sets capReached for every level
                    // after it.
                    if (pendingOrderAmount > planAmount)
                    {
                        pendingOrderAmount -= entrustAmount;

                        if (planAmount > 0)
                        {
                            pendingOrderAmount -= planAmount;
                        }
                    }
                    else
                    {
                        // Example: cap 350; level A with pending 100 and plan 50 passes (350 > 50)
                        // and leaves 200; level B with plan 250 fails, since 200 is not above 250,
                        // and every later level with live orders is withdrawn.
                        capReached = true;

                    }
                }

            }
        }

        /// <summary>
        /// 订阅错误
        /// </summary>
        /// <param name="error"></param>
        public void UpdateErrorResponse(ErrorResponse error)
        {
        }
        /// <summary>
        /// 更新持仓信息
        /// </summary>
        public virtual void UpdateHold()
        {

        }
    }
}
