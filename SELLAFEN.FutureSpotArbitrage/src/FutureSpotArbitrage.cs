/*
 * Hosts a WPF control for futures-spot arbitrage that wires a set of region objects (basis
 * monitor, solutions, trade and arbitrage monitors, account, holdings import, order actions) to a
 * trade adapter and to the quote adapter. OnOpened runs on a worker task once AccountChanged has
 * delivered both the B and the S account. It waits for the contract list, schedules a save at
 * 15:30, loads the regions' settings from JSON files under ArbitrageSettings, passes this control
 * to the regions through SetContainer and subscribes to quote session events. Most region
 * properties go through the Dispatcher so that worker task can read and replace them. Save writes
 * the same files back on close and at the scheduled time, and StartSetting reloads the template
 * settings and rebinds running solutions to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Dynamic;
using System.Threading;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using QUABERIX.Core;
using System.Windows.Threading;
using SELLAFEN.DataCenter;
using QUABERIX.Component.Quote;
using DevExpress.Xpf.Grid;
using System.Windows.Media;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 股指期货现货套利模块
    /// </summary>
    public class FutureSpotArbitrage : QCControl
    {
        /// <summary>
        /// Found by name in the control template in OnApplyTemplate; it stays null when the
        /// template has no element of that name, and InitChart allows for that.
        /// </summary>
        public QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick Chart { get; set; }

        private Button btn = null;
        Button btn2 = null;

        /// <summary>
        /// 触发器
        /// </summary>
        private object _triggerobj = new object();

        /// <summary>
        /// 交易通道
        /// </summary>
        public TradeAdapter TradeAdapter { get; set; }

        /// <summary>Model ID that the module's basket orders carry; the suspension orders write it with "_2" after it.</summary>
        public readonly string strategyId = "2016031615064515";

        private System.Threading.AutoResetEvent WaitCacheLostConnectEventHandler = new System.Threading.AutoResetEvent(false);

        public static readonly DependencyProperty FutureSpotSettingProperty;
        public static readonly DependencyProperty BuySellSuspensionProperty;
        public static readonly DependencyProperty BasisMonitorRegionProperty;
        public static readonly DependencyProperty SolutionsRegionProperty;
        public static readonly DependencyProperty ManualSolutionsRegionProperty;
        public static readonly DependencyProperty TemplateRegionProperty;
        public static readonly DependencyProperty HoldInfoImportRegionProperty;
        public static readonly DependencyProperty AccountRegionProperty;
        public static readonly DependencyProperty TradeMonitorRegionProperty;
        public static readonly DependencyProperty ArbitrageMonitorRegionProperty;
        public static readonly DependencyProperty IsSetEnabledProperty;

        /// <summary>
        /// The one-time action created by StartTimeToCloseTradeChanel that calls Save at 15:30. It
        /// is checked there so a second uncancelled action is not added, and it is cancelled in
        /// OnClosed.
        /// </summary>
        private Timeout _timeout;

        static FutureSpotArbitrage()
        {
            FutureSpotSettingProperty = DependencyProperty.Register("FutureSpotSetting", typeof(FutureSpotSetting), typeof(FutureSpotArbitrage));
            BuySellSuspensionProperty = DependencyProperty.Register("BuySellSuspension", typeof(BuySellSuspension), typeof(FutureSpotArbitrage));
            // The defaults given through FrameworkPropertyMetadata are single instances created
            // once in this static constructor, so every FutureSpotArbitrage that never sets the
            // property shares the same BasisMonitor, Solutions, dictionary and other region
            // objects.
            BasisMonitorRegionProperty =DependencyProperty.Register("BasisMonitorRegion", typeof(BasisMonitor), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new BasisMonitor()));
            SolutionsRegionProperty = DependencyProperty.Register("SolutionsRegion", typeof(Solutions), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new Solutions()));
            ManualSolutionsRegionProperty = DependencyProperty.Register("ManualSolutionsRegion", typeof(ManualSolutions), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new ManualSolutions()));
            TemplateRegionProperty = DependencyProperty.Register("TemplateRegion", typeof(Dictionary<string, TemplateItem>), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new Dictionary<string, TemplateItem>()));
            HoldInfoImportRegionProperty = DependencyProperty.Register("HoldInfoImportRegion", typeof(HoldInfoImport), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new HoldInfoImport()));
            AccountRegionProperty = DependencyProperty.Register("AccountRegion", typeof(AccountInfo), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new AccountInfo()));
            TradeMonitorRegionProperty = DependencyProperty.Register("TradeMonitorRegion", typeof(TradeMonitor), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new TradeMonitor()));
            ArbitrageMonitorRegionProperty = DependencyProperty.Register("ArbitrageMonitorRegion", typeof(ArbitrageMonitor), typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(new ArbitrageMonitor()));
            IsSetEnabledProperty = DependencyProperty.Register("IsSetEnabled", typeof(bool), typeof(FutureSpotArbitrage), new PropertyMetadata(true));

            // Points the default style key at this type so the control takes the theme style keyed
            // by FutureSpotArbitrage, whose template has to supply the Chart and btn elements that
            // OnApplyTemplate looks up by name.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FutureSpotArbitrage), new FrameworkPropertyMetadata(typeof(FutureSpotArbitrage)));
        }

        public FutureSpotArbitrage()
        {
        }
        /// <summary>
        /// 系统通用设置
        /// </summary>
        public FutureSpotSetting FutureSpotSetting
        {
            // Reads through Dispatcher.Invoke so the getter also works from the worker task that
            // runs OnOpened; on the UI thread Invoke runs the delegate inline. The other
            // Dispatcher-wrapped properties below follow the same pattern for get and set.
            get
            {
                FutureSpotSetting monitor = null;
                this.Dispatcher.Invoke(() =>
                {
                    monitor = (FutureSpotSetting)this.GetValue(FutureSpotSettingProperty);
                });
                return monitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(FutureSpotSettingProperty, value);
                });
            }
        }
        /// <summary>
        /// 买卖禁行设置
        /// </summary>
        public BuySellSuspension BuySellSuspension
        {
            get
            {
                BuySellSuspension monitor = null;
                this.Dispatcher.Invoke(() =>
                {
                    monitor = (BuySellSuspension)this.GetValue(BuySellSuspensionProperty);
                }, DispatcherPriority.Send);
                return monitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(BuySellSuspensionProperty, value);
                });
            }
        }

        /// <summary>
        /// 基监监视  转换分解 远月分解 修改比例 修改阈值 移仓分解
        /// </summary>
        public HoldInfoImport HoldInfoImportRegion
        {
            get
            {
                HoldInfoImport monitor = null;
                this.Dispatcher.Invoke(() =>
                {
                    monitor = (HoldInfoImport)this.GetValue(HoldInfoImportRegionProperty);
                });
                return monitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(HoldInfoImportRegionProperty, value);
                });
            }
        }
        /// <summary>
        /// 基监监视
        /// </summary>
        public BasisMonitor BasisMonitorRegion
        {
            get
            {
                BasisMonitor monitor = null;
                this.Dispatcher.Invoke(() =>
                {
                    monitor = (BasisMonitor)this.GetValue(BasisMonitorRegionProperty);
                });
                return monitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(BasisMonitorRegionProperty, value);
                });
            }
        }
        /// <summary>
        /// 交易监视
        /// </summary>
        public TradeMonitor TradeMonitorRegion
        {
            get
            {
                TradeMonitor TradeMonitorRegion = null;
                this.Dispatcher.Invoke(() =>
                {
                    TradeMonitorRegion = (TradeMonitor)this.GetValue(TradeMonitorRegionProperty);
                });
                return TradeMonitorRegion;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(TradeMonitorRegionProperty, value);
                });
            }
        }

        /// <summary>
        /// Unlike its neighbours, this property calls GetValue and SetValue directly, so it can
        /// only be used on the UI thread; WPF raises InvalidOperationException from other threads.
        /// </summary>
        public  ManualSolutions ManualSolutionsRegion
        {
            get
            {
                return (ManualSolutions)this.GetValue(ManualSolutionsRegionProperty);
            }
            set
            {
                this.SetValue(ManualSolutionsRegionProperty, value);
            }
        }

        /// <summary>
        /// 投组监视
        /// </summary>
        public Solutions SolutionsRegion
        {
            get
            {
                Solutions TradeMonitorRegion = null;
                this.Dispatcher.Invoke(() =>
                {
                    TradeMonitorRegion = (Solutions)this.GetValue(SolutionsRegionProperty);
                });
                return TradeMonitorRegion;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(SolutionsRegionProperty, value);
                });
            }
        }

        /// <summary>
        /// 套利监视
        /// </summary>
        public ArbitrageMonitor ArbitrageMonitorRegion
        {
            get
            {
                ArbitrageMonitor arbitragemonitor = null;
                this.Dispatcher.Invoke(() =>
                {
                    arbitragemonitor = (ArbitrageMonitor)this.GetValue(ArbitrageMonitorRegionProperty);
                }, DispatcherPriority.Send);
                return arbitragemonitor;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(ArbitrageMonitorRegionProperty, value);
                });
            }
        }
        /// <summary>
        /// 账户
        /// </summary>
        public AccountInfo AccountRegion
        {
            get
            {
                AccountInfo account = null;
                this.Dispatcher.Invoke(() =>
                {
                    account = (AccountInfo)this.GetValue(AccountRegionProperty);
                });
                return account;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(AccountRegionProperty, value);
                });
            }
        }

        /// <summary>
        /// StartSetting clears this dictionary, and TradeAdapter_CloseEventHandler takes a snapshot
        /// of its values.
        /// </summary>
        public Dictionary<string,TemplateItem> TemplateRegion
        {
            get
            {
                Dictionary<string, TemplateItem> account = null;
                this.Dispatcher.Invoke(() =>
                {
                    account = (Dictionary<string, TemplateItem>)this.GetValue(TemplateRegionProperty);
                });
                return account;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.SetValue(TemplateRegionProperty, value);
                });
            }
        }

        public bool IsSetEnabled
        {
            // Also bypasses the Dispatcher, so it is UI-thread only; its default of true comes
            // from the static constructor.
            get { return (bool)GetValue(IsSetEnabledProperty); }
            set { this.SetValue(IsSetEnabledProperty, value); }
        }

        public OrderActionRegion OrderActionRegion { get; set; }
        /// <summary>
        /// Filled by WaitTradeApiInitFinish, and left null or empty when every query in that method
        /// fails.
        /// </summary>
        public List<ContractCodeQueryResponse> ContractCodes { get; private set; }
        /// <summary>
        /// 账户实例
        /// </summary>
        private Account _holdAccount { get; set; }
        /// <summary>
        /// Together with _holdAccount, this is set by AccountChanged. OnOpened returns at once
        /// until both are non-null.
        /// </summary>
        private Account _cashAccount { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The adapter, order-action region and FsGeneral created here are the objects
            // InitController later works with, so the template has to be applied before OnOpened
            // reaches InitController.
            this.TradeAdapter = new TradeAdapter();
            this.Chart = this.Template.FindName(nameof(Chart), this) as QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick;
            this.OrderActionRegion = new OrderActionRegion();
            FsGeneral = new FsGeneral();

            InitChart();
            // The button opens the settings dialog through StartSetting.
            btn = this.Template.FindName(nameof(btn), this) as Button;
            btn.Click += Btn_Click;
        }

        protected override Response AccountChanged(Account account)
        {
            // Type B fills the hold account and type S the cash account. Any other type is
            // ignored, but a Response is still returned.
            if (account.AccountType == OptionGroupAccountType.B)
            {
                _holdAccount = account;
            }
            else if (account.AccountType == OptionGroupAccountType.S)
            {
                _cashAccount = account;
            }
            // Every account change that arrives after both are known starts another OnOpened run.
            // The lock inside OnOpened makes these runs wait for each other instead of
            // overlapping.
            if (_holdAccount != null && _cashAccount != null)
            {
                StartOnOpened();
            }
            return new Response();
        }

        private void StartOnOpened()
        {
            // OnOpened runs on a thread-pool task. The continuation fires only on a fault: it logs
            // the aggregate exception and clears IsBusy, which a successful OnOpened clears itself
            // at its end.
            System.Threading.Tasks.Task.Factory.StartNew(OnOpened).ContinueWith(t =>
            {
                SELLAFENUserContext.Logger.LogError(t.Exception.ToString());
                this.IsBusy = false;
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        protected override void ManualRefreshed()
        {
            base.ManualRefreshed();
        }
        public override Account GetAccount(OptionGroupAccountType accountType)
        {
            // Returns the account that AccountChanged stored for B or S, which is null until that
            // account has arrived. Any other type logs an error and returns null.
            switch (accountType)
            {
                case OptionGroupAccountType.B:
                    return _holdAccount;
                case OptionGroupAccountType.S:
                    return _cashAccount;
                default:
                    this.LogRegion.AddLog("未知账户类型", TORREBEX.Log.HSLogLevel.Error);
                    return null;
            }
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        public void Save()
        {
            // The whole save runs on the UI thread because it reads Dispatcher-bound regions. All
            // steps share one try, so an exception in one step skips the steps after it, and it is
            // logged rather than rethrown. TradeAdapter.json is the same file that
            // FirstLoadLSolutionsFromFie reads on start.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    string path = "";
                    path = System.IO.Path.Combine(GetRootPath(), @"ArbitrageSettings\TradeAdapter.json");
                    this.TradeAdapter.Save(path);
                    this.OrderActionRegion.Save();
                    HoldInfoImportRegion.Save();
                    this.BuySellSuspension.Save();
                    ArbitrageMonitorRegion.ArbitrageInfoRegion.ArbitrageDataObj.Save();
                    SolutionsRegion.Save();
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogError(ex.ToString());
                }
            });
        }

        int index = 0;
        public void QueryTest()
        {
            // Each call moves the sample time three seconds further past 9:30 today, so the first
            // call plots at 9:30:03 and the second at 9:30:06. The first series gets a random
            // value from 10 to 19, and the other two get values from 20 to 24.
            index += 3;
            Random ra = new Random();
            DateTime d1;
            d1 = DateTime.Now.Date.AddHours(9).AddMinutes(30).AddSeconds(index);
            Chart.AddPoint(new List<SpreadsInfo> {            
                new SpreadsInfo { Name = "平/现", Value = ra.Next(10, 20), DateTime = d1 },
                new SpreadsInfo { Name = "次月/现", Value = ra.Next(20, 25), DateTime = d1 },
                new SpreadsInfo { Name = "平均基差", Value = ra.Next(20, 25), DateTime = d1 },
            }, "平均基差");
        }

        /// <summary>
        /// Created in OnApplyTemplate, given this control in InitController, and closed last in
        /// OnClosed.
        /// </summary>
        private FsGeneral FsGeneral { get; set; }

        private void InitChart()
        {
            if (Chart == null) return;
            // Registers three coloured series. Their names must match the Name values passed to
            // Chart.AddPoint, as in QueryTest.
            Chart.SetSymbol(new List<SpreadSeries> {
                     new SpreadSeries { LineColor = Colors.Red, Name = "平/现" },
                     new SpreadSeries { LineColor = Colors.Blue, Name = "次月/现" },
                     new SpreadSeries { LineColor = Colors.Yellow, Name = "平均基差" }
             }, "平均基差");
        }

        public void ClearChart()
        {

        }


        private void InitController()
        {
            // InitController runs after all the loaders in OnOpened, so the regions it binds are
            // the ones just read from file. The CloseEventHandler subscription goes to whichever
            // TradeAdapter instance FirstLoadLSolutionsFromFie left in place.
            FsGeneral.SetContainer(this);
            BasisMonitorRegion.SetContainer(this);
            SolutionsRegion.SetContainer(this);
            AccountRegion.SetContainer(this);
            HoldInfoImportRegion.SetContainer(this);
            TradeMonitorRegion.SetContainer(this);
            ArbitrageMonitorRegion.SetContainer(this);
            OrderActionRegion.SetContainer(this);
            this.TradeAdapter.CloseEventHandler += TradeAdapter_CloseEventHandler;
        }

        /// <summary>
        /// 暂停所有套利
        /// </summary>
        void TradeAdapter_CloseEventHandler()
        {
            // Only the log entry and the read of TemplateRegion run on the UI thread. ToList takes
            // a snapshot of the template values, so the loop below does not enumerate the
            // dictionary itself.
            List<TemplateItem> list = new List<TemplateItem>();
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.LogRegion.AddLog("断开交易链接，双击回防投组", TORREBEX.Log.HSLogLevel.Error);
                list = this.TemplateRegion.Values.ToList();
            }));
            foreach (var item in list)
            {
                // Each solution is put back into its startable state (IsStart true, IsStop false,
                // grid and combobox enabled). Then the template's list is emptied, so the template
                // no longer refers to those solutions.
                foreach (var solutionsitem in item.SolutionsList)
                {
                    solutionsitem.IsStart = true;
                    solutionsitem.IsStop = false;
                    solutionsitem.IsEnableDataGrid = true;
                    solutionsitem.SolutionComboboxState = true;
                }
                item.SolutionsList.Clear();
            }
        }

        private void WaitTradeApiInitFinish()
        {
            // Polls every 500 ms until the contract list is non-empty. trycount is tested after it
            // is incremented, so the sixth empty result (about three seconds in) logs an
            // exception-level message and returns with ContractCodes still empty; OnOpened carries
            // on regardless. A successful query still sleeps once before the loop exits.
            int trycount = 0;
            while (ContractCodes == null || ContractCodes.Count == 0)
            {
                ContractCodes = SELLAFEN.DataCenter.SELLAFENContext.EntrustData.QueryAllContractCode();
                Thread.Sleep(500);
                trycount++;
                if (trycount > 5 && (ContractCodes == null || ContractCodes.Count == 0))
                {
                    this.LogRegion.AddLog("查询所有合约列表失败，请检查交易通道或轧差模块", TORREBEX.Log.HSLogLevel.Exception);
                    return;
                }
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            StartSetting();
        }

        protected override void OnOpened()
        {
            // OnOpened runs on a worker task and loads the regions from there, so DevExpress grid
            // threading detection is switched off globally before that work begins.
            DevExpress.Xpf.Core.DXGridDataController.DisableThreadingProblemsDetection = true;
            BusyText = "界面初始化中...";
            // The lock serialises runs started by AccountChanged and by market re-initialisation.
            // The early return for a missing account leaves the method before the IsBusy reset at
            // its end.
            lock (_triggerobj)
            {
                if (_holdAccount == null || _cashAccount == null) return;
                this.BusyText = "界面初始化中,请先登录交易通道...";
                // The order matters. The contract list is awaited first, then settings, holdings,
                // order records and the trade adapter are loaded. The adapter is replaced before
                // SetTradeApi and InitController, so both of them act on the loaded instance.
                WaitTradeApiInitFinish();
                StartTimeToCloseTradeChanel();
                this.BusyText = "界面初始化中,正在初始化界面...";
                FirstLoadSettingDataFromFile();
                this.BusyText = "界面初始化中,正在读取相关参数...";
                this.FutureSpotSetting = FirstLoadFutureSpotSettingFromFile();
                this.BusyText = "界面初始化中,正在导入持仓文件...";
                HoldInfoImportRegion = FirstLoadHoldInfoImportRegionFromFile();
                LoadAutoRecordFromFile();
                FirstLoadLSolutionsFromFie();
                this.TradeAdapter.SetTradeApi();
                this.BusyText = "界面初始化中,正在导入设置内容...";
                InitController();
                AccountRegion.UpdateAccount();
                // Removing each handler before adding it keeps a single subscription per handler,
                // even though OnOpened can run many times.
                QuaberixContext.QuoteAdapter.OnSessionStatusChanged -= QuoteAdapter_OnSessionStatusChanged;
                QuaberixContext.QuoteAdapter.OnSessionStatusChanged += QuoteAdapter_OnSessionStatusChanged;
                QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;
                QuaberixContext.QuoteAdapter.OnMarketInitialized += QuoteAdapter_OnMarketInitialized;
                // The holdings monitor and the cash-component entrust record are set up last,
                // after InitController has given every region its container.
                TradeMonitorRegion.SecuHoldMonitorRegion.OnLoaded();
                TradeMonitorRegion.SecuEntrustMonitorRegion.Init(Path.Combine(GetRootPath(),@"ArbitrageSettings/CashCompEntrustRecord.json"));
            }
            this.IsBusy = false;
        }

        void QuoteAdapter_OnMarketInitialized(object sender, ServerInfo serverInfo, MarketInfo marketInfo)
        {
            // Only market codes that contain one of the two literals trigger a rebuild; every
            // other market is ignored.
            if (!marketInfo.MarketCode.Contains("中金所") && !marketInfo.MarketCode.Contains("[unreadable]"))
            {
                return;
            }
            // Re-initialisation runs on a worker thread, like the start from AccountChanged.
            this.Dispatcher.Invoke(() =>
            {
                this.BusyText = "正在重新初始化，请稍后...";
            });
            // The full OnOpened sequence runs again, reloading the files and renewing the
            // subscriptions. If a run is already in progress, this one waits on its lock.
            StartOnOpened();
        }


        private bool CloseRegion(Action close)
        {
            // Wraps one region's close action. A failure is logged and reported as false, and
            // OnClosed goes on to the next region.
            try
            {
                close();
                return true;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogError(ex.ToString());
                return false;
            }
        }

        protected override void OnClosed()
        {
            // Saves before anything is torn down, so the files hold the state from just before
            // close.
            this.Save();
            bool closed = true;
            try
            {
                QuaberixContext.QuoteAdapter.OnSessionStatusChanged -= QuoteAdapter_OnSessionStatusChanged;
                QuaberixContext.QuoteAdapter.OnMarketInitialized -= QuoteAdapter_OnMarketInitialized;
                // Cancels the pending 15:30 save, since Save has already run above.
                if (_timeout != null)
                {
                    _timeout.Cancel();
                }
                // closed &= stays false once any region fails. For example, if only AccountRegion
                // throws, the other seven still close but the success message is not written.
                closed &= CloseRegion(() => BasisMonitorRegion.OnClosed());
                closed &= CloseRegion(() => SolutionsRegion.OnClosed());
                closed &= CloseRegion(() => ArbitrageMonitorRegion.OnClosed());
                closed &= CloseRegion(() => TradeMonitorRegion.OnClosed());
                closed &= CloseRegion(() => AccountRegion.OnClosed());
                closed &= CloseRegion(() => OrderActionRegion.OnClosed());
                closed &= CloseRegion(() => ManualSolutionsRegion.OnClosed());
                closed &= CloseRegion(() => FsGeneral.OnClosed());
            }
            catch (Exception ex)
            {
                closed = false;
                SELLAFENUserContext.Logger.LogError(ex.ToString());
            }
            finally
            {
                // The success warning is written only when every region closed and nothing outside
                // CloseRegion threw.
                if (closed)
                {
                    SELLAFENUserContext.Logger.LogWarn("套利监控模块关闭层序成功。");
                }
            }
        }

        void QuoteAdapter_OnSessionStatusChanged(object sender, ServerInfo svrinfo, MarketInfo marketInfo, SessionStatus status)
        {
            try
            {
                // The same two-literal market filter as in QuoteAdapter_OnMarketInitialized; other
                // markets return straight away.
                if (!marketInfo.MarketCode.Contains("中金所") && !marketInfo.MarketCode.Contains("[unreadable]"))
                {
                    return ;
                }
                string statusc = "";
                switch (status)
                {
                    case SessionStatus.Disconnected:
                        {
                            statusc = "[未连接]";
                        }
                        break;
                    case SessionStatus.Connected:
                        {
                            statusc = "[已连接]";


                            // On reconnect every basis monitor item unsubscribes first and then
                            // subscribes again, so its quote subscription is renewed for the new
                            // session.
                            foreach (var item in BasisMonitorRegion.BasisMonitorItems)
                            {
                                item.UnMonitorSubscribe();
                                item.MonitorSubscribe();
                            }

                        }
                        break;
                    case SessionStatus.Halt:
                        {
                            statusc = "[中断]";
                        }
                        break;
                    case SessionStatus.Closed:
                        {
                            statusc = "[关闭]";
                        }
                        break;
                    default:
                        {
                            statusc = "[未知状态]";
                        }
                        break;
                }

                // Every status, Connected included, is logged at Error level on the UI thread, as
                // the market name followed by the bracketed status text.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.LogRegion.AddLog(marketInfo.Name + "链接状态为" + statusc, TORREBEX.Log.HSLogLevel.Error);                  
                }));

            }
            catch
            {
                // Any exception in the handler ends here with this log entry and is not rethrown.
                this.LogRegion.AddLog("响应行情变更时产生异常", TORREBEX.Log.HSLogLevel.Error);
            }
        }


        /// <summary>
        /// 起始数据导入
        /// </summary>
        private HoldInfoImport FirstLoadHoldInfoImportRegionFromFile()
        {
            // A null result from JsonHelper.Read is replaced by a default HoldInfoImport. Either
            // way the region is bound to this control before it is returned, so the caller never
            // gets null.
            string path = Path.Combine(GetRootPath(), @"ArbitrageSettings\HoldInfoImport.json");
            HoldInfoImport HoldInfoImport = JsonHelper.Read<HoldInfoImport>(path);

            if (HoldInfoImport == null)
            {
                HoldInfoImport = new HoldInfoImport();
            }
            HoldInfoImport.SetContainer(this);
            return HoldInfoImport;
        }

        /// <summary>
        /// 自动操作记录导入
        /// </summary>
        private void LoadAutoRecordFromFile()
        {
            try
            {
                // Order records are kept only for the day they were saved. If the file's SaveTime
                // is from another day, the in-memory region is saved over the file, dropping the
                // old records, and a failure there is ignored. If SaveTime is from today, its
                // OrderDic is adopted and SaveTime is set to now. A null read changes nothing.
                string path1 = Path.Combine(GetRootPath(), @"ArbitrageSettings\OrderActionRegion.json");
                var OrderActionRegion = JsonHelper.Read<OrderActionRegion>(path1);
                if (OrderActionRegion != null)
                {
                    if (OrderActionRegion.SaveTime.Date != System.DateTime.Now.Date)
                    {
                        try
                        {
                            this.OrderActionRegion.Save();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        this.OrderActionRegion.OrderDic = OrderActionRegion.OrderDic;
                        this.OrderActionRegion.SaveTime = System.DateTime.Now;
                    }
                }
            }
            catch
            {
                // Import errors are logged on the UI thread and not rethrown, so OnOpened
                // continues.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.LogRegion.AddLog("自动操作记录导入失败", TORREBEX.Log.HSLogLevel.Error);
                }));
            }
        }

        private void StartTimeToCloseTradeChanel()
        {
            // δ is the time left until 15:30 today. At 14:00 it is 1.5 hours, so a one-time Save
            // is scheduled for 15:30; after 15:30 it is negative and nothing is scheduled. An
            // action that is still pending and uncancelled is kept, so repeated OnOpened runs do
            // not stack up timers.
            TimeSpan δ = DateTime.Now.Date.AddHours(15.5) - DateTime.Now;
            if (δ.TotalMilliseconds < 0)
            {
                return;
            }
            if (_timeout != null && !_timeout.Cancelled)
            {
                return;
            }
            _timeout = SELLAFEN.DataCenter.SELLAFENContext.Timer.AddOneTimeAction(δ, (a) => Save());

        }

        private void FirstLoadLSolutionsFromFie()
        {
            string path = Path.Combine(GetRootPath(), @"ArbitrageSettings\TradeAdapter.json");
            TradeAdapter localad = JsonHelper.Read<TradeAdapter>(path);
            if (localad != null)
            {
                // The adapter from OnApplyTemplate has its token cancelled before the adapter read
                // from TradeAdapter.json replaces it.
                this.TradeAdapter.CancelTaskToken.Cancel();
                this.TradeAdapter = localad;
            }
            // If GetID returns an integer type, IDs from 10000000 to 19999999 divide to 1 and are
            // kept. For example, 10000523 stays, while 523 divides to 0 and SetInitID(10000000) is
            // called.
            if ((this.TradeAdapter.GetID() / 10000000) != 1)
            {
                this.TradeAdapter.SetInitID(10000000);
            }
            // The adapter's order IDs are then loaded from their own file under the root path.
            this.TradeAdapter.LoadTradeAdapterOrderId(GetRootPath(), @"ArbitrageSettings/TradeAdapterOrderId.json");
        }


        private FutureSpotSetting FirstLoadFutureSpotSettingFromFile()
        {
            string path = Path.Combine(GetRootPath(), @"ArbitrageSettings\FutureSpotSetting.json");
            FutureSpotSetting FutureSpotSetting = JsonHelper.Read<FutureSpotSetting>(path);

            // A null result becomes a default setting. StartSetting also calls this method to give
            // the dialog a fresh copy from disk, so a cancelled dialog leaves the live
            // FutureSpotSetting unchanged.
            if (FutureSpotSetting == null)
            {
                FutureSpotSetting = new FutureSpotSetting();
            }
            FutureSpotSetting.SetContainer(this);
            return FutureSpotSetting;
        }

        /// <summary>
        /// 买卖禁行设置导入
        /// </summary>
        private void FirstLoadSettingDataFromFile()
        {
            // Runs on the UI thread, where the nested Dispatcher calls in the BuySellSuspension
            // getter and setter execute inline. A null read is replaced with a new instance before
            // SetContainer is called.
            Dispatcher.Invoke(() =>
            {
                string path = Path.Combine(GetRootPath(), "[unreadable]");
                this.BuySellSuspension = JsonHelper.Read<BuySellSuspension>(path);
                if (this.BuySellSuspension == null)
                {
                    this.BuySellSuspension = new BuySellSuspension();
                }
                this.BuySellSuspension.SetContainer(this);
            });
        }

        /// <summary>
        /// 参数设置
        /// </summary>
        private void StartSetting()
        {
            this.LogRegion.AddLog("运维模块自动操作检测初始化", TORREBEX.Log.HSLogLevel.Info);
            dynamic UIObj = new ExpandoObject();
            UIObj.ResizeMode = ResizeMode.NoResize;
            UIObj.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            UIObj.Width = 700;
            UIObj.Height = 620;
            UIObj.Title = "读取设置";
            // The dialog edits a copy read fresh from file. Only when ShowChildWindow returns true
            // is that copy adopted and the templates rebuilt.
            FutureSpotSetting FutureSpotSettingObj = FirstLoadFutureSpotSettingFromFile();
            var value = WindowHelper.ShowChildWindow(WindowType, FutureSpotSettingObj, SELLAFEN.FutureSpotArbitrage.Themes.FutureSpotThemeKeys.FutureSpotSettingTemplateKey, UIObj);

            if (value == true)
            {
                this.FutureSpotSetting = FutureSpotSettingObj;
                // Every basis monitor task is cancelled, and the monitor list and TemplateRegion
                // are cleared, before any solution is bound to the new templates.
                foreach (var item in BasisMonitorRegion.BasisMonitorItems)
                {
                    item.CancellationTask();      
                    this.LogRegion.AddLog("停止基差监视" + item.templateItem.templateSetting.Name + "[unreadable]", TORREBEX.Log.HSLogLevel.Info);         
                }
                BasisMonitorRegion.BasisMonitorItems.Clear();
                TemplateRegion.Clear();

                foreach (var item in SolutionsRegion.SolutionItems)
                {
                    // Solutions without a template, or flagged solutionIsNull, are skipped. For
                    // the rest, the new template with the same TemplateID is selected, saved to
                    // the basis monitor and restarted. A solution whose ID is not in the new list
                    // keeps IsStart true and IsStop false but is not restarted.
                    if (item.template == null || item.solutionIsNull)
                    {
                        continue;
                    }
                    var oldid = item.template.templateSetting.TemplateID;
                    item.IsStart = true;
                    item.IsStop = false;

                    foreach (var itemset in this.FutureSpotSetting.TemplateSet.TemplateList)
                    {
                        if (itemset.TemplateID == oldid)
                        {
                            item.SelectedTemplate = itemset;
                            item.SaveBasisMonitor();
                            item.RestartSolutions(itemset);
                            item.IsEnableDataGrid = true;
                        }
                    }
                }

                // Manual solutions are matched by TemplateID in the same way, and OpenPosition
                // then copies the new template's build or close parameters into their manual
                // fields.
                foreach (var item in SolutionsRegion.ManualSolutionsItems)
                {
                    if (item.template == null || item.solutionIsNull)
                    {
                        continue;
                    }
                    var oldid = item.template.templateSetting.TemplateID;
                    foreach (var itemset in this.FutureSpotSetting.TemplateSet.TemplateList)
                    {
                        if (itemset.TemplateID == oldid)
                        {
                            item.SelectedTemplate = itemset;
                            item.SaveBasisMonitor();
                            item.RestartSolutions(itemset);
                            OpenPosition(item, itemset);
                        }
                    }
                }
                

                // After rebinding, the template list, the default selection and the arbitrage info
                // template list are refreshed from the new settings.
                SolutionsRegion.GetTemplateList();
                SolutionsRegion.SeetInitSelected();
                ArbitrageMonitorRegion.ArbitrageInfoRegion.TemplateList = this.FutureSpotSetting.TemplateSet.TemplateList;
            }
        }

        void OpenPosition(SolutionsItem item,DetailTemplateSetting itemset)
        {
            // Compares the direction text exactly. 正向建仓 copies the Build settings; any other
            // value, null included, copies the Close settings.
            if (item.Direction == "正向建仓")
            {
                item.ManualSpotCom = itemset.BuildCloseSetting.BuildSpotCode.Name;
                item.ManualFutureCode = itemset.BuildCloseSetting.BuildFutureCode.ProdCode;
                item.ManualFutureNumber = itemset.BuildCloseSetting.BuildFutureAmount;
                item.ManualSpotNumber = itemset.BuildCloseSetting.BuildSpotAmount;
                item.ManualFutureHandicap = itemset.BuildCloseSetting.BuildFutureHandicap;
                item.ManualSpotHandicap = itemset.BuildCloseSetting.BuildSpotHandicap;
                item.ManualFutureHandicapOffset = itemset.BuildCloseSetting.BuildFutureHandicapOffset;
                item.ManualSpotHandicapOffset = itemset.BuildCloseSetting.BuildSpotHandicapOffset;
            }
            else
            {
                //平正向建仓
                item.ManualSpotCom = itemset.BuildCloseSetting.CloseSpot.Name;
                item.ManualFutureCode = itemset.BuildCloseSetting.CloseFutureCode.ProdCode;
                item.ManualFutureNumber = itemset.BuildCloseSetting.CloseFutureAmount;
                item.ManualSpotNumber = itemset.BuildCloseSetting.CloseSpotAmount;
                item.ManualFutureHandicap = itemset.BuildCloseSetting.CloseFutureHandicap;
                item.ManualSpotHandicap = itemset.BuildCloseSetting.CloseSpotHandicap;
                item.ManualFutureHandicapOffset = itemset.BuildCloseSetting.CloseFutureHandicapOffset;
                item.ManualSpotHandicapOffset = itemset.BuildCloseSetting.CloseSpotHandicapOffset;
            }
        }
    }
}
