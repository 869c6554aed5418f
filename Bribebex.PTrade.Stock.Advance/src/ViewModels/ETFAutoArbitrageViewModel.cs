/*
 * Runs the ETF auto-arbitrage screen: it holds the monitor, process, entrust and log lists that
 * the view binds to, and turns each entrust report into progress on an arbitrage process. A report
 * is tied to its process in two steps: first through the request id recorded in
 * entrustNoProcessDictionary, then through the entrust number saved in
 * entrustNoProcessNoDictionary. The report is then routed by the process direction and status,
 * either to the component handler or to the ETF or purchase/redeem updaters. The component handler
 * rebuilds a component's amounts from the account's entrust data and moves the process status
 * forward once every component is complete. One auto-withdraw timer and the isAutoWithdrawing flag
 * are shared by all processes, and closing the screen stops every timer and marks monitors and
 * running processes as stopped.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using DevExpress.Xpf.Editors.Helpers;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ETFAutoArbitrageViewModel", typeof(IPlugin))]
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        private ETFArbitageService etfArbitageService;
        private bool isETFMonitorChange;
        private string etfAccountNo;
        private bool isETFEntrustDealChange;

        protected Dictionary<string, ETFCodeQryResponse> etfCodeDictionary;

        #region Monitor

        private Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>> monitorTriggerKeyDictionary;
        private bool isMonitorStart;
        private string monitorIncomeType;
        private string monitorTriggerType;
        private string monitorSortType;
        private string monitorLockType;
        private int etfMonitorCount;
        private double etfTriggerFinancingRate;
        private double etfTriggerSecuRate;
        private int etfTriggerConnectionSpan;
        private int etfTriggerAutoCount;
        private DateTime etfTriggerStartTime;
        private DateTime etfTriggerEndTime;
        private double processBenefitSum;
        private double processBenefitSell;
        private double processBenefitBuy;
        private double processCostSum;
        private double processBenefitRate;

        public List<ETFMonitorInfo> MonitorInfos
        {
            get { return GetValue(() => MonitorInfos); }
            set { SetValue(() => MonitorInfos, value); }
        }

        public ETFMonitorInfo MonitorInfo
        {
            get { return GetValue(() => MonitorInfo); }
            set { SetValue(() => MonitorInfo, value); }
        }

        public bool IsMonitorCheckedAll
        {
            get { return GetValue(() => IsMonitorCheckedAll); }
            set { SetValue(() => IsMonitorCheckedAll, value); }
        }

        public bool IsDataLoaded
        {
            get { return GetValue(() => IsDataLoaded); }
            set { SetValue(() => IsDataLoaded, value); }
        }

        public string MonitorTip
        {
            get { return GetValue(() => MonitorTip); }
            set { SetValue(() => MonitorTip, value); }
        }

        //监控查询
        private ConcurrentDictionary<string, ETFAutoArbitrageMonitorInfo> monitorInfoDictionary;

        //监控触发
        private List<QUABERIX.Common.Models.QuoteCode> subscribeQuoteList;
        private BlockingCollection<QuoteSnapshot> subscribeQuoteBlockingCollection;
        private Dictionary<string, QuoteSnapshot> subscribeQuoteDictionary;
        private BlockingCollection<string> subscribeQueue;
        private readonly object monitorLocker;
        private readonly object triggerLocker;

        #endregion Monitor

        #region Process

        private bool isProcessChange;
        /// <summary>
        /// Keyed by process number. UfxCallback_OnEntrustResponse reads it with the indexer, so
        /// every process number stored in entrustNoProcessNoDictionary must also have an entry
        /// here, or a KeyNotFoundException is thrown.
        /// </summary>
        private ConcurrentDictionary<long, ETFAutoArbitrageProcessInfo> processInfoDictionary;
        /// <summary>
        /// Keyed by the request id of an order sent for a process; the ProcessNo of an entry is
        /// copied into entrustNoProcessNoDictionary when a response with that RequestId arrives.
        /// </summary>
        private ConcurrentDictionary<int, ETFAutoArbitrageEntrustInfo> entrustNoProcessDictionary;
        /// <summary>
        /// Entrust number to process number; later reports for an order are routed by this map even
        /// when they carry no registered request id.
        /// </summary>
        private ConcurrentDictionary<string, long> entrustNoProcessNoDictionary;
        private Dictionary<string, double> priceDictionary;
        /// <summary>
        /// A single timer serves all processes. HandleComponentEntrust starts and stops it without
        /// a null check, so it must exist before component reports arrive.
        /// </summary>
        private Timer etfAutoWithdrawTimer;
        private Timer processTimeTimer;
        private Timer autoTriggerTimer;
        /// <summary>
        /// Paired with etfAutoWithdrawTimer so the timer is started at most once. Because the flag
        /// is shared, a second process cannot start withdrawing while another is withdrawing.
        /// </summary>
        public bool isAutoWithdrawing;
        private bool isProcessStart;
        private int autoWithdrawSpan;

        private readonly object batchLocker;
        private readonly object processLocker;
        /// <summary>
        /// Guards the three dependent component amounts so that readers never see them
        /// half-updated.
        /// </summary>
        private readonly object componentLocker;

        //进程展示
        public ObservableCollection<ETFProcessInfo> ProcessInfos
        {
            get { return GetValue(() => ProcessInfos); }
            set { SetValue(() => ProcessInfos, value); }
        }

        //进程单条选中
        public ETFProcessInfo ProcessInfo
        {
            get { return GetValue(() => ProcessInfo); }
            set { SetValue(() => ProcessInfo, value); }
        }

        //进程选中号
        public long SelectedProcessNo
        {
            get { return GetValue(() => SelectedProcessNo); }
            set { SetValue(() => SelectedProcessNo, value); }
        }

        #endregion Process

        #region EntrustDeal

        private readonly object entrustDealLocker;

        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        //展示可撤委托
        public bool IsShowCanCancel
        {
            get { return GetValue(() => IsShowCanCancel); }
            // After the value is stored, showCanCancelEntrustInfo(value) runs as the change
            // callback and receives the new value.
            set { SetValue(() => IsShowCanCancel, value, () => showCanCancelEntrustInfo(value)); }
        }

        //全选可撤委托
        public bool IsEntrustCheckedAll
        {
            get { return GetValue(() => IsEntrustCheckedAll); }
            // Only checking the box ticks every entrust; unchecking leaves each row's IsChecked as
            // it is, and a null EntrustInfos is skipped.
            set { SetValue(() => IsEntrustCheckedAll, value, () => { if (EntrustInfos != null && value) EntrustInfos.ForEach(a => a.IsChecked = value); }); }
        }

        #endregion EntrustDeal

        #region Log

        public ObservableCollection<ETFAutoArbitrageLogInfo> LogInfos
        {
            get { return GetValue(() => LogInfos); }
            set { SetValue(() => LogInfos, value); }
        }

        #endregion Log

        #region CommonMethod

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ETFAutoArbitrageViewModel()
        {
            // Every queue, map and lock is created before SubscribeShapshotMessage runs, because
            // its consumers use them.
            autoWithdrawSpan = 0;

            etfAccountNo = string.Empty;
            entrustNoProcessDictionary = new ConcurrentDictionary<int, ETFAutoArbitrageEntrustInfo>();
            entrustNoProcessNoDictionary = new ConcurrentDictionary<string, long>();
            monitorLocker = new object();
            batchLocker = new object();
            entrustDealLocker = new object();
            processLocker = new object();
            componentLocker = new object();
            triggerLocker = new object();
            subscribeQuoteList = new List<QUABERIX.Common.Models.QuoteCode>();
            subscribeQuoteBlockingCollection = new BlockingCollection<QuoteSnapshot>();
            subscribeQuoteDictionary = new Dictionary<string, QuoteSnapshot>();
            subscribeQueue = new BlockingCollection<string>();

            // The two snapshot consumers run for the life of the screen, over the queues made above.
            SubscribeShapshotMessage();
            // int.Parse throws a FormatException if the constant is not an integer string.
            TradeMenuId = int.Parse(Constant.TOOL_ETF_AUTO_ARBITRAGE);
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Drops the quote subscription for every code in subscribeQuoteList and passes this
            // screen as the subscriber.
            QuaberixContext.QuoteAdapter.CancelSubscribe(subscribeQuoteList, this);

            // Each timer may never have been created, hence the null checks; detaching the handler
            // after Stop keeps any further tick away from the closed screen.
            if (etfAutoWithdrawTimer != null)
            {
                etfAutoWithdrawTimer.Stop();
                etfAutoWithdrawTimer.Elapsed -= _AutoWithdrawTimer_Elapsed;
            }

            if (processTimeTimer != null)
            {
                processTimeTimer.Stop();
                processTimeTimer.Elapsed -= SaveMonitorTimer_Elapsed;
            }

            if (autoTriggerTimer != null)
            {
                autoTriggerTimer.Stop();
                autoTriggerTimer.Elapsed -= EtfAutoArbitrageMonitorTimer_Elapsed;
            }

            // The keys are copied to an array so the loop walks a fixed set while other threads
            // may still change the concurrent dictionary.
            string[] monitorKeys = monitorInfoDictionary.Keys.ToArray();
            for (int i = 0; i < monitorKeys.Length; i++)
            {
                ETFAutoArbitrageMonitorInfo monitorInfo = monitorInfoDictionary[monitorKeys[i]];
                // Clears the monitoring flag and trigger count of every monitored code, and
                // RefreshMonitorInfos then pushes the change to the view.
                monitorInfo.ETFMonitorInfo.IsMonitor = false;
                monitorInfo.ETFMonitorInfo.TriggerCount = 0;
            }

            RefreshMonitorInfos();

            long[] processNos = processInfoDictionary.Keys.ToArray();
            for (int i = 0; i < processNos.Length; i++)
            {
                ETFAutoArbitrageProcessInfo processInfo = processInfoDictionary[processNos[i]];
                // Only running processes get an end time, so processes that have already finished
                // keep theirs.
                if (processInfo.ETFProcessInfo.IsStart)
                {
                    processInfo.ETFProcessInfo.IsStart = false;
                    processInfo.ETFProcessInfo.EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }

            RefreshProcessInfos();
        }

        private void SubscribeEvents()
        {
            //行情推送
            QuaberixContext.QuoteAdapter.OnPublished += DoSnapshotReceive;

            EventAggregator.GetEvent<PubSubEvent<PreInitMessage>>().Subscribe(DoPlugin_PreInit);

            EventAggregator.GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(DoPlugin_PostInit);

            // The entrust update handler runs on a background thread rather than the publisher's
            // thread.
            EventAggregator.GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(DoPlugin_EntrustUpdate, null, ThreadOption.BackgroundThread);

            //下单成交回报
            UfxCallback.OnErrorResponse += AutoWithdrawHandler;
        }

        /// <summary>
        /// The first response whose RequestId is registered links its EntrustNo to the process, and
        /// TryAdd keeps the first link if a duplicate arrives. For example, request 17 registered
        /// for process 5 and a response with RequestId 17 and EntrustNo "3001" adds "3001"→5. A
        /// later report for "3001" with any RequestId then reaches process 5; reports for unknown
        /// entrust numbers are ignored.
        /// </summary>
        private void UfxCallback_OnEntrustResponse(EntrustQryResponse entrust)
        {
            if (entrustNoProcessDictionary.TryGetValue(entrust.RequestId, out ETFAutoArbitrageEntrustInfo etfAutoArbitrageEntrustInfo))
            {
                entrustNoProcessNoDictionary.TryAdd(entrust.EntrustNo, etfAutoArbitrageEntrustInfo.ProcessNo);
            }

            if (entrustNoProcessNoDictionary.ContainsKey(entrust.EntrustNo))
            {
                long processNo = entrustNoProcessNoDictionary[entrust.EntrustNo];
                string direction = processInfoDictionary[processNo].ETFProcessInfo.Direction;
                string status = processInfoDictionary[processNo].ETFProcessInfo.Status;

                WriteLog(string.Format("委托号:{0} 委托状态{1} 委托数量:{2} 委托价格:{3} 成交价格:{4} 成交数量:{5} 成交金额:{6}", entrust.EntrustNo, entrust.EntrustStatus,
                                        entrust.EntrustAmount, entrust.EntrustPrice, entrust.BusinessPrice, entrust.BusinessAmount, entrust.BusinessBalance));

                // Direction is compared by the enum member's name text. Any other direction routes
                // nothing, but the process is still refreshed and flagged as changed.
                if (direction == OperationType.组合买入.ToString())
                    ProcessBuyEntrust(processNo, status, entrust);
                else if (direction == OperationType.组合卖出.ToString())
                    ProcessSellEntrust(processNo, status, entrust);

                getProcessInfo(processNo);

                if (!isProcessChange)
                    isProcessChange = true;
            }
        }

        /// <summary>
        /// For a buy, the status chooses the handler: ComponentBuying goes to the component
        /// handler, ETFPurchasing to the purchase/redeem update, and any other status to the ETF
        /// code update.
        /// </summary>
        private void ProcessBuyEntrust(long processNo, string status, EntrustQryResponse entrust)
        {
            if (status == "ComponentBuying")
            {
                HandleComponentEntrust(processNo, entrust);
                return;
            }

            if (status == "ETFPurchasing")
            {
                UpdatePurchaseRedeemEntrust(processNo, entrust);
                return;
            }

            UpdateETFCodeEntrust(processNo, entrust);
        }

        /// <summary>
        /// For a sell, ETFBuying goes to the ETF code update, ETFRedeeming to the purchase/redeem
        /// update, and any other status to the component handler.
        /// </summary>
        private void ProcessSellEntrust(long processNo, string status, EntrustQryResponse entrust)
        {
            if (status == "ETFBuying")
            {
                UpdateETFCodeEntrust(processNo, entrust);
                return;
            }

            if (status == "ETFRedeeming")
            {
                UpdatePurchaseRedeemEntrust(processNo, entrust);
                return;
            }

            HandleComponentEntrust(processNo, entrust);
        }

        private void HandleComponentEntrust(long processNo, EntrustQryResponse entrust)
        {
            ETFAutoArbitrageProcessInfo processInfo;
            // A process number or stock code that is not found ends the call quietly.
            if (!processInfoDictionary.TryGetValue(processNo, out processInfo))
                return;

            // The entrust is added to the process's own entrust map before any component check, so
            // it counts toward the balance totals even if its code is not a component.
            AddEntrustInfo(processInfo.EntrustInfoDictionary, entrust);

            Dictionary<string, ETFComponentInfo> componentInfoDictionary = processInfo.ComponentInfoDictionary;
            ETFProcessInfo etfProcessInfo = processInfo.ETFProcessInfo;

            ETFComponentInfo componentInfo;
            if (!componentInfoDictionary.TryGetValue(entrust.StockCode, out componentInfo))
                return;

            // Each entrust number is kept once, so repeated reports for the same order are not
            // counted twice.
            if (!componentInfo.ComponentEntrustNos.Contains(entrust.EntrustNo))
                componentInfo.ComponentEntrustNos.Add(entrust.EntrustNo);

            int remainAmount = 0;
            int dealAmount = 0;

            // Totals are rebuilt from scratch over all of this component's orders each time.
            // Orders not found in SecuUser.TradeData.EntrustDictionary add nothing.
            for (int i = 0; i < componentInfo.ComponentEntrustNos.Count; i++)
            {
                string entrustNo = componentInfo.ComponentEntrustNos[i];
                EntrustQryResponse componentEntrust;
                if (SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out componentEntrust))
                {
                    // Orders with status '9' add no remaining amount, but their dealt amount still
                    // counts.
                    if (componentEntrust.EntrustStatus != '9')
                        remainAmount += componentEntrust.EntrustAmount - componentEntrust.WithdrawAmount;

                    dealAmount += componentEntrust.BusinessAmount;
                }
            }

            lock (componentLocker)
            {
                // Example with CalculateEntrustAmount 1000: order A has 600 entrusted, none
                // withdrawn and 200 dealt; order B has status '9' and 100 dealt. That gives remain
                // 600 and deal 300, so EntrustAmount is 400, DealAmount is 300 and WaitAmount is
                // 1000-400-300, which is 300.
                componentInfo.EntrustAmount = componentInfo.CalculateEntrustAmount - remainAmount;
                componentInfo.DealAmount = dealAmount;
                componentInfo.WaitAmount = componentInfo.CalculateEntrustAmount - componentInfo.EntrustAmount - componentInfo.DealAmount;
            }

            // Double division: 300/1000 gives 0.3, which is logged as a P2 percentage. A zero
            // CalculateEntrustAmount gives infinity or NaN instead of throwing.
            componentInfo.Schedule = (double)componentInfo.DealAmount / componentInfo.CalculateEntrustAmount;

            // Counts every component of the process that IsComponentComplete accepts, not just the
            // one this report is about.
            int completeCount = componentInfoDictionary.Values.Count(IsComponentComplete);

            addAutoArbitrageLog(processNo, true, componentInfo.ComponentCode, string.Format("Progress: {0}", string.Format("{0:P2}", componentInfo.Schedule)));

            // The status and trade type must both match; otherwise only the progress log line is
            // written.
            if (etfProcessInfo.Status == "ComponentBuying" && etfProcessInfo.TradeType == "ComponentBuy")
            {
                etfProcessInfo.CompleteCount = completeCount;

                // The phase is done when the complete count equals the number of components
                // entrusted.
                if (completeCount == etfProcessInfo.EntrustCount)
                {
                    etfProcessInfo.Status = "ComponentBuyComplete";
                    etfAutoWithdrawTimer.Stop();
                    isAutoWithdrawing = false;
                    addAutoArbitrageLog(processNo, false, etfProcessInfo.ETFCode, "Component buying complete");

                    if (etfProcessInfo.IsStart)
                    {
                        addAutoArbitrageLog(processNo, false, etfProcessInfo.ETFCode, "Starting next step");
                        // Restarts the same ETF code, direction and process number; StartArbitrage
                        // picks the next step from the new status.
                        StartArbitrage(etfProcessInfo.ETFCode, etfProcessInfo.Direction, processNo);
                    }
                }
                else if (etfProcessInfo.Status == "ComponentBuying" && etfProcessInfo.IsStart && !isAutoWithdrawing && etfProcessInfo.IsBatchEntrustComplete)
                {
                    isProcessStart = true;
                    isAutoWithdrawing = true;
                    etfAutoWithdrawTimer.Start();
                }
            }
            else if (etfProcessInfo.Status == "ComponentSelling" && etfProcessInfo.TradeType == "ComponentSell")
            {
                etfProcessInfo.CompleteCount = completeCount;

                if (completeCount == etfProcessInfo.EntrustCount)
                {
                    // Selling the components is the last step, so the process is closed and its
                    // end time is stamped here.
                    etfProcessInfo.Status = "Completed";
                    etfProcessInfo.EndTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    etfProcessInfo.IsStart = false;

                    // balances[0] is the buy total and balances[1] the sell total, taken from
                    // every entrust of the process. For example, 10000 bought and 10050 sold gives
                    // an income of 50.
                    double[] balances = createAndGetETFComponentMonitorBalances2(processInfo.EntrustInfoDictionary);
                    etfProcessInfo.BuyBalance = balances[0];
                    etfProcessInfo.SellBalance = balances[1];
                    etfProcessInfo.IncomeBalance = etfProcessInfo.SellBalance - etfProcessInfo.BuyBalance;

                    etfAutoWithdrawTimer.Stop();
                    isAutoWithdrawing = false;
                    addAutoArbitrageLog(processNo, false, etfProcessInfo.ETFCode, "Component selling complete");
                    etfAccountNo = etfProcessInfo.EndTime;
                }
                else if (etfProcessInfo.Status == "ComponentSelling" && etfProcessInfo.IsStart && !isAutoWithdrawing && etfProcessInfo.IsBatchEntrustComplete)
                {
                    isProcessStart = true;
                    isAutoWithdrawing = true;
                    etfAutoWithdrawTimer.Start();
                }
            }
        }

        #endregion CommonMethod
    }
}
