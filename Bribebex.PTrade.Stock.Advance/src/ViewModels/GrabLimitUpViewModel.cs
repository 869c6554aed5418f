/*
 * View model for the grab-limit-up trading tool, exported to MEF as an IScreen plugin; NonShared
 * gives each import its own instance, so no state is shared between windows. The constructor
 * builds the locks, concurrent maps, snapshot queue and bound collections, creates the panels,
 * then pushes group 203 and the tool's menu id down to the child panels. RegisterMessages hooks
 * PreInit and PostInit handlers, InitParameter loads every setting through ConfigHelper.Read into
 * one parameter object, and OnClosed tears monitoring down in a fixed order. Bindable properties
 * store their values through GetValue/SetValue, and some setters run a callback that acts on the
 * lists.
 */
using DevExpress.Xpf.Editors;
using TORREBEX.WPF.WebBrowser;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("GrabLimitUpViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region Fileds

        /// <summary>
        /// Initialization flag kept on the instance; because each instance is NonShared, it is per
        /// tool window.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Separate lock objects for the monitor, custom and forbid data, so work on one list need
        /// not block the others.
        /// </summary>
        private readonly object _monitorLock;

        private readonly object _customLock;

        private readonly object _forbidLock;

        private GrabLimitUpParameter _parameter;

        /// <summary>
        /// Concurrent maps keyed by string, usable from timer and quote threads without extra
        /// locking for single operations.
        /// </summary>
        private ConcurrentDictionary<string, GrabLimitUpMonitorInfo> _monitorInfoDict;

        private ConcurrentDictionary<string, GrabLimitUpMonitorInfo> _customMonitorInfoDict;

        private ConcurrentDictionary<string, GrabLimitUpForbidCodeInfo> _forbidCodeInfoDict;

        private ConcurrentDictionary<string, GrabLimitUpTriggeredInfo> _triggeredInfoDict;

        /// <summary>
        /// Latest QuoteSnapshot per string key, kept beside the queue below.
        /// </summary>
        private ConcurrentDictionary<string, QuoteSnapshot> _snapshotDict;

        /// <summary>
        /// Snapshot hand-off queue; a default BlockingCollection is backed by a ConcurrentQueue, so
        /// items come out first in, first out and Take blocks while it is empty.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> _snapshotQueue;

        private List<QuoteCode> _subscribedCodes;

        private string _stockAccount;

        private bool _isMarginAccount;

        private List<MarginTargetStockInfoQryResponse> _marginTargetStocks;

        /// <summary>
        /// Credit entrust type held as a single char, matching the char-typed credit settings read
        /// in InitParameter.
        /// </summary>
        private char _crdtEntrustType;

        private string _exchangeType;

        private string _configSection;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, so handlers of these three
        /// timers run off the UI thread.
        /// </summary>
        private System.Timers.Timer _monitorTimer;

        private System.Timers.Timer _withdrawTimer;

        private System.Timers.Timer _refreshTimer;

        #endregion

        #region Contructors

        /// <summary>
        /// 抢涨停
        /// </summary>
        public GrabLimitUpViewModel()
        {
            // Locks and maps are created first because nothing later in the constructor may find
            // them null.
            _monitorLock = new object();

            _customLock = new object();

            _forbidLock = new object();

            _monitorInfoDict = new ConcurrentDictionary<string, GrabLimitUpMonitorInfo>();

            _customMonitorInfoDict = new ConcurrentDictionary<string, GrabLimitUpMonitorInfo>();

            _forbidCodeInfoDict = new ConcurrentDictionary<string, GrabLimitUpForbidCodeInfo>();

            _triggeredInfoDict = new ConcurrentDictionary<string, GrabLimitUpTriggeredInfo>();

            _snapshotDict = new ConcurrentDictionary<string, QuoteSnapshot>();

            _snapshotQueue = new BlockingCollection<QuoteSnapshot>();

            _subscribedCodes = new List<QuoteCode>();

            _marginTargetStocks = new List<MarginTargetStockInfoQryResponse>();

            // The section name comes from the same lookup call used for every other string in this
            // class.
            _configSection = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63072);

            // Bound collections must exist before any UI binding or panel setup reads them.
            this.MonitorInfos = new System.Collections.ObjectModel.ObservableCollection<GrabLimitUpMonitorInfo>();

            this.CustomMonitorInfos = new System.Collections.ObjectModel.ObservableCollection<GrabLimitUpMonitorInfo>();

            this.ForbidCodeInfos = new System.Collections.ObjectModel.ObservableCollection<GrabLimitUpForbidCodeInfo>();

            // int.Parse throws if the TOOL_GRAB_LIMIT_UP constant is not a plain integer, which
            // would fail construction.
            this.TradeMenuId = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.TOOL_GRAB_LIMIT_UP);

            // Must come before UpdateGroup and UpdateMenu, which call straight into EntrustPanel
            // and the two Secu query panels.
            InitializePanels();

            this.UpdateGroup(203);

            this.UpdateMenu(this.TradeMenuId);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Always true for this tool, so the base class sees that a parameter is needed first.
        /// </summary>
        protected override bool FirstNeedParameter
        {
            get { return true; }
        }

        /// <summary>
        ///     提示信息
        /// </summary>
        public string TipInfo
        {
            get { return GetValue(() => TipInfo); }
            set { SetValue(() => TipInfo, value); }
        }
        /// <summary>
        ///     委托面板
        /// </summary>
        public GrabLimitUpEntrustPanelViewModel EntrustPanel
        {
            get { return GetValue(() => EntrustPanel); }
            set { SetValue(() => EntrustPanel, value); }
        }
        /// <summary>
        ///     柜台资金查询面板.
        /// </summary>
        public IQueryGroupPanel SecuCapitalQueryView
        {
            get { return GetValue(() => SecuCapitalQueryView); }
            set { SetValue(() => SecuCapitalQueryView, value); }
        }
        /// <summary>
        ///     柜台可委查询面板.
        /// </summary>
        public IQueryGroupPanel SecuEntrustQueryView
        {
            get { return GetValue(() => SecuEntrustQueryView); }
            set { SetValue(() => SecuEntrustQueryView, value); }
        }
        /// <summary>
        ///     信用资金查询面板.
        /// </summary>
        public IQueryGroupPanel MarginCapitalQueryView
        {
            get { return GetValue(() => MarginCapitalQueryView); }
            set { SetValue(() => MarginCapitalQueryView, value); }
        }
        /// <summary>
        ///     信用可委查询面板.
        /// </summary>
        public IQueryGroupPanel MarginEntrustQueryView
        {
            get { return GetValue(() => MarginEntrustQueryView); }
            set { SetValue(() => MarginEntrustQueryView, value); }
        }
        /// <summary>
        ///     监控列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GrabLimitUpMonitorInfo> MonitorInfos
        {
            get { return GetValue(() => MonitorInfos); }
            set { SetValue(() => MonitorInfos, value); }
        }

        /// <summary>
        ///     自选集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GrabLimitUpMonitorInfo> CustomMonitorInfos
        {
            get { return GetValue(() => CustomMonitorInfos); }
            set { SetValue(() => CustomMonitorInfos, value); }
        }

        /// <summary>
        ///     是否正在监控
        /// </summary>
        public bool IsMonitoring
        {
            get { return GetValue(() => IsMonitoring); }
            set { SetValue(() => IsMonitoring, value); }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public bool IsCustomSelectedAll
        {
            get { return GetValue(() => IsCustomSelectedAll); }
            set
            {
                // The callback passes the new value on, so setting select-all to true checks every
                // watch-list row and false unchecks them.
                SetValue(() => IsCustomSelectedAll, value, () =>
                {
                    // Setting select-all checks or unchecks every row of the watch list.
                    AddEntrustCommand_OnSelectAll(this, value);
                });

            }
        }
        /// <summary>
        ///     证券代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        ///     信用交易
        /// </summary>
        public bool UseCredit
        {
            get { return GetValue(() => UseCredit); }
            set { SetValue(() => UseCredit, value); }
        }
        /// <summary>
        /// 显示融资融券交易
        /// </summary>
        public bool UseCreditChecked
        {
            get { return GetValue(() => UseCreditChecked); }
            // OnUseCreditCheckedChanged is handed to SetValue as the change callback for this
            // flag.
            set { SetValue(() => UseCreditChecked, value, OnUseCreditCheckedChanged); }
        }

        /// <summary>
        /// 自选/黑名单切换
        /// </summary>
        public int CTabSelectedIndex
        {
            get { return GetValue(() => CTabSelectedIndex); }
            set { SetValue(() => CTabSelectedIndex, value); }
        }
        /// <summary>
        /// 禁止类型集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GrabLimitUpForbidCodeInfo> ForbidCodeInfos
        {
            get { return GetValue(() => ForbidCodeInfos); }
            set { SetValue(() => ForbidCodeInfos, value); }
        }
        /// <summary>
        /// 全选
        /// </summary>
        public bool IsForbidCodeSelectedAll
        {
            get { return GetValue(() => IsForbidCodeSelectedAll); }
            set
            {
                SetValue(() => IsForbidCodeSelectedAll, value, () =>
                {
                    // Select-all for the blocked list works the same way on its rows.
                    ForbidCodeEntrustCommand_OnSelectAll(this, value);
                });

            }
        }

        /// <summary>
        ///     证券代码
        /// </summary>
        public QuoteCode ForbidQuoteCode
        {
            get { return GetValue(() => ForbidQuoteCode); }
            set { SetValue(() => ForbidQuoteCode, value); }
        }
        /// <summary>
        /// 证券代码
        /// </summary>
        public string ForbidStockCode
        {
            get { return GetValue(() => ForbidStockCode); }
            set { SetValue(() => ForbidStockCode, value); }
        }

        /// <summary>
        ///     是否记录日志
        /// </summary>
        public bool IsRecordDebugLog
        {
            get { return GetValue(() => IsRecordDebugLog); }
            set { SetValue(() => IsRecordDebugLog, value); }
        }

        #endregion

        #region Methods

        #region Override base methods

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // PreInit and PostInit arrive as messages; their handlers take part in setup beyond
            // the constructor.
            this.SubscribeMessage<PreInitMessage>(OnPreInit);
            this.SubscribeMessage<PostInitMessage>(OnPostInit);
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void OnClosed()
        {
            // Monitoring is stopped before its timers are released and quotes are unsubscribed, so
            // no callback acts on torn-down state; the whitelist is saved while the lists still
            // exist, and base.OnClosed runs last.
            Stop();
            UnInitTimer();
            UnsubscribeQuote();
            SaveGrabLimitUpWhitelist();
            base.OnClosed();
        }
        /// <summary>
        /// 更新业务分组
        /// </summary>
        /// <param name="groupId"></param>
        public override void UpdateGroup(int groupId)
        {
            // Base first, then the same group id goes to the entrust panel and both Secu query
            // panels; the margin query panels are not passed it here.
            base.UpdateGroup(groupId);

            this.EntrustPanel.UpdateGroup(groupId);
            this.SecuCapitalQueryView.UpdateGroup(groupId);
            this.SecuEntrustQueryView.UpdateGroup(groupId);
        }
        /// <summary>
        /// 更新业务菜单
        /// </summary>
        /// <param name="menuid"></param>
        public override void UpdateMenu(int menuid)
        {
            // Menu updates follow the same path as groups: base first, then the three child
            // panels.
            base.UpdateMenu(menuid);

            this.EntrustPanel.UpdateMenu(menuid);
            this.SecuCapitalQueryView.UpdateMenu(menuid);
            this.SecuEntrustQueryView.UpdateMenu(menuid);
        }

        /// <summary>
        /// 初始化功能参数
        /// </summary>
        protected override void InitParameter()
        {
            // The tip text is set before the parameters load.
            this.TipInfo = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63142);

            // Parameter and _parameter receive the same object, so later edits through either one
            // are seen by both. Every setting is read under the same first argument, with its
            // default passed as the third argument: for example UpDownPercent falls back to 0.08,
            // GEMUpDownPercent to 0.18 and EntrustBalance to 1000000.0. The defaults differ in
            // type (bool, double, int, char and several enums), and each matches the property it
            // fills.
            this.Parameter = this._parameter = new GrabLimitUpParameter()
            {
                IsUsed = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(44644), false, true),
                UpDownPercent = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63172), 0.08, true),
                GEMUpDownPercent = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63202), 0.18, true),
                EntrustBalance = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63238), 1000000.0, true),
                EntrustHandicap = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63270), Handicap.BidPrice5, true),
                HandicapOffset = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63304), 0, true),
                SplitType = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63336), SplitTypeEnum.NoSplit, true),
                EntrustConfirm = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63358), true, true),
                ReEntrustConfirm = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63390), true, true),
                IsAutoEntrust = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63426), false, true),
                BeginTime = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63456), 93000, true),
                EndTime = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63478), 150000, true),
                AutoEntrustTriggerType = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63496), GrabLimitUpAutoEntrustTriggerType.BidOneBalance, true),
                BidOneBalance = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63544), 0, true),
                BidOneAmount = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63574), 0, true),
                AutoWithdrawWaitTime = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63602), 10, true),
                ClosureValueType = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63646), ClosureValueType.ClosureAmount, true),
                ClosureAmount = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63682), 8000, true),
                ClosureBalance = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(63712), 0.0, true),
                CrdtBuyEntrustType = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62922), '6', true),
                CrdtSellEntrustType = ConfigHelper.Read(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(62962), '6', true),

            };
        }

        #endregion

        #endregion
    }
}
