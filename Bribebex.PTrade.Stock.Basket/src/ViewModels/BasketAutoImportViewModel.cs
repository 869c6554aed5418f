/*
 * Backs an automated basket-import trading screen that watches a folder for CSV files, reads
 * basket components from them and keeps per-account order state. The constructor reads saved
 * settings and the user's right string, prepares swap-account data when a swap user is logged in,
 * and configures a CSV watcher that stays switched off. OnOpened fills in the export path if
 * needed and reloads the data. OnClosed tears everything down in order: it stops the timer and
 * hotkeys, closes the export files and watcher, cancels running components outside simulate mode,
 * saves parameters and trade data, and detaches from account events.
 */
using DevExpress.Xpf.Core;
using TORREBEX.Log;
using TORREBEX.Plus;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.PTrade.Core.Models;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    [Export("BasketAutoImportViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 字段

        /// <summary>
        /// Configured in the constructor with a CSV filter and raising disabled; disposed in
        /// OnClosed.
        /// </summary>
        protected FileSystemWatcher fileSystemWatcher;

        /// <summary>
        /// Assigned an empty list in the constructor, so it is never null once construction
        /// finishes.
        /// </summary>
        List<BasketImportEntrustInfo> pendingEntrust;
        /// <summary>
        /// Concurrent dictionaries let several threads read and write these caches without an
        /// external lock. Each one indexes the same entry type by a different key, as noted inline.
        /// </summary>
        ConcurrentDictionary<int/*RequestId*/, BasketImportEntrustInfo> dicPendingOrder = new ConcurrentDictionary<int, BasketImportEntrustInfo>();
        ConcurrentDictionary<string/*stockcode+bsflag*/, BasketImportEntrustInfo> dicPendingPriceOrder = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        ConcurrentDictionary<string/*StockCodeBackup + bsflag*/, BasketImportEntrustInfo> dicBackUPPOrderFund = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        ConcurrentDictionary<string/*TaskID + Seq*/, BasketImportEntrustInfo> dicBackUPEntrust = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        ConcurrentDictionary<string/*StockCode*/, BasketImportEntrustInfo> dicBackupEntrust = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        ConcurrentDictionary<string/*StockCode+BSFlag*/, BasketImportEntrustInfo> dicOldDataCache = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly Dictionary<string, List<string>> _securityDic = new Dictionary<string, List<string>>();

        /// <summary>
        /// 交易所资产单元代码转换表
        /// </summary>
        public readonly List<SwapCodeQryResponse> SwapCodeInfos = new List<SwapCodeQryResponse>();

        /// <summary>
        /// The writer is closed before the stream in OnClosed, so the writer can flush its buffered
        /// text into a stream that is still open.
        /// </summary>
        protected FileStream ExportFileStream;
        protected StreamWriter ExportStreamWriter;

        /// <summary>
        /// Built once in the constructor from FileExportPath and SecuUser.InitDate.
        /// </summary>
        private string exportPath;
        protected string importBackPath;

        private bool _lastFirstRightValue = false;
        private bool _lastSecondRightValue = false;
        private bool _canOverSelfLimitPriceEntr = false;
        private bool _canOverCloseRangeEntr = false;
        private int _maxRetryCount = 0;
        protected char registeFlag;
        private DataTable _backupdata;
        /// <summary>
        /// None of these queues is given a capacity, so they are unbounded and Add never blocks the
        /// producer.
        /// </summary>
        private readonly BlockingCollection<BasketImportEntrustInfo> _requestQuteBlockEntr = new BlockingCollection<BasketImportEntrustInfo>();
        private readonly BlockingCollection<MessageBase> _messageBaseQueue = new BlockingCollection<MessageBase>();
        private readonly BlockingCollection<BasketImportEntrustInfo> _resultEntrustBlockEntr =
            new BlockingCollection<BasketImportEntrustInfo>();

        private readonly BlockingCollection<BasketImportEntrustInfo> _queryCashEntrBlockEntr =
            new BlockingCollection<BasketImportEntrustInfo>();
        /// <summary>
        /// Each queued item pairs a long value with an entry.
        /// </summary>
        private readonly BlockingCollection<Tuple<long, BasketImportEntrustInfo>> _queryHoldEntrustBlockEntr =
            new BlockingCollection<Tuple<long, BasketImportEntrustInfo>>();
        private BlockingCollection<string> _cj = new BlockingCollection<string>();
        private DateTime _startDateTime;
        protected bool needConfirmEntrust = false;
        private int _reEntrustCount = 0;
        private object _msglogLocker = new object();
        private string _securityRightStr = null;
        private byte[] _securityRightFlag = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF, 0x00, 0xF0 };
        private int _paraControls = 0;
        /// <summary>
        /// Holds a raw Stopwatch tick count taken at construction. Differences between two such
        /// counts convert to seconds when divided by Stopwatch.Frequency.
        /// </summary>
        private long _queryHoldEntrustTimeStamp = Stopwatch.GetTimestamp();

        private char _entrustPriceCheckPoint;
        private char _oldLimitedCheckPoint;
        private char _serviceFundCheckPoint;
        private char _withDrawCheckPoint;
        private bool _timerQueryFlag = false;
        private PTradeCsvReader _reader = new PTradeCsvReader();
        private AlgoBarTradeData algoBarTradeData;
        /// <summary>
        /// The 30000 ms interval is 30 seconds. The timer is not started here, and OnClosed stops
        /// and disposes it.
        /// </summary>
        private System.Timers.Timer _timer = new System.Timers.Timer(30000);
        private List<string> uncompleteBacthIdList = new List<string>();
        private bool algoIsConnect = false;
        /// <summary>
        /// Each screen instance gets its own query view model and record service, because the
        /// export is NonShared.
        /// </summary>
        private BasketAutoImportQueryViewModel basketAutoImportQueryViewModel = new BasketAutoImportQueryViewModel();
        private BasketRecordService basketRecordService = new BasketRecordService();
        private bool _isFastEntrust;

        #endregion 字段

        #region 构造函数
        public BasketAutoImportViewModel()
        {
            // The IsClearData setter triggers OnIsClearDataChanged, so the assignment from
            // settings below runs that callback during construction, just as FastEntrust does.
            IsShowHelpDocument = SettingService.Read<bool>(SettingConstant.CONSTANT_ADVANCEPARAEITS_SHOWHELPDOCUMENT);
            IsTransSwapExchangeType = SettingService.Read<bool>(SettingConstant.IsTransSwapExchangeType);
            FastEntrust = SettingService.Read<bool>(SettingConstant.Constant_SaveFastEntrust);
            IsClearData = SettingService.Read<bool>(SettingConstant.Constant_SaveIsClearData);
            // Must run before the next line and before IsAutoRun is assigned, because both read
            // _securityRightStr.
            InitSecurityRight();
            // Takes position 6 of the right string. If that value is missing or not numeric,
            // TryParse leaves _paraControls at 0.
            int.TryParse(SpecialRightHelper.GetRightStrByIndex(6, _securityRightStr), out _paraControls);
            InitKeys();
            Plugins = new ObservableCollection<IQueryPlugin>();
            pendingEntrust = new List<BasketImportEntrustInfo>();
            BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();

            // The swap-account setup runs only when a swap user exists. The two inner checks are
            // independent, so a user may get swap code data, algo data, both or neither.
            if (Global.SwapUser != null)
            {
                if (IsTransSwapExchangeType)
                {
                    InitSwapCodeInfo();
                    InitPluginData();
                }
                // Marks the algo link as connected before its trade data is initialised.
                if (SwapUser.SwapNodeType == SwapNodeType.VASTD_FO_CLIENT)
                {
                    algoIsConnect = true;
                    InitAlgoBarTradeData();
                }
            }
            BasketAutoImportLogs = new ObservableCollection<BasketAutoImportLog>();
            // Position 3 of the right string decides auto-run. The setter also saves the value to
            // settings, so construction overwrites any stored value with the one from the rights.
            IsAutoRun = SpecialRightHelper.GetRightByIndex(3, _securityRightStr);
            InitParaTemplateInfo();
            // The buffer is 64 × 1024 = 65536 bytes, which gives more room before bursts of change
            // events overflow it. No Path is set here.
            fileSystemWatcher = new FileSystemWatcher
            {
                Filter = "*.csv",
                NotifyFilter = NotifyFilters.Attributes | NotifyFilters.CreationTime | NotifyFilters.FileName |
                               NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.Size,
                InternalBufferSize = 64 * 1024
            };
            // Created and Changed share one handler, so writing a single new file can raise it
            // several times. The handler must tolerate repeat calls for the same file. A new file is
            // also queued for reading by FileSystemWatcher_Created.
            fileSystemWatcher.Changed += FileSystemWatcher_Changed;
            fileSystemWatcher.Created += FileSystemWatcher_Changed;
            fileSystemWatcher.Created += FileSystemWatcher_Created;
            // Events stay off until EnableRaisingEvents is set true; WatchStatus starts false to
            // match.
            fileSystemWatcher.EnableRaisingEvents = false;
            WatchStatus = false;
            // int.Parse throws if the constant is not a numeric string.
            TradeMenuId = int.Parse(Constant.MENU_TRADE);
            _reader.RegisterClassMap(new BasketReaderMap());
            // For example, with FileExportPath "D:\exp" and InitDate "X" the result is
            // "D:\exp\X\log". If FileExportPath is still null, string.Format renders it as empty,
            // so the path starts with a backslash.
            exportPath = string.Format("{0}\\{1}\\log", FileExportPath, SecuUser.InitDate);
            DataService = PluginDataService.Create("BasketPTrade");
            InitPlugins();
            // Runs last, once settings, rights, the reader map and the data service are all in
            // place.
            HandleMessageCocurrent();
        }

        #endregion 构造函数

        #region 属性

        /// <summary>
        /// 数据更新服务
        /// </summary>
        public PluginDataService DataService
        {
            // Values are stored through GetValue/SetValue. A third argument to SetValue is a
            // callback that runs after a change.
            get { return GetValue(() => DataService); }
            set { SetValue(() => DataService, value); }
        }

        /// <summary>
        /// 股票交易的查询后续功能
        /// </summary>
        public IQueryPlugin QueryStockEntrust
        {
            get { return GetValue(() => QueryStockEntrust); }
            set { SetValue(() => QueryStockEntrust, value); }
        }

        public IQueryPlugin QuerySwapStockEntrust
        {
            get { return GetValue(() => QuerySwapStockEntrust); }
            set { SetValue(() => QuerySwapStockEntrust, value); }
        }

        /// <summary>
        /// 成交查询
        /// </summary>
        public IQueryPlugin QuerySwapStockDeal
        {
            get { return GetValue(() => QuerySwapStockDeal); }
            set { SetValue(() => QuerySwapStockDeal, value); }
        }

        /// <summary>
        /// 信用交易流水的查询后续功能
        /// </summary>
        public IQueryPlugin QueryCrdtEntrust
        {
            get { return GetValue(() => QueryCrdtEntrust); }
            set { SetValue(() => QueryCrdtEntrust, value); }
        }

        /// <summary>
        /// 期权交易流水的查询后续功能
        /// </summary>
        public IQueryPlugin QueryOptiEntrust
        {
            get { return GetValue(() => QueryOptiEntrust); }
            set { SetValue(() => QueryOptiEntrust, value); }
        }

        public BasketEntrustDetailQueryViewModel QueryStockEntrustDetail
        {
            get { return GetValue(() => QueryStockEntrustDetail); }
            set { SetValue(() => QueryStockEntrustDetail, value); }
        }

        /// <summary>
        /// 管理功能
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public IQueryPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            set { SetValue(() => Plugin, value); }
        }

        public bool WatchStatus
        {
            get
            {
                return GetValue(() => WatchStatus);
            }
            set { SetValue(() => WatchStatus, value); }
        }

        public bool IsAllSelect
        {
            get { return GetValue(() => IsAllSelect); }
            set { SetValue(() => IsAllSelect, value); }
        }

        public string BasketFilePath
        {
            get { return GetValue(() => BasketFilePath); }
            set
            {
                SetValue(() => BasketFilePath, value, () =>
                {
                });
            }
        }

        public string FileExportPath
        {
            get { return GetValue(() => FileExportPath); }
            // Each change recomputes the error path through InitErrorPath.
            set { SetValue(() => FileExportPath, value, () => { InitErrorPath(); }); }
        }

        public bool IsAutoRunMode
        {
            get { return GetValue(() => IsAutoRunMode); }
            set { SetValue(() => IsAutoRunMode, value); }
        }

        public bool IsMonitorFile
        {
            get { return GetValue(() => IsMonitorFile); }
            set { SetValue(() => IsMonitorFile, value); }
        }

        /// <summary>
        /// 原多资产改多证券账号
        /// </summary>
        public bool IsTransSwapExchangeType { get; set; }

        public bool FastEntrust
        {
            get { return GetValue(() => FastEntrust); }
            // Changing the fast-entrust flag triggers OnFastEntrustChanged. The constructor's
            // assignment from settings runs this as well.
            set { SetValue(() => FastEntrust, value, () => { OnFastEntrustChanged(); }); }
        }

        public bool IsClearData
        {
            get { return GetValue(() => IsClearData); }
            set { SetValue(() => IsClearData, value, () => { OnIsClearDataChanged(); }); }
        }

        public bool IsAutoRun
        {
            get { return GetValue(() => IsAutoRun); }
            // Every change is written to settings at once, so the saved value follows the
            // property.
            set { SetValue(() => IsAutoRun, value, () => { SettingService.Save(SettingConstant.Constant_SaveIsAutoRun, IsAutoRun); }); }
        }

        public ObservableCollection<BasketImportEntrustInfo> BasketComponentInfos
        {
            get { return GetValue(() => BasketComponentInfos); }
            set { SetValue(() => BasketComponentInfos, value); }
        }

        public BasketImportEntrustInfo SelectedBasketComponentInfo
        {
            get
            {
                return GetValue(() => SelectedBasketComponentInfo);
            }
            set
            {
                SetValue(() => SelectedBasketComponentInfo, value, () =>
                {
                });
            }
        }

        public ObservableCollection<BasketAutoImportLog> BasketAutoImportLogs
        {
            get { return GetValue(() => BasketAutoImportLogs); }
            set { SetValue(() => BasketAutoImportLogs, value); }
        }
        #endregion 属性

        #region 方法
        /// <summary>
        /// This is async void, so the caller does not wait for the reload to finish. An empty
        /// export path is filled by InitErrorPath before ReLoadAsync(true) runs.
        /// </summary>
        public async override void OnOpened()
        {
            if (string.IsNullOrEmpty(FileExportPath))
                InitErrorPath();
            await ReLoadAsync(true);
        }

        public override void OnClosed()
        {
            // Stopped before Dispose, so no further 30-second ticks are raised while the rest of
            // the teardown runs.
            _timer.Stop();
            _timer.Dispose();
            HotKeyHelper.OnHotKey -= HotKeyHelper_OnHotKey;
            // Hotkey handling is detached and unregistered before the files and watcher are
            // closed.
            EntrustErrorMsgHandleCancel();
            UnRegisterHotKey();

            ExportStreamWriter?.Close();
            ExportFileStream?.Close();
            fileSystemWatcher?.Dispose();

            // Outside simulate mode, closing the screen sends a cancel for every component still
            // in Running status. The ToList snapshot keeps the loop independent of any change
            // Withdraw makes to the collection.
            if (Global.RunMode != RunMode.Simulative)
            {
                //系统关闭时，将此时状态为Running的成份撤销（清算时不撤单）
                BasketComponentInfos.Where(p => p.BasketComponentStatus == PTradeConstant.BasketComponentStatus_Running).ToList().ForEach(p =>
                {
                    // Each component is cancelled under its own account, looked up by its UserType
                    // and FundAccount.
                    Withdraw(p, MultiAccountService.GetUser(p.UserType, p.FundAccount));
                });
            }
            // Parameters and trade data are saved after the cancels are sent and before the data
            // service closes.
            SaveUserPara();
            SaveTradeData();
            DataService.Close();
            // Detaching these handlers stops account changes and auto-login from calling into this
            // closed screen.
            MultiAccountService.Instance.OnMultiAccountChange -= ReRegisterUsers;
            MultiAccountService.Instance.OnAutoLogined -= RegisterUsers;
            algoBarTradeData?.Dispose();
            // The base class is closed last, after all of this screen's own resources are
            // released.
            base.OnClosed();

        }
        #endregion
    }
}
