/*
 * Keeps one trading side of a portfolio as a bindable view model: rows in MonitorItems are built
 * from portfolio details, priced from quote snapshots, and either handed to TWAP or PoV algorithm
 * managers in TradeManager when trading starts, or turned into batch orders for manual trading.
 * Start, manual order and the withdraw commands run checks on the UI thread, then do their work on
 * tasks started with Task.Factory.StartNew. Entrust responses arrive through UpdateResponse and
 * are applied to rows as deltas against the copy kept in Entrusts. Manual entrusts are tracked as
 * WithdrawInfo records in ManualEntrustNos under _entrustNosLock. Nearly every method reaches the
 * sibling monitors through ParentMonitor and the host through AlphaTrade, so both must be set
 * first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// Base for the side-specific monitors; the code tells ATBuyingMonitor and ATSellingMonitor
    /// apart with type checks and reaches the sibling monitors through ParentMonitor. It implements
    /// IUpdateResponse so it can register itself with EntrustData.AddSubscriber and receive entrust
    /// updates through UpdateResponse.
    /// </summary>
    public abstract class ATTradeMonitor : Region, IUpdateResponse
    {
        /// <summary>
        /// Taken only while FutureCancel copies the hedging item's response values into a list.
        /// Those futures entrusts are then withdrawn outside the lock.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Sets all eight Old/New debounce timestamps to the construction time. The first manual,
        /// withdraw, replenish or withdraw-and-replenish click within 3 seconds of construction is
        /// therefore refused as a repeated click.
        /// </summary>
        public ATTradeMonitor()
        {
            MonitorItems = new ObservableCollection<ATTradeMonitorItem>();
            UnHandledRequests = new ConcurrentDictionary<int, ATOrderInfo>();
            Entrusts = new ConcurrentDictionary<string, StockEntrustQueryResponse>();
            ManualEntrustNos = new HashSet<WithdrawInfo>();
            CanSwitch = true;
            OldEntrustDateTime = DateTime.Now;
            NewEntrustDateTime = DateTime.Now;
            OldReplenishDateTime = DateTime.Now;
            NewReplenishDateTime = DateTime.Now;
            OldWithdrawDateTime = DateTime.Now;
            NewWithdrawDateTime = DateTime.Now;
            OldWithdrawReplenishDateTime = DateTime.Now;
            NewWithdrawReplenishDateTime = DateTime.Now;
        }

        /// <summary>
        /// Assigned only in SetContainer by casting the container, so it is null until SetContainer
        /// runs. Almost every command and callback dereferences it.
        /// </summary>
        protected AlphaTrade AlphaTrade { get; private set; }

        /// <summary>
        /// Reassigned by InitParams and OnOpenDetailSetting with the portfolio whose Id equals
        /// ParentMonitor.Id. First throws InvalidOperationException when no portfolio has that Id.
        /// </summary>
        protected ATPortfolio Portfolio { get; private set; }

        /// <summary>
        /// The Old/New pairs drive the 3-second click guards. New holds the time of the latest
        /// click. Old moves forward only when a click is accepted, so each command is throttled on
        /// its own pair.
        /// </summary>
        public DateTime OldEntrustDateTime { get; set; }

        public DateTime NewEntrustDateTime { get; set; }

        public DateTime OldWithdrawDateTime { get; set; }

        public DateTime NewWithdrawDateTime { get; set; }

        public DateTime OldReplenishDateTime { get; set; }

        public DateTime NewReplenishDateTime { get; set; }

        public DateTime OldWithdrawReplenishDateTime { get; set; }

        public DateTime NewWithdrawReplenishDateTime { get; set; }

        /// <summary>
        /// Not serialized. The commands, the clear methods and most status updates dereference it
        /// without a null check. Only CanTrade, CanStop and the Clear command's predicate test it
        /// for null first.
        /// </summary>
        [JsonIgnore]
        public ATPortfolioMonitorItem ParentMonitor
        {
            get { return GetValue(() => ParentMonitor); }
            set { SetValue(() => ParentMonitor, value); }
        }

        /// <summary>
        /// Pending order requests keyed by request id. DataApi_SecuErrorResponse removes an entry
        /// when that request fails, and OnClear empties the dictionary.
        /// </summary>
        public ConcurrentDictionary<int, ATOrderInfo> UnHandledRequests { get; set; }

        /// <summary>
        /// Latest clone of each entrust response, keyed by EntrustNo. UpdateTradeAmount uses the
        /// stored copy as the previous state when it computes fill and cancel deltas.
        /// ActualTotalWithdraw polls it to see which entrusts are still live.
        /// </summary>
        public ConcurrentDictionary<string, StockEntrustQueryResponse> Entrusts { get; set; }

        /// <summary>
        /// Tri-state header checkbox. Setting true enables the rows through OnCheckAll, setting
        /// false disables them through OnUncheckAll, and null only mirrors IsCheckAll.
        /// </summary>
        public bool? IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set
            {
                // The equality guard also stops recursion. OnCheckAll and OnUncheckAll assign
                // IsChecked again at their end, and because SetValue has already stored the value,
                // that nested assignment returns here at once.
                if (IsChecked == value) return;
                SetValue(() => IsChecked, value);
                if (value == true)
                {
                    this.IsCheckAll = true;
                    OnCheckAll();
                }
                else if (value == false)
                {
                    this.IsCheckAll = false;
                    OnUncheckAll();
                }
                else
                {
                    this.IsCheckAll = null;
                }
            }
        }

        /// <summary>
        /// Changing the target type forwards the new type to ParentMonitor before storing it here.
        /// It then resets TargetValue to 0, so a number entered under the old type is not reused
        /// under the new one.
        /// </summary>
        public TargetType TargetType
        {
            get { return GetValue(() => TargetType); }
            set
            {
                if (TargetType == value) return;
                // Written before this monitor's own SetValue, so the parent already holds the new
                // type when bindings on this instance are notified.
                if (ParentMonitor != null)
                {
                    ParentMonitor.TargetType = value;
                }
                SetValue(() => TargetType, value);
                TargetValue = 0;
            }
        }

        public double TargetValue
        {
            get { return GetValue(() => TargetValue); }
            set
            {
                // Skips SetValue when the value is unchanged. FuOne and ManualOrder can therefore
                // set -1 repeatedly without raising a change notification each time.
                if (TargetValue == value) return;
                SetValue(() => TargetValue, value);
            }
        }

        public double ManualRatio
        {
            get { return GetValue(() => ManualRatio); }
            set { SetValue(() => ManualRatio, value); }
        }

        public Handicap Handicap
        {
            get { return GetValue(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }

        public int? Offset
        {
            get { return GetValue(() => Offset); }
            set { SetValue(() => Offset, value); }
        }

        /// <summary>
        /// One row per portfolio detail for this side. CreateMonitorData replaces the whole
        /// collection. Most loops here, and the StockCode lookups, assume each code appears once.
        /// </summary>
        public ObservableCollection<ATTradeMonitorItem> MonitorItems
        {
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }

        [JsonIgnore]
        public ObservableCollection<ATPortfolioMonitorItem> PortfolioMonitors
        {
            get { return GetValue(() => PortfolioMonitors); }
            set { SetValue(() => PortfolioMonitors, value); }
        }

        public int DetailTotalNumber
        {
            get { return GetValue(() => DetailTotalNumber); }
            set { SetValue(() => DetailTotalNumber, value); }
        }

        public int TradingCount
        {
            get { return GetValue(() => TradingCount); }
            set { SetValue(() => TradingCount, value); }
        }

        public int UnTradeCount
        {
            get { return GetValue(() => UnTradeCount); }
            set { SetValue(() => UnTradeCount, value); }
        }

        public int SuspendedCount
        {
            get { return GetValue(() => SuspendedCount); }
            set { SetValue(() => SuspendedCount, value); }
        }

        public bool? IsCheckAll
        {
            get { return GetValue(() => IsCheckAll); }
            set { SetValue(() => IsCheckAll, value); }
        }

        /// <summary>
        /// Set true by OnStop, OnCancel, an OuttimeCancel entrust status and one specific order
        /// error. Only InitStatus sets it back to false when trading starts.
        /// </summary>
        public bool AllStockNeedStop
        {
            get { return GetValue(() => AllStockNeedStop); }
            set { SetValue(() => AllStockNeedStop, value); }
        }

        /// <summary>
        /// Toggled for all three sibling monitors at once: OnShowStatus(true) clears it, while
        /// OnShowStatus(false) and OnClear set it. ManualOrder clears it on the ordering side and
        /// sets it on the other sides.
        /// </summary>
        public bool IsNeedCalculate
        {
            get { return GetValue(() => IsNeedCalculate); }
            set { SetValue(() => IsNeedCalculate, value); }
        }

        /// <summary>
        /// Initialised true. OnShowStatus(true) sets it false on all three monitors, and InitStatus
        /// and OnShowStatus(false) set it true again.
        /// </summary>
        public bool CanSwitch
        {
            get { return GetValue(() => CanSwitch); }
            set { SetValue(() => CanSwitch, value); }
        }

        /// <summary>
        /// Chooses the branch in InitParams. When false, TradeManager is rebuilt from scratch. When
        /// true, the existing managers are kept and only rows flagged IsSetChanged are pushed into
        /// them.
        /// </summary>
        public bool IsStart { get; set; }

        /// <summary>
        /// Cleared by InitParams. In the IsStart branch, a false value makes InitParams reapply the
        /// settings of the first stock of TradeManager[0].
        /// </summary>
        public bool IsPortfolioChanged { get; set; }

        [JsonIgnore]
        public ObservableCollection<ATTradeMonitorItem> TempMonitorItems
        {
            get { return GetValue(() => TempMonitorItems); }
            set { SetValue(() => TempMonitorItems, value); }
        }

        [JsonIgnore]
        public ObservableCollection<ATTradeMonitorItem> TempBMonitorItems
        {
            get { return GetValue(() => TempBMonitorItems); }
            set { SetValue(() => TempBMonitorItems, value); }
        }

        /// <summary>调仓走势图的买卖序列（切换组合时清空）</summary>
        [JsonIgnore]
        public List<SpreadsInfo> BuySeries { get; set; }
        [JsonIgnore]
        public List<SpreadsInfo> SellSeries { get; set; }
        [JsonIgnore]
        public List<SpreadsInfo> BuySeriesLast { get; set; }
        [JsonIgnore]
        public List<SpreadsInfo> SellSeriesLast { get; set; }

        /// <summary>
        /// Algorithm managers built by InitParams. A row with its own parameters gets a
        /// single-stock manager. Rows using portfolio-wide settings share one manager, which is
        /// inserted at index 0 when there is at least one such row.
        /// </summary>
        public List<AlgoTradeMonitor> TradeManager { get; set; }

        /// <summary>
        /// WithdrawInfo records for manually placed entrusts. CreateWithdarwInfo adds to it and
        /// FinishedDeal removes from it, both under _entrustNosLock. Readers iterate a copy from
        /// GetManualEntrustNosSnapshot.
        /// </summary>
        public HashSet<WithdrawInfo> ManualEntrustNos { get; set; }
        /// <summary>
        /// Guards every add, remove and copy of ManualEntrustNos. The withdraw manager's
        /// FinishEvent callback can remove a record while a command is walking the set.
        /// </summary>
        protected readonly object _entrustNosLock = new object();
        private AutoResetEvent _autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Static, so it is shared by every monitor instance. SaveOrderId calls from the buying,
        /// selling and transferring monitors are serialized against each other, not just within one
        /// instance.
        /// </summary>
        private static ReaderWriterLockSlim _readWriteLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Each read builds a new RelayCommand. Start is enabled only while ParentMonitor exists
        /// and is not trading, and Stop (below) only while it is trading.
        /// </summary>
        [JsonIgnore]
        public ICommand StartCommand
        {
            get { return new RelayCommand(OnStart, CanTrade); }
        }

        [JsonIgnore]
        public ICommand StopCommand
        {
            get { return new RelayCommand(OnStop, CanStop); }
        }

        [JsonIgnore]
        public ICommand CancelCommand
        {
            get { return new RelayCommand(OnCancel, CanCancel); }
        }

        [JsonIgnore]
        public ICommand ManualCommand
        {
            get { return new RelayCommand(OnManual, CanManual); }
        }

        /// <summary>
        /// Withdraw, replenish and withdraw-and-replenish share CanManual, which returns true.
        /// Their only guards are the trade-time check and the 3-second click guard inside each
        /// handler.
        /// </summary>
        [JsonIgnore]
        public ICommand WithdrawCommand
        {
            get { return new RelayCommand(OnWithdraw, CanManual); }
        }

        [JsonIgnore]
        public ICommand ReplenishCommand
        {
            get { return new RelayCommand(OnReplenish, CanManual); }
        }

        [JsonIgnore]
        public ICommand WithdrawReplenishCommand
        {
            get { return new RelayCommand(OnWithdrawReplenish, CanManual); }
        }

        [JsonIgnore]
        public ICommand ClearCommand
        {
            // Clear is allowed only when a parent exists and is not trading. This keeps OnClear
            // from zeroing tables while algorithm managers are still updating them.
            get { return new RelayCommand(OnClear, () => ParentMonitor !=null && !ParentMonitor.IsTrading); }
        }

        [JsonIgnore]
        public ICommand CheckAllCommand
        {
            get { return new RelayCommand(OnCheckAll); }
        }

        [JsonIgnore]
        public ICommand UncheckAllCommand
        {
            get { return new RelayCommand(OnUncheckAll); }
        }

        [JsonIgnore]
        public ICommand UpdateStatusCommand
        {
            get { return new RelayCommand(OnUpdateStatus); }
        }

        [JsonIgnore]
        public ICommand OpenDetailSettingCommand
        {
            get { return new RelayCommand<ATTradeMonitorItem>(OnOpenDetailSetting); }
        }

        /// <summary>
        /// Start runs in two stages. The UI thread refuses to start while any manager is Finished.
        /// A task then checks preconditions, resets the other sides' tables when the trade side
        /// changed, initialises status and managers, starts hedging and the managers, and finally
        /// checks the trading window.
        /// </summary>
        protected virtual void OnStart()
        {
            // Locks switching and recalculation on all three monitors before any check runs. If
            // CanStartTrade fails inside the task, OnShowStatus(false) undoes this.
            OnShowStatus();
            if (TradeManager != null)
            {
                foreach (var tradeManager in TradeManager)
                {
                    // A Finished manager must be reset before it can run again. The user is told,
                    // the withdraw panel of this side is shown, and OnStop marks the rows Stopped
                    // before returning without starting the task.
                    if (tradeManager.TradeSetings.TradeStatus == AlgoTradeStatus.Finished)
                    {
                        AlphaTrade.MessageBox.Show("请重置算法交易！");
                        if (this is ATBuyingMonitor)
                        {
                            ParentMonitor.BuyingMonitor.BuyWithDrawIsShow = true;
                        }
                        else if (this is ATSellingMonitor)
                        {
                            ParentMonitor.SellingMonitor.SellWithDrawIsShow = true;
                        }
                        OnStop();
                        return;
                    }
                }
            }
            // The remaining start work runs on a task from Task.Factory.StartNew, so
            // CanStartTrade's message boxes and the manager starts are issued from that task
            // rather than from the command call.
            Task.Factory.StartNew(() => {
                // Checks trade time, loaded contracts, rows and the CheckLostFocus hook in that
                // order. The first failure shows its own message.
                if (!CanStartTrade())
                {
                    OnShowStatus(false);
                    return;
                }
                //重新启动,清空以前的交易数据
                if (ParentMonitor.LastTradeStatus != ParentMonitor.TradeStatus)
                {
                    // Switching sides zeroes the other sides' tables so figures from the previous
                    // side are not shown with this run. Buying clears selling and transfer; every
                    // other subclass clears buying and transfer.
                    if (this is ATBuyingMonitor)
                    {
                        ClearSellMonitor();
                        ClearTransferMonitor();
                    }
                    else
                    {
                        ClearBuyMonitor();
                        ClearTransferMonitor();
                    }
                    // Records TabItemStatus as the last status. NeedTotalWithdraw later compares
                    // LastTradeStatus with TabItemStatus to decide whether a manual order must
                    // first withdraw everything.
                    ParentMonitor.LastTradeStatus = ParentMonitor.TabItemStatus;
                }
                try
                {
                    // InitStatus marks the parent as trading and clears the stop flags before
                    // InitParams builds or updates TradeManager. The managers therefore start with
                    // stop flags already cleared.
                    InitStatus();
                    InitParams();
                    // The hedging monitor starts before any manager's OnStart, and its tradeStatus
                    // is set to this monitor's side.
                    ParentMonitor.HedgingMonitorItem.StartHedgingMonitor();
                    if (this is ATBuyingMonitor)
                        ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Buying;
                    else if (this is ATSellingMonitor)
                        ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Selling;
                    // Each manager starts here, before the trading-window check below. If that
                    // check fails, it is OnStop that halts the managers just started.
                    if (TradeManager != null)
                    {
                        foreach (var tradeManager in TradeManager)
                        {
                            tradeManager.OnStart();
                        }
                    }

                    // isChecked becomes true when any detail's trigger end time of day is later
                    // than now. Example: now 14:58 with every detail ending at 14:57 and the
                    // portfolio ending at 14:55 leaves isChecked false, so the warning is shown
                    // and OnStop runs.
                    if (Portfolio != null)
                    {
                        bool isChecked = false;
                        foreach (var portfolioDetail in Portfolio.Details)
                        {
                            if (portfolioDetail.TriggerSetting.TriggerEndTime.TimeOfDay > DateTime.Now.TimeOfDay)
                            {
                                isChecked = true;
                            }
                        }

                        if (!isChecked && Portfolio.TriggerSetting.TriggerEndTime.TimeOfDay < DateTime.Now.TimeOfDay)
                        {
                            AlphaTrade.MessageBox.Show(string.Format("你配置的交易时间不是交易状态,请重新配置交易时长!"), MsgInfo.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            OnStop();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from initialisation or the starts is logged with its message,
                    // and OnStop then flags the rows and the managers as stopped.
                    AlphaTrade.LogRegion.AddLog("启动交易失败： " + ex.Message, HSLogLevel.Error);
                    OnStop();
                }
            });
        }

        /// <summary>
        /// Stop flags everything rather than withdrawing entrusts. It sets AllStockNeedStop, clears
        /// IsTrading and the hedging StopOrderFlag, and calls OnStop on each manager. It then marks
        /// each row's algorithm monitor Stopped unless it is already Finished or the row has no
        /// monitor.
        /// </summary>
        protected virtual void OnStop()
        {
            AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + " 停止交易", HSLogLevel.Informational);
            AlphaTrade.LogRegion.AddLog("打撤单开始", HSLogLevel.Informational);
            AllStockNeedStop = true;
            ParentMonitor.IsTrading = false;
            ParentMonitor.HedgingMonitorItem.StopOrderFlag = false;
            if (TradeManager != null)
            {
                foreach (var tradeManager in TradeManager)
                {
                    tradeManager.OnStop();
                }
            }

            // Finished rows are left as they are so they keep showing completion. Rows never given
            // a TradeMonitor by InitTradeItem are skipped.
            foreach (var monitorItem in MonitorItems)
            {
                if (monitorItem.TradeMonitor == null) continue;
                if (monitorItem.TradeMonitor.TradeStatus == AlgoTradeStatus.Finished) continue;
                monitorItem.TradeMonitor.TradeStatus = AlgoTradeStatus.Stopped;
            }
        }

        #region 硬核版本1.0.2 增加撤单
        /// <summary>
        /// 现货一键撤单1.0.2
        /// </summary>
        protected virtual void OnCancel()
        {
            // Runs only after the user confirms. FuOne sets the three sibling targets to -1, each
            // row is flagged to stop, each manager cancels, OnClear wipes all tables and cached
            // responses, and the parent and hedging statuses return to Default.
            var result = AlphaTrade.MessageBox.Show(SELLAFEN.AlphaTrade.Properties.Resources.Portf_CancelHint, MsgInfo.ErrorTitle, MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                AllStockNeedStop = true;
                FuOne();
                //解决现货市价总不会下于对手价
                foreach (ATTradeMonitorItem monitorItem in MonitorItems)
                {
                    // Per-row stop flags are set before the managers cancel, so the rows are
                    // already flagged when each manager's OnCancel runs.
                    monitorItem.StockNeedStop = true;
                }
                if (TradeManager != null)
                {
                    foreach (AlgoTradeMonitor tradeManager in TradeManager)
                    {
                        tradeManager.OnCancel();
                    }
                }

                // OnClear also empties UnHandledRequests and Entrusts. Any later response for an
                // old entrust is therefore treated as new by UpdateTradeAmount, with no previous
                // state to subtract.
                OnClear();
                // Resetting LastTradeStatus to Default makes NeedTotalWithdraw return false, so
                // the next manual order goes out without the withdraw-all step.
                ParentMonitor.LastTradeStatus = ATPortfolioTradeStatus.Default;
                ParentMonitor.IsTrading = false;
                ParentMonitor.TradeStatus = ATPortfolioTradeStatus.Default;
                ParentMonitor.IsShowPosition = false;
                ParentMonitor.HedgingMonitorItem.StopHedgingMonitor();
                ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Default;
            }
        }



        /// <summary>
        /// 现货手工下单
        /// </summary>
        protected virtual void OnManual()
        {
            // Guards are tested in order and the first match shows its message and ends the call.
            // This one refuses a second manual order while the parent is already buying or selling
            // in Manual mode.
            if ((ParentMonitor.TradeStatus == (ATPortfolioTradeStatus.Buying) || ParentMonitor.TradeStatus == (ATPortfolioTradeStatus.Selling)) && ParentMonitor.TradeMode == (ATPortfolioTradeMode.Manual))
            {
                AlphaTrade.MessageBox.Show("已经在手工下单了", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (Utility.IsTradeTime() != true)
            {
                AlphaTrade.MessageBox.Show("非交易时间不可操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if ((ParentMonitor.TradeStatus == (ATPortfolioTradeStatus.Buying) || ParentMonitor.TradeStatus == (ATPortfolioTradeStatus.Transferring)) && ParentMonitor.TabItemStatus == (ATPortfolioTradeStatus.Selling))
            {
                // The user is on the selling tab while the parent is buying or transferring. The
                // one-sided order is refused, and IsTrading supplies the label of the running side
                // for the message.
                string Other;
                Other = IsTrading(ParentMonitor.TradeStatus);
                AlphaTrade.MessageBox.Show("正在进行被动对敲" + Other + "交易，不可进行单边操作,需要操作请停止被动交易！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if ((ParentMonitor.TradeStatus == (ATPortfolioTradeStatus.Selling) || ParentMonitor.TradeStatus == (ATPortfolioTradeStatus.Transferring)) && ParentMonitor.TabItemStatus == (ATPortfolioTradeStatus.Buying))
            {
                string Other;
                Other = IsTrading(ParentMonitor.TradeStatus);
                AlphaTrade.MessageBox.Show("正在进行被动对敲" + Other + "交易，不可进行单边操作,需要操作请停止被动交易！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (AlphaTrade.ContractCodes == null || AlphaTrade.ContractCodes.Count == 0)
            {
                // These two checks are the same contract and row checks that CanStartTrade makes
                // before automatic trading.
                this.AlphaTrade.MessageBox.Show("策略中没有可交易的股票,请刷新合约!", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (MonitorItems.Count == 0)
            {
                AlphaTrade.MessageBox.Show("请先重新查询组合信息", MsgInfo.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // Click guard: a click 3 seconds or less after the last accepted one is refused,
                // and Old only moves on acceptance. Example: accepted at t=0 s, a click at t=2 s
                // is refused, and a click at t=4 s is accepted because 4 > 3.
                NewEntrustDateTime = DateTime.Now;
                TimeSpan mSpan = NewEntrustDateTime.Subtract(OldEntrustDateTime);
                if (mSpan.TotalSeconds <= 3) //连点
                {
                    AlphaTrade.MessageBox.Show("不可频繁操作,请3秒后操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    OldEntrustDateTime = NewEntrustDateTime;
                    #region 2020-01-020 手工下单需要判断是否有未扤滞的撤单,然后继续下单
                    // When the last traded side differs from the current tab, everything still
                    // open must be withdrawn before the new manual order. Otherwise the order is
                    // placed directly on the calling thread.
                    if (NeedTotalWithdraw())//正在被动下单需要撤单
                    {
                        // Futures are withdrawn first, then managers and manual entrusts.
                        // OnShowStatus(true) is followed by TaskAfterWithDrawEntrustEnd, which
                        // waits on each side's entrusts through TotoalWithdraw and then calls
                        // OnShowStatus(false).
                        Task.Factory.StartNew(() => {
                            FutureCancel();
                            ManualWithdraw();
                            OnShowStatus();
                            TaskAfterWithDrawEntrustEnd();
                        }).ContinueWith(delegate (Task t) {
                            // ContinueWith with no options runs whether the withdraw task finished
                            // normally or faulted, so ManualOrder is reached in both cases.
                            ManualOrder();
                        });
                    }
                    else
                    {
                        ManualOrder();
                    }
                  #endregion
                }
            }

        }
        #endregion

        /// <summary>
        /// 重置买入、卖出、转换监控的目标值
        /// </summary>
        public void FuOne()
        {
            // These go through the TargetValue setter, whose equality guard skips the notification
            // when a monitor already holds -1.
            ParentMonitor.BuyingMonitor.TargetValue = -1;
            ParentMonitor.SellingMonitor.TargetValue = -1;
            ParentMonitor.TransferringMonitor.TargetValue = -1;
        }

        /// <summary>
        /// 需要是否全部撤单判断
        /// </summary>
        /// <returns>true则需要全撤 false不需要</returns>
        public bool NeedTotalWithdraw()
        {
            //如果交易模式没有设置或开始交易时还是那一个交易类型
            //手工下单时,交易模式不是手工,需要根据开始交易类型进行全单判断
            if ((ParentMonitor.LastTradeStatus == ParentMonitor.TabItemStatus) 
                || ParentMonitor.LastTradeStatus == ATPortfolioTradeStatus.Default)
            {
                // False when the last traded side equals the current tab, or when nothing has
                // traded since the last reset. Example: LastTradeStatus Buying with the Selling
                // tab returns true; Default with any tab returns false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Status true puts all three sibling monitors into trading mode: position shown, no
        /// recalculation, no switching, transfer time hidden. False restores all of them. OnStart
        /// and the withdraw path call it in pairs.
        /// </summary>
        protected virtual void OnShowStatus(bool Status = true)
        {
            if (Status)
            {
                ParentMonitor.IsShowPosition = true;
                ParentMonitor.IsTradeChangeStatus = false;
                if (ParentMonitor.TransferringMonitor != null)
                {
                    ParentMonitor.TransferringMonitor.TransferTimeIsShow = false;
                }
                ParentMonitor.BuyingMonitor.IsNeedCalculate = false;
                ParentMonitor.SellingMonitor.IsNeedCalculate = false;
                ParentMonitor.TransferringMonitor.IsNeedCalculate = false;
                ParentMonitor.SellingMonitor.CanSwitch = false;
                ParentMonitor.BuyingMonitor.CanSwitch = false;
                ParentMonitor.TransferringMonitor.CanSwitch = false;
            }
            else
            {
                // The reverse branch lets the tables recalculate and the user switch sides again
                // after a failed start or after the withdraw-all wait in TotoalWithdraw.
                ParentMonitor.IsShowPosition = false;
                ParentMonitor.IsTradeChangeStatus = true;
                ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
                ParentMonitor.SellingMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
                ParentMonitor.SellingMonitor.CanSwitch = true;
                ParentMonitor.BuyingMonitor.CanSwitch = true;
                ParentMonitor.TransferringMonitor.CanSwitch = true;
                if (ParentMonitor.TransferringMonitor != null)
                {
                    ParentMonitor.TransferringMonitor.TransferTimeIsShow = true;
                }
            }
        }

        /// <summary>
        /// Manual withdraw is refused outside trade time and is throttled by its own 3-second
        /// guard. The managers withdraw their entrusts, then each tracked manual entrust whose code
        /// belongs to an enabled row is passed to the withdraw manager.
        /// </summary>
        protected virtual void OnWithdraw()
        {
            if (Utility.IsTradeTime() != true)
            {
                AlphaTrade.MessageBox.Show("非交易时间不可操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // Uses the Withdraw pair of timestamps, independent of the manual-order pair. A
                // manual order followed by a withdraw is therefore not blocked by the first click.
                NewWithdrawDateTime = DateTime.Now;
                TimeSpan mSpan = NewWithdrawDateTime.Subtract(OldWithdrawDateTime);
                if (mSpan.TotalSeconds <= 3)//连点
                {
                    AlphaTrade.MessageBox.Show("不可频繁操作,请3秒后操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    OldWithdrawDateTime = NewWithdrawDateTime;
                    #region 手工撤单
                    AlphaTrade.LogRegion.AddLog($"进行手工撤单...", HSLogLevel.Informational);
                    try
                    {
                        // Managers withdraw before the manual records are walked. Any exception
                        // from them or from the lookups below is logged and ends the command.
                        if (TradeManager != null)
                        {
                            foreach (var tradeManager in TradeManager)
                            {
                                tradeManager.ManualWithdraw();
                            }
                        }

                        // Only codes of rows with EnableTrade are eligible. ToDictionary throws
                        // ArgumentException if two enabled rows share a StockCode, and the catch
                        // then logs it without withdrawing any manual entrust.
                        Dictionary<string, ATTradeMonitorItem> dictionary = MonitorItems.Where(e => e.EnableTrade).ToDictionary(key => key.StockCode);
                         
                        // Walks a locked copy of ManualEntrustNos, because the withdraw manager
                        // can remove records through FinishedDeal while this loop runs.
                        foreach (var entrustNo in GetManualEntrustNosSnapshot())
                        {
                            if (dictionary.ContainsKey(entrustNo.Code))
                            {
                                SELLAFENContext.WithdrawManager.ManualWithdraw(entrustNo);
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        AlphaTrade.LogRegion.AddLog($"手工撤单失败： " + er.Message.ToString(), HSLogLevel.Error);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Same shape as OnWithdraw with its own timestamp pair: managers replenish first, then
        /// each tracked manual entrust of an enabled row is sent for replenishment.
        /// </summary>
        protected virtual void OnReplenish()
        {
            if (Utility.IsTradeTime() != true)
            {
                AlphaTrade.MessageBox.Show("非交易时间不可操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                NewReplenishDateTime = DateTime.Now;
                TimeSpan mSpan = NewReplenishDateTime.Subtract(OldReplenishDateTime);
                if (mSpan.TotalSeconds <= 3)//连点
                {
                    AlphaTrade.MessageBox.Show("不可频繁操作,请3秒后操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    OldReplenishDateTime = NewReplenishDateTime;
                    #region 手工补单
                    AlphaTrade.LogRegion.AddLog($"进行手工补单...", HSLogLevel.Informational);
                    try
                    {
                        if (TradeManager != null)
                        {
                            foreach (var tradeManager in TradeManager)
                            {
                                tradeManager.ManualReplenish();
                            }
                        }

                        Dictionary<string, ATTradeMonitorItem> dictionary = MonitorItems.Where(e => e.EnableTrade).ToDictionary(key => key.StockCode);
                        // Works on a copy for the same reason as OnWithdraw: FinishedDeal may
                        // remove records concurrently.
                        foreach (var entrustNo in GetManualEntrustNosSnapshot())
                        {
                            // ModelID is stamped on every tracked record before the code filter
                            // decides whether to request a replenish, so records of disabled rows
                            // are stamped too.
                            entrustNo.ModelID = TriggerInfoType.SOURCE_PORTFOLIOMODULE.ToString();
                            if (dictionary.ContainsKey(entrustNo.Code))
                            {
                                SELLAFEN.DataCenter.SELLAFENContext.WithdrawManager.ManualRedeem(entrustNo);
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        AlphaTrade.LogRegion.AddLog($"手工补单失败： " + er.Message.ToString(), HSLogLevel.Error);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Withdraw-and-replenish in one step. It has its own timestamp pair and the same order as
        /// the other two commands: managers first, then manual records of enabled rows.
        /// </summary>
        protected virtual void OnWithdrawReplenish()
        {
            if (Utility.IsTradeTime() != true)
            {
                AlphaTrade.MessageBox.Show("非交易时间不可操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                NewWithdrawReplenishDateTime = DateTime.Now;
                TimeSpan mSpan = NewWithdrawReplenishDateTime.Subtract(OldWithdrawReplenishDateTime);
                if (mSpan.TotalSeconds <= 3)//连点
                {
                    AlphaTrade.MessageBox.Show("不可频繁操作,请3秒后操作", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    OldWithdrawReplenishDateTime = NewWithdrawReplenishDateTime;
                    #region 撤补
                    AlphaTrade.LogRegion.AddLog($"进行撤补单...", HSLogLevel.Informational);
                    try
                    {
                        // Each manager withdraws and replenishes its own entrusts before the
                        // manual records are handled.
                        if (TradeManager != null)
                        {
                            foreach (var tradeManager in TradeManager)
                            {
                                tradeManager.ManualWithdrawAndReplenish();
                            }
                        }

                        Dictionary<string, ATTradeMonitorItem> dictionary = MonitorItems.Where(e => e.EnableTrade).ToDictionary(key => key.StockCode);

                        // Only records whose code maps to an enabled row are sent to the withdraw
                        // manager; the rest stay tracked unchanged.
                        foreach (var entrustNo in GetManualEntrustNosSnapshot())
                        {
                            if (dictionary.ContainsKey(entrustNo.Code))
                            {
                                SELLAFEN.DataCenter.SELLAFENContext.WithdrawManager.ManualWithdrawRedeem(entrustNo);
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        AlphaTrade.LogRegion.AddLog($"撤补单失败： " + er.Message.ToString(), HSLogLevel.Error);
                    }
                    #endregion
                }
            }
        }
        #region 2019-10-29清空信息（手工下单的时候会用）
        /// <summary>
        /// Zeroes the tables of all three sides, resets progress and hedging data, asks for
        /// recalculation and forgets every cached request and response.
        /// </summary>
        protected virtual void OnClear()
        {
            // Clears the buying, selling and both transfer tables in that order through
            // EmptyTable.
            ClearOtherOpertor();
            ParentMonitor.Progress = 0;
            // Each hedging data object is rebuilt from its current instance. SetHedgingData is
            // then called once for each of the three statuses.
            ParentMonitor.HedgingMonitorItem.SellData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.SellData);
            ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
            ParentMonitor.SellingMonitor.IsNeedCalculate = true;
            ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
            ParentMonitor.HedgingMonitorItem.BuyData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.BuyData);
            ParentMonitor.HedgingMonitorItem.TransferData = new ATHegdingData(ParentMonitor.HedgingMonitorItem.TransferData);

            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Buying);

            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Selling);

            ParentMonitor.HedgingMonitorItem.SetHedgingData(ATPortfolioTradeStatus.Transferring);

            // Emptying Entrusts means the next response for an earlier entrust is treated as new
            // by UpdateTradeAmount. Its whole traded amount is then added to the row again.
            UnHandledRequests.Clear();//清除没有的响应报文
            Entrusts.Clear(); //清除已经有的响应报文
        }
        #endregion

        #region 2019-9-30手工撤单
        /// <summary>
        /// 手工撤单
        /// </summary>
        protected virtual void ManualWithdraw()
        {
            // With no managers the method returns here, so tracked manual entrusts are left
            // untouched in that case.
            if (TradeManager == null) return;

            foreach (var tradeManager in TradeManager)
            {
                tradeManager.OnCancel();
            }

            // Managers cancel first. Then every tracked manual entrust is withdrawn regardless of
            // whether its row is enabled, unlike OnWithdraw.
            if (ManualEntrustNos == null) return;

            // The copy lets FinishedDeal remove finished records while withdrawals are being
            // issued.
            foreach (var item in GetManualEntrustNosSnapshot())
            {
                SELLAFEN.DataCenter.SELLAFENContext.WithdrawManager.ManualWithdraw(item);
            }
        }

        /// <summary>
        /// Base returns true; subclasses may override it.
        /// </summary>
        protected virtual bool IsWithDrawOver()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// CheckAll调用监控
        /// </summary>
        protected virtual void OnCheckAll()
        {
            // Rows that are suspended, non-tradeable or PreTabulation are skipped and keep their
            // EnableTrade value. Of the rest, names containing "ST" are disabled and all others
            // are enabled and set to Pending.
            foreach (var item in MonitorItems)
            {
                if (item.StockStatus == StockStatus.Suspend || item.StockStatus == StockStatus.NonTradeability || item.StockStatus == StockStatus.PreTabulation)
                {
                    continue;
                }

                // IndexOf(string) is culture-sensitive and case-sensitive, so "ST" anywhere in the
                // name matches but "st" does not.
                var index = item.StockName.IndexOf("ST");
                if (index > -1)
                {
                    item.EnableTrade = false;
                }
                else
                {
                    item.EnableTrade = true;
                    item.StockTradeStatus = TransferStockStatus.Pending;
                } 
            }

            // Counts are recomputed from the rows. IsChecked = true at the end is absorbed by the
            // setter's equality guard when the setter itself called this method.
            TradingCount =  MonitorItems.Count(m => m.EnableTrade);
            UnTradeCount = MonitorItems.Count(m => !m.EnableTrade);
            IsChecked = true;
        }

        /// <summary>
        /// 解除CheckAll监控调用
        /// </summary>
        protected virtual void OnUncheckAll()
        {
            // Unlike OnCheckAll, every row is disabled and set to NoTrade whatever its stock
            // status.
            foreach (var item in MonitorItems)
            {
                item.EnableTrade = false;
                item.StockTradeStatus = TransferStockStatus.NoTrade;
            }
            TradingCount = MonitorItems.Count(m => m.EnableTrade);
            UnTradeCount = MonitorItems.Count(m => !m.EnableTrade);
            IsChecked = false;
        }
        /// <summary>
        /// 更新状态
        /// </summary>
        public virtual void OnUpdateStatus()
        {
            // Recounts enabled and disabled rows and pushes Running or Stopped to each row's
            // algorithm monitor. The header checkbox then becomes false, true or indeterminate.
            TradingCount = 0;
            UnTradeCount = 0;
            foreach (var item in MonitorItems)
            {
                try
                {
                    // The count is incremented before TradeMonitor is touched. A row without a
                    // monitor throws inside the try, and the empty catch leaves it counted.
                    if (item.EnableTrade == false)
                    {
                        UnTradeCount += 1;
                        item.StockTradeStatus = TransferStockStatus.NoTrade;
                        // Disabled rows are shown as NoTrade and their algorithm monitor is
                        // stopped; enabled rows are set Running below.
                        item.TradeMonitor.TradeStatus = AlgoTradeStatus.Stopped;
                    }
                    else
                    {
                        TradingCount += 1;
                        item.TradeMonitor.TradeStatus = AlgoTradeStatus.Running;
                    }
                }
                catch
                {
                }
            }
            // Assigning IsChecked runs its setter. A change to true calls OnCheckAll and a change
            // to false calls OnUncheckAll, which rewrite EnableTrade on the rows. Example: 3
            // enabled and 0 disabled rows give true; 0 enabled give false; 2 and 1 give null.
            if (TradingCount == 0)
            {
                IsChecked = false;
            }
            else if (UnTradeCount == 0)
            {
                IsChecked = true;
            }
            else
            {
                IsChecked = null;
            }
        }



        /// <summary>
        /// 打开标的个体参数设置
        /// </summary>
        /// <param name="item"></param>
        protected virtual void OnOpenDetailSetting(ATTradeMonitorItem item)
        {


            // Reloads Portfolio by parent id. First throws when the portfolio list has no match. A
            // row without a matching detail opens no dialog.
            Portfolio = AlphaTrade.PortfolioManager.Portfolios.First(p => p.Id == ParentMonitor.Id);
            // A detail matches only on both StockCode and MarketCode.
            var detail = Portfolio.Details.FirstOrDefault(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode);

            if (detail != null)
            {
                AlphaTrade container = (AlphaTrade) base.Container;
                // The dialog edits clones, either of the detail's own settings when it already has
                // modified parameters or of the portfolio-wide ones otherwise. Cancelling leaves
                // the originals unchanged.
                var detailPara = new ATPortfolioDetailExecutionSetting()
                {
                    StockCode = detail.StockCode,
                    MarketCode = detail.MarketCode,
                    TriggerSetting =
                        (ATPortfolioTriggerSetting)
                        (!detail.IsModifyParam
                            ? Portfolio.TriggerSetting.Clone()
                            : detail.TriggerSetting.Clone()), //直接用来返回修改结果,如果有更改
                    PriceSetting =
                        (ATPortfolioPriceSetting)
                        (!detail.IsModifyParam ? Portfolio.PriceSetting.Clone() : detail.PriceSetting.Clone()),
                    AmountSetting = (ATPortfolioAmountSetting)((!detail.IsModifyParam ? Portfolio.AmountSetting.Clone() : detail.AmountSetting.Clone())),
                    AlgorithmSetting = (ATPortfolioAlgorithmSetting)(!detail.IsModifyParam ? Portfolio.AlgorithmSetting.Clone() : detail.AlgorithmSetting.Clone()),
                    OtherSetting = (ATPortfolioOtherSetting)(!detail.IsModifyParam ? Portfolio.OtherSetting.Clone() : detail.OtherSetting.Clone()),
                    IsModifyParam = detail.IsModifyParam,
                };
                detailPara.SetContainer(container);
                dynamic dic = new System.Dynamic.ExpandoObject();
                dic.ResizeMode = ResizeMode.NoResize;//显示方式 
                dic.WindowStartupLocation = WindowStartupLocation.CenterScreen;//显示位置
                dic.Title = "标的个体参数设置";//显示标头
                var dialog = WindowHelper.ShowDialog(container.WindowType, detailPara, SELLAFEN.AlphaTrade.Themes.AlphaTradeThemeKeys.ATPortfolioDetailExecutionSettingTemplateKey, dic, container.Owner);

                // On OK the edited settings become the detail's own, and the detail is flagged as
                // modified so later InitParams runs use them instead of the portfolio's.
                if (dialog == true)
                {
                    //控制TradeManager需要重新初始化
                    detail.TriggerSetting = detailPara.TriggerSetting;
                    detail.PriceSetting = detailPara.PriceSetting;
                    detail.AmountSetting = detailPara.AmountSetting;
                    detail.AlgorithmSetting = detailPara.AlgorithmSetting;
                    detail.OtherSetting = detailPara.OtherSetting;
                    detail.IsModifyParam = true;
                    detailPara.IsModifyParam = true;

                    // IsSetChanged tells InitParams, on the IsStart branch, to push the new
                    // settings into a running manager or split the row into its own manager.
                    item.IsSetChanged = true;
                }
                // These assignments run only when the dialog was confirmed.
                if (dialog != true) return;
                item.TriggerSetting = detailPara.TriggerSetting;
                item.PriceSetting = detailPara.PriceSetting;
                item.AmountSetting = detailPara.AmountSetting;
                item.AlgorithmSetting = detailPara.AlgorithmSetting;
                item.OtherSetting = detailPara.OtherSetting;
                // ParentMonitor.Settings keeps one display entry per stock and market. An existing
                // entry is overwritten; otherwise a new one is added.
                var para = ParentMonitor.Settings.Where(p => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode).FirstOrDefault();

                #region 为了显示的最后状态
                if (para != null)
                {
                    ReplaceSet(para, detailPara);
                    para.IsModifyParam = detailPara.IsModifyParam;
                }
                else
                {
                    // A fresh entry carries only code, market, the five settings and the modified
                    // flag.
                    var paraSet = new ATPortfolioDetailExecutionSetting();
                    paraSet.StockCode = detailPara.StockCode; 
                    paraSet.MarketCode = detailPara.MarketCode;
                    ReplaceSet(paraSet, detailPara);
                    paraSet.IsModifyParam = detailPara.IsModifyParam;
                    ParentMonitor.Settings.Add(paraSet);
                }

                #endregion 为了显示的最后状态
            }
        }   //编辑子标按键

        /// <summary>
        /// Assigns the five setting properties of the second argument onto the first, leaving code,
        /// market and IsModifyParam to the caller.
        /// </summary>
        private void ReplaceSet(ATPortfolioDetailExecutionSetting old, ATPortfolioDetailExecutionSetting atPortfolioDetailExecutionSetting)
        {
            old.TriggerSetting = atPortfolioDetailExecutionSetting.TriggerSetting;
            old.PriceSetting = atPortfolioDetailExecutionSetting.PriceSetting;
            old.AmountSetting = atPortfolioDetailExecutionSetting.AmountSetting;
            old.AlgorithmSetting = atPortfolioDetailExecutionSetting.AlgorithmSetting;
            old.OtherSetting = atPortfolioDetailExecutionSetting.OtherSetting;
        }

        #region 交易明细
        /// <summary>
        /// 创建报撤单对象,跟踪交易时,需要做判断处理
        /// </summary>
        /// <param name="request"></param>
        /// <param name="reponse"></param>
        /// <param name="needAuotWithdraw">false没有撤单,直接扣除滞留</param>
        /// <param name="isAuto"></param>
        /// <param name="withdrawTime"></param>
        public virtual void CreateWithdarwInfo(StockEntrustRequest request, StockEntrustResponse reponse,bool needAuotWithdraw, bool isAuto, int withdrawTime=5000000)
        {
            #region 1.0.2.3修改
            // Finds the row by StockCode only. FirstOrDefault returns null when no row has that
            // code, and the next line then throws NullReferenceException.
            var item = MonitorItems.FirstOrDefault(e => e.StockCode == request.StockCode); 
            var priceSet = item.EntrustBS == EntrustBS.Batbuy
                ? item.PriceSetting.BuyPriceSet
                : item.PriceSetting.SellPriceSet;
            // The tracking record starts with EndTime = DateTime.MaxValue and at most 2 withdraw
            // attempts. Its withdraw interval comes from withdrawTime in milliseconds: the default
            // 5000000 ms equals 5000 s, and Order passes no value.
            WithdrawInfo info = new WithdrawInfo(request.EntrustAmount)
            {
                AutoWithdraw = isAuto,
                Code = request.StockCode,
                EndTime = DateTime.MaxValue,
                EntrustBS = request.EntrustBS,
                Handicap = ArbitrageHelper.GetHandicpByEntrustBs(priceSet.Handicap, request.EntrustBS),
                Offset = priceSet.PriceOffset,
                WithdrawTimespan = new TimeSpan(0,0,0,0,withdrawTime),
                MaxWithDrawTimes=2,
                Key = request.BatchNo.ToString(),
                LastResponse = ArbitrageHelper.ConvertStockResponse(reponse),
                Market = request.ExchangeType,
                NeedWithdraw = needAuotWithdraw,
                OffsetType=OffsetType.Point,
                UnderlyingType = UnderlyingTypeEnum.Spot
            };
            #endregion

            var newRepsone = ArbitrageHelper.ConvertStockResponse(reponse);
            // The entrust key of this response is registered as not yet finished, so the withdraw
            // manager can track this entrust within the record.
            info.EntrustNos.TryAdd(newRepsone.GetEntrustKey(), false);

            // FinishedDeal removes the record from ManualEntrustNos when the withdraw manager
            // reports completion. UpdateObject points back at this monitor.
            info.FinishEvent = FinishedDeal;
            info.ErrorAction = Errordeal;
            info.Response.AddEntrsut(request.EntrustAmount);
            info.Acount = new TriggerInfos(AlphaTrade.GetAccount(OptionGroupAccountType.Hedging));
            info.UpdateObject = this;
            
            // Added under the lock before the withdraw manager can see the record, so a quick
            // FinishedDeal callback always finds it to remove.
            lock (_entrustNosLock) ManualEntrustNos.Add(info);
           // Once registered, the withdraw manager can withdraw, replenish or finish this record.
           SELLAFENContext.WithdrawManager.AddWithdraw(info);
          // Updates for StockCode plus EntrustNo go both to this monitor, through UpdateResponse,
          // and to the withdraw manager.
          SELLAFENContext.EntrustData.AddSubscriber(reponse.StockCode+reponse.EntrustNo, new List<IUpdateResponse> { this,SELLAFENContext.WithdrawManager });
        }

        /// <summary>
        /// 手工撤单扤滞完成处理
        /// </summary>
        /// <param name="info"></param>
        public void FinishedDeal(SELLAFEN.DataCenter.WithdrawInfo info)
        {
                // Callers iterate snapshots, so removing here while they loop does not break their
                // enumeration.
                lock (_entrustNosLock) ManualEntrustNos.Remove(info);
        }

        private List<WithdrawInfo> GetManualEntrustNosSnapshot()
        {
            // ToList copies under the lock, so callers can iterate without holding it and without
            // a "collection was modified" exception from a concurrent add or remove.
            lock (_entrustNosLock)
            {
                return ManualEntrustNos.ToList();
            }
        }


        /// <summary>
        /// 手工撤单扤滞异常处理
        /// </summary>
        /// <param name="info"></param>
        /// <param name="response"></param>
        public void Errordeal(WithdrawInfo info, QueryResponse response)
        {

        }


        #region 清空计算数据

        /// <summary>
        /// 清除交易记录
        /// </summary>
        protected virtual void ClearOtherOpertor()
        {

            // Clears the buying, selling and transfer tables of the parent, not only this side.
            ClearBuyMonitor();

            ClearSellMonitor();

            ClearTransferMonitor();

        }


         /// <summary>
         /// Zeroes the computed figures of each row in the buying monitor; the rows themselves
         /// stay.
         /// </summary>
         public void ClearBuyMonitor()
        {
            foreach (var item in ParentMonitor.BuyingMonitor.MonitorItems)
            {
                EmptyTable(item);
            }
        }

        public void ClearSellMonitor()
        {
            foreach (var item in ParentMonitor.SellingMonitor.MonitorItems)
            {
                EmptyTable(item);
            }
        }

        /// <summary>
        /// SellMonitorItems is assumed non-null; TargetMonitorItems is checked first.
        /// </summary>
        public void ClearTransferMonitor()
        {
            foreach (var item in ParentMonitor.TransferringMonitor.SellMonitorItems)
            {
                EmptyTable(item);
            }
            if (ParentMonitor.TransferringMonitor.TargetMonitorItems != null)
            {
                foreach (var item in ParentMonitor.TransferringMonitor.TargetMonitorItems)
                {
                    EmptyTable(item);
                }
            }
        }

        /// <summary>
        /// Zeroes plan, remaining, replenish, traded quantity, balance, average price, overlap and
        /// progress. HoldAmount and OrderAmount are left as they are.
        /// </summary>
        private void EmptyTable(ATTradeMonitorItem item)
        {
            item.PlanAmount = 0;
            item.RemainAmount = 0;
            item.ReplenishAmount = 0;
            item.BusinessAmount = 0;
            item.BusinessBalance = 0;
            item.BusinessPrice = 0;
            item.OverlapAmount = 0;
            item.Progress = 0;
        }

        #endregion 清空计算数据

        /// <summary>
        /// 交易重启之后更新交易数据
        /// </summary>
        public virtual void ReLoad()
        {
            // Reattaches only TWAP and PoV managers to this monitor before they re-handle their
            // withdraw records. Managers of any other type are skipped entirely.
            if (TradeManager != null)
            {
                foreach (var tradeManager in TradeManager)
                {
                    if (tradeManager is ATTwapTrade)
                    {
                        ((ATTwapTrade)tradeManager).TradeMonitor = this;
                    }
                    else if (tradeManager is ATPOVTrade)
                    {
                        ((ATPOVTrade)tradeManager).TradeMonitor = this;
                    }
                    else
                    {
                        continue;
                    }
                    // Runs only after the manager's TradeMonitor points at this instance.
                    tradeManager.ReDealWithdrawInfo();
                }
            }


            // Each tracked manual record gets this instance's callbacks and update target again,
            // is resubscribed for updates under its last response's entrust key, and is registered
            // with the withdraw manager again.
            foreach (WithdrawInfo entrustNo in GetManualEntrustNosSnapshot())
            {
                entrustNo.UpdateObject = this;
                entrustNo.FinishEvent = FinishedDeal;
                entrustNo.ErrorAction = Errordeal;
                SELLAFENContext.EntrustData.AddSubscriber(entrustNo.LastResponse.GetEntrustKey(), this);
                SELLAFEN.DataCenter.SELLAFENContext.WithdrawManager.AddWithdraw(entrustNo);
            }
        }

        /// <summary>
        /// 实际扤滞检查
        /// </summary>
        /// <returns></returns>
        public void ActualTotalWithdraw()
        {
            // First pass: collects entrusts still live and subscribes this monitor to each one's
            // updates so their final state arrives during the wait.
            List<StockEntrustQueryResponse> tempResponses = new List<StockEntrustQueryResponse>();
            foreach (KeyValuePair<string, StockEntrustQueryResponse> root in this.Entrusts)
            {
                if (ArbitrageHelper.IsStockOnTrading(root.Value))
                {
                    tempResponses.Add(root.Value);
                    SELLAFENContext.EntrustData.AddSubscriber(root.Value.GetEntrustKey(), this);
                }
            }
            // Nothing live means nothing to wait for. Every manager is disposed and unsubscribed,
            // and TradeManager is emptied, so InitParams will build new managers next time.
            if (tempResponses.Count == 0)
            {
                if (TradeManager != null)
                {
                    foreach (var tradeManager in TradeManager)
                    {
                        tradeManager.Disposed();
                        // Detaching the handler stops a disposed manager's error event from
                        // stopping managers later.
                        tradeManager.RuningException -= TradeManager_RuningException;
                    }
                    TradeManager.Clear();
                }
                return;
            }


            //没有扤滞成功的单子
            DateTime TempDateTiem = DateTime.Now;


            // Blocks the calling thread, sleeping about 1 ms per pass, until Entrusts shows no
            // live entrust or 6 s have passed. Only the no-live-entrust exit at the first pass
            // disposes the managers.
            while (true)
            {
                Thread.Sleep(1);
                // After 6 s the broker's entrust list for the hedging account is queried once.
                // Entrusts that are no longer live are applied through DataApi_SecuEntrustReturn,
                // and any still live are only logged.
                if (DateTime.Now > TempDateTiem.AddSeconds(6))//6秒之后还没有全部返回则强制结束下单等待
                {
                    AlphaTrade.LogRegion.AddLog($"扤滞超时,正在执行二次查询", HSLogLevel.Warning);
                    try
                    {
                        List<StockEntrustQueryResponse> temp = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.GetStockEntrustInfos(AlphaTrade.GetAccount(OptionGroupAccountType.Hedging));
                        var isToEnd = false;
                        foreach (var item in tempResponses)
                        {
                            // Matches on EntrustNo only, against the query result for the hedging
                            // account.
                            var queryResponse = temp.FirstOrDefault(e => e.EntrustNo == item.EntrustNo);
                            if (ArbitrageHelper.IsStockOnTrading(queryResponse))//还在挂中
                            {
                                isToEnd = true;
                            }
                            else
                            {
                                // Applies the final state of an entrust whose completion never
                                // arrived as an update, so the row's amounts still include its
                                // fills and cancels.
                                DataApi_SecuEntrustReturn(queryResponse);
                            }
                        }
                        if (isToEnd)//还有没有扤滞成功的
                        {
                            AlphaTrade.LogRegion.AddLog($"强行扤滞失败,有未能扤滞的单", HSLogLevel.Warning);
                        }

                    }
                    catch
                    {
                        AlphaTrade.LogRegion.AddLog($"未能返回的单扤滞失败!", HSLogLevel.Error);
                    }

                    return;
                }
                // The pending list is rebuilt on every pass from Entrusts as responses arrive. The
                // loop returns as soon as this list becomes empty, or when the 6-second branch
                // runs.
                tempResponses = new List<StockEntrustQueryResponse>();
                foreach (var root in this.Entrusts)
                {
                    if (ArbitrageHelper.IsStockOnTrading(root.Value))
                    {
                        tempResponses.Add(root.Value);
                    }
                }
                if (tempResponses.Count == 0)
                {
                    return;
                }
            }
        }


        public void TotoalWithdraw()
        {
            // The three sides wait one after another, each up to about 6 s, so the whole call can
            // block for around 18 s.
            ParentMonitor.BuyingMonitor.ActualTotalWithdraw();
            ParentMonitor.SellingMonitor.ActualTotalWithdraw();
            ParentMonitor.TransferringMonitor.ActualTotalWithdraw();
            // Re-enables switching and recalculation once every side has finished waiting.
            OnShowStatus(false);
        }

        /// <summary>
        /// 撤单完成之后处理td
        /// </summary>
        protected virtual void TaskAfterWithDrawEntrustEnd()
        {
            // Base behaviour waits on all three sides; subclasses may override it.
            TotoalWithdraw();
        }


        #endregion 2019-9-30手工撤单

        #region 手工下单初始参数

        public virtual void ManualOrder()
        {
            // Builds or updates TradeManager and refreshes every row's settings, because the order
            // quantities, rounding and prices below read them.
            InitParams();
            #region 手工下单设置上次交易状态
            // Recording the tab as the last status makes the next manual order on this tab skip
            // the withdraw-all step in NeedTotalWithdraw.
            ParentMonitor.LastTradeStatus = ParentMonitor.TabItemStatus;
            // The ordering side stops recalculating. The other side and transfer get target -1 and
            // recalculate, so their tables no longer show their previous targets.
            if (this is ATBuyingMonitor)
            {
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + "开始手工买入交易", HSLogLevel.Informational);
                ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Buying;
                ParentMonitor.BuyingMonitor.IsNeedCalculate = false;
                ParentMonitor.SellingMonitor.TargetValue = -1;
                ParentMonitor.SellingMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.TargetValue = -1;
            }
            else if (this is ATSellingMonitor)
            {
                AlphaTrade.LogRegion.AddLog(ParentMonitor.Name + "开始手工卖出交易", HSLogLevel.Informational);
                ParentMonitor.HedgingMonitorItem.tradeStatus = ATPortfolioTradeStatus.Selling;
                ParentMonitor.SellingMonitor.IsNeedCalculate = false;
                ParentMonitor.BuyingMonitor.TargetValue = -1;
                ParentMonitor.BuyingMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.IsNeedCalculate = true;
                ParentMonitor.TransferringMonitor.TargetValue = -1;
            }
            #endregion
            // Only enabled rows are ordered, and each is switched to Manual mode first. InitStatus
            // switches rows back to Auto on the next automatic start.
            var tobeOrderedItems = new List<ATTradeMonitorItem>();
            foreach (var item in MonitorItems)
            {
                if (item.EnableTrade)
                {
                    item.TradeMode = ATPortfolioTradeMode.Manual;
                    tobeOrderedItems.Add(item);
                }
            }
            // An empty list skips the overload; Order also returns without sending when nothing is
            // left to send.
            if (tobeOrderedItems.Count > 0)
            {
                ManualOrder(tobeOrderedItems);
            }
        }

        #endregion

        #region 更新状态功能
        /// <summary>
        /// Start is available only with a parent that is not trading.
        /// </summary>
        protected virtual bool CanTrade()
        {
            return this.ParentMonitor != null && ParentMonitor.IsTrading == false;
        }

        /// <summary>
        /// Stop is available only with a parent that is trading.
        /// </summary>
        protected virtual bool CanStop()
        {
            return this.ParentMonitor != null && ParentMonitor.IsTrading == true;
        }

        /// <summary>
        /// Base returns true, so cancel is always enabled unless a subclass overrides it.
        /// </summary>
        protected virtual bool CanCancel()
        {
            return true;
        }

        protected virtual bool CanManual()
        {
            return true;
        }
        #endregion 更新状态功能

        #region 交易中功能操作
        /// <summary>
        /// Runs on the start task. It checks trade time, loaded contracts, rows and the
        /// CheckLostFocus hook in that order. The first failure shows a message and returns false,
        /// which leads OnStart to call OnShowStatus(false).
        /// </summary>
        private bool CanStartTrade()
        {
            // The time message goes through the parent's container, while the other checks use
            // AlphaTrade's message box.
            if (Utility.IsTradeTime() != true)
            {
                ((QCControl)ParentMonitor.Container).MessageBox.Show("非交易时间," + ParentMonitor.Name + "不可启动交易", MsgInfo.ErrorTitle, MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            if (AlphaTrade.ContractCodes == null || AlphaTrade.ContractCodes.Count == 0)
            {
                this.AlphaTrade.MessageBox.Show("策略中没有可交易的股票,请刷新合约!", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (MonitorItems.Count == 0)
            {
                AlphaTrade.MessageBox.Show("请先重新查询组合信息", MsgInfo.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Base CheckLostFocus returns true, so this check fails only when a subclass says so.
            if (!CheckLostFocus())
            {
                return false;
            }

            AlphaTrade.LogRegion.AddLog($"{ParentMonitor.Name}正在启动交易...", HSLogLevel.Informational);
            return true;
        }

        /// <param name="entrust"></param>
        protected void DataApi_SecuEntrustReturn(StockEntrustQueryResponse entrust)
        {
            // Serializes entrust updates per monitor instance. GetBatchNo and SaveOrderId lock the
            // same object.
            lock (this)
            {
                // A clone is stored so the cached previous state cannot change when the caller
                // reuses or mutates the object it passed in.
                var tempEntrust = entrust.Clone();
                // The previous entry is read before AddOrUpdate replaces it; UpdateTradeAmount
                // needs the old state to compute the change since the last update.
                var item = this.Entrusts.TryGetValue(tempEntrust.EntrustNo, out var existEntrust);
                Entrusts.AddOrUpdate(tempEntrust.EntrustNo, tempEntrust, (key, value) => tempEntrust);
                // Applies the change between the stored copy and this response to the row's
                // traded, ordered and remaining amounts.
                UpdateTradeAmount(tempEntrust, existEntrust);
            }
        }

        /// <param name="error"></param>
        protected void DataApi_SecuErrorResponse(StockErrorResponse error)
        {
            // Every error is logged with its text, request type and request id; only order errors
            // change state below.
            AlphaTrade.LogRegion.AddLog($"错误信息：{error.ErrorInfo}--类型：{error.RequestType}--ID:{error.RequestId}",
                   HSLogLevel.Error);
            if (error.RequestType == StockRequestType.Order)
            {
                // Removing the pending request both finds its order details and stops a later
                // error for the same id from adding the quantity back twice.
                var res = UnHandledRequests.TryRemove(error.RequestId, out var info); //收到错误信息移除下单信息
                if (res)
                {
                    AlphaTrade.LogRegion.AddLog($"错误信息{error.ErrorInfo}：扣除下单数量{info.Item.OrderAmount}",
                        HSLogLevel.Error);

                    // The failed quantity is returned to the row's remaining amount so it can be
                    // ordered again.
                    info.Item.RemainAmount += info.EntrustAmount; //将下该错单加回去


                    var temp = MonitorItems.FirstOrDefault(m => m.StockCode == info.Item.StockCode);
                    if (temp != null)
                    {
                        // Order and StockEntrust skip rows with IsContinueTrade false, so this
                        // stock gets no more orders until InitParams(item) sets it true again.
                        temp.IsContinueTrade = false;
                    }

                    // This one error text stops all stocks through AllStockNeedStop.
                    if (error.ErrorInfo.Contains("客户端暂时不可交易"))
                    {
                        AllStockNeedStop = true;
                    }
                }
            }
            else if (error.RequestType == StockRequestType.OrderWithDrawal)
            {
            }
        }


        /// <summary>
        /// Calls the base first, then keeps the container typed as AlphaTrade. A container of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            this.AlphaTrade = (AlphaTrade)container;
        }

        /// <summary>
        /// Counts only rows whose status is Suspend.
        /// </summary>
        protected virtual void UpdateSuspendedCount()
        {
            SuspendedCount = MonitorItems.Count(i => i.StockStatus == StockStatus.Suspend);
        }

        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="item"></param>
        /// <param name="snapshot"></param>
        protected virtual void UpdatePrice(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            // Rows whose snapshot status is stopped, suspended or ended, or any row during a
            // no-snapshot period, show the previous close as their last price.
            if (!(snapshot.TradeStatus != TradeStatus.Stop
                && snapshot.TradeStatus != TradeStatus.Suspend
                && snapshot.TradeStatus != TradeStatus.EndTrade)
                || Utility.NoSnapShotPeriod()) //如果停牌了不能取snapshot.LastPrice, 会变为0。
            {
                item.LastPrice = (double)snapshot.PreClose;
            }
            else
            {
                item.LastPrice = (double)snapshot.LastPrice;
            }

            // Turns the snapshot's percent into a fraction: a ChangePct of 2.5 becomes 0.025.
            item.PriceChangeRatio = (double)snapshot.ChangePct / 100;
            item.StockStatus = QuoteHelper.GetStockStatus(snapshot);
        }

        /// <summary>
        /// 计算报撤单中的成交数量
        /// </summary>
        protected virtual void UpdateTradeAmount(StockEntrustQueryResponse entrust,
            StockEntrustQueryResponse existEntrust, ATOrderInfo order = null)
        {
            // First throws InvalidOperationException when no row has the response's StockCode.
            var item = MonitorItems.First(i => i.StockCode == entrust.StockCode);
            // A time-out cancel sets AllStockNeedStop and returns the whole entrusted amount to
            // RemainAmount, without applying any fill delta.
            if (entrust.EntrustStatus == EntrustStatus.OuttimeCancel)
            {
                //超时的等单子扤滞之后处理
                //交易时间已结束，挂单将自行处理撤单
                AllStockNeedStop = true;
                item.RemainAmount += entrust.EntrustAmount;
                AlphaTrade.LogRegion.AddLog(
                    $"{entrust.CancelInfo}", HSLogLevel.Error);
            }
            else
            {
                // Deltas against the previous response. Example: 1000 entrusted, 300 traded
                // earlier and 500 now gives amount 200, so BusinessAmount grows by 200 and
                // RemainAmount falls by 200. With no previous response the whole 500 counts.
                var amount = entrust.BusinessAmount - (existEntrust?.BusinessAmount ?? 0);
                var balance = entrust.BusinessBalance - (existEntrust?.BusinessBalance ?? 0);
                item.BusinessAmount += amount;
                item.BusinessBalance += balance;
                // Open quantity now minus open quantity before. Example: (1000 - 500) - (1000 -
                // 300) = -200, so OrderAmount falls by 200. A first response with 1000 entrusted
                // and nothing traded adds 1000.
                var orderAmount = entrust.EntrustAmount - entrust.BusinessAmount - (existEntrust == null
                    ? 0
                    : existEntrust.EntrustAmount - existEntrust.BusinessAmount);
                item.OrderAmount = item.OrderAmount + orderAmount;
                    item.RemainAmount -= amount;
              
                //上次返回不是撤单,现在撤单才扣除
                if (entrust.EntrustStatus == EntrustStatus.AllCanceled|| entrust.EntrustStatus == EntrustStatus.PartialCanceled)
                { 
                    //扣除撤单数=实际剩余数-交易成功数
                    if (existEntrust == null || (existEntrust.EntrustStatus != EntrustStatus.AllCanceled&& existEntrust.EntrustStatus != EntrustStatus.PartialCanceled))
                    {
                        // Applied only the first time a cancelled status appears. Example:
                        // cancelled after 500 of 1000 traded removes 500 from OrderAmount and adds
                        // 500 back to RemainAmount; a repeated cancelled response changes nothing.
                        var cancelAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                        item.OrderAmount -= cancelAmount;
                        item.RemainAmount += cancelAmount; 
                    } 
                }
                // Average price, progress and parent position move only when this response adds
                // traded quantity.
                if (amount > 0)
                {
                    if (item.BusinessAmount > 0)
                    {
                        // Running average price. Example: 200 shares for a balance of 2000 gives
                        // 10.
                        item.BusinessPrice = item.BusinessBalance / item.BusinessAmount;
                    }

                    UpdateProgress(item);
                    this.ParentMonitor.UpdatePosition(item, amount, balance);
                }
            }
        }

        protected virtual void InitStatus()
        {
            ParentMonitor.IsTrading = true;
            // InitStatus runs after OnShowStatus(true) in OnStart, so switching is enabled again
            // once trading has been initialised.
            ParentMonitor.SellingMonitor.CanSwitch = true;
            ParentMonitor.BuyingMonitor.CanSwitch = true;
            ParentMonitor.TransferringMonitor.CanSwitch = true;
            AllStockNeedStop = false;

            // Each row returns to Auto mode with its stop flag cleared; ManualOrder is what sets
            // Manual.
            foreach (var item in MonitorItems)
            {
                item.StockNeedStop = false;
                item.TradeMode = ATPortfolioTradeMode.Auto;
            }
        }

        /// <summary>
        /// 初始化策略的参数，与DataGrid上的相绑定
        /// </summary>
        /// <summary>The price of a one-click order of the item when its spread is reached; none here.</summary>
        protected virtual double GetSpreadPrice(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            return 0;
        }

        protected virtual void InitParams()
        {
            // Without a portfolio list the method returns at once: TradeManager is left as it was
            // and no error handlers are attached.
            if (AlphaTrade.PortfolioManager.Portfolios == null)
                return;
            // First throws InvalidOperationException when no portfolio has the parent's Id.
            Portfolio = AlphaTrade.PortfolioManager.Portfolios.First(p => p.Id == ParentMonitor.Id);
            // Fresh build: each row takes clones of its detail's own settings if modified, else of
            // the portfolio's. Modified rows get their own manager; the rest share one manager,
            // placed first.
            if (!IsStart)
            {
                IsPortfolioChanged = false;
                // A new list replaces the old one without stopping or disposing the managers it
                // held.
                TradeManager = new List<AlgoTradeMonitor>();
                var item = new List<ATTradeMonitorItem>(); //不去参与专门单独交易的
                foreach (var monitorItem in MonitorItems)
                {
                    var detail = Portfolio.Details.First(d =>
                        d.StockCode == monitorItem.StockCode && d.MarketCode == monitorItem.MarketCode);

                    // Clones let a row's settings change without altering the portfolio or detail
                    // they came from.
                    monitorItem.TriggerSetting =
                        (ATPortfolioTriggerSetting)
                        (!detail.IsModifyParam
                            ? Portfolio.TriggerSetting.Clone()
                            : detail.TriggerSetting.Clone()); //直接用来返回修改结果
                    monitorItem.PriceSetting =
                        (ATPortfolioPriceSetting)
                        (!detail.IsModifyParam ? Portfolio.PriceSetting.Clone() : detail.PriceSetting.Clone());
                    monitorItem.AmountSetting =
                        ((ATPortfolioAmountSetting)((!detail.IsModifyParam ? Portfolio.AmountSetting.Clone() : detail.AmountSetting.Clone())));
                    monitorItem.AlgorithmSetting =
                        (ATPortfolioAlgorithmSetting)(!detail.IsModifyParam ? Portfolio.AlgorithmSetting.Clone() : detail.AlgorithmSetting.Clone());
                    monitorItem.OtherSetting =
                        (ATPortfolioOtherSetting)(!detail.IsModifyParam ? Portfolio.OtherSetting.Clone() : detail.OtherSetting.Clone());
                    // A row with its own parameters is traded by a separate single-stock manager
                    // named parent name plus stock code.
                    if (detail.IsModifyParam) //根据是否独立交易分离items
                    {
                        // InitTradeItem also links the row's TradeMonitor to the new manager's
                        // entry for that stock.
                        var manager = InitTradeItem(new List<ATTradeMonitorItem> { monitorItem }, ParentMonitor.Name + detail.StockCode);
                        TradeManager.Add(manager);
                    }
                    else
                    {
                        item.Add(monitorItem);
                    }
                    InitParams(monitorItem);
                    monitorItem.IsSetChanged = false;
                }

                // The shared manager is named after the parent alone and inserted at index 0,
                // ahead of the single-stock managers added in the loop.
                if (item.Count > 0)
                {
                    var manager = InitTradeItem(item, ParentMonitor.Name);
                    // The IsStart branch relies on this position when it treats TradeManager[0] as
                    // the manager that can be split.
                    TradeManager.Insert(0, manager);
                }
            }
            else
            {
                // Running update: managers after index 0 are taken as single-stock. Each gets the
                // changed settings of the row matching its first stock code, and the row's change
                // flag is cleared.
                if (TradeManager.Count > 1)
                {
                    for (int i = 1; i < TradeManager.Count; i++)
                    {
                        var tradeManager = TradeManager[i];
                        // The first key is the manager's stock code. A row must exist for it,
                        // because monitorItem is dereferenced without a null check.
                        var code = tradeManager.MonitorItems.Keys.FirstOrDefault();
                        var monitorItem = MonitorItems.FirstOrDefault(e => e.StockCode == code);
                        // GetAlgoSet builds the TWAP or PoV settings from the row's current
                        // settings for ModifyParam.
                        if (monitorItem.IsSetChanged)
                        {
                            tradeManager.ModifyParam(GetAlgoSet(monitorItem), code);
                        }
                        monitorItem.IsSetChanged = false;
                    }
                }

                // For each row still flagged, TradeManager[0] either gives the stock up to a new
                // single-stock manager or takes the new settings itself.
                foreach (var monitorItem in MonitorItems)
                {
                    if (monitorItem.IsSetChanged)
                    {
                        // The split happens only while TradeManager[0] holds more than one stock;
                        // a manager is never left with an empty stock list.
                        if (TradeManager[0].MonitorItems.Count > 1) //可以分开
                        {
                            var manager = InitTradeItem(new List<ATTradeMonitorItem> { monitorItem }, ParentMonitor.Name + monitorItem.StockCode);
                            // The split manager shares TradeManager[0]'s TradeSetings and is named
                            // "SingleTrade"; the stock is moved between the two managers'
                            // MonitorItems.
                            manager.TradeSetings = TradeManager[0].TradeSetings;
                            manager.ID = "SingleTrade";
                            TradeManager[0].MonitorItems.Remove(monitorItem.StockCode);
                            manager.MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
                            manager.MonitorItems.Add(monitorItem.StockCode, monitorItem.TradeMonitor);
                            // TradeManager[0] is passed along so the new manager can take over
                            // that stock's state from the shared one.
                            manager.ModifyParam(GetAlgoSet(monitorItem), monitorItem.StockCode, TradeManager[0]);
                            TradeManager.Add(manager);
                        }
                        else
                        {
                            // When manager 0 has a single stock it takes the settings itself, and
                            // the loop ends at the first flagged row, leaving any later flagged
                            // rows for the next run.
                            TradeManager[0].ModifyParam(GetAlgoSet(monitorItem), monitorItem.StockCode);
                            IsPortfolioChanged = false;
                            break;
                        }
                        monitorItem.IsSetChanged = false;
                    }
                }

                // Reapplies settings to the first stock of TradeManager[0] unless a split left
                // IsPortfolioChanged true.
                if (!IsPortfolioChanged)
                {
                    var code = TradeManager[0].MonitorItems.Keys.FirstOrDefault();
                    var monitorItem = MonitorItems.FirstOrDefault(e => e.StockCode == code);
                    TradeManager[0].ModifyParam(GetAlgoSet(monitorItem), monitorItem.StockCode);
                    IsPortfolioChanged = false;
                }
            }



            //订阅状态改变事件
            foreach (var tradeManager in TradeManager)
            {
                // Removing before adding keeps exactly one handler per manager however often
                // InitParams runs.
                tradeManager.RuningException -= TradeManager_RuningException;
                tradeManager.RuningException += TradeManager_RuningException;
            }
        }
        /// <summary>
        /// An error reported by any one manager stops every manager in TradeManager.
        /// </summary>
        private void TradeManager_RuningException(string obj, AlgoTradeMonitor monitor)
        {
            if(TradeManager!=null)
            {
                foreach (var manager in TradeManager)
                {
                    manager.OnStop();
                }
            }
        }

        /// <summary>
        /// Resets per-row trading state so a new run starts untriggered, with no step, replenish or
        /// next time, and with ordering and trading allowed again.
        /// </summary>
        protected virtual void InitParams(ATTradeMonitorItem item)
        {
            item.IsTriggered = false;
            item.StepAmount = 0;
            item.ReplenishAmount = 0;
            item.NextTradeTime = null;
            item.IsContinueTrade = true;
            item.StockNeedStop = false; //有些单子可能没有扤滞成功,需要初始化
        }

        /// <summary>
        /// 初始化算法交易监控器
        /// </summary>
        protected AlgoSettingBase GetAlgoSet(ATTradeMonitorItem item)
        {
            // Builds the algorithm settings for one row. The buy or sell variant of each setting
            // is chosen by EntrustBS, with Batbuy meaning buy. Any algorithm other than TWAP or
            // PoV throws.
            switch (item.AlgorithmSetting.AlgorithmType)
            {
                case AlgorithmType.Twap:
                    {
                        // These picks read the row's price, amount and trigger settings for its
                        // side; only the price set is used below.
                        var entrustSetting = item.EntrustBS == EntrustBS.Batbuy
                            ? item.PriceSetting.BuyPriceSet
                            : item.PriceSetting.SellPriceSet;
                        var amountSetting = item.EntrustBS == EntrustBS.Batbuy
                            ? item.AmountSetting.BuyAmountSet
                            : item.AmountSetting.SellAmountSet;
                        var triggerSetting = item.EntrustBS == EntrustBS.Batbuy
                            ? item.TriggerSetting.BuyTriggerSet
                            : item.TriggerSetting.SellTriggerSet;
                        // Comparison reference, random offsets and restart handling are fixed.
                        // IsToMarketCommission = true turns priced entrusts into market entrusts
                        // at the end time. Withdraw time and round type come from the TWAP
                        // settings of the row's side.
                        var twapSetting = new AlgoTwapSetting()
                        {
                            //委托价格偏移位置
                            CommissionTimeRandomOffset = RandomOffsetType.None,
                            CompRef = CompRefType.None, //参考委托价格，None=0,Opening = 1,Closing = 2
                            ContinuousCommissionTime = item.OtherSetting.EntrustInterval, //参考多久扤滞
                            //交易结束时间
                            EndTime = item.TriggerSetting.TriggerEndTime,
                            Handicap = entrustSetting.Handicap, //买卖盘口，对方，我方
                            //设置为True时，所有具有委托价格的委托在系统到达 “结束时间” 时将被转移为市价委托
                            IsToMarketCommission = true,
                            WithdrawalTime = item.EntrustBS == EntrustBS.Batbuy
                            ? item.AlgorithmSetting.TWAPSetting.BuyWithdrawTime.Value
                            : item.AlgorithmSetting.TWAPSetting.SellWithdrawTime.Value, //单笔委托超时时间
                            RoundingMethod = item.EntrustBS == EntrustBS.Batbuy? item.AlgorithmSetting.TWAPSetting.BuyRoundType: item.AlgorithmSetting.TWAPSetting.SellRoundType,//标的舍入方式Closing=1,Off=2
                            //委托价格的绝对偏移念
                            OffsetAmount = (int)(entrustSetting.PriceOffset),
                            ProcessAfterRestart =ProcessType.Cancel, //标的重启后的处理方式
                            RelativeLimitPrice = RelativeLimitPriceType.Best, //标的限定价格Closing = 1,Limt = 2 

                            StartTime = item.TriggerSetting.TriggerBeginTime, //交易开始时间
                            SubQuantityRandomOffset = SubQuantityRandomOffsetType.None,
                            //撤补单时间间隔
                            TimeStep =
                                item.EntrustBS == EntrustBS.Batbuy ? item.AlgorithmSetting.TWAPSetting.BuyStep : item.AlgorithmSetting.TWAPSetting.SellStep,
                            TransactionStatus = item.EntrustBS == EntrustBS.Batbuy, //设置本节点监控的买入还是卖出交易
                        };
                        return twapSetting;
                    }
                case AlgorithmType.PoV:
                    {
                        var entrustSetting = item.EntrustBS == EntrustBS.Batbuy ? item.PriceSetting.BuyPriceSet : item.PriceSetting.SellPriceSet;
                        var amountSetting = item.EntrustBS == EntrustBS.Batbuy ? item.AmountSetting.BuyAmountSet : item.AmountSetting.SellAmountSet;
                        var triggerSetting = item.EntrustBS == EntrustBS.Batbuy ? item.TriggerSetting.BuyTriggerSet : item.TriggerSetting.SellTriggerSet;
                        // Same fields as TWAP without the random offsets, plus the side's handicap
                        // ratio limit and participation rate. The .Value reads throw
                        // InvalidOperationException when the nullable setting is empty.
                        var povOperatorSetting = new AlgoPovSetting()
                        {
                            //委托价格偏移位置//None=0,Opening = 1,Closing = 2
                            CompRef = CompRefType.None, //参考委托价格
                            //每笔委托时间间隔(撤补单时间间隔)
                            ContinuousCommissionTime = item.OtherSetting.EntrustInterval,

                            //交易结束时间
                            EndTime = item.TriggerSetting.TriggerEndTime,
                            Handicap = entrustSetting.Handicap, //买卖盘口，对手价，盘口价

                            //单笔委托超时时间
                            WithdrawalTime = item.EntrustBS == EntrustBS.Batbuy
                            ? item.AlgorithmSetting.PoVSetting.BuyWithdrawTime.Value
                            : item.AlgorithmSetting.PoVSetting.SellWithdrawTime.Value, //单笔委托超时时间
                            RoundingMethod = item.EntrustBS == EntrustBS.Batbuy? item.AlgorithmSetting.PoVSetting.BuyRoundType: item.AlgorithmSetting.PoVSetting.SellRoundType,//标的舍入方式
                            //委托价格的绝对偏移量
                            OffsetAmount = (int)entrustSetting.PriceOffset,
                            ProcessAfterRestart = ProcessType.Cancel, //标的重启后的处理方式
                            //标的限定价格
                            RelativeLimitPrice = RelativeLimitPriceType.Best,
                            //交易开始时间
                            StartTime = item.TriggerSetting.TriggerBeginTime,
                            //撤补单时间间隔
                            TimeStep = item.EntrustBS == EntrustBS.Batbuy? item.AlgorithmSetting.TWAPSetting.BuyStep: item.AlgorithmSetting.TWAPSetting.SellStep,

                            TransactionStatus = item.EntrustBS == EntrustBS.Batbuy, // 交易状态时买还是卖
                            HandicapRatioLimit  = item.EntrustBS == EntrustBS.Batbuy? item.AlgorithmSetting.PoVSetting.BuyHandicapPercent.Value: item.AlgorithmSetting.PoVSetting.SellHandicapPercent.Value, //盘口比例
                            ParticipationRate   = item.EntrustBS == EntrustBS.Batbuy? item.AlgorithmSetting.PoVSetting.BuyParticipation.Value: item.AlgorithmSetting.PoVSetting.SellParticipation.Value,//参与比例
                        };
                        return povOperatorSetting;
                    }
                default:
                    // Unsupported algorithm types stop InitParams or InitTradeItem with this
                    // exception.
                    throw new Exception("暂不支持该交易算法!");
            }
        }

        /// <summary>
        /// Base returns false; subclasses may override it.
        /// </summary>
        protected virtual bool AllowWithdraw(ATTradeMonitorItem item)
        {
            return false;
        }

        /// <summary>
        /// Manual order price: taken from the current snapshot at the side's handicap with its
        /// offset and offset type, then corrected by QuoteHelper.CorrectPrice through the ref
        /// argument.
        /// </summary>
        protected virtual double GetManualEntrustPrice(ATTradeMonitorItem item)
        {
            var quote = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode);
            var itemPrice = item.EntrustBS == EntrustBS.Batbuy ? item.PriceSetting.BuyPriceSet : item.PriceSetting.SellPriceSet;

            var price = ArbitrageHelper.GetEntrustPrice(quote, item.EntrustBS, itemPrice.Handicap, itemPrice.PriceOffset, itemPrice.PriceOffsetType);
            QuoteHelper.CorrectPrice(quote, ref price);
            return price;
        }

        /// <summary>
        /// Base returns false; subclasses may override it.
        /// </summary>
        protected virtual bool IsOverSpread(ATTradeMonitorItem item, QuoteSnapshot snapshot)
        {
            return false;
        }

        /// <summary>
        /// 手工下单
        /// </summary>
        /// <param name="items"></param>
        protected virtual void ManualOrder(List<ATTradeMonitorItem> items)
        {
            // One entry per row that still has quantity left: quantity, price and its split
            // amounts. Nothing is sent when no row qualifies.
            var itemList = new List<AtOrderInfo>();
            foreach (var item in items)
            {
                // Rows with nothing left to trade are skipped.
                if (item.RemainAmount <= 0)
                {
                    continue;
                }

                double amount;
                // Uses the parent's ManualRatio, not this monitor's. Example: PlanAmount 10000
                // with ratio 0.25 gives 2500; a RemainAmount of 1800 caps it to 1800 before
                // rounding.
                amount = item.PlanAmount * ParentMonitor.ManualRatio;
              
                if (amount > item.RemainAmount)
                {
                    amount = item.RemainAmount;
                }

                int roundedAmount = 0;//整数化
                // Rounds with the round type of the row's algorithm and side, passing 100. Every
                // non-TWAP row uses the PoV settings.
                if (item.AlgorithmSetting.AlgorithmType == AlgorithmType.Twap)
                {
                    if (item.EntrustBS == EntrustBS.Batbuy)
                    {
                        roundedAmount = Utility.Round(amount, item.AlgorithmSetting.TWAPSetting.BuyRoundType,100);
                    }
                    else
                    {
                        roundedAmount = Utility.Round(amount, item.AlgorithmSetting.TWAPSetting.SellRoundType, 100);
                    }
                }
                else 
                {
                    if (item.EntrustBS == EntrustBS.Batbuy)
                    {
                        roundedAmount = Utility.Round(amount, item.AlgorithmSetting.PoVSetting.BuyRoundType, 100);
                    }
                    else
                    {
                        roundedAmount = Utility.Round(amount, item.AlgorithmSetting.PoVSetting.SellRoundType, 100);
                    }
                }
                // Prices once per row; every split amount of that row goes out at this price.
                var price = GetManualEntrustPrice(item);
                // The rounded quantity is split into several entrust amounts; each one becomes its
                // own request in Order.
                var amounts = Utility.SplitEntrustAmount(roundedAmount);

                var itemEnt = new AtOrderInfo { Price = price, Target = item, Amounts = amounts };
                itemList.Add(itemEnt);
            }

            if (itemList.Count > 0)
            {
                Order(itemList);
            }
        }

        /// <summary>
        /// 批量下单
        /// </summary>
        protected virtual void Order(List<AtOrderInfo> orderItems, bool isManual = true)
        {

            // Every request in one call shares a single batch number.
            var orderList = new List<StockEntrustRequest>();
            var batchNo = GetBatchNo();
            foreach (var o in orderItems)
            {
                var item = o.Target;
                foreach (var amount in o.Amounts)
                {
                    // A row that failed an earlier order (IsContinueTrade false) is skipped;
                    // StockEntrust repeats the same check and returns null in that case.
                    if (item.IsContinueTrade)
                    {
                        var t = StockEntrust(item, amount, o.Price, batchNo);
                        if (t != null)
                        {
                            orderList.Add(t);
                        }
                    }
                }
            }

            if (orderList.Count == 0)
                return;
            // Sends the whole batch on a task. Responses are matched to requests by position, so
            // the i-th response is taken to belong to orderList[i].
            Task.Factory.StartNew(() =>
            {
                var res = SELLAFENContext.EntrustData.ComStockEntrust(orderList, batchNo, new TriggerInfos(AlphaTrade.GetAccount(OptionGroupAccountType.Hedging))
                {
                    ModelId = TriggerInfoType.SOURCE_PORTFOLIOMODULE.ToString(),
                    StrategyID = ParentMonitor.Id.ToString(),
                    TriggerId = Guid.NewGuid().ToString(),
                    TriggerInfo = TriggerEnums.OrderBuy.ToString()
                }, true);
                // Counts every response, failed or not, to keep responses aligned with requests.
                int i = 0;
                if (!res.HasError)
                {
                    foreach (var t in res.stockEntrustResponses)
                    {
                        if (!t.HasError)
                        {
                            // Each successful entrust is tracked for withdraw and replenish.
                            // isManual is passed as both the auto-withdraw flag and the
                            // need-withdraw flag.
                            CreateWithdarwInfo(orderList[i], t, isManual,isManual);
                        }
                        else
                        {
                            AlphaTrade.LogRegion.AddLog(t.ErrorInfo, HSLogLevel.Error);
                        }
                        i++;
                    }
                }
                else
                {
                    // A batch-level error is only logged; no rows are updated.
                    AlphaTrade.LogRegion.AddLog(res.ErrorInfo, HSLogLevel.Error);
                }
            });

        }

        /// <summary>
        /// Common algorithm limits: the limit-handling mode, plus the side's maximum and minimum
        /// order amounts, defaulting to 1000000 and 100 when unset.
        /// </summary>
        protected AlgoOtherSetting GetAlgoComSet(ATTradeMonitorItem item, EntrustBS entrustBS)
        {
            var setting = new AlgoOtherSetting();
            setting.LimitHandleMode = item.OtherSetting.LimitHandleMode;
            setting.MaxOrderAmount = entrustBS == EntrustBS.Batbuy
                ? item.AmountSetting.BuyAmountSet.AmountMaximum ?? 1000000
                : item.AmountSetting.SellAmountSet.AmountMaximum ?? 1000000;
            setting.MinOrderAmount = entrustBS == EntrustBS.Batbuy
                ? item.AmountSetting.BuyAmountSet.AmountMinimum ?? 100
                : item.AmountSetting.SellAmountSet.AmountMinimum ?? 100;
            return setting;
        }

        /// <summary>
        /// 初始化算法交易
        /// </summary>
        public virtual AlgoTradeMonitor InitTradeItem(List<ATTradeMonitorItem> tradeItems, string ID)
        {
            // Each stock's aim is its PlanAmount and its current holding is HoldAmount.
            var component1 = new List<AlgoSecuritiesDetail>();
            foreach (var item in tradeItems)
            {
                AlgoSecuritiesDetail securitie = new AlgoSecuritiesDetail();
                securitie.AimAmount = item.PlanAmount;
                securitie.HoldAmount = item.HoldAmount;
                securitie.MarketCode = item.MarketCode;
                securitie.StockCode = item.StockCode;
                component1.Add(securitie);
            }

            // The first row decides the algorithm, side and settings for the whole group. An empty
            // list throws ArgumentOutOfRangeException here.
            var tradeItem = tradeItems[0];
            switch (tradeItem.AlgorithmSetting.AlgorithmType) //交易方式
            {
                case AlgorithmType.Twap:
                    {
                        var tradeMonitor = new ATTwapTrade();
                        // The manager is linked to this monitor before SetPara and Init.
                        tradeMonitor.TradeMonitor = this;
                        //1.创建交易算法并设置公共部分
                        tradeMonitor.SetPara(AlphaTrade.GetAccount(OptionGroupAccountType.Hedging),GetAlgoComSet(tradeItem, tradeItem.EntrustBS), AlphaTrade.LogRegion);
                        var twapSetting = GetAlgoSet(tradeItem);
                        tradeMonitor.Key = ID;
                        tradeMonitor.ID = ID;
                        // Init must run before the lookups below, since they read the per-stock
                        // monitors it creates.
                        tradeMonitor.Init(twapSetting, component1);
                        foreach (ATTradeMonitorItem item in tradeItems)
                        {
                            // Each row keeps the manager's per-stock monitor. The indexer throws
                            // KeyNotFoundException when Init created no entry for that code.
                            item.TradeMonitor = tradeMonitor.MonitorItems[item.StockCode];
                        }
                        return tradeMonitor;
                    }
                case AlgorithmType.PoV:
                    {
                        var tradeMonitor = new ATPOVTrade();
                        tradeMonitor.TradeMonitor = this;
                        //1.创建交易算法并设置公共部分
                        tradeMonitor.SetPara(AlphaTrade.GetAccount(OptionGroupAccountType.Hedging), GetAlgoComSet(tradeItem, tradeItem.EntrustBS), AlphaTrade.LogRegion);
                        var povSetting = GetAlgoSet(tradeItem);
                        tradeMonitor.Key = ID;
                        tradeMonitor.ID = ID;
                        tradeMonitor.Init(povSetting, component1);
                        foreach (ATTradeMonitorItem item in tradeItems)
                        {
                            item.TradeMonitor = tradeMonitor.MonitorItems[item.StockCode];
                        }
                        return tradeMonitor;
                    }
                default:
                    throw new Exception("暂不支持该交易算法!");
            }
        }

        /// <summary>
        /// 委托下单
        /// </summary>
        protected virtual StockEntrustRequest StockEntrust(ATTradeMonitorItem item, int amount, double price, int BatchNo)
        {
            // Returns null for rows that stopped trading, so Order leaves them out of the batch.
            if (item.IsContinueTrade)
            {
                //1.委托批次号:
                //2.发送委托下单请求:2019-09-30
                int batchNo = BatchNo;
                // The batch number is saved once per request, so a row split into several amounts
                // saves the same number several times.
                SaveOrderId(batchNo);
                StockEntrustRequest request = new StockEntrustRequest
                {
                    ExchangeType = item.MarketCode,
                    StockCode = item.StockCode,
                    StockName = item.StockName,
                    EntrustAmount = amount,
                    EntrustPrice = price,
                    EntrustBS = item.EntrustBS,
                    BatchNo = batchNo,//批次号是唯一的
                    ModelID = TriggerInfoType.SOURCE_PORTFOLIOMODULE.ToString(),
                };

                return request;
            }

            // Order drops this null instead of adding it to the batch.
            return null;
        }

        #region 手工下单交易

        /// <summary>
        /// The hedge is complete when there is no trading hedging data or its plan equals its
        /// traded amount. Stocks are complete only when every row's traded amount equals its plan
        /// and less than 100 remains.
        /// </summary>
        protected virtual bool IsTradeCompleted()
        {
            var hedgingItem = ParentMonitor.HedgingMonitorItem.GetTradingHedgingData();
            var hedgingTraded = true;
            if (hedgingItem != null) //期货不下单
            {
                hedgingTraded = hedgingItem.PlanAmount == hedgingItem.BusinessAmount;
            }

            var stockTraded = true;
            foreach (var item in MonitorItems)
            {
                // Example: PlanAmount 1000, BusinessAmount 1000 and RemainAmount 50 counts as
                // done, while RemainAmount 100 does not.
                if (item.PlanAmount != item.BusinessAmount || item.RemainAmount >= 100)
                {
                    stockTraded = false;
                    return false;
                }
            }

            if (hedgingTraded && stockTraded)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 更新状态
        /// <summary>
        /// Row progress is traded over planned; parent progress is total traded over total planned.
        /// Example: rows of 300/1000 and 500/500 give 0.3 and 1, and the parent gets 800/1500 ≈
        /// 0.53.
        /// </summary>
        protected virtual void UpdateProgress(ATTradeMonitorItem item)
        {
            if (item.PlanAmount > 0)
            {
                item.Progress = (double)item.BusinessAmount / item.PlanAmount;
            }
            // Zero total plan leaves parent progress unchanged rather than dividing by zero.
            double totalMV = MonitorItems.Sum(i => i.PlanAmount);
            if (totalMV > 0)
            {
                double totalbusiness = MonitorItems.Sum(i => i.BusinessAmount);
                ParentMonitor.Progress = totalbusiness / totalMV;
            }
        } //交易进度

        /// <summary>
        /// Base returns true; subclasses may override it.
        /// </summary>
        protected virtual bool CheckLostFocus()
        {
            return true;
        }

        /// <summary>
        /// Estimates the side's market value from the parent's target and each row's detail. Totals
        /// above 4000000000, or below zero, show a warning, restore the parent's TargetValue from
        /// this side's monitor and return false.
        /// </summary>
        public bool CalculateTotalMarketValue(ATPortfolio aTPortfolio)
        {
            var parentItem = this.AlphaTrade.PortfolioMonitorRegion.MonitorItems.Where(e => e.Id == ParentMonitor.Id).FirstOrDefault();
            double amount = 0;
            // Ratio mode multiplies each detail's Amount by the target, rounds the quantity and
            // values it at BasePrice. Example: target 2 and Amount 1000 give 2000 shares, worth
            // 20000 at a BasePrice of 10 before rounding changes anything.
            if (ParentMonitor.TargetType == TargetType.Ratio) //按策略方式计算
            {
                foreach (var item in MonitorItems)
                { 
                    var detail = aTPortfolio.Details.Where(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode).FirstOrDefault();
                    // Detail lookup uses stock and market. A missing detail leaves detail null,
                    // and the next line then throws.
                    var triggerAmount = ParentMonitor.TargetValue * detail.Amount;

                    var amountConfig = Utility.Round(triggerAmount, item.RoundType, 100);
                    amount += amountConfig * detail.BasePrice;
                }
            }
            else
            {
                foreach (var item in MonitorItems)
                {
                    var detail = aTPortfolio.Details.Where(d => d.StockCode == item.StockCode && d.MarketCode == item.MarketCode).FirstOrDefault();
                    // Other target types multiply the detail's Weight by the target and let the
                    // Round overload that takes BasePrice turn it into a quantity. That quantity
                    // is then valued at BasePrice.
                    var value = detail.Weight * ParentMonitor.TargetValue;
                    var basePrice = detail.BasePrice;

                    var manualConfig = Utility.Round(value, basePrice, item.RoundType, 100);
                    amount += manualConfig * detail.BasePrice;
                }
            }

            // The check is on the summed value of all rows, not on each row.
            if (amount > 4000000000 || amount < 0)
            {
                AlphaTrade.MessageBox.Show("选择标的过多或者模拟成交均价过多,交易折合市值过大!", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Restores the parent's target from the sibling monitor of this side, or from
                // transfer for any other subclass.
                if (this is ATBuyingMonitor)
                {
                    ParentMonitor.TargetValue = ParentMonitor.BuyingMonitor.TargetValue;
                }
                else if (this is ATSellingMonitor)
                {
                    ParentMonitor.TargetValue = ParentMonitor.SellingMonitor.TargetValue;
                }
                else
                {
                    ParentMonitor.TargetValue = ParentMonitor.TransferringMonitor.TargetValue;
                }
                return false;
            }

            return true;
        }

        #region 更改跳板算法
        /// <summary>
        /// Only moves an untriggered row (IsTriggered false). Clock times are compared as HHmmss
        /// integers, e.g. 09:30:00 is 93000 and 14:57:00 is 145700.
        /// </summary>
        protected virtual void ValidTriggerCondition(ATTradeMonitorItem item)
        {
            // True (triggered) and null (past the end) are left unchanged.
            if (item.IsTriggered != false)
                return;

            // Only the time of day is compared; the dates of the setting times are ignored.
            var beginTime = int.Parse(item.TriggerSetting.TriggerBeginTime.ToString("HHmmss"));
            var endTime = int.Parse(item.TriggerSetting.TriggerEndTime.ToString("HHmmss"));
            var dateTimeNowTime = int.Parse(DateTime.Now.ToString("HHmmss"));

            // Before the begin time the row stays untriggered; after the end time it becomes null.
            // Inside the window the value is not changed here.
            if (dateTimeNowTime < beginTime)
            {
                item.IsTriggered = false;
            }
            else if (dateTimeNowTime > endTime)
            {
                item.IsTriggered = null;
            }

        }
        #endregion 更改跳板算法
        #endregion
        #endregion

        /// <param name="status"></param>
        /// <returns></returns>
        public string IsTrading(ATPortfolioTradeStatus status)
        {
            // Gives the display label for a running status in OnManual's refusal messages;
            // statuses other than these three get the fallback text.
            if (status == ATPortfolioTradeStatus.Buying)
            {
                return "跨市场套利美股组合买入";
            }

            if (status == ATPortfolioTradeStatus.Selling)
            {
                return "跨市场套利美股组合卖出";
            }

            if (status == ATPortfolioTradeStatus.Transferring)
            {
                return "跨市场套利美股组合转换卖出";
            }

            return "state未知";
        }

        /// <param name="portfolio"></param>
        /// <param name="bs"></param>
        public void CreateMonitorData(ATPortfolio portfolio, EntrustBS bs)
        {
            // Builds one row per detail with side bs. Rows are enabled unless their stock status
            // is blocked or their name contains "ST", and the collection is replaced in one
            // assignment.
            var temp = new List<ATTradeMonitorItem>();
            foreach (var i in portfolio.Details)
            {

                var item = new ATTradeMonitorItem();
                item.EntrustBS = bs;
                item.RoundType = i.RoundType;//成份股中的舍入模式 1=100,只买多少,买150,最后买200
                item.StockCode = i.StockCode;
                item.StockName = i.StockName;
                item.MarketCode = i.MarketCode;//市场名，以.结尾
                // The snapshot is looked up with the part of MarketCode before the first '.'.
                var stock = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode.Split('.').First());
                item.StockStatus = QuoteHelper.GetStockStatus(stock);
                // Non-tradeable, PreTabulation or suspended stocks start disabled and shown as
                // NoTrade; others start enabled and Pending.
                if (item.StockStatus == StockStatus.NonTradeability ||
                    item.StockStatus == StockStatus.PreTabulation ||
                    item.StockStatus == StockStatus.Suspend)
                {
                    item.StockTradeStatus = TransferStockStatus.NoTrade;
                    item.EnableTrade = false;
                }
                else
                {
                    item.EnableTrade = true;
                    item.StockTradeStatus = TransferStockStatus.Pending;
                }

                // Runs after the status check, so a name containing "ST" disables a row even if
                // its stock status is tradeable.
                var index = item.StockName.IndexOf("ST");
                if (index > -1)
                {
                    item.StockTradeStatus = TransferStockStatus.NoTrade;
                    item.EnableTrade = false;
                }

                temp.Add(item);
            }


            // Replacing the collection raises one change notification instead of one per row.
            MonitorItems = new ObservableCollection<ATTradeMonitorItem>(temp);

            var enbleTrade = MonitorItems.Count(m => m.EnableTrade);
            var unTradeCount = MonitorItems.Count(m => !m.EnableTrade);

            // When the box was not already checked, the setter calls OnCheckAll, which enables
            // every tradeable non-ST item. The counts are set here in either case.
            IsChecked = true;
            TradingCount = enbleTrade;
            UnTradeCount = unTradeCount;
        }

        public virtual void UpdatePrice(QuoteSnapshot snapshot = null)
        {
            if (MonitorItems == null)
            {
                return;
            }
            // With no snapshot, every row is refreshed by fetching its own snapshot. With one,
            // only the row matching its ProdCode and MarketCode is updated, and a snapshot for no
            // known row changes nothing.
            if (snapshot == null)
            {
                foreach (var item in MonitorItems)
                {
                    snapshot = QuoteHelper.GetSnapshot(item.StockCode, item.MarketCode);
                    UpdatePrice(item, snapshot);
                }
            }
            else
            {
                // Matches on both code and market.
                var item = MonitorItems.FirstOrDefault(i =>
                    i.StockCode == snapshot.ProdCode && i.MarketCode == snapshot.MarketCode);
                if (item != null)
                {
                    UpdatePrice(item, snapshot);
                }
            }

            UpdateSuspendedCount();
        }

        public void FutureCancel()
        {
            // Withdraws every live futures entrust of the hedging item exactly once, then marks it
            // as not to be replenished.
            if (ParentMonitor.HedgingMonitorItem.Responses.Values.Count != 0)
            {
                List<FutureEntrustInfo> infoList = new List<FutureEntrustInfo>();
                // Copies the responses under _lock so the loop does not run over the live
                // collection while futures entrusts are withdrawn.
                lock (_lock)
                {
                    infoList = ParentMonitor.HedgingMonitorItem.Responses.Values.ToList();
                }
                foreach (var t in infoList)
                {
                    // Entrusts no longer open are skipped.
                    if (!ArbitrageHelper.IsStockOnTrading(t.response.EntrustStatus))
                    {
                        continue;
                    }
                    // Flags are set before the withdraw request is sent, so a second call sees
                    // IsWithdrawed and skips the entrust. The status returned by FutureWithdraw is
                    // not checked.
                    if (t.IsWithdrawed)//防止重发
                    {
                        continue;
                    }
                    // IsNeedReedem false means the futures entrust is only withdrawn, not placed
                    // again.
                    t.IsWithdrawed = true;
                    t.IsNeedReedem = false;
                    t.IsReedemed = false;
                    //撤单
                    var status =
                        SELLAFEN.DataCenter.SELLAFENContext.EntrustData.FutureWithdraw(new FutureWithdrawRequset
                        {
                            ContractCode = t.response.ContractCode,
                            FrontId = t.response.FrontId,
                            SessionId = t.response.SessionId,
                            Account = AlphaTrade.GetAccount(OptionGroupAccountType.Quote).AccountID,
                            OrderRef = t.response.OrderRef,
                            EntrustNo = t.response.EntrustNo,
                            ModelID = TriggerInfoType.SOURCE_PORTFOLIOMODULE.ToString()
                        },
                            new TriggerInfos(AlphaTrade.GetAccount(OptionGroupAccountType.Quote))
                            {
                                StrategyID = ParentMonitor.Id.ToString(),
                                ModelId = TriggerInfoType.SOURCE_PORTFOLIOMODULE.ToString(),
                                TriggerId = TriggerEnums.Cancel.ToString(),
                                TriggerInfo = "单边买入"
                            });
                }
            }
        }
        /// <param name="position"></param>
        public virtual void UpdateHoldAmount(ATPortfolioPosition position)
        {
            // Updates only the row matching both code and market; positions for unknown stocks are
            // ignored.
            var item = MonitorItems.FirstOrDefault(i => i.StockCode == position.StockCode && i.MarketCode == position.MarketCode);
            if (item != null)
            {
                item.HoldAmount = position.HoldAmount;
            }
        }

        #region 两个集合相等赋值

        /// <summary>
        /// A集合相等B与C集合赋值
        /// </summary>
        /// <param name="M"></param>
        /// <param name="TM"></param>
        /// <param name="TMB"></param>
        public void AEqualBCObj(ObservableCollection<ATTradeMonitorItem> M, ObservableCollection<ATTradeMonitorItem> TM, ObservableCollection<ATTradeMonitorItem> TMB)
        {
            // An empty TM is filled with clones of M's rows. A non-empty one gets M's eight
            // numeric fields copied by StockCode, so every code in M must already be in TM. TMB is
            // handled the same way.
            if (TM.Count == 0)
            {
                foreach (var item in M)
                {
                    var i = new ATTradeMonitorItem();
                    i = (ATTradeMonitorItem)item.Clone();
                    TM.Add(i);
                }
            }
            else
            {
                // Copies plan, hold, ordered, traded, progress, average price, balance and
                // remaining amounts; settings and flags are left alone.
                foreach (var item in M)
                {
                    var i = TM.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                    i.PlanAmount = item.PlanAmount;
                    i.HoldAmount = item.HoldAmount;
                    i.OrderAmount = item.OrderAmount;
                    i.BusinessAmount = item.BusinessAmount;
                    i.Progress = item.Progress;
                    i.BusinessPrice = item.BusinessPrice;
                    i.BusinessBalance = item.BusinessBalance;
                    i.RemainAmount = item.RemainAmount;
                }
            }
            // TMB is treated the same way, independently of whether TM was empty.
            if (TMB.Count == 0)
            {
                foreach (var item in M)
                {
                    var i = new ATTradeMonitorItem();
                    i = (ATTradeMonitorItem)item.Clone();
                    TMB.Add(i);
                }
            }
            else
            {
                foreach (var item in M)
                {
                    var i = TMB.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                    i.PlanAmount = item.PlanAmount;
                    i.HoldAmount = item.HoldAmount;
                    i.OrderAmount = item.OrderAmount;
                    i.BusinessAmount = item.BusinessAmount;
                    i.Progress = item.Progress;
                    i.BusinessPrice = item.BusinessPrice;
                    i.BusinessBalance = item.BusinessBalance;
                    i.RemainAmount = item.RemainAmount;
                }
            }
        }
        /// <summary>
        /// A等于B
        /// </summary>
        /// <param name="M"></param>
        /// <param name="TM"></param>
        public void AEqualBObj(ObservableCollection<ATTradeMonitorItem> M, ObservableCollection<ATTradeMonitorItem> TM)
        {
            // Copies the eight numeric fields from M to the TM row with the same code; each code
            // in M must exist in TM.
            foreach (var item in M)
            {
                var i = TM.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                i.PlanAmount = item.PlanAmount;
                i.HoldAmount = item.HoldAmount;
                i.OrderAmount = item.OrderAmount;
                i.BusinessAmount = item.BusinessAmount;
                i.Progress = item.Progress;
                i.BusinessPrice = item.BusinessPrice;
                i.BusinessBalance = item.BusinessBalance;
                i.RemainAmount = item.RemainAmount;
            }
        }
        /// <summary>
        /// B等于A
        /// </summary>
        /// <param name="M"></param>
        /// <param name="TM"></param>
        public void BEqualAObj(ObservableCollection<ATTradeMonitorItem> M, ObservableCollection<ATTradeMonitorItem> TM)
        {
            // Reverse direction: TM's values go into M, walking TM, so each code in TM must exist
            // in M.
            foreach (var item in TM)
            {
                var i = M.Where(m => m.StockCode == item.StockCode).FirstOrDefault();
                i.PlanAmount = item.PlanAmount;
                i.HoldAmount = item.HoldAmount;
                i.OrderAmount = item.OrderAmount;
                i.BusinessAmount = item.BusinessAmount;
                i.Progress = item.Progress;
                i.BusinessPrice = item.BusinessPrice;
                i.BusinessBalance = item.BusinessBalance;
                i.RemainAmount = item.RemainAmount;
            }
        }
        #endregion
        #region 交易下单
        /// <summary>
        /// 委托批次号
        /// </summary>
        /// <returns></returns>
        public int GetBatchNo()
        {
            var batchNo = 0;
            // The batch number is taken under the monitor's own lock, shared with
            // DataApi_SecuEntrustReturn and SaveOrderId. _autoEvent is signalled before the call.
            lock (this)//线程锁同步上下文
            {
                _autoEvent.Set();//线程通知CLR允许执行线程,释放线程继续执行之后的代码
                // The result is returned directly.
                return SELLAFENContext.EntrustData.GetBatchNo(82, 9);
            }
        }

        /// <param name="SeriesNo"></param>
        public void SaveOrderId(int SeriesNo)
        {
            lock (this)
            {
                // Takes the instance lock first, then the static write lock, so saves from all
                // monitor instances are serialized.
                _readWriteLock.EnterWriteLock();
                try
                {
                    var _account = AlphaTrade.GetAccount(OptionGroupAccountType.Hedging);
                    var _accountS = AlphaTrade.GetAccount(OptionGroupAccountType.Quote);
                    // Stored under a key built from the hedging account id, "@" and the quote
                    // account id.
                    SELLAFENContext.EntrustData.Save(_account.AccountID + "@" + _accountS.AccountID, HsConstants.OrderSeries, TORREBEX.Common.HSConstants.FullDateFormat, SeriesNo.ToString());
                }
                finally
                {
                    _readWriteLock.ExitWriteLock();
                }
            }
        }

        #endregion 交易下单
        public virtual bool CanOrder(AlgoTradeMonitor item)
        {
            // Reads the manager's first stock code. With an empty MonitorItems the default key is
            // null, no row matches, and the method returns true.
            var keys = item.MonitorItems.FirstOrDefault().Key;
            var selectItem = MonitorItems.FirstOrDefault(e => e.StockCode == keys);
            if (selectItem != null)
            {
                ValidTriggerCondition(selectItem);
                if (selectItem.IsTriggered != true)
                {
                    return false;
                }
            }
            // Rows whose IsTriggered is false or null block the order; a missing row or a
            // triggered one allows it.
            return true;
        }

        #region 回调

        public void UpdateResponse(QueryResponse response)
        {
            // Every update is cast to StockEntrustQueryResponse. Another response type throws
            // InvalidCastException, and a matching one is applied as an entrust update.
            DataApi_SecuEntrustReturn((StockEntrustQueryResponse)response);
        }

        /// <summary>
        /// Error responses from subscriptions are ignored; order errors reach
        /// DataApi_SecuErrorResponse instead.
        /// </summary>
        public void UpdateErrorResponse(ErrorResponse error)
        {
        }

        #endregion
    }
}
