/*
 * Hosts a grid-trading control that holds at most one stock, one futures and one option account at
 * a time. Each account has its own monitor items and entrust queue, saved and loaded by account ID
 * through SELLAFENContext.EntrustData. On open it builds the general settings and starts a
 * background fetch of recent trade dates. It then creates the entrust region and the monitor
 * region, filling both from each known account's cache. Switching accounts first refuses if the
 * old account has a started monitor, otherwise saves and drops the old entries and loads the new
 * account's cache; closing saves every account's data and shuts the regions down.
 */
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using ModulusFE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// Trading control whose five setting and region objects are stored as dependency properties,
    /// wrapped in properties that go through the Dispatcher so background tasks can read and write
    /// them.
    /// </summary>
    public class GridTrade : QCControl, IDisposable
    {
        /// <summary>
        /// Registering these as dependency properties lets the control's style or template use them
        /// as binding sources; the CLR wrappers below are the only code-side access to them.
        /// </summary>
        public static readonly DependencyProperty GeneralProperty = DependencyProperty.Register("General", typeof(GTGeneral), typeof(GridTrade));
        public static readonly DependencyProperty MonitorManagerRegionProperty = DependencyProperty.Register("MonitorManagerRegion", typeof(GTMonitorManager), typeof(GridTrade));
        public static readonly DependencyProperty DealImportSettingProperty = DependencyProperty.Register("DealImportSetting", typeof(GTDealImportSetting), typeof(GridTrade));
        public static readonly DependencyProperty TradePrepareSettingProperty = DependencyProperty.Register("TradePrepareSetting", typeof(GTTradePrepareSetting), typeof(GridTrade));
        public static readonly DependencyProperty EntrustHoldMonitorRegionProperty = DependencyProperty.Register("EntrustHoldMonitorRegion", typeof(GTEntrustHoldMonitorRegion), typeof(GridTrade));

        /// <summary>
        /// 股票网格交易
        /// </summary>
        static GridTrade()
        {
            // Overriding the default style key makes WPF look up the style keyed by the GridTrade
            // type, so the control's template comes from a theme dictionary rather than from its
            // base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridTrade), new FrameworkPropertyMetadata(typeof(GridTrade)));
        }

        #region 实时数据
        /// <summary>
        /// 通用设置
        /// </summary>
        public GTGeneral General
        {
            // Reads through Dispatcher.Invoke at Send priority, so a worker thread such as the
            // history query task gets the value synchronously from the UI thread instead of
            // raising a cross-thread access error.
            get
            {

                GTGeneral general = null;
                Dispatcher.Invoke(() =>
                  {
                      general = (GTGeneral)GetValue(GeneralProperty);
                  }, DispatcherPriority.Send);
                return general;
            }
            // Writes are also marshalled to the UI thread; Invoke blocks the caller until the
            // value is set.
            set
            {
                Dispatcher.Invoke(() =>
                {
                    SetValue(GeneralProperty, value);
                });
            }
        }

        /// <summary>
        /// 监控区域
        /// </summary>
        public GTMonitorManager MonitorManagerRegion
        {
            // Same synchronous UI-thread read as General, used heavily by the account-switch and
            // save paths.
            get
            {
                GTMonitorManager monitor = null;
                Dispatcher.Invoke(() =>
                 {
                     monitor = (GTMonitorManager)GetValue(MonitorManagerRegionProperty);
                 }, DispatcherPriority.Send);
                return monitor;
            }
            set
            {
                Dispatcher.Invoke(() => SetValue(MonitorManagerRegionProperty, value));
            }
        }

        /// <summary>
        /// 委托区域
        /// </summary>
        public GTEntrustHoldMonitorRegion EntrustHoldMonitorRegion
        {
            // Read from the save and logout paths, which can run during close as well as during an
            // account switch.
            get
            {
                GTEntrustHoldMonitorRegion monitor = null;
                Dispatcher.Invoke(() =>
                {
                    monitor = (GTEntrustHoldMonitorRegion)GetValue(EntrustHoldMonitorRegionProperty);
                }, DispatcherPriority.Send);
                return monitor;
            }
            set
            {
                Dispatcher.Invoke(() => SetValue(EntrustHoldMonitorRegionProperty, value));
            }
        }

        /// <summary>
        /// 交易准备
        /// </summary>
        public GTTradePrepareSetting TradePrepareSetting
        {
            // Unlike the three properties above, this getter and the next use Invoke's default
            // priority rather than Send.
            get
            {
                GTTradePrepareSetting setting = null;
                Dispatcher.Invoke(() =>
                {
                    setting = (GTTradePrepareSetting)GetValue(TradePrepareSettingProperty);
                });
                return setting;

            }
            set
            {
                Dispatcher.Invoke(() => SetValue(TradePrepareSettingProperty, value));
            }
        }


        /// <summary>
        /// 成交导入
        /// </summary>
        public GTDealImportSetting DealImportSetting
        {
            get
            {
                GTDealImportSetting setting = null;
                Dispatcher.Invoke(() =>
                {
                    setting = (GTDealImportSetting)GetValue(DealImportSettingProperty);
                });
                return setting;
            }
            set
            {
                Dispatcher.Invoke(() => SetValue(DealImportSettingProperty, value));
            }
        }
        #endregion

        /// <summary>
        /// Line chart helper created in OnOpened and closed in OnClosed; stays null if OnOpened
        /// fails before creating it.
        /// </summary>
        private GTLineChart _TLineChart;
        public GTLineChart TLineChart
        {
            get { return _TLineChart; }
            set { _TLineChart = value; }
        }

        /// <summary>
        /// One slot per account type; AccountChanged fills the slot matching the incoming account's
        /// AccountType and GetAccount reads it back.
        /// </summary>
        private Account _StockAccount;
        private Account StockAccount
        {
            get { return _StockAccount; }
            set { _StockAccount = value; }
        }

        private Account _OptionAccount;
        private Account OptionAccount
        {
            get { return _OptionAccount; }
            set { _OptionAccount = value; }
        }

        private Account _FutureAccount;
        private Account FutureAccount
        {
            get { return _FutureAccount; }
            set { _FutureAccount = value; }
        }

        /// <summary>
        /// Set to true only when every step of OnOpened has finished without throwing.
        /// </summary>
        public bool isInited = false;
        /// <summary>
        /// Guards OnClosed so saving and teardown happen at most once.
        /// </summary>
        private bool isClosed = false;
        /// <summary>
        /// Serializes LoadEntrustHoldMonitorFromCache and LoadMonitorFromCache so two loads cannot
        /// interleave their reads and collection replacements.
        /// </summary>
        private object lock_obj = new object();
        /// <summary>
        /// Startup order matters: QueryMonitors creates the entrust region before
        /// InitMonitorManagerRegion loads monitors, and the chart lookup inside
        /// InitMonitorManagerRegion needs the applied template. Any exception is logged and leaves
        /// isInited false rather than propagating.
        /// </summary>
        protected override void OnOpened()
        {
            DevExpress.Xpf.Core.DXGridDataController.DisableThreadingProblemsDetection = true;
            try
            {
                DevExpress.Xpf.Core.DXGridDataController.DisableThreadingProblemsDetection = true;
                TLineChart = new GTLineChart();
                TLineChart.SetContainer(this);
                //加载通用设置
                LoadGeneral();
                // 加载最近的交易日
                LoadDealHist();
                // 加载委托队列
                QueryMonitors();
                //加载监视列表
                InitMonitorManagerRegion();

                // Reached only if every loader above returned normally; OnClosed relies on
                // null-conditional calls for the case where it is not.
                isInited = true;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 切换到新账户，并加载新账户缓存的监控项和委托队列
        /// </summary>
        /// <param name="preAccount">当前账户，返回时为新账户</param>
        /// <param name="account">新账户</param>
        /// <param name="previousAccount">切换前的账户</param>
        /// <returns></returns>
        private Response accountChanged(ref Account preAccount, Account account, out Account previousAccount)
        {
            previousAccount = null;
            if (preAccount == null)
            {
                preAccount = account;
                if (MonitorManagerRegion == null) return new Response();
            }
            else
            {
                // previousAccount is set only when a prior account existed; for a first assignment
                // it stays null.
                previousAccount = preAccount;
                if (MonitorManagerRegion == null)
                {
                    preAccount = account;
                    return new Response();
                }
            }
            // The slot is updated before loading so the loaders see the new account.
            preAccount = account;
            LoadMonitorFromCache(account);
            LoadEntrustHoldMonitorFromCache(account);
            return null;
        }

        /// <summary>
        /// 账户切换
        /// </summary>
        /// <param name="account">当前账户</param>
        /// <returns></returns>
        protected override Response AccountChanged(Account account)
        {
            if (account == null) return new Response { HasError = true, ErrorInfo = "切换的账号为空" };

            Account PreAccount = null;
            Account preAccount = null;
            Response response = null;
            // Holds the result of isCanChangeAccount; false here means the switch is refused.
            bool isNot_CanChangeAccount = true;
            switch (account.AccountType)
            {
                case OptionGroupAccountType.Futures:
                    isNot_CanChangeAccount = isCanChangeAccount(this.FutureAccount, account);
                    if (!isNot_CanChangeAccount)
                    {
                        return new Response() { HasError = true, ErrorInfo = CommonMessageDefine.NOT_CAN_CHANGE_ACCOUNT };
                    }

                    preAccount = this.FutureAccount;
                    response = accountChanged(ref preAccount, account, out PreAccount);
                    this.FutureAccount = preAccount;
                    // Rebinds the general settings to this control after the account slot changes;
                    // skipped when General is null.
                    General?.SetContainer(this);
                    if (response != null)
                    {
                        return response;
                    }
                    break;
                case OptionGroupAccountType.Option:
                    isNot_CanChangeAccount = isCanChangeAccount(this.OptionAccount, account);
                    if (!isNot_CanChangeAccount)
                    {
                        return new Response() { HasError = true, ErrorInfo = CommonMessageDefine.NOT_CAN_CHANGE_ACCOUNT };
                    }

                    preAccount = this.OptionAccount;
                    response = accountChanged(ref preAccount, account, out PreAccount);
                    this.OptionAccount = preAccount;
                    General?.SetContainer(this);
                    if (response != null)
                    {
                        return response;
                    }
                    break;
                case OptionGroupAccountType.Stock:
                    isNot_CanChangeAccount = isCanChangeAccount(this.StockAccount, account);
                    if (!isNot_CanChangeAccount)
                    {
                        return new Response() { HasError = true, ErrorInfo = CommonMessageDefine.NOT_CAN_CHANGE_ACCOUNT };
                    }

                    preAccount = this.StockAccount;
                    response = accountChanged(ref preAccount, account, out PreAccount);
                    this.StockAccount = preAccount;
                    General?.SetContainer(this);

                    // Only stock accounts trigger the history check query, which runs in the
                    // background and waits for the trade-date list.
                    QueryHistDealInfo();
                    if (response != null)
                    {
                        return response;
                    }
                    break;
                default:
                    // Account types other than futures, option and stock are rejected.
                    return new Response { HasError = true, ErrorInfo = "未知" };
            }
            return new Response();
        }

        /// <summary>
        /// 判断是否能切换账户
        /// </summary>
        /// <param name="pre"></param>
        /// <param name="cur"></param>
        /// <returns></returns>
        private bool isCanChangeAccount(Account pre, Account cur)
        {
            if (pre == null) return true;
            // Re-selecting the current account is refused, so its monitors and queue are not saved
            // and reloaded.
            if (pre.AccountID == cur.AccountID) return false;
            if (MonitorManagerRegion == null || MonitorManagerRegion.MonitorItems == null) return true;

            List<GTMonitorItem> container = new List<GTMonitorItem>();
            container = MonitorManagerRegion.MonitorItems.Where(e => e.TradeAccount.AccountID == pre.AccountID).ToList();
            // A single started monitor of the old account blocks the whole switch, before anything
            // is saved.
            if (container.Exists(e => e.RunStatus == RunOpertor.SATRT)) return false;
            // Order: monitors are stopped, saved and removed first, then the entrust queue is
            // saved and removed from the region.
            SaveGTMonitor(pre);
            GridTradeLogouted(pre, true);
            return true;
        }
        protected override void ManualRefreshed()
        {
            base.ManualRefreshed();
        }

        /// <summary>
        /// Returns the stored account only if its own AccountType matches the requested one;
        /// otherwise null.
        /// </summary>
        public override Account GetAccount(OptionGroupAccountType accountType)
        {
            if (accountType == OptionGroupAccountType.Stock && StockAccount != null && StockAccount.AccountType == OptionGroupAccountType.Stock) return StockAccount;
            else if (accountType == OptionGroupAccountType.Futures && FutureAccount != null && FutureAccount.AccountType == OptionGroupAccountType.Futures) return FutureAccount;
            else if (accountType == OptionGroupAccountType.Option && OptionAccount != null && OptionAccount.AccountType == OptionGroupAccountType.Option) return OptionAccount;

            return null;
        }

        private QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick _TimeSharingWireChart;
        public QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick TimeSharingWireChart
        {
            get { return _TimeSharingWireChart; }
            set { _TimeSharingWireChart = value; }
        }

        private List<StockEntrustQueryResponse> _HistStockDealResponse;
        public List<StockEntrustQueryResponse> HistStockDealResponse
        {
            get { return _HistStockDealResponse; }
            set { _HistStockDealResponse = value; }
        }

        /// <summary>
        /// Trading days taken from the last five daily bars of SH000001; filled by LoadDealHist and
        /// awaited by QueryHistDealInfo.
        /// </summary>
        private List<int> _FiveTradeDate;
        public List<int> FiveTradeDate
        {
            get { return _FiveTradeDate; }
            set { _FiveTradeDate = value; }
        }

        /// <summary>
        /// 关闭程序释放资源
        /// </summary>
        protected override void OnClosed()
        {
            // Closing can be requested more than once; only the first call does the work.
            if (isClosed) return;
            isClosed = true;
            //先保存各账户的监控项
            if (StockAccount != null)
                SaveGTMonitor(StockAccount);
            if (FutureAccount != null)
                SaveGTMonitor(FutureAccount);
            if (OptionAccount != null)
            {
                SaveGTMonitor(OptionAccount);
            }
            // Saves each account's entrust queue without removing it from the region, since the
            // region is closed right after.
            AccountLogout();


            // If OnOpened did not complete, regions or the chart that were never created are
            // skipped.
            this.MonitorManagerRegion?.OnClosed();
            this.General?.OnClosed();
            this.EntrustHoldMonitorRegion?.OnClosed();
            this.TLineChart?.OnClosed();
            TimeSharingWireChart = null;
            Dispose();
            // Forces a collection after teardown so the released regions and chart are reclaimed
            // promptly.
            GC.Collect();
            SELLAFENUserContext.Logger.LogWarn("网格交易,资源销毁！");
        }

        /// <summary>
        /// 加载通用设置
        /// </summary>
        private void LoadGeneral()
        {
            // Created on the UI thread through the property setter, then bound to this control.
            General = new GTGeneral();
            General.SetContainer(this);
        }

        /// <summary>
        /// 加载委托监视
        /// </summary>
        public void LoadEntrustHoldMonitor()
        {
            EntrustHoldMonitorRegion = new GTEntrustHoldMonitorRegion();
            this.EntrustHoldMonitorRegion.SetContainer(this);
        }

        private void LoadDealHist()
        {
            // Runs off the UI thread so startup does not wait on the quote adapter.
            Task.Factory.StartNew(()=> {
                // The list is filled locally and published only once it is complete, so readers
                // never see it partly filled. QueryHistDealInfo waits only for Count > 0.
                var dates = new List<int>();
                // Retries every 50 ms until the adapter returns at least one bar; there is no
                // retry limit.
                while (dates.Count == 0)
                {
                    // Asks for up to five daily bars of the SH000001 index, reading left from
                    // offset 0, with forward price adjustment; only each bar's Date is kept.
                    var list = QuaberixContext.QuoteAdapter.GetKLineByOffset("SH000001", "sh000001", KLinePeriod.DAY, 0, -1, 5, SearchDirection.LEFT, RightRecoveryMode.FORWARD);
                    System.Threading.Thread.Sleep(50);
                    foreach (var item in list)
                    {
                        dates.Add(item.Date);
                    }
                }
                FiveTradeDate = dates;
            });
        }
        private void QueryHistDealInfo()
        {
            // Background task that blocks in 50 ms steps until LoadDealHist has published the
            // dates, then queries history for the current stock account.
            Task.Factory.StartNew(()=> {
                while (FiveTradeDate == null || FiveTradeDate.Count == 0)
                {
                    System.Threading.Thread.Sleep(50);
                }
                HistStockDealResponse = new List<StockEntrustQueryResponse>();
                // The first and last entries are used as the lower and upper bounds, so the query
                // range follows the order in which the adapter returned the bars.
                int minTradeDate = FiveTradeDate.First();
                int maxTradeDate = FiveTradeDate.Last();
                var resp=SELLAFENContext.EntrustData.QueryHistStockEntrust(minTradeDate,maxTradeDate,StockAccount);
                // Replaces the empty list set above; if the query returns null, the property
                // becomes null rather than empty.
                HistStockDealResponse = resp?.Select(c => convertToStockEntrustQueryResponse(c)).ToList();
                LogRegion.AddLog("历史委托查询核对组件数据加载完成！", HSLogLevel.Info);
            });
        }

        /// <summary>
        /// Copies sixteen fields one by one from the history record to the live entrust type so
        /// history can be handled like current entrusts; any other fields keep their defaults.
        /// </summary>
        private StockEntrustQueryResponse convertToStockEntrustQueryResponse(StockHistEntrustQueryResponse entrust)
        {
            return new StockEntrustQueryResponse
            {
                BatchNo = entrust.BatchNo,
                BusinessAmount = entrust.BusinessAmount,
                BusinessBalance = entrust.BusinessBalance,
                BusinessPrice = entrust.BusinessPrice,
                CostPrice = entrust.CostPrice,
                EntrustAmount = entrust.EntrustAmount,
                EntrustBS = entrust.EntrustBS,
                EntrustDate = entrust.EntrustDate,
                EntrustNo = entrust.EntrustNo,
                EntrustPrice = entrust.EntrustPrice,
                EntrustStatus = entrust.EntrustStatus,
                EntrustTime = entrust.EntrustTime,
                InitDate = entrust.InitDate,
                ReportTime = entrust.ReportTime,
                StockCode = entrust.StockCode,
                StockName = entrust.StockName,
            };
        }

        /// <summary>
        /// 网格交易的走势图初始化
        /// </summary>
        private void TimeSharingWireChartInit()
        {
            // Finds the chart by name in the applied control template; if the template has not
            // been applied or lacks the part, the result is null and the setup below is skipped.
            this.TimeSharingWireChart = this.Template.FindName("TimeSharingWireChart", this) as QuaberixQuoteSpreadsChartByTick;
            TimeSharingWireChartInited();
        }


        /// <summary>
        /// 查询(初始化)委托队列
        /// </summary>
        private void QueryMonitors()
        {

            // Rebuilds the entrust region from scratch and merges in each set account's cached
            // queue; errors are logged to the control's log region and swallowed.
            base.BusyText = "正在查询监视列表...";
            try
            {
                // A new region replaces any existing one, so entries not in a cache are dropped
                // here.
                this.EntrustHoldMonitorRegion = new GTEntrustHoldMonitorRegion();
                this.EntrustHoldMonitorRegion.SetContainer(this);
                LogRegion.AddLog("清空并重置EntrustHoldMonitorRegion  doublecheck", HSLogLevel.Info);
                if (this.StockAccount != null)
                {
                    LoadEntrustHoldMonitorFromCache(StockAccount);
                    LogRegion.AddLog("读取股票的委托队列！doublecheck", HSLogLevel.Info);

                }

                if (this.FutureAccount != null)
                {

                    LoadEntrustHoldMonitorFromCache(FutureAccount);
                    LogRegion.AddLog("读取期货的委托队列！doublecheck", HSLogLevel.Info);
                }

                if (this.OptionAccount != null)
                {

                    LoadEntrustHoldMonitorFromCache(OptionAccount);
                    LogRegion.AddLog("读取期权的委托队列！doublecheck", HSLogLevel.Info);

                }
            }
            catch (Exception err)
            {
                LogRegion.AddLog("监视列表无法查询" + err.Message, HSLogLevel.Error);
            }

        }

        /// <summary>
        /// 加载委托队列
        /// </summary>
        private void LoadEntrustHoldMonitorFromCache(Account account)
        {
            // Loads the account's saved entrust entries, merges them with entries already in the
            // region, sorts by EntrustDate, and replaces the collection in one assignment. A
            // missing cache counts as empty; failures are logged and leave the region as it was.
            lock (lock_obj)
            {
                try
                {
                    if (this.EntrustHoldMonitorRegion == null)
                    {
                        EntrustHoldMonitorRegion = new GTEntrustHoldMonitorRegion();
                        this.EntrustHoldMonitorRegion.SetContainer(this);
                    }
                    string path = System.IO.Path.Combine(GetRootPath(), "EntrustData");
                    // Reads with the same account ID, "Container" and "EntrustData" arguments that
                    // GridTradeLogouted uses when saving.
                    List<GTEntrustHoldMonitor> entrustHoldMonitors = SELLAFENContext.EntrustData.Load<List<GTEntrustHoldMonitor>>(account.AccountID, "Container", "EntrustData");
                    if (entrustHoldMonitors == null)
                    {
                        entrustHoldMonitors = new List<GTEntrustHoldMonitor>();
                    }


                    //一个账号对应的集合
                    this.EntrustHoldMonitorRegion.SetAccount(account);
                    List<GTEntrustHoldMonitor> converList = this.EntrustHoldMonitorRegion.EntrustHoldMonitors.ToList();
                    List<GTEntrustHoldMonitor> entrustHoldlist = entrustHoldMonitors.ToList();
                    // Loaded entries come first and existing ones follow; no de-duplication is
                    // done, so an entry present in both appears twice.
                    entrustHoldlist.AddRange(converList);
                    // OrderBy is stable, so entries with equal EntrustDate keep the
                    // loaded-then-existing order.
                    entrustHoldlist = entrustHoldlist.OrderBy(e => e.EntrustDate).ToList();

                    // Assigning a new collection, rather than adding items one by one, gives the
                    // region the merged and sorted list in a single change.
                    this.EntrustHoldMonitorRegion.EntrustHoldMonitors = new System.Collections.ObjectModel.ObservableCollection<GTEntrustHoldMonitor>(entrustHoldlist);
                }
                catch
                {
                    this.LogRegion.AddLog("初始化委托队列监视区时出错！", HSLogLevel.Error);
                }
            }
        }

        /// <summary>
        /// 停止监控项的订阅，保存监控项到缓存文件中去，并从监视列表中移除
        /// </summary>
        /// <param name="account"></param>
        private void SaveGTMonitor(Account account)
        {
            // For each monitor of the account: stop its subscription, stamp SaveTime, and if its
            // market is not open, clear pending orders and finish today's triggers. The batch is
            // then saved and removed from the list. Locks the region object so concurrent saves do
            // not interleave.
            var removeItem = new List<GTMonitorItem>();
            if (MonitorManagerRegion == null) return;
            lock (MonitorManagerRegion)
            {
                foreach (GTMonitorItem m in this.MonitorManagerRegion.MonitorItems)
                {
                    if (m.TradeAccount.AccountID != account.AccountID)
                    {
                        continue;
                    }
                    m.Stop();//停止监控项的订阅
                    removeItem.Add(m);
                    m.SaveTime = DateTime.Now;
                    var marketOpen = true;
                    // Decides whether the monitor's market is open right now; a null result from
                    // IsTradeTime means outside trading time.
                    if (m is GTStockMonitorItem)
                    {
                        if (!Utility.IsTradeTime().HasValue)
                        {
                            marketOpen = false;
                        }
                    }
                    else if (m is GTFuturesMonitorItem)
                    {
                        if (!Utility.IsTradeTime(UnderlyingTypeEnum.Futures, m.UnderlyingCode, m.Market).HasValue)
                        {
                            marketOpen = false;
                        }
                    }
                    else if (m is GTOptionMonitorItem)
                    {
                        //期权开市时间不确定
                        var snapshot = QuoteHelper.GetSnapshot(m.UnderlyingCode, m.Market);
                        // With no snapshot the trading sections are unknown and the item is
                        // treated as open, so its orders and triggers are kept.
                        if (snapshot != null)
                        {
                            if (!Utility.IsTradeTime(snapshot.MarketInfo.TradeSections).HasValue)
                            {
                                marketOpen = false;
                            }
                        }
                    }
                    // Outside trading time pending orders are discarded and triggers are closed
                    // for the day before saving.
                    if (!marketOpen)
                    {
                        m.OrderInfos = new List<AnomalySignal>();
                        foreach (var t in m.TriggerList)
                        {
                            t.TodayFinished();//将止损量交易量设置为0，将交易方向设置为不交易
                        }
                    }
                }
                SELLAFENUserContext.Logger.LogDebug("账户的监控条件量化模型注销完成！");
                var key = account.AccountID;
                // Saves only the monitors stopped above; LoadMonitorFromCache reads them back with
                // the same arguments.
                SELLAFENContext.EntrustData.Save(key, "Container", "EntrustData", removeItem);//将移除的MointorItem保存到序列化文件
                                                                                 //从列表中移除
                try
                {
                    // Removal happens after the loop because removing from MonitorItems while
                    // enumerating it would throw.
                    foreach (GTMonitorItem m in removeItem)
                    {
                        MonitorManagerRegion.MonitorItems.Remove(m);
                    }
                }
                catch
                {
                }
                
            }
        }

        /// <summary>
        /// Saves every set account's entrust queue during close, leaving the entries in the region.
        /// </summary>
        private void AccountLogout()
        {
            if (StockAccount != null)
            {
                GridTradeLogouted(StockAccount, false);
            }
            if (FutureAccount != null)
            {
                GridTradeLogouted(FutureAccount, false);
            }
            if (OptionAccount != null)
            {
                GridTradeLogouted(OptionAccount, false);
            }
        }

        /// <summary>
        /// 保存账户的委托队列到缓存文件，需要时将其从委托监视区移除
        /// </summary>
        /// <param name="account"></param>
        /// <param name="isRemove"></param>
        private void GridTradeLogouted(Account account, bool isRemove = true)
        {
            // Filters the region's entries by account ID, saves them, and when isRemove is true
            // also removes them from the region. Assumes EntrustHoldMonitorRegion is not null.
            var list = new List<GTEntrustHoldMonitor>();
            list = this.EntrustHoldMonitorRegion.EntrustHoldMonitors.Where(e => e.AccountID == account.AccountID).ToList();
            SELLAFENContext.EntrustData.Save(account.AccountID, "Container", "EntrustData", list);
            if (isRemove)
            {
                foreach (var d in list)
                {
                    EntrustHoldMonitorRegion.EntrustHoldMonitors.Remove(d);
                }
            }
        }

        /// <summary>
        /// 从缓存加载账户的监控项
        /// </summary>
        private void LoadMonitorFromCache(Account account)
        {


            // Reads the account's saved monitors, rewires each to this control and account,
            // restarts its subscription, and resets today's state when it was saved outside the
            // current session. Items are added to the list on the UI thread. A null account or
            // missing cache leaves the list unchanged.
            if (account == null) return;
            lock (lock_obj)
            {
                if (this.MonitorManagerRegion == null)
                {
                    this.MonitorManagerRegion = new GTMonitorManager();
                }

                var list = SELLAFENContext.EntrustData.Load<List<GTMonitorItem>>(account.AccountID, "Container", "EntrustData");
                if (list == null)
                {
                    return;
                }

                var loadedItems = new List<GTMonitorItem>();
                list.ToList().ForEach(c =>
                {
                    GTMonitorItem new_c = c;
                    // Deserialized items carry no container links, so the item, its triggers and
                    // its two settings are all rebound before Init.
                    new_c.SetContainer(this);
                    new_c.TradeAccount = account;

                    foreach (var t in new_c.TriggerList)
                    {
                        t.SetContainer(new_c);
                    }

                    new_c.DealImportSetting.SetContainer(this);
                    new_c.TradePrepareSetting.SetContainer(this);
                    // Init, Stop then Subscribe leaves the item subscribed afresh whatever state
                    // it was saved in.
                    new_c.Init();
                    new_c.Stop();
                    new_c.Subscribe();
                    //判断是否需要将止损量致为0
                    bool isNeedClearZero = true;
                    List<TradeSection> tradeSections = new_c.tradeSections;
                    // Reset rule: stock items saved before today's midnight are reset; option and
                    // futures items saved before today's first section open are reset. Example:
                    // with OpenMinutes 540, open is 09:00, so an item saved at 08:30 today is
                    // reset and one saved at 10:00 keeps its state.
                    if (new_c.SaveTime == null) isNeedClearZero = false;
                    if (new_c is GTStockMonitorItem)
                    {
                        //判断上次保存的时间
                        if (new_c.SaveTime < DateTime.Now.Date) isNeedClearZero = false;
                    }
                    else if (new_c is GTOptionMonitorItem)
                    {
                        // Relies on tradeSections having at least one section.
                        if (new_c.SaveTime < DateTime.Now.Date.AddMinutes(tradeSections[0].OpenMinutes)) isNeedClearZero = false;
                    }
                    else if (new_c is GTFuturesMonitorItem)
                    {
                        if (new_c.SaveTime < DateTime.Now.Date.AddMinutes(tradeSections[0].OpenMinutes)) isNeedClearZero = false;
                    }
                    if (!isNeedClearZero)
                    {
                        foreach (var t in new_c.TriggerList)
                        {
                            t.TodayFinished();
                        }
                        // Together with TodayFinished this drops pending orders and closes today's
                        // triggers for stale items.
                        new_c.OrderInfos.Clear();
                    }
                    new_c.ReOpen();
                    loadedItems.Add(new_c);
                });
                // MonitorItems is the list shown by the UI, so additions are done in one batch on
                // the application's dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var tempList = this.MonitorManagerRegion.MonitorItems;
                    loadedItems.ForEach(item => tempList.Add(item));
                }));
            }
        }

        /// <summary>
        /// 初始化监视列表
        /// </summary>
        private void InitMonitorManagerRegion()
        {
            // Locates the chart first, then ensures the monitor region exists and loads each set
            // account's cached monitors. On error the list is reset to empty and the selected item
            // cleared.
            base.BusyText = "正在初始化监视列表...";
            //初始化走势图数据
            TimeSharingWireChartInit();
            try
            {
                if (this.MonitorManagerRegion == null)
                {
                    this.MonitorManagerRegion = new GTMonitorManager();
                }
                MonitorManagerRegion.SetContainer(this);
                if (this.StockAccount != null) LoadMonitorFromCache(StockAccount);
                if (this.FutureAccount != null) LoadMonitorFromCache(FutureAccount);
                if (this.OptionAccount != null) LoadMonitorFromCache(OptionAccount);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                this.MonitorManagerRegion.MonitorItems = new System.Collections.ObjectModel.ObservableCollection<GTMonitorItem>();
                this.MonitorManagerRegion.MonitorItem = null;
                LogRegion.AddLog(ex.Message, HSLogLevel.Error);
            }
        }

        /// <summary>
        /// 设置走势图的参考价格序列
        /// </summary>
        private void TimeSharingWireChartInited()
        {
            if (TimeSharingWireChart == null)
            {
                return;
            }
            // Queued asynchronously on the UI thread; the reference-price series is named "参考价格"
            // and the Y axis shows two decimal places.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.TimeSharingWireChart.SetSymbol(new List<SpreadSeries> {
                    new SpreadSeries() { LineColor = Colors.Yellow, Name = "参考价格" }
                }, "参考价格");
                this.TimeSharingWireChart.YAxisScalePrecision = 2;
            }));
        }

        /// <summary>
        /// Replaces the calendar entry in the chart's info panel with a text item at the top
        /// showing the date and time in a Chinese-labelled format; panels without a calendar entry
        /// are left unchanged.
        /// </summary>
        private void TimeSharingWireChart_InfoPanelUpdated(object sender, InfoPanelUpdatedEventArgs e)
        {
            var item = e.Items.FirstOrDefault(i => i is ModulusFE.CalendarInfoPanelItem) as ModulusFE.CalendarInfoPanelItem;
            if (item != null)
            {
                // The "yyy" specifier prints the year with at least three digits, so a four-digit
                // year appears in full.
                e.Items.Insert(0, new DateTimeUserInfoPanelItem() { Value = item.DateTime.ToString("yyy年MM月dd日 HH点mm分ss秒"), Caption = "时间" });
                e.Items.Remove(item);
            }
        }


        public void Dispose()
        {

        }
    }
}
