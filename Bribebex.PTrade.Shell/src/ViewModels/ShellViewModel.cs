/*
 * Drives the trading client's main window. The constructor reads settings and starts two timers: a
 * one-second heartbeat, and a ten-second trade-date timer outside quant offline mode. OnOpened
 * picks the run mode and either shows one screen or builds the menu bar, starts background
 * services and launches the post-login work on a thread pool task. Timer callbacks compare the
 * clock, as an HHmmss integer, with configured times to back up data, offer a daily restart and
 * run the staged data initialisation. Event-aggregator subscriptions route exit, notification,
 * menu and login messages back into the window, and OnClosed stops the quant services.
 */
using TORREBEX.Communication;
using TORREBEX.Plus;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.WebBrowser;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.ThemesManager.Common;
using QUABERIX.Component.Community;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using QUABERIX.Tool.SimulateTradeTool;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Helper;
using Bribebex.PTrade.Shell.Models;
using Bribebex.PTrade.Shell.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using ThemeChangedMessage = QUABERIX.Common.Models.ThemeChangedMessage;

namespace Bribebex.PTrade.Shell.ViewModels
{

    /// <summary>
    /// The shell is exported to MEF under the contract name "Shell" with a non-shared creation
    /// policy, so each resolution of that contract builds a fresh instance rather than returning a
    /// cached one.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Shell", typeof(IShell))]
    public class ShellViewModel : ScaleWindow, IShell
    {
        #region -- Timers -------------------------------------
        /// <summary>
        /// Fires every second on a thread-pool thread; HeartTimer_Elapsed forwards each tick to
        /// OnHeartElapsed, so everything that method does runs off the UI thread.
        /// </summary>
        private Timer _heartTimer;
        /// <summary>
        /// Login time read from "AutoCloseProgTime" and compared with HHmmss integers, so a value
        /// such as 91000 matches 09:10:00; it gates both the login-time work in OnHeartElapsed and
        /// the early-morning checks in CheckTradeDate.
        /// </summary>
        private int _loginTime;
        #endregion // Timers

        #region -- Window --
        /// <summary>
        /// Cached simulate-trade window; ShowSimulateTradeWindow reuses it while it exists and
        /// SimulateWindow_Closed clears it so the next shortcut press builds a new one.
        /// </summary>
        private QuaberixSimulateTradeWnd _simulateWindow;
        #endregion // Window ---------------------

        #region -- Seed --------------------------------------
        /// <summary>
        /// Lock for the lazy creation of PromptPlugin in OnNotify, which is subscribed on a
        /// background thread so two notifications can arrive at once.
        /// </summary>
        private readonly object _seedLocker = new object();
        #endregion // Seed -----------------------------------

        /// <summary>
        /// Set by the first ExistMessage that carries a remark; CanClose then skips the close
        /// confirmation, and further remark messages are ignored.
        /// </summary>
        private bool _isExiting;
        private bool _dailyRestart;
        /// <summary>
        /// Restart prompt time as an HHmmss integer, already moved 30 seconds ahead of the
        /// configured DailyRestartTime so the dialog appears before that moment; a setting of
        /// 15:00:00 is stored as 145930.
        /// </summary>
        private int _dailyRestartTime;
        private HsMarquee _noticeMarquee;
        private Timer _dateCheckTimer;
        /// <summary>
        /// Interval in milliseconds handed to the date-check timer; the constructor sets it to
        /// 10000, so CheckTradeDate runs every ten seconds.
        /// </summary>
        private int _sendDate;
        private IPlugin _radarNewsPlugin;
        /// <summary>
        /// Records whether OpenAITool last showed or hid the AI float window, so each call
        /// alternates between showing it and publishing HideAIViewMessage.
        /// </summary>
        private bool _isAIToolShown;
        private bool _autoRefreshIndex;
        private bool _showAIToolNotice;
        /// <summary>
        /// Bank transfer menu items keyed by their "Class" attribute; ConfigMenu rebuilds it and
        /// uses the keys only to drop items granted through more than one account.
        /// </summary>
        private Dictionary<string, ConfigItem> _bankTransferItems;
        /// <summary>
        /// One risk window reused for every trigger message, created and updated only under
        /// _abnormalBehaviorRiskLocker.
        /// </summary>
        private AbnormalBehaviorRiskWithdrawViewModel _abnormalBehaviorRiskWindow;
        private readonly object _abnormalBehaviorRiskLocker;
        /// <summary>
        /// Re-entry guard for CheckTradeDate: the timer keeps firing while a relogin dialog is
        /// open, and this flag makes those ticks return at once.
        /// </summary>
        private bool _canCheckDate;
        /// <summary>
        /// Created in NormalMenu only when the Python strategy right exists; OnClosed checks for
        /// null before stopping its request and publish modes.
        /// </summary>
        private QuantizationDataService _quantizationDataService;
        private LocalQuantizationDataService _localQuantizationDataService;
        /// <summary>
        /// Built in the constructor with false and started by QtAutoDownloadStart only in the full
        /// start path of OnOpened, not in the modes that return early.
        /// </summary>
        private QtDownloadService _qtDownloadService;

        #region -- Properties ---------------------------------
        /// <summary>
        /// 是否打开AI工具
        /// </summary>
        public bool IsShowAITool { get { return GetValue<bool>(() => IsShowAITool); } set { SetValue(() => IsShowAITool, value); } }

        /// <summary>
        /// 是否显示AI缴费信息页
        /// </summary>
        public bool IsShowAIPayInfo { get { return GetValue<bool>(() => IsShowAIPayInfo); } set { SetValue(() => IsShowAIPayInfo, value); } }

        /// <summary>
        /// 迷你模式
        /// </summary>
        public bool IsShowLite { get { return GetValue<bool>(() => IsShowLite); } set { SetValue(() => IsShowLite, value); } }

        /// <summary>
        /// MEF fills this list with every exported IService; OnOpened calls OnExecute on each, but
        /// only in the run modes that reach the shared start-up code.
        /// </summary>
        [ImportMany(typeof(IService))]
        public List<IService> Services { get { return GetValue<List<IService>>(() => Services); } set { SetValue(() => Services, value); } }

        /// <summary>
        /// Created in OnOpened; most command handlers check IsLocked and do nothing while the trade
        /// screen is locked, so it must exist before any command runs.
        /// </summary>
        public LockViewModel LockPlugin { get { return GetValue<LockViewModel>(() => LockPlugin); } set { SetValue(() => LockPlugin, value); } }

        /// <summary>
        /// Stays null until a menu builder finds at least one permitted item; CheckAlgoBarStatus
        /// checks for null before reading it.
        /// </summary>
        public MenuItemsCollection MenuItems { get { return GetValue<MenuItemsCollection>(() => MenuItems); } set { SetValue(() => MenuItems, value); } }

        public BottomViewModel BottomPlugin { get { return GetValue<BottomViewModel>(() => BottomPlugin); } set { SetValue(() => BottomPlugin, value); } }

        /// <summary>
        /// The one screen shown instead of the menu bar in query, OTC swap and OTC direct modes;
        /// IsShowShellPlugin is true in exactly those three modes.
        /// </summary>
        public IPlugin ShellPlugin { get { return GetValue<IPlugin>(() => ShellPlugin); } set { SetValue(() => ShellPlugin, value); } }

        public string ClientName { get { return GetValue<string>(() => ClientName); } set { SetValue(() => ClientName, value); } }

        public string FundAccount { get { return GetValue<string>(() => FundAccount); } set { SetValue(() => FundAccount, value); } }

        /// <summary>
        /// 标题
        /// </summary>
        public string ProgramTitle { get { return GetValue<string>(() => ProgramTitle); } set { SetValue(() => ProgramTitle, value); } }

        /// <summary>
        /// Message prompt window created on the first notification and reused after that; OnClosed
        /// closes it through IViewAware when it exists.
        /// </summary>
        public IPlugin PromptPlugin { get { return GetValue<IPlugin>(() => PromptPlugin); } set { SetValue(() => PromptPlugin, value); } }

        /// <summary>
        /// Filled by InitThemes from the "Themes" system config, or the built-in Dark and Light
        /// pair, and searched by ApplyUserTheme for the saved key.
        /// </summary>
        public ObservableCollection<ConfigItem> ThemeInfos { get { return GetValue<ObservableCollection<ConfigItem>>(() => ThemeInfos); } set { SetValue(() => ThemeInfos, value); } }

        /// <summary>
        /// 是否启用一键反向
        /// </summary>
        public bool EnableOneKey { get { return GetValue<bool>(() => EnableOneKey); } set { SetValue(() => EnableOneKey, value); } }

        /// <summary>
        /// 银行转账插件集合
        /// </summary>
        public ObservableCollection<ConfigItem> BankTransferPlugins { get { return GetValue<ObservableCollection<ConfigItem>>(() => BankTransferPlugins); } set { SetValue(() => BankTransferPlugins, value); } }

        /// <summary>
        /// 默认银行转账插件
        /// </summary>
        public ConfigItem BankTransferFirstPlugin { get { return GetValue<ConfigItem>(() => BankTransferFirstPlugin); } set { SetValue(() => BankTransferFirstPlugin, value); } }

        /// <summary>
        /// 启用多账户
        /// </summary>
        public bool EnableMultiAccountManage { get { return GetValue<bool>(() => EnableMultiAccountManage); } set { SetValue(() => EnableMultiAccountManage, value); } }

        /// <summary>
        /// 启用投资者适当性
        /// </summary>
        public bool EnableApproprateCheck { get { return GetValue<bool>(() => EnableApproprateCheck); } set { SetValue(() => EnableApproprateCheck, value); } }

        /// <summary>
        /// 是否展示额度分配
        /// </summary>
        public bool ShowQuotaDistribution { get { return GetValue<bool>(() => ShowQuotaDistribution); } set { SetValue(() => ShowQuotaDistribution, value); } }

        /// <summary>
        /// 启用额度分配工具
        /// </summary>
        public bool EnableQuotaDistributionTool { get { return GetValue<bool>(() => EnableQuotaDistributionTool); } set { SetValue(() => EnableQuotaDistributionTool, value); } }

        /// <summary>
        /// 启用额度分配交易员委托统计
        /// </summary>
        public bool EnableQuotaDistributionTraderEntrustSummary { get { return GetValue<bool>(() => EnableQuotaDistributionTraderEntrustSummary); } set { SetValue(() => EnableQuotaDistributionTraderEntrustSummary, value); } }

        /// <summary>
        /// Set false while MultiAccountLogin awaits the multi-account login and true when it
        /// returns, whatever the outcome; IsLoginHasError carries the outcome.
        /// </summary>
        public bool IsLoginFinished { get { return GetValue<bool>(() => IsLoginFinished); } set { SetValue(() => IsLoginFinished, value); } }

        /// <summary>
        /// True when the multi-account login returned a non-zero code; opening multi-account
        /// management clears it again.
        /// </summary>
        public bool IsLoginHasError { get { return GetValue<bool>(() => IsLoginHasError); } set { SetValue(() => IsLoginHasError, value); } }

        /// <summary>
        /// 是否正在初始化
        /// </summary>
        public bool IsInit { get { return GetValue<bool>(() => IsInit); } set { SetValue(() => IsInit, value); } }

        /// <summary>
        /// 是否正在等待
        /// </summary>
        public bool IsWaiting { get { return GetValue<bool>(() => IsWaiting); } set { SetValue(() => IsWaiting, value); } }

        /// <summary>
        /// Computed once in the constructor from the three single-screen modes.
        /// </summary>
        public bool IsShowShellPlugin { get { return GetValue<bool>(() => IsShowShellPlugin); } set { SetValue(() => IsShowShellPlugin, value); } }

        /// <summary>
        /// 是否启用查询在办协议
        /// </summary>
        public bool EnableQueryAgreement { get { return GetValue<bool>(() => EnableQueryAgreement); } set { SetValue(() => EnableQueryAgreement, value); } }

        /// <summary>
        /// 是否显示帮助文档
        /// </summary>
        public bool IsShowHelpDocument { get { return GetValue<bool>(() => IsShowHelpDocument); } set { SetValue(() => IsShowHelpDocument, value); } }

        /// <summary>
        /// 最小宽度
        /// </summary>
        public int MinWidth { get { return GetValue<int>(() => MinWidth); } set { SetValue(() => MinWidth, value); } }

        /// <summary>
        /// 最小高度
        /// </summary>
        public int MinHeight { get { return GetValue<int>(() => MinHeight); } set { SetValue(() => MinHeight, value); } }

        /// <summary>
        /// Top的备注信息
        /// </summary>
        public string UserInfo { get { return GetValue<string>(() => UserInfo); } set { SetValue(() => UserInfo, value); } }

        /// <summary>
        /// XC强制升级
        /// </summary>
        public bool IsXCForceUpadte { get { return GetValue<bool>(() => IsXCForceUpadte); } set { SetValue(() => IsXCForceUpadte, value); } }

        /// <summary>
        /// 切换用户
        /// </summary>
        public ICommand SwitchUserCommand { get { return new DelegateCommand(SwitchUser); } }

        /// <summary>
        /// 打开AI工具
        /// </summary>
        public ICommand OpenAIToolCommand { get { return new DelegateCommand(OpenAITool); } }

        /// <summary>
        /// 打开AI个人中心
        /// </summary>
        public ICommand OpenAICenterCommand { get { return new DelegateCommand(OpenAICenter); } }

        /// <summary>
        /// 应用皮肤
        /// </summary>
        public ICommand ApplyThemeCommand { get { return new DelegateCommand<ConfigItem>(ApplyTheme); } }

        /// <summary>
        /// 多账户管理
        /// </summary>
        public ICommand MultiAccountManageCommand { get { return new DelegateCommand(MultiAccountManage); } }

        /// <summary>
        /// 投资者适当性
        /// </summary>
        public ICommand ApproprateCheckCommand { get { return new DelegateCommand(ShowApproprateCheck); } }

        /// <summary>
        /// 银行转账
        /// </summary>
        public ICommand BankTransferCommand { get { return new DelegateCommand<ConfigItem>(BankTransfer); } }

        /// <summary>
        /// 系统配置
        /// </summary>
        public ICommand ShowConfigCommand { get { return new DelegateCommand(ShowConfig); } }

        /// <summary>
        /// 帮助
        /// </summary>
        public ICommand HelpCommand { get { return new DelegateCommand(OnHelp); } }

        /// <summary>
        /// 意见反馈
        /// </summary>
        public ICommand SuggestCommand { get { return new DelegateCommand(OnSuggest); } }

        /// <summary>
        /// 切换「菜单」
        /// </summary>
        public DelegateCommand<object> MenuActivedCommand { get { return new DelegateCommand<object>(OnMenuActived); } }

        /// <summary>
        /// 关于
        /// </summary>
        public ICommand VersionCommand { get { return new DelegateCommand(ShowVersion); } }

        /// <summary>
        /// 调整额度分配
        /// </summary>
        public ICommand QuotaDistributionToolCommand { get { return new DelegateCommand(QuotaDistributionTool); } }

        /// <summary>
        /// 额度分配交易员委托统计
        /// </summary>
        public ICommand QuotaDistributionTraderEntrustSummaryCommand { get { return new DelegateCommand(QuotaDistributionTraderEntrustSummary); } }

        /// <summary>
        /// 查询协议
        /// </summary>
        public ICommand QueryAgreementCommand { get { return new DelegateCommand(QueryAgreement); } }
        #endregion

        /// <summary>
        /// 多账户切换
        /// </summary>
        private void SwitchUser()
        {
            // The running-strategy warning from CheckAlgoBarStatus, when there is one, is put in
            // front of the question with a blank line between them. On Yes the application is
            // restarted instead of switching accounts in place.
            string title = "您确认要切换用户吗？";
            //检查是否在策略执行状态
            string errorInfo = CheckAlgoBarStatus();
            if (!string.IsNullOrEmpty(errorInfo))
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.AppendLine(errorInfo);
                builder.AppendLine(string.Empty);
                builder.AppendLine(title);
                title = builder.ToString();
            }
            if (Bribebex.WPF.Core.MessageBox.Confirm(title, "多账户切换") == Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                // Called without a user argument here, while the new-trade-day and daily-restart
                // paths pass SecuUser.
                new RestartService().Restart();
            }
        }


        /// <summary>
        /// 应用皮肤
        /// </summary>
        /// <param name="configItem"></param>
        private void ApplyTheme(ConfigItem configItem)
        {
            // A null item is ignored; otherwise the theme is applied and its key saved under
            // "Theme", which ApplyUserTheme reads at the next start.
            if (configItem != null)
            {
                SwitchTheme(configItem);
                Global.UserConfig.SetItem("Theme", configItem.Key);
            }
        }

        /// <summary>
        /// AI工具
        /// </summary>
        private void OpenAITool()
        {
            if (_radarNewsPlugin == null)
            {
                // The AI float window (014), the one plug-in that hides itself on HideAIViewMessage.
                _radarNewsPlugin = IoC.Get<IPlugin>("AIFloatViewModel");
            }
            // The first call shows the window non-modally and marks it idle. The next call
            // publishes HideAIViewMessage for the window to hide itself, and later calls keep
            // alternating.
            if (!_isAIToolShown)
            {
                WindowManager.ShowWindow(_radarNewsPlugin, null, true, true, false, false);
                _radarNewsPlugin.IsIdle = true;
                _isAIToolShown = true;
            }
            else
            {
                EventAggregator.GetEvent<PubSubEvent<HideAIViewMessage>>().Publish(new HideAIViewMessage());
                _isAIToolShown = false;
            }
        }

        /// <summary>
        /// AI个人中心
        /// </summary>
        private void OpenAICenter()
        {
            AIPersonalCenterViewModel aICenter = new AIPersonalCenterViewModel();
            WindowManager.ShowDialog(aICenter);
        }

        /// <summary>
        /// 多账户管理
        /// </summary>
        private void MultiAccountManage()
        {
            // Nothing happens while locked. After the dialog closes, the login error flag is
            // cleared and ConfigMenu rebuilds the bank transfer list, because the set of logged-in
            // accounts may have changed.
            if (!LockPlugin.IsLocked)
            {
                IPlugin plugin = IoC.Get<IPlugin>(Constant.PLUGIN_MULTI_ACCOUNT_MANAGE);
                WindowManager.ShowDialog(plugin);
                IsLoginHasError = false;
                ConfigMenu();
            }
        }

        /// <summary>
        /// 投资者适当性认定
        /// </summary>
        /// <param name="user">用户对象</param>
        private void ApproprateCheck(IUser user = null)
        {
            if (!LockPlugin.IsLocked)
            {
                // A null user, as ShowApproprateCheck passes, goes straight to the view model.
                ApproprateCheckViewModel screen = new ApproprateCheckViewModel(user);
                WindowManager.ShowDialog(screen);
            }
        }

        /// <summary>
        /// 银行转帐
        /// </summary>
        private void BankTransfer(ConfigItem item)
        {
            if (!LockPlugin.IsLocked)
            {
                // The item's "Class" attribute is the IoC contract name of the transfer plugin,
                // the same key ConfigMenu uses to drop duplicates.
                IPlugin plugin = IoC.Get<IPlugin>(item.GetAttribute("Class"));
                WindowManager.ShowDialog(plugin);
            }
        }

        /// <summary>
        /// 系统配置
        /// </summary>
        private void ShowConfig()
        {
            if (!LockPlugin.IsLocked)
            {
                // The settings window (017), whose shortcut pages are reverted when it is cancelled.
                IScreen screen = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                bool? result = WindowManager.ShowDialog(screen);
                // Null counts as cancelled as well as false, so shortcut changes made in the
                // dialog are rolled back unless it returned true.
                if (result != true)
                {
                    ShortcutService.ShortcutsRevert();
                }
            }
        }

        /// <summary>
        /// 帮助
        /// </summary>
        public void OnHelp()
        {
            if (!LockPlugin.IsLocked)
            {
                HelpHelper.ShowHelp("HelpHome");
            }
        }

        /// <summary>
        /// 意见反馈
        /// </summary>
        public void OnSuggest()
        {
            if (!LockPlugin.IsLocked)
            {
                IScreen suggest = IoC.Get<IScreen>("SuggestFeedbackViewModel");
                WindowManager.ShowDialog(suggest);
            }
        }

        /// <summary>
        /// 切换「菜单」
        /// </summary>
        private void OnMenuActived(object menu)
        {
            if (menu == null)
            {
                // 未选择菜单
                return;
            }
            // 手工切换菜单
            string menuId = (menu as HsMenuBase).MenuID;
            // The chosen menu is saved as "Menu" so InitDefaultMenu reopens it next time; choosing
            // the trade menu also publishes OptionFlagMessage with false.
            Global.UserConfig.SetItem("Menu", menuId);
            if (menuId == Constant.MENU_TRADE)
            {
                EventAggregator.GetEvent<PubSubEvent<OptionFlagMessage>>().Publish(new OptionFlagMessage { IsOptionFlag = false });
            }
        }

        /// <summary>
        /// 关于版本
        /// </summary>
        private void ShowVersion()
        {
            if (!LockPlugin.IsLocked)
            {
                IScreen screen = IoC.Get<IScreen>("AppVersionViewModel");
                WindowManager.ShowDialog(screen);
            }
        }

        /// <summary>
        /// 额度分配工具
        /// </summary>
        private void QuotaDistributionTool()
        {
            if (!LockPlugin.IsLocked)
            {
                // The right is worked out once in the constructor; without it only an info box is
                // shown.
                if (!EnableQuotaDistributionTool)
                {
                    Bribebex.WPF.Core.MessageBox.Info("您未支持额度工具功能，如需要请联系投顾开通", "提示");
                    return;
                }
                List<string> lists = new List<string>();
                #region 操作的账户
                // Accounts come from Config\<fund account>\MultiAccount.json, keeping only the
                // Secu entries; with no file or no such entries the current fund account is used
                // alone.
                ObservableCollection<MultiAccountInfo> accountInfo = Bribebex.PTrade.Core.DataHelper.LoadUserJsonData<ObservableCollection<MultiAccountInfo>>(string.Format(@"Config\{0}\MultiAccount.json", SecuUser.FundAccount));
                if (accountInfo != null)
                {
                    lists = accountInfo.Where(i => i.UserType == UserType.Secu).Select(i => i.FundAccount).ToList();
                }
                if (lists.Count == 0)
                {
                    lists.Add(SecuUser.FundAccount);
                }

                try
                {
                    // All accounts go to the external client as one quoted argument, separated by
                    // semicolons, with any quote characters stripped first; accounts A and B
                    // become the argument "A;B".
                    string configFolderPath = string.Join(";", lists);
                    System.Diagnostics.Process.Start("QUABERIXQuotaDistributionClient.exe", string.Format("\"{0}\"", configFolderPath.Replace("\"", string.Empty)));
                }
                catch (Exception ex)
                {
                    // A failure to start the external process, such as a missing executable, is
                    // shown in a message box instead of propagating.
                    Bribebex.WPF.Core.MessageBox.Error(string.Format("发送JSON数据失败: {0}", ex.Message), "提示");
                }
                #endregion
            }
        }

        /// <summary>
        /// 额度分配交易员委托统计
        /// </summary>
        private void QuotaDistributionTraderEntrustSummary()
        {
            if (!LockPlugin.IsLocked)
            {
                // Uses the flag set in the constructor, which needs quota account info and FTP
                // enabled.
                if (!EnableQuotaDistributionTraderEntrustSummary)
                {
                    Bribebex.WPF.Core.MessageBox.Info("您未支持额度工具功能，如需要请联系投顾开通", "提示");
                    return;
                }
                IScreen quotaSummary = IoC.Get<IScreen>("DayTradeQuotaDistributionTraderEntrustSummaryViewModel");
                WindowManager.ShowDialog(quotaSummary);
            }

        }

        /// <summary>
        /// 查询协议
        /// </summary>
        private void QueryAgreement()
        {
            if (!LockPlugin.IsLocked)
            {
                QueryAgreementViewModel app = new QueryAgreementViewModel();
                WindowManager.ShowDialog(app);
            }
        }

        /// <summary>
        /// 窗口打开事件
        /// </summary>
        public override void OnOpened()
        {
            //初始化窗口尺寸
            InitMinSize();

            //解锁「对象」
            LockPlugin = new LockViewModel();
            //通知栏「对象」
            BottomPlugin = new BottomViewModel();
            // Both rights are cached on Global before any menu is built or service started.
            Global.HasCreditRight = RightHelper.HasMenuRight(Constant.PC_MARGIN_TRADE, Constant.MENU_TRADE);
            Global.HasOptionRight = RightHelper.HasMenuRight(Constant.PC_OPTION_TRADE, Constant.MENU_TRADE);
            //订阅事件
            EventHanding();
            //初始化菜单操作
            MenuOperationService.Init();

            //按运行模式初始化
            if (Global.IsQryMode)
            {
                // Each mode shows its own screen: the queries (074), the OTC swap screen (054), the OTC direct screen (022).
                this.ShellPlugin = IoC.Get<IPlugin>("QueryViewModel");
                // Query mode loads only the terminal notice and returns, so none of the services,
                // hotkeys or InitLoginTask below run in this mode.
                Task.Run(QryModeTask);
                return;
            }
            else if (Global.IsOTCSwapMode)
            {
                // The OTC modes return straight after choosing their screen; no menu, service or
                // login work follows.
                this.ShellPlugin = IoC.Get<IPlugin>("OTCSwapViewModel");
                return;
            }
            else if (Global.IsOTCDirectMode)
            {
                this.ShellPlugin = IoC.Get<IPlugin>("OTCFundDirectViewModel");
                return;
            }
            else if (Global.IsSwapMode)
            {
                // Swap mode builds its two-item menu and constructs the export service outside the
                // try block used in the normal path, then returns before the other services and
                // the login task.
                SwapModeMenu();
                FileExportService fileExportService = new FileExportService();
                return;
            }
            else if (Global.IsQuantizationOfflineMode)
            {
                // Quant offline mode builds the normal menu but returns before the services and
                // the post-login task.
                NormalMenu();
                return;
            }
            else if (Global.RunMode == RunMode.PriceCompetitionMode)
            {
                // Price competition mode builds a fixed whitelist of menus and then goes on into
                // the shared start-up below.
                PriceCompetitionMenu();
            }
            else
            {
                NormalMenu();
            }

            // Started as the quant data service is: a service that fails to start is logged and the
            // start goes on (the export's tables type their columns by a hidden type name).
            try
            {
                FileExportService fileExportService = new FileExportService();
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "初始化FileExportService");
            }
            MarketWarnService marketWarnService = new MarketWarnService();
            // The QT auto download starts first, then every imported service, then the quote
            // monitor, which only runs when quotes are not in offline mode.
            _qtDownloadService.QtAutoDownloadStart();
            foreach (IService service in Services)
            {
                service.OnExecute();
            }
            if (!Global.IsQuoteOfflineMode())
            {
                QuoteMonitorService monitor = new QuoteMonitorService(SecuUser.NodeType);
                monitor.StartMonitor();
            }
            //初始化热键
            DisableEscClose();
            // Hotkeys and window messages are bound to the view, so this needs the view attached;
            // a failure to bind window messages is shown in a message box and start-up goes on.
            BindWindowsMessage();
            // The post-login work runs on the thread pool and waits there for Global.IsShellReady,
            // so it does not hold the UI thread.
            Task.Run(InitLoginTask);
        }

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        public override void OnClosed()
        {
            // Only on OS major versions above 5. Passing ES_CONTINUOUS alone clears the system-
            // and display-required flags that KeepScreenOn set in the constructor.
            if (Environment.OSVersion.Version.Major > 5)
            {
                Win32.SetThreadExecutionState(Win32.EXECUTION_STATE.ES_CONTINUOUS);
            }
            // Detaches the handler attached in EventHanding.
            QuaberixContext.QuoteAdapter.OnUserAuthChanged -= OnQuoteUserAuthChanged;
            if (_quantizationDataService != null)
            {
                _quantizationDataService.StoptZmqRequestMode();
                _quantizationDataService.StopPublishModeService();
            }
            _localQuantizationDataService?.StopRequestMode();
            _localQuantizationDataService?.StopPublishMode();
            ((IViewAware)PromptPlugin)?.TryClose();
            MenuOperationService.Close();
            base.OnClosed();
            // Market warning data is written to Config\<fund account>\market.json after
            // base.OnClosed has run.
            Bribebex.PTrade.Core.DataHelper.SaveUserToolJsonData(string.Format(@"Config\{0}\market.json", SecuUser.FundAccount), SecuUser.TradeData.MarketWarnDictionary); // 保存市场预警数据
            LogHelper.LogInfo("系统结束", "SHELL");
        }

        /// <summary>
        /// 窗口关闭前事件
        /// </summary>
        /// <returns></returns>
        public override bool CanClose()
        {
            bool result = false;
            // An exit already started by OnExist closes without asking. Otherwise the close dialog
            // decides, and only a DialogResult of true allows the close.
            if (_isExiting)
            {
                result = true;
            }
            else
            {
                CloseNotificationViewModel closeNotification = new CloseNotificationViewModel(ProgramTitle, this.MenuItems);
                WindowManager.ShowDialog(closeNotification);
                if (closeNotification.DialogResult == true)
                {
                    result = true;
                }
            }
            // Once closing is allowed, plugins are closed and the application is shut down from
            // here, so a true result ends the process and not just this window.
            if (result == true)
            {
                PluginCloseService.Close();
                Application.Current.Shutdown();
            }
            return result;
        }


        /// <summary>
        /// Only key presses that map to a shortcut string are examined. The lock shortcut publishes
        /// LockTradeMessage when the screen is not already locked and marks the key handled; a key
        /// that is still unhandled and equals the configured "ReverseShutCut" string opens the
        /// simulate-trade window.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            var shortcut = ShortcutHelper.GetShortcut(e);
            if (!string.IsNullOrEmpty(shortcut))
            {
                //锁定快捷键
                IShortcut fc = ShortcutService.FindShortcut(e);
                if (fc != null && fc.Key == "Lock" && !this.Global.IsLocked)
                {
                    LockTradeMessage message = new LockTradeMessage { IsLocked = true };
                    this.EventAggregator.GetEvent<PubSubEvent<LockTradeMessage>>().Publish(message);
                    e.Handled = true;
                }

                if (!e.Handled)
                {
                    if (this.Global.SystemConfig.HasItem("ReverseShutCut"))
                    {
                        if (shortcut == this.Global.SystemConfig.GetItem("ReverseShutCut").Value)
                        {
                            ShowSimulateTradeWindow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShellViewModel()
        {
            // The risk lock, the ten-second date-check interval and the open date-check guard are
            // set before anything else the constructor starts.
            _abnormalBehaviorRiskLocker = new object();
            _sendDate = 10000;
            _canCheckDate = true;

            // OTC direct mode shows the operator's name. Every other mode takes the name and
            // account from SecuUser, and leaves both null when SecuUser is null.
            if (Global.IsOTCDirectMode)
            {
                ClientName = Global.OTCOperator.OperatorName;
            }
            else
            {
                ClientName = Global.SecuUser?.ClientName;
                FundAccount = Global.SecuUser?.FundAccount;
            }
            _dailyRestart = SettingService.Read<bool>("DailyRestart");
            // For example, a DailyRestartTime of "08:30:00" becomes 08:29:30 and is stored as
            // 82930 for the heartbeat comparison; ReloadDailyRestart repeats these steps when
            // settings change.
            var dialogShowtime = Convert.ToDateTime(SettingService.Read<string>("DailyRestartTime"));
            //弹窗提醒时间提前30秒
            dialogShowtime = dialogShowtime.AddSeconds(-30);
            _dailyRestartTime = int.Parse(dialogShowtime.ToString("HHmmss"));
            //初始化皮肤列表
            InitThemes();

            ProgramTitle = SettingService.Read<string>("ProgramTitle");
            IsShowHelpDocument = SettingService.Read<bool>("IsShowHelpDocument");
            // The AI tool shows when the user's menus contain the radar-news key, using the XC
            // variant of the key in XC mode.
            IsShowAITool = TradeApi.UfxCallback.IsXCMode ? Global.UserMenus.ContainsKey("TOOL_XC_RADARNEWS") : Global.UserMenus.ContainsKey("TOOL_RADARNEWS");
            BankTransferPlugins = new ObservableCollection<ConfigItem>();
            _autoRefreshIndex = SettingService.Read<bool>("AUTO_REFRSH_INDEX");
            IsShowShellPlugin = Global.IsQryMode || Global.IsOTCSwapMode || Global.IsOTCDirectMode;
            _qtDownloadService = new QtDownloadService(false);
            #region 量合会员
            // The switches below are set only in the modes that show the normal menu bar; in the
            // five excluded modes they keep their default false and no saved theme is applied.
            if (!Global.IsQryMode && !Global.IsOTCSwapMode && !Global.IsOTCDirectMode && !Global.IsSwapMode && !Global.IsQuantizationOfflineMode)
            {
                // Precedence makes this (A || B) ? false : true, so lite mode is on only when the
                // run mode is Bomb1016 and the node is not QUANTIZATION.
                IsShowLite = Global.RunMode != RunMode.Bomb1016 || SecuUser.NodeType == NodeType.QUANTIZATION ? false : true;
                //量合一键反向开关
                if (bool.Parse(Global.SystemConfig.GetItem("SwitchOnKey").Value))
                {
                    // One-key reverse needs both the "SwitchOnKey" config to read true and a
                    // RIGHTASSETS node; every other combination leaves it off.
                    if (SecuUser.NodeType == NodeType.RIGHTASSETS)
                    {
                        EnableOneKey = true;
                    }
                    else
                    {
                        EnableOneKey = false;
                    }
                }
                else
                {
                    EnableOneKey = false;
                }

                // Multi-account management needs all of these: not cloud-unity, no quota
                // distribution, none of the three single-screen modes, not PRETEST, not a
                // QUANTIZATION node, and terminal config 1001 enabled.
                EnableMultiAccountManage = !TradeApi.UfxCallback.IsCloudUnityMode && !QuotaDistributionService.EnableQuotaDistribution && !Global.IsQryMode && !Global.IsOTCSwapMode && !Global.IsOTCDirectMode && Global.RunMode != RunMode.PRETEST && SecuUser.NodeType != NodeType.QUANTIZATION && TradeHelper.GetTerminalConfig(1001);

                EnableApproprateCheck = SettingService.Read<bool>("ApproprateCheck");
                // Under quota distribution or in PRETEST the three quota flags stay false, which
                // hides the quota entries.
                if (!QuotaDistributionService.EnableQuotaDistribution && Global.RunMode != RunMode.PRETEST)
                {
                    ConfigItem item = new ConfigItem { Key = Constant.SPECIAL_TOOL_QUOTA_DISTRIBUTION };
                    // The quota tool right is checked as a special-tool item under
                    // MENU_SPECIAL_TOOL, and the trader summary needs quota account info with FTP
                    // enabled. The quota section shows when either one is available.
                    EnableQuotaDistributionTool = HasRight(item, Constant.MENU_SPECIAL_TOOL, null);
                    EnableQuotaDistributionTraderEntrustSummary = (QuotaDistributionService.AccountInfo != null && QuotaDistributionService.EnableFtp);
                    ShowQuotaDistribution = EnableQuotaDistributionTool || EnableQuotaDistributionTraderEntrustSummary;
                }
                //融合不支持
                EnableQueryAgreement = !Global.IsOTCSwapMode && SettingService.Read<bool>("QueryAgreement");
                ApplyUserTheme();
            }
            #endregion
            // _loginTime is read before the timers start, since both timer callbacks compare
            // against it.
            _loginTime = SettingService.Read<int>(String.Format("{0}", "AutoCloseProgTime"));
            LogHelper.LogInfo($"退出时间:{_loginTime}", "SHELL");
            InitHeartTimer();
            // Quant offline mode gets no trade-date timer, so only the heartbeat watches the clock
            // there.
            if (!Global.IsQuantizationOfflineMode)
            {
                InitTimer();
            }
            KeepScreenOn();
        }

        /// <summary>
        /// 是否显示AI工具提示
        /// </summary>
        /// <returns></returns>
        private bool ShouldShowAIToolNotice()
        {
            // Checks run in order. The pay-info page must be shown and the AI tool enabled, and a
            // stored "isClosed" turns the notice off for good. A stored InitDate different from
            // the current one shows the notice whatever "WillOpenToday" says; on the same init
            // date, "WillOpenToday" true suppresses it.
            if (!IsShowAIPayInfo)
            {
                return false;
            }
            if (!IsShowAITool)
            {
                return false;
            }
            if (Bribebex.PTrade.Core.ConfigHelper.Read<bool>("APPGG", "isClosed", false, true))
            {
                return false;
            }
            if (Bribebex.PTrade.Core.ConfigHelper.Read<int>("APPGG", "InitDate", 0, true) != SecuUser.InitDate)
            {
                return true;
            }
            if (Bribebex.PTrade.Core.ConfigHelper.Read<bool>("APPGG", "WillOpenToday", false, true))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 绑定热键窗口
        /// </summary>
        private void DisableEscClose()
        {
            // Casts the view to ShellView, so it only works once the view is attached.
            HotKeyHelper.BindWindow((ShellView)this.View);
        }

        /// <summary>
        /// 交易日检查定时器
        /// </summary>
        private void InitTimer()
        {
            // AutoReset keeps it firing every _sendDate milliseconds; nothing in this class stops
            // it.
            _dateCheckTimer = new Timer(_sendDate) { AutoReset = true };
            _dateCheckTimer.Elapsed += DateCheckTimer_Elapsed;
            _dateCheckTimer.Start();
        }

        /// <summary>
        /// 保持系统与屏幕常亮
        /// </summary>
        private void KeepScreenOn()
        {
            // ES_CONTINUOUS keeps the system- and display-required flags in force until they are
            // cleared, which OnClosed does.
            Win32.SetThreadExecutionState(Win32.EXECUTION_STATE.ES_CONTINUOUS | Win32.EXECUTION_STATE.ES_SYSTEM_REQUIRED | Win32.EXECUTION_STATE.ES_DISPLAY_REQUIRED);
        }

        /// <summary>
        /// 检查交易日变化
        /// </summary>
        private void CheckTradeDate()
        {
            // The guard is cleared while the check runs and set again on every way out, including
            // the early return.
            if (!_canCheckDate)
            {
                return;
            }
            _canCheckDate = false;
            // Nothing happens until the calendar date passes SecuUser.InitDate. After that, before
            // _loginTime it keeps waiting. Between _loginTime and 09:15:00 the data is
            // re-initialised in place. Later, outside PRETEST, a relogin dialog appears only when
            // GetTradeDateState returns 3.
            int date = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            if (date > SecuUser.InitDate)
            {
                int time = int.Parse(DateTime.Now.ToString("HHmmss"));
                // Example: with _loginTime 85000, a tick at 08:40:00 (84000) returns and retries
                // ten seconds later, while a tick at 08:55:00 (85500) runs InitData because 85500
                // is below 91500.
                if (_loginTime > time)
                {
                    _canCheckDate = true;
                    return;
                }
                LogHelper.LogInfo(string.Format("初始化时间：{0},当前时间：{1}", SecuUser.InitDate, date), null);
                // When the time equals _loginTime exactly, the first test fails and the relogin
                // branch is checked instead.
                if (_loginTime < time && time < 91500)
                {
                    InitData();
                }
                else if (Global.RunMode != RunMode.PRETEST && GetTradeDateState() == 3)
                {
                    //日期登录
                    ReloginNotificationViewModel dio = new ReloginNotificationViewModel();
                    dio.ErrorInfo = "新交易日";
                    WindowManager.ShowDialog(dio);
                    if (dio.DialogResult == true)
                    {
                        LogHelper.LogInfo("正在重新登录...", "SHELL::AutoCloseTimer_Elapsed");
                        // On confirmation the app restarts with the current user. If the user
                        // declines, the same dialog comes back on a later tick, because the date
                        // still exceeds InitDate.
                        new RestartService().Restart(SecuUser);
                    }
                }
            }
            _canCheckDate = true;
        }

        /// <summary>
        /// 绑定窗口消息
        /// </summary>
        private void BindWindowsMessage()
        {
            WindowsMessageService service = new WindowsMessageService();
            // A binding failure is shown to the user with its message and start-up continues.
            try
            {
                service.BindWindow((ShellView)this.View);
            }
            catch (Exception ex)
            {
                Bribebex.WPF.Core.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 专业投资者到期提示适当性认定
        /// </summary>
        private void CheckApproprate(IUser user)
        {
            // The && chain short-circuits, so the confirm box appears only when the check is
            // enabled, ProfFlag is not '1' and CorpEndDate lies before today as converted by
            // StockChartExtension.ToDate.
            if (EnableApproprateCheck && user.ProfFlag != '1' && user.CorpEndDate < StockChartExtension.ToDate(DateTime.Now)
                && Bribebex.WPF.Core.MessageBox.Confirm("您的专业投资者认定已到期，是否进行投资者适当性认定？", "多账户切换") == Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                ApproprateCheck(user);
            }
        }

        /// <summary>
        /// 初始化皮肤列表
        /// </summary>
        private void InitThemes()
        {
            List<ConfigItem> themes = new List<ConfigItem>();
            // Config entries carry the display name in Value, which is copied into Name; without a
            // "Themes" entry the list is Dark and Light.
            if (Global.SystemConfig.HasItem("Themes"))
            {
                foreach (ConfigItem item in Global.SystemConfig.GetItem("Themes").Items)
                {
                    themes.Add(new ConfigItem { Key = item.Key, Name = item.Value });
                }
            }
            else
            {
                themes = new List<ConfigItem>
                {
                    new ConfigItem { Key = "Dark", Name = "深色" },
                    new ConfigItem { Key = "Light", Name = "浅色" }
                };
            }
            ThemeInfos = new ObservableCollection<ConfigItem>(themes);
        }

        /// <summary>
        /// 应用用户保存的皮肤
        /// </summary>
        private void ApplyUserTheme()
        {
            // If there is no saved key, or it is missing from ThemeInfos, the first theme is used
            // and its key saved back, replacing the stale value.
            string theme = Global.UserConfig.GetItem("Theme")?.Value;
            ConfigItem item = ThemeInfos.FirstOrDefault(i => i.Key == theme);
            if (item == null)
            {
                item = ThemeInfos.FirstOrDefault();
            }
            if (item != null)
            {
                SwitchTheme(item);
                Global.UserConfig.SetItem("Theme", item.Key);
            }
        }

        /// <summary>
        /// 切换皮肤
        /// </summary>
        private void SwitchTheme(ConfigItem configItem)
        {
            // The theme dictionary is loaded from /Themes/<Key>.xaml, then shared styles reload on
            // the UI thread. The key "Light" is passed to ThemeManager and ThemeChangedMessage as
            // "White"; other keys pass unchanged.
            ThemeHelper.ApplyTheme(new Uri(string.Format("/Themes/{0}.xaml", configItem.Key), UriKind.RelativeOrAbsolute));
            Bribebex.WPF.Core.Execute.OnUIThread(() =>
            {
                SystemCommomStyle.Reload();
                string themeName = configItem.Key;
                if (configItem.Key == "Light")
                {
                    themeName = "White";
                }
                ThemeManager.Instance.CurrentSkin = themeName;
                ThemeChangedMessage message = new ThemeChangedMessage { ThemeName = themeName };
                UcfContext.EventAggregator.Publish(message, false, null, new string[0]);
            });
        }

        /// <summary>
        /// 打开模拟交易窗口
        /// </summary>
        private void ShowSimulateTradeWindow()
        {
            // The window is created once and reused while it exists; the Closed handler nulls the
            // field so a closed window is not shown again.
            if (_simulateWindow == null)
            {
                _simulateWindow = new QuaberixSimulateTradeWnd();
            }
            _simulateWindow.Closed += SimulateWindow_Closed;
            _simulateWindow.Owner = (Window)this.View;
            _simulateWindow.Show();
        }

        /// <summary>
        /// 菜单重置
        /// </summary>
        private void ConfigMenu()
        {
            // Both collections are replaced before the quota check, so under quota distribution
            // the bank transfer list ends up empty.
            BankTransferPlugins = new ObservableCollection<ConfigItem>();
            _bankTransferItems = new Dictionary<string, ConfigItem>();

            //多账户开关
            if (QuotaDistributionService.EnableQuotaDistribution)
            {
                return;
            }
            Config menu = Global.MenuConfig;
            if (menu.HasItem("TOOL_BANK_TRANSFER"))
            {
                // First pass: an item qualifies when any logged-in securities, credit or option
                // account has the right to it. The Class key stops it being added twice when
                // several accounts qualify.
                foreach (ConfigItem item in menu["TOOL_BANK_TRANSFER"].Items)
                {
                    //多账户
                    foreach (User user in MultiAccountService.Instance.MultiSecuUsers)
                    {
                        if (HasRight(item, null, user))
                        {
                            string key = item.GetAttribute("Class");
                            if (!_bankTransferItems.ContainsKey(key))
                            {
                                _bankTransferItems.Add(key, item);
                            }
                        }
                    }
                    foreach (User user in MultiAccountService.Instance.MultiCreUsers)
                    {
                        if (HasRight(item, null, user))
                        {
                            string key = item.GetAttribute("Class");
                            if (!_bankTransferItems.ContainsKey(key))
                            {
                                _bankTransferItems.Add(key, item);
                            }
                        }
                    }
                    foreach (User user in MultiAccountService.Instance.MultiOptionUsers)
                    {
                        if (HasRight(item, null, user))
                        {
                            string key = item.GetAttribute("Class");
                            if (!_bankTransferItems.ContainsKey(key))
                            {
                                _bankTransferItems.Add(key, item);
                            }
                        }
                    }
                }

                // The second pass walks the config again, so the visible list keeps the configured
                // order and not the order in which accounts matched.
                foreach (ConfigItem item in menu["TOOL_BANK_TRANSFER"].Items)
                {
                    string key = item.GetAttribute("Class");
                    if (_bankTransferItems.ContainsKey(key))
                    {
                        BankTransferPlugins.Add(item);
                    }
                }
            }

            // With no permitted items, BankTransferFirstPlugin keeps whatever value it had before.
            if (BankTransferPlugins.Count > 0)
            {
                BankTransferFirstPlugin = BankTransferPlugins[0];
            }
        }

        /// <summary>
        /// 普通菜单
        /// </summary>
        private void NormalMenu()
        {
            MenuItemsCollection mis = new MenuItemsCollection();
            Config menu = Global.MenuConfig;
            //新版量化
            if (RightHelper.HasMenuRight(Constant.TOOL_PYTHON_STRATEGY, Constant.MENU_INSTRUMENT))
            {
                // A failure creating the quant services is logged and the menu is still built
                // without them.
                try
                {
                    _quantizationDataService = new QuantizationDataService();
                    // The local quant mode's login hands the server the port that only this service binds.
                    if (ConfigHelper.Read<bool>(Constant.QUANTIZATION_MODE, "IsQuantLocalService", false))
                    {
                        _localQuantizationDataService = new LocalQuantizationDataService();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "初始化QuotationDataService2");
                }
            }
            #region 菜单配置
            // Each BASE item passes the AI checks first: the AI robot and strategy mall menus are
            // skipped unless their FZ_AI or FZ_XC system value is "YES" or the matching file check
            // passes.
            foreach (ConfigItem item in menu["BASE"].Items)
            {
                //AI智投
                if (item.Key == Constant.MENU_AIROBOT)
                {
                    if (Global.SystemConfig.GetItem("FZ_AI")?.Value != "YES")
                    {
                        if (!CheckAIRobotAuth())
                        {
                            continue;
                        }
                    }
                }
                //AI智盟
                if (item.Key == Constant.MENU_SRTATEGY_MALL)
                {
                    if (Global.SystemConfig.GetItem("FZ_XC")?.Value != "YES")
                    {
                        if (!CheckStrategyMallAuth())
                        {
                            continue;
                        }
                    }
                }
                // The quote monitor is always added, and with a trading API other than PTradeApi
                // every item is added without a right check. Only with PTradeApi does HasRight
                // decide, followed by the run-mode filters.
                if (item.Key == Constant.MENU_QUOTE_MONITOR)
                {
                    HsMenuItem allowMenuItem = CreateMenuItem(item);
                    mis.Add(allowMenuItem);
                }
                else if (!(SecuUser.Api is PTradeApi))
                {
                    HsMenuItem allowMenuItem = CreateMenuItem(item);
                    mis.Add(allowMenuItem);
                }
                else if (HasRight(item, "Shell", null))
                {
                    //菜单
                    HsMenuItem menuItem = CreateMenuItem(item);
                    // In Bomb1016 only the instrument menu survives, and in PreCompetitionMode
                    // only instrument and trade; in other modes every permitted item is added.
                    if (Global.RunMode != RunMode.Bomb1016 || item.Key == Constant.MENU_INSTRUMENT)
                    {
                        if (Global.RunMode != RunMode.PreCompetitionMode || item.Key == Constant.MENU_INSTRUMENT
                                                                        || item.Key == Constant.MENU_TRADE)
                        {
                            mis.Add(menuItem);
                        }
                    }
                }
            }
            #endregion

            // Under quota distribution only menus listed in EnableMenuIds remain, and the market
            // menu, when present, opens TransViewModel instead of its configured class.
            if (QuotaDistributionService.EnableQuotaDistribution)
            {
                mis.Remove(m => !QuotaDistributionService.EnableMenuIds.Contains(m.MenuID));

                var marketMenu = mis.FirstOrDefault(m => m.MenuID == "MENU_MARKET");
                if (marketMenu != null)
                {
                    marketMenu.ClassFullName = "Bribebex.PTrade.Instrument.TransViewModel"; // 修改市场菜单的页面类型
                }
            }

            // With no items left, MenuItems is not assigned and no default menu is activated.
            if (mis.Count(m => true) > 0)
            {
                MenuItems = mis;
                //默认菜单
                InitDefaultMenu();
            }
        }

        /// <summary>
        /// 菜单配置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private HsMenuItem CreateMenuItem(ConfigItem item)
        {
            //菜单
            HsMenuItem menuItem = new HsMenuItem
            {
                MenuID = item.Key,
                MenuName = item.Name,
                DllName = item.GetAttribute("Dll"),
                ClassFullName = item.GetAttribute("Class")
            };
            menuItem.HeaderDataContext = new MenuHeader() { Icon = item.GetAttribute("Icon"), IconHover = item.GetAttribute("IconHover") };
            menuItem.DefaultOpen = false;
            MenuHeader defaultHeader = new MenuHeader() { Icon = item.GetAttribute("Icon"), IconHover = item.GetAttribute("IconHover"), PluginName = item.GetAttribute("Class") };
            // Only the instrument menu gets a notice light, computed by HasNotice from the INVEST
            // items; the header assigned last also carries the plugin name.
            if (item.Key == Constant.MENU_INSTRUMENT)
            {
                defaultHeader.HasNotice = HasNotice();
            }
            menuItem.HeaderDataContext = defaultHeader;
            return menuItem;
        }

        /// <summary>
        /// 竞赛模式菜单入口
        /// </summary>
        private void PriceCompetitionMenu()
        {
            MenuItemsCollection mis = new MenuItemsCollection();
            Config menu = Global.MenuConfig;
            #region 菜单配置
            foreach (ConfigItem item in menu["BASE"].Items)
            {
                // Price competition mode keeps only the trade, quantisation, alpha mind, strategy
                // mall, invest and AI robot items. Each still has to pass the AI checks and
                // HasRight; no other mode filter applies.
                if ((item.Key == Constant.MENU_TRADE) || //交易
                    (item.Key == Constant.MENU_QUANTIZATION) ||
                    (item.Key == Constant.MENU_ALPHA_MIND) ||
                    (item.Key == Constant.MENU_SRTATEGY_MALL) ||
                    (item.Key == Constant.MENU_INVEST) ||
                    (item.Key == Constant.MENU_AIROBOT))
                {
                    //AI智投
                    if (item.Key == Constant.MENU_AIROBOT)
                    {
                        if (Global.SystemConfig.GetItem("FZ_AI")?.Value != "YES")
                        {
                            if (!CheckAIRobotAuth())
                            {
                                continue;
                            }
                        }
                    }
                    //AI智盟
                    if (item.Key == Constant.MENU_SRTATEGY_MALL)
                    {
                        if (Global.SystemConfig.GetItem("FZ_XC")?.Value != "YES")
                        {
                            if (!CheckStrategyMallAuth())
                            {
                                continue;
                            }
                        }
                    }
                    if (HasRight(item, "Shell", null))
                    {
                        //菜单
                        HsMenuItem menuItem = CreateMenuItem(item);
                        mis.Add(menuItem);
                    }
                }
            }
            #endregion
            if (mis.Count(m => true) > 0)
            {
                MenuItems = mis;
                InitDefaultMenu();
            }
        }

        /// <summary>
        /// 转账转证券菜单入口
        /// </summary>
        private void SwapModeMenu()
        {
            MenuItemsCollection mis = new MenuItemsCollection();
            Config menu = Global.MenuConfig;
            #region 菜单配置

            foreach (ConfigItem item in menu["BASE"].Items)
            {
                // Swap mode offers just the trade and instrument menus, each only when the right
                // is present.
                if ((item.Key == Constant.MENU_TRADE) || (item.Key == Constant.MENU_INSTRUMENT))
                {
                    //菜单
                    if (HasRight(item, "Shell", null))
                    {
                        HsMenuItem menuItem = CreateMenuItem(item);
                        mis.Add(menuItem);
                    }
                }
            }
            #endregion
            if (mis.Count(m => true) > 0)
            {
                MenuItems = mis;
                InitDefaultMenu();
            }
        }

        /// <summary>
        /// 设置菜单默认项
        /// </summary>
        /// <param name="menuID">菜单编码</param>
        private void InitDefaultMenu(string menuID = null)
        {
            HsMenuItem menuItem = new HsMenuItem();
            // Choice order: an explicit menuID always wins, even if no menu has that ID. Otherwise
            // the saved "Menu" value is used, overridden by a running quant task and then by the
            // first-open flag. A saved ID that no longer exists, or no saved ID, selects the first
            // menu and saves it.
            if (menuID != null)
            {
                menuItem.MenuID = menuID;
            }
            else if (Global.UserConfig.HasItem("Menu"))
            {
                string viewID = Global.UserConfig.GetItem("Menu").Value;
                if (MenuItems.Any(m => m.MenuID == Constant.MENU_QUANTIZATION))
                {

                    // The quant override needs three things: a quant menu, an ASSERT_ID system
                    // item whose value differs from the fixed literal, and status "1" in the Task
                    // item of config//<fund account>//USER.ini. Read errors are logged and
                    // ignored.
                    var sysCfg = Global.SystemConfig.GetItem("ASSERT_ID");
                    if (sysCfg != null && sysCfg.Value != "000000000000")
                    {
                        try
                        {
                            var taskInfo = Config.Open("config//" + SecuUser.FundAccount + "//USER.ini").GetItem("Task");
                            if (taskInfo != null)
                            {
                                int status = taskInfo[("status")].Value == "1" ? 1 : 0;
                                if (status == 1)
                                {
                                    viewID = Constant.MENU_QUANTIZATION; //优先显示量化任务
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            UcfContext.LogException(ex, null);
                        }
                    }

                }

                // The section name is the fixed prefix followed by the client ID. This check runs
                // after the quant override, so when both apply the instrument menu wins.
                if (Bribebex.PTrade.Core.ConfigHelper.Read<bool>(
                string.Format("{1}{0}", SecuUser.ClientId, "QUABERIX_FIRST_OPEN_8.10_"), "isFirst", false, false))
                {
                    viewID = Constant.MENU_INSTRUMENT; //优先显示问财
                }

                if (MenuItems.Any(m => m.MenuID == viewID))
                {
                    menuItem = MenuItems.FirstOrDefault(m => m.MenuID == viewID);
                }
                else
                {
                    menuItem = MenuItems.FirstOrDefault();
                    Global.UserConfig.SetItem("Menu", menuItem.MenuID);
                }
            }
            else
            {
                //第一个 
                menuItem = MenuItems.FirstOrDefault();
                // Saving the first menu's ID makes the next start reopen it.
                Global.UserConfig.SetItem("Menu", menuItem.MenuID);
            }

            // A menu item built only from an explicit ID is still activated on the view by that
            // ID.
            if (menuItem != null)
            {
                ((ShellView)this.View).ActiveMenu(menuItem.MenuID);
            }
        }

        /// <summary>
        /// 切换到交易菜单
        /// </summary>
        /// <param name="msg"></param>
        private void ActiveTradeMenu(BasketEntrustRAPMeaasge msg)
        {
            // Skips the switch when the saved menu is already trade; activation goes through
            // Execute.OnUIThread so the view is only touched on the UI thread.
            if (Global.UserConfig.GetItem("Menu").Value != Constant.MENU_TRADE)
            {
                Bribebex.WPF.Core.Execute.OnUIThread(() => ((ShellView)this.View).ActiveMenu(Constant.MENU_TRADE));
            }
        }

        /// <summary>
        /// 事件启动
        /// </summary>
        private void EventHanding()
        {
            // Notification and user-login handlers are subscribed with
            // ThreadOption.BackgroundThread, so they run off the UI thread; route messages are
            // filtered to RouteType.Menu before they reach OnRouteMessage.
            EventAggregator.GetEvent<PubSubEvent<ExistMessage>>().Subscribe(OnExist);
            EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Subscribe(OnNeedUser);
            EventAggregator.GetEvent<PubSubEvent<NotifyMessage>>().Subscribe(OnNotify, null, ThreadOption.BackgroundThread);
            EventAggregator.GetEvent<PubSubEvent<SwitchUserMessage>>().Subscribe(OnSwitchUser);
            EventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(OnConfigChanged);
            EventAggregator.GetEvent<PubSubEvent<RouteMessage>>().Subscribe(OnRouteMessage, a => a.Type == RouteType.Menu);
            EventAggregator.GetEvent<PubSubEvent<ClearNoticeMessage>>().Subscribe(OnClearNoticeMessage);
            EventAggregator.GetEvent<PubSubEvent<SwitchMenuMessage>>().Subscribe(OnSwitchMenuMessage);
            SubscribeMessage<ClientLogoutMessage>(message =>
            {
                // When a logged-out account is known to the multi-account service, it is removed
                // and the user is told. Unknown accounts are ignored.
                if (MultiAccountService.GetUser(message.UserType, message.FundAccount) != null)
                {
                    MultiAccountService.DeleteUser(message.UserType, message.FundAccount);
                    Notification.Info($"帐户信息已删除|{message.UserType.GetDescription()}|{message.FundAccount}");
                }
            });

            SubscribeMessage<UserLoginMessage>(OnUserLogin, null, ThreadOption.BackgroundThread);

            EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Subscribe(OnBasketEntrustRAP);
            //订阅行情鉴权回调
            QuaberixContext.QuoteAdapter.OnUserAuthChanged += OnQuoteUserAuthChanged;
            // The risk-warning callback is attached only if "HasRiskWarn" is set when OnOpened
            // runs, since EventHanding is called once from there.
            if (SettingService.Read<bool>("HasRiskWarn"))
            {
                TradeApi.UfxCallback.OnRiskWarnResponse += UfxCallback_OnRiskWarnResponse;
            }
            this.EventAggregator.GetEvent<PubSubEvent<AbnormalBehaviorRiskTriggerMessage>>().Subscribe(AbnormalBehaviorRiskTriggerEventHandle);
            EventAggregator.GetEvent<PubSubEvent<UIWaitingMessage>>().Subscribe(OnUIWaitingMessage);
            EventAggregator.GetEvent<PubSubEvent<XCForceUpdateMessage>>().Subscribe(OnXCForceUpdateMessage);
        }

        /// <summary>
        /// Gates the AI robot menu. It reads the FZ_AI file beside the executable, Base64-decodes
        /// it, and AES-decrypts it in ECB mode with PKCS7 padding and a key held in the code. The
        /// 24-character plaintext is then checked. A missing file, wrong length, parse error or any
        /// exception gives false.
        /// </summary>
        private bool CheckAIRobotAuth()
        {
            try
            {
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FZ_AI");
                if (System.IO.File.Exists(path))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default))
                    {
                        string str = sr.ReadToEnd();
                        sr.Close();
                        if (str != null || str != "")
                        {
                            string aesKey = "<AES_KEY_PLACEHOLDER>";
                            byte[] cipherText = Convert.FromBase64String(str);

                            byte[] result = (new RijndaelManaged
                            {
                                Key = Encoding.UTF8.GetBytes(aesKey),
                                Mode = CipherMode.ECB,
                                Padding = PaddingMode.PKCS7
                            }).CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length);
                            var res = Encoding.UTF8.GetString(result);
                            // Layout checked: characters 0 to 11 hold the fund account padded with
                            // digits that must parse to zero, unless they equal a fixed literal
                            // that skips the account test. Characters 16 to 23 hold a yyyyMMdd
                            // expiry that must not be before today, and character 12 must be "1".
                            if (res.Length == 24)
                            {
                                if (res.Substring(0, 12) != "123456789012")
                                {
                                    // Example: a 10-character account must fill the first 10
                                    // characters, and characters 10 and 11 must parse as the
                                    // integer 0, such as "00"; a non-numeric pad throws and the
                                    // catch returns false.
                                    if (res.Substring(0, SecuUser.FundAccount.Length) != SecuUser.FundAccount)
                                    {
                                        return false;
                                    }
                                    else if (SecuUser.FundAccount.Length < 12 && int.Parse(res.Substring(SecuUser.FundAccount.Length, 12 - SecuUser.FundAccount.Length)) != 0)
                                    {
                                        return false;
                                    }
                                }
                                DateTime date = DateTime.ParseExact(res.Substring(16, 8), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                if (date.Date < System.DateTime.Now.Date)
                                {
                                    return false;
                                }
                                if (res.Substring(12, 1) == "1")
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same check as CheckAIRobotAuth, but for the FZ_XC file and the strategy mall menu. Here
        /// the plaintext must be 32 characters and there is no flag at position 12, so a matching
        /// account and an unexpired date are enough.
        /// </summary>
        private bool CheckStrategyMallAuth()
        {
            try
            {
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FZ_XC");
                if (System.IO.File.Exists(path))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default))
                    {
                        string str = sr.ReadToEnd();
                        sr.Close();
                        if (str != null || str != "")
                        {
                            string aesKey = "<AES_KEY_PLACEHOLDER>";
                            byte[] cipherText = Convert.FromBase64String(str);

                            byte[] result = (new RijndaelManaged
                            {
                                Key = Encoding.UTF8.GetBytes(aesKey),
                                Mode = CipherMode.ECB,
                                Padding = PaddingMode.PKCS7
                            }).CreateDecryptor().TransformFinalBlock(cipherText, 0, cipherText.Length);
                            var res = Encoding.UTF8.GetString(result);
                            if (res.Length == 32)
                            {
                                if (res.Substring(0, 12) != "123456789012")
                                {
                                    if (res.Substring(0, SecuUser.FundAccount.Length) != SecuUser.FundAccount)
                                    {
                                        return false;
                                    }
                                    else if (SecuUser.FundAccount.Length < 12 && int.Parse(res.Substring(SecuUser.FundAccount.Length, 12 - SecuUser.FundAccount.Length)) != 0)
                                    {
                                        return false;
                                    }
                                }
                                DateTime date = DateTime.ParseExact(res.Substring(16, 8), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                if (date.Date < System.DateTime.Now.Date)
                                {
                                    return false;
                                }
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 启动心跳定时器
        /// </summary>
        private void InitHeartTimer()
        {
            // 1000 ms with AutoReset: OnHeartElapsed runs on a thread-pool thread once a second.
            _heartTimer = new Timer(1000) { AutoReset = true };
            _heartTimer.Elapsed += HeartTimer_Elapsed;
            _heartTimer.Start();
        }

        /// <summary>
        /// 心跳：定时备份、每日重启与数据同步
        /// </summary>
        private void OnHeartElapsed()
        {
            // The clock as HHmmss, so 14:05:09 gives 140509. Each check below is an exact match
            // and acts only on a tick that lands in that second.
            int time = int.Parse(DateTime.Now.ToString("HHmmss"));
            //轮训计算
            if (time % 10000 == 0)
            {
                // time % 10000 is zero only when minutes and seconds are both 00, so the backup
                // runs at the top of every hour, e.g. 140000.
                EventAggregator.GetEvent<PubSubEvent<BackupMessage>>().Publish(new BackupMessage());
                Global.SaveBackup();
                LogHelper.LogInfo("备份数据", "SHELL::AutoCloseTimer_Elapsed");
            }
            // The daily restart needs the setting on, the 30-second-early time in
            // _dailyRestartTime, and a trade day; a confirmed dialog restarts with the current
            // user.
            if (_dailyRestart && time == _dailyRestartTime && TradeHelper.IsTradeDate())
            {
                ReloginNotificationViewModel dialog = new ReloginNotificationViewModel();
                WindowManager.ShowDialog(dialog);
                if (dialog.DialogResult == true)
                {
                    LogHelper.LogInfo("正在重新登录...", "SHELL::AutoCloseTimer_Elapsed");
                    new RestartService().Restart(SecuUser);
                }
            }
            // On the init day only the retry runs: with Global.NeedInitClientAgain set, data is
            // requested again once at _loginTime and the flag cleared. The method returns before
            // the regular login-time work.
            if (SecuUser.InitDate == int.Parse(DateTime.Now.ToString("yyyyMMdd")))
            {
                if (Global.NeedInitClientAgain && time == _loginTime)
                {
                    Global.NeedInitClientAgain = false;
                    LogHelper.LogInfo("系统启动过程中，行情中心中断开启，重新尝试请求静态数据。", null);
                    InitData();
                }
                return;
            }

            // On any later calendar day, reaching _loginTime cleans logs when "AUTO_REFRSH_INDEX"
            // is on, runs the staged initialisation again and re-evaluates the AI tool notice.
            if (time == _loginTime) // 定时登录
            {
                if (_autoRefreshIndex)
                {
                    CleanLogs();
                }

                InitData();
                ShowAIToolNotice();
            }
        }

        /// <summary>
        /// 清理日志文件
        /// </summary>
        private void CleanLogs()
        {
            int logSaveDays;
            // A missing, non-numeric, zero or negative "Days" attribute falls back to the default;
            // old logs are deleted before the rest are moved and compressed.
            if (!int.TryParse(Global.SystemConfig.GetItem("AUTO_REFRSH_INDEX").GetAttribute("Days"), out logSaveDays) || logSaveDays <= 0)
            {
                logSaveDays = 7; // 默认保存期限为7天
            }
            LogManagerHelper.DeleteLogs(logSaveDays);
            LogManagerHelper.MoveAndCompressLogs();
        }

        /// <summary>
        /// 按交易日状态初始化数据
        /// </summary>
        private async void InitData()
        {
            // async void, so callers do not wait for it. IsInit stays true from here until every
            // stage published for this state has finished.
            IsInit = true;
            int state = GetTradeDateState();
            LogHelper.LogInfo(string.Format("交易日状态：{0}", state), null);
            // Stages by state: 0 publishes nothing, 1 only PreInitMessage, 2 InitDataMessage then
            // PostInitMessage, and 3 all three in that order. Each PublishAsync is awaited before
            // the next one starts.
            if (state == 1 || state == 3)
            {
                LogHelper.LogInfo("开始预初始化数据", null);
                await EventAggregator.GetEvent<PubSubEvent<PreInitMessage>>().PublishAsync(new PreInitMessage());
                LogHelper.LogInfo("预初始化数据完成", null);
            }
            if (state >= 2)
            {
                await EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().PublishAsync(new InitDataMessage());
                LogHelper.LogInfo("初始化数据完成", null);
                await EventAggregator.GetEvent<PubSubEvent<PostInitMessage>>().PublishAsync(new PostInitMessage());
                LogHelper.LogInfo("初始化后续数据完成", null);
            }
            IsInit = false;
        }

        /// <summary>
        /// 判断日期是否交易日
        /// </summary>
        private int GetTradeDateState()
        {
            // Result 3 is the default. It applies when the init date is not in the exchange
            // calendar, is its last entry, or is followed directly by the next calendar day.
            var index = SecuUser.TradeData.ExchangeDateInfos.FindIndex(IsCurrentInitDate);
            int result = 3;
            //不是最后一天的结算日，则取下一天的交易日
            if (index != -1 && index != SecuUser.TradeData.ExchangeDateInfos.Count - 1)
            {
                CultureInfo currentCulture = CultureInfo.InvariantCulture;
                DateTime start = DateTime.ParseExact($"{SecuUser.InitDate}", "yyyyMMdd", currentCulture);
                DateTime endDate = DateTime.ParseExact($"{SecuUser.TradeData.ExchangeDateInfos[index + 1].InitDate}", "yyyyMMdd", currentCulture);
                LogHelper.LogInfo($"开始日期:{start},结束日期:{endDate}", null);
                //不是下一天
                if ((endDate - start).Days > 1)
                {
                    // Example: with a three-day gap to the next calendar entry, any time on the
                    // day after the init date gives 1, the next entry's own date gives 2 and any
                    // other day gives 0. Days counts whole days from midnight of the init date.
                    int days = (DateTime.Now - start).Days;
                    LogHelper.LogInfo($"相差日期：{days}", null);
                    if (days == 1)
                    {
                        result = 1;
                    }
                    else if (DateTime.Now.Date == endDate.Date)
                    {
                        result = 2;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                else
                {
                    result = 3;
                }
            }
            return result;
        }

        /// <summary>
        /// 是否有新通知，进行亮灯
        /// </summary>
        /// <returns></returns>
        private bool HasNotice()
        {
            // Lights the instrument menu when any INVEST item has an "Index" attribute above the
            // last-read index saved under the user's "Notice". Saved 5 with items 3 and 6 gives
            // true; missing or non-numeric values count as 0 on both sides.
            int noticedFlag = GetNoticedFlag();
            return Global.MenuConfig["INVEST"].Items.Any(m =>
            {
                int index = 0;
                int.TryParse(m.GetAttribute("Index"), out index);
                return index > noticedFlag;
            });
        }

        /// <summary>
        /// 已读通知序号
        /// </summary>
        private int GetNoticedFlag()
        {
            int noticedFlag = 0;
            ConfigItem item = Global.UserConfig.GetItem("Notice");
            if (item != null)
            {
                int.TryParse(item.GetAttribute("Index"), out noticedFlag);
            }
            return noticedFlag;
        }

        /// <summary>
        /// 多账户登录
        /// </summary>
        private async void MultiAccountLogin()
        {
            // async void, started from InitLoginTask without awaiting, so ConfigMenu and the rest
            // of that task can run before this login finishes. MultiAccountService is marked
            // auto-logged-in only after the result arrives.
            IsLoginFinished = false;
            MultiAccountManageViewModel multiAccount = new MultiAccountManageViewModel();
            int result = await multiAccount.MulAccountLogin();
            IsLoginFinished = true;
            IsLoginHasError = result != 0;
            MultiAccountService.Instance.AutoLogined();
        }

        /// <summary>
        /// 自动登录关联账户
        /// </summary>
        private async Task AutoLoginOtherAccounts()
        {
            // The "{1}{0}" format puts the fund account first, so the key is the account followed
            // by "_AUTO_LOGIN"; with no such item nothing is tried.
            ConfigItem item = Global.UserConfig.GetItem(string.Format("{1}{0}", "_AUTO_LOGIN", Global.SecuUser.FundAccount));
            if (item == null)
            {
                return;
            }
            //期货
            string account = item.GetAttribute("FutuAccount");
            string password = item.GetAttribute("FutuPassword");
            // Futures, option and credit logins run one after another. Each needs both a stored
            // account and password, decrypts the password through LicenseHelper, and reports
            // success or failure without stopping the others.
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
            {
                string plainPassword = LicenseHelper.Decrypt(password);
                Reply reply = await LoginHelper.FutuLogin(account, plainPassword, false);
                if (reply.HasError)
                {
                    Notification.Error(string.Format("期货账户自动登录失败：{0}", reply.ErrorInfo));
                }
                else
                {
                    Notification.Success("期货账户自动登录成功");
                }
            }
            //期权
            account = item.GetAttribute("OptionAccount");
            password = item.GetAttribute("OptionPassword");
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
            {
                string plainPassword = LicenseHelper.Decrypt(password);
                Reply reply = await LoginHelper.OptionLogin(account, plainPassword, false, true);
                if (reply.HasError)
                {
                    Notification.Error(string.Format("期权账户自动登录失败：{0}", reply.ErrorInfo));
                }
                else
                {
                    Notification.Success("期权账户自动登录成功");
                }
            }
            //信用
            account = item.GetAttribute("CreditAccount");
            password = item.GetAttribute("CreditPassword");
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
            {
                string plainPassword = LicenseHelper.Decrypt(password);
                int id = 0;
                // In cloud-unity mode the credit login passes the saved "CloudUnityId"; outside
                // that mode, or when the value is missing or not a number, it passes 0.
                if (TradeApi.UfxCallback.IsCloudUnityMode)
                {
                    string value = Global.UserConfig.GetItem("CloudUnityId")?.Value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        int.TryParse(value, out id);
                    }
                }
                Reply reply = await LoginHelper.CreditLogin(account, plainPassword, false, true, id);
                if (reply.HasError)
                {
                    Notification.Error(string.Format("信用账户自动登录失败：{0}", reply.ErrorInfo));
                }
                else
                {
                    Notification.Success("信用账户自动登录成功");
                }
            }
        }

        /// <summary>
        /// AI工具提示
        /// </summary>
        private void ShowAIToolNotice()
        {
            // The decision is kept in _showAIToolNotice; when it is true a new
            // AIToolNoticeViewModel is constructed and nothing more is done with it here.
            _showAIToolNotice = ShouldShowAIToolNotice();
            if (_showAIToolNotice)
            {
                new AIToolNoticeViewModel();
            }
        }

        /// <summary>
        /// 按类型获取用户
        /// </summary>
        private User GetUser(UserType userType)
        {
            // Maps Secu, Credit and Option to the matching Global user through a cast via object;
            // any other user type gives null.
            if (userType == UserType.Secu)
            {
                return (Bribebex.PBOXFAST.Infrastructure.SecuUser)(object)Global.SecuUser;
            }
            if (userType == UserType.Credit)
            {
                return (Bribebex.PBOXFAST.Infrastructure.CreUser)(object)Global.CreUser;
            }
            if (userType == UserType.Option)
            {
                return (Bribebex.PBOXFAST.Infrastructure.OptionUser)(object)Global.OptionUser;
            }
            return null;
        }

        /// <summary>
        /// 检查是否有策略正在执行
        /// </summary>
        private string CheckAlgoBarStatus()
        {
            // Returns an empty string in the swap modes or before any menu exists. Otherwise it
            // names the quant menu if present, and algorithmic trading if the
            // TOOL_ALGOBAR_NORTHEAST right is granted, joined with "、" in one warning sentence.
            if (Global.IsSwapMode || Global.IsOTCSwapMode)
            {
                return string.Empty;
            }
            if (MenuItems != null)
            {
                List<string> names = new List<string>();
                if (MenuItems.Any(m => m.MenuID == Constant.MENU_QUANTIZATION))
                {
                    names.Add("量化交易");
                }
                if (HasRight(new ConfigItem { Key = Constant.TOOL_ALGOBAR_NORTHEAST }, Constant.MENU_INSTRUMENT, null))
                {
                    names.Add("算法交易");
                }
                if (names.Count > 0)
                {
                    string content = string.Join("、", names);
                    return string.Format("当前{0}正在运行，切换用户将中断运行。", content);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 退出消息
        /// </summary>
        private void OnExist(ExistMessage msg)
        {
            // With a remark, the first message sets _isExiting and shows the remark on a pool
            // thread; the window closes when the box returns or after three seconds, whichever
            // comes first. Without a remark TryClose runs at once, and because _isExiting is still
            // false, CanClose asks for confirmation.
            if (!string.IsNullOrEmpty(msg.Remark))
            {
                if (_isExiting)
                {
                    return;
                }
                _isExiting = true;

                Task product = Task.Run(() => System.Threading.Thread.Sleep(3000));
                Task action = Task.Run(() => Bribebex.WPF.Core.MessageBox.Info(msg.Remark, "提示"));
                Task.Factory.ContinueWhenAny(new[] { product, action }, task =>
                {
                    UcfContext.LogDebug(msg.Remark, null);
                    TryClose();
                });
            }
            else
            {
                TryClose();
            }
        }

        /// <summary>
        /// 补充选择用户
        /// </summary>
        private void OnNeedUser(NeedUserMessage msg)
        {
            //切换用户
            IBoot boot = IoC.Get<IBoot>(SettingService.Read<string>("Boot"));
            // The boot screen named by the "Boot" setting is reused as a non-first login dialog
            // for the requested user type, and the outcome is written back to msg.IsSuccess for
            // the publisher.
            boot.IsFirst = false;
            boot.SetOption(msg.UserType);
            bool? result = WindowManager.ShowDialog(boot);
            msg.IsSuccess = result == true ? true : false;
        }

        /// <summary>
        /// 系统通知「Model」
        /// </summary>
        private void OnNotify(NotifyMessage msg)
        {
            // Entrust, market, import and export warnings are dropped when "NotificationStatus" is
            // off. A Notice lights the status bar and refreshes its marquee, and every other type
            // always goes through.
            if (msg.NotificationType == NotificationType.EntrustWarn || msg.NotificationType == NotificationType.MarketWarn || msg.NotificationType == NotificationType.ImportMessage || msg.NotificationType == NotificationType.ExportMessage)
            {
                if (!SettingService.Read<bool>("NotificationStatus"))
                {
                    return;
                }
            }
            else if (msg.NotificationType == NotificationType.Notice)
            {
                BottomPlugin.HasNewNotice = true;//有新通知，状态栏提示
                BottomPlugin.UpdateNoticeMarquee(null);
            }
            // Double-checked locking: the outer test skips the lock once the prompt window exists,
            // and the inner test stops two concurrent notifications from each creating one.
            if (PromptPlugin == null)
            {
                lock (_seedLocker)
                {
                    if (PromptPlugin == null)
                    {
                        PromptPlugin = IoC.Get<IPlugin>("MessagePromptViewModel");
                    }
                }
            }
            // The prompt window is shown before the PromptMessage carrying the text, icon and type
            // is published.
            WindowManager.ShowWindow(PromptPlugin, null, false, false, false, false);
            EventAggregator.GetEvent<PubSubEvent<PromptMessage>>().Publish(new PromptMessage()
            {
                Message = msg.Message,
                Icon = msg.Icon,
                NotificationType = msg.NotificationType
            });
        }

        /// <summary>
        /// 切换「多账户」
        /// </summary>
        private void OnSwitchUser(SwitchUserMessage msg)
        {
            SwitchUser();
        }

        /// <summary>
        /// 配置变更
        /// </summary>
        private void OnConfigChanged(ConfigChangedMessage msg)
        {
            // Any configuration change re-reads the daily restart settings; the message contents
            // are not examined.
            ReloadDailyRestart(msg);
        }

        /// <summary>
        /// 重新读取每日重启配置
        /// </summary>
        private void ReloadDailyRestart(ConfigChangedMessage msg)
        {
            // Same derivation as in the constructor, so a new DailyRestartTime is picked up by the
            // next heartbeat.
            _dailyRestart = SettingService.Read<bool>("DailyRestart");
            var dialogShowtime = Convert.ToDateTime(SettingService.Read<string>("DailyRestartTime"));
            dialogShowtime = dialogShowtime.AddSeconds(-30);
            _dailyRestartTime = int.Parse(dialogShowtime.ToString("HHmmss"));
        }

        /// <summary>
        /// 接收「路由菜单」
        /// </summary>
        private void OnRouteMessage(RouteMessage msg)
        {
            ((ShellView)this.View).ActiveMenu(msg.Path);
            // 存储为本地最后一次使用的菜单界面
            Global.UserConfig.SetItem("Menu", msg.Path);

        }

        /// <summary>
        /// 清除菜单通知提示
        /// </summary>
        private void OnClearNoticeMessage(ClearNoticeMessage msg)
        {
            // Only MenuHeader headers carry a notice flag; an unknown menu ID changes nothing.
            HsMenuItem menuItem = MenuItems.FirstOrDefault(m => m.MenuID == msg.MenuId);
            if (menuItem != null)
            {
                if (menuItem.HeaderDataContext is MenuHeader header)
                {
                    header.HasNotice = false;
                }
            }

        }

        private void OnSwitchMenuMessage(SwitchMenuMessage msg)
        {
            // Passing an ID forces that menu and bypasses the saved and override choices in
            // InitDefaultMenu.
            InitDefaultMenu(msg.MenuId);
        }

        /// <summary>
        /// 信用、期权账户登录
        /// </summary>
        private void OnUserLogin(UserLoginMessage msg)
        {
            // A credit login rebuilds the bank transfer list and checks the credit user's
            // professional-investor expiry, and when unlocked it also updates the vote pop-up. An
            // option login only rebuilds the list; other types are ignored.
            if (msg.UserType == UserType.Credit)
            {
                ConfigMenu();
                CheckApproprate(CreUser);
                if (!LockPlugin.IsLocked)
                {
                    // The vote pop-up: false queries the online votes, true the conversion votes.
                    IoC.Get<IPlugin>(Constant.WINDOW_VOTEINFO_POPUP).UpdateParam(false);
                    return;
                }
            }
            else if (msg.UserType == UserType.Option)
            {
                ConfigMenu();
            }
        }

        /// <summary>
        /// 篮子委托切换到交易菜单
        /// </summary>
        private void OnBasketEntrustRAP(BasketEntrustRAPMeaasge msg)
        {
            // Any basket entrust message brings the trade menu forward; the message contents are
            // not used.
            ActiveTradeMenu(msg);
        }

        /// <summary>
        /// 行情鉴权回调
        /// </summary>
        private void OnQuoteUserAuthChanged(object sender, string result)
        {
            // Only logs the result; attached in EventHanding and detached in OnClosed.
            UcfContext.LogInfo(string.Format("行情鉴权：{0}", result), null);
        }

        /// <summary>
        /// 风险警示表
        /// </summary>
        private void UfxCallback_OnRiskWarnResponse(string StrInfo, int iRequestID, int iErrorNo)
        {
            // Logs the error number, request ID and text, then shows the text as a warning
            // notification.
            UcfContext.LogWarn(string.Format("{0}-{1}-{2}", iErrorNo, iRequestID, StrInfo), "RiskWarn");
            Notification.Warn(StrInfo);
        }

        /// <summary>
        /// 背靠背异常行为
        /// </summary>
        private void AbnormalBehaviorRiskTriggerEventHandle(AbnormalBehaviorRiskTriggerMessage msg)
        {
            // Nothing happens while the service is disabled. Otherwise the result is logged, then
            // the window is created once, updated and shown under the lock, so concurrent triggers
            // cannot open two windows.
            if (!AbnormalBehaviorRiskService.IsEnableAbnormalBehavior)
            {
                return;
            }
            LogHelper.LogInfo($"Model:{msg.AbnormalBehaviorRiskResult.RiskIndexType}\n" +
                $"Id:{msg.AbnormalBehaviorRiskResult.RiskIndexId}\n" +
                $"Count:{msg.AbnormalBehaviorRiskResult.RiskTriggerWarnModel}\n" +
                $"IsTriggered:{msg.AbnormalBehaviorRiskResult.IsTriggered}\n" +
                $"Amount:{msg.AbnormalBehaviorRiskResult.EnableAmount}", null);
            //加锁 防止异步提示重复
            lock (_abnormalBehaviorRiskLocker)
            {
                if (_abnormalBehaviorRiskWindow == null)
                {
                    _abnormalBehaviorRiskWindow = new AbnormalBehaviorRiskWithdrawViewModel();
                }
                _abnormalBehaviorRiskWindow.Update(msg.AbnormalBehaviorRiskResult);
                WindowManager.ShowWindow(_abnormalBehaviorRiskWindow, null, false, false, false, false);
            }

        }

        /// <summary>
        /// 更新UI等待状态
        /// </summary>
        private void OnUIWaitingMessage(UIWaitingMessage msg)
        {
            IsWaiting = msg.IsWaiting;
        }

        /// <summary>
        /// 更新「版本」操作
        /// </summary>
        /// <param name="msg"></param>
        private void OnXCForceUpdateMessage(XCForceUpdateMessage msg)
        {
            IsXCForceUpadte = true;
        }

        /// <summary>
        /// 初始化窗口最小尺寸
        /// </summary>
        private void InitMinSize()
        {
            // Any exception reading either setting sets both values to 600, even if the first read
            // succeeded.
            try
            {
                MinWidth = SettingService.Read<int>("MinWidth");
                MinHeight = SettingService.Read<int>("MinHeight");
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, null);
                MinWidth = 600;
                MinHeight = 600;
            }
        }

        /// <summary>
        /// 查询用户信息
        /// </summary>
        private async Task QueryUserInfo()
        {
            try
            {
                // Skipped for accounts without a database, the OTC and swap modes and PRETEST.
                // SecuUser.Api is cast to PTradeApi for the query, a successful reply's StrConfig
                // becomes UserInfo and the marquee text, and errors are only logged.
                if (SecuUser.IsWithoutDataBase || Global.IsOTCSwapMode || Global.IsOTCDirectMode || Global.IsSwapMode || Global.RunMode == RunMode.PRETEST)
                {
                    return;
                }
                Reply<UserInfoQryResponse> reply = await ((PTradeApi)SecuUser.Api).QueryUserInfo(new UserInfoQryRequest(SecuUser));
                if (reply.HasError)
                {
                    UcfContext.LogDebug(reply.ErrorInfo, "QueryUserInfo");
                }
                else
                {
                    UserInfo = reply.Response.StrConfig;
                    FindNoticeMarquee();
                    UpdateNoticeMarquee(reply.Response.StrConfig);
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogError(ex.Message, "QueryUserInfo");
            }
        }

        /// <summary>
        /// 查找通知跑马灯
        /// </summary>
        private void FindNoticeMarquee()
        {
            Bribebex.WPF.Core.Execute.OnUIThread(() =>
            {
                // Searches the view's visual tree on the UI thread for the HsMarquee named
                // "NoticeMarquee".
                _noticeMarquee = VisualTreeOper.FindFirstVisualChild<HsMarquee>(this.View, "NoticeMarquee");
            });
        }

        /// <summary>
        /// 更新通知跑马灯
        /// </summary>
        public void UpdateNoticeMarquee(string strInfo)
        {
            // Lines are split on CRLF or LF, empty lines are dropped and the order reversed, so
            // "a\r\nb\n\nc" becomes "c\nb\na"; the marquee content is then set on the UI thread.
            string[] separators = new string[] { "\r\n", "\n" };
            string[] notices = strInfo.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            Array.Reverse(notices);
            string noticeMarqueeContent = StringExtensions.Join(notices, "\n");
            Bribebex.WPF.Core.Execute.OnUIThread(() => _noticeMarquee.Content = noticeMarqueeContent);
        }

        /// <summary>
        /// 投资者适当性认定
        /// </summary>
        private void ShowApproprateCheck()
        {
            ApproprateCheck(null);
        }

        /// <summary>
        /// 查询模式初始化
        /// </summary>
        private async Task QryModeTask()
        {
            await BottomPlugin.InitTerminalNotice();
        }

        /// <summary>
        /// 登录后的初始化
        /// </summary>
        private async Task InitLoginTask()
        {
            try
            {
                // Quant nodes also log in to credit trading before anything else.
                if (SecuUser.NodeType == NodeType.QUANTIZATION)
                {
                    LoginHelper.CreditTradeXLogin();
                }
                // With multi-account management, logins go through MultiAccountLogin, which is not
                // awaited. Otherwise auto login is marked done, and with "AutoLoginOtherAccount"
                // set the saved futures, option and credit accounts are logged in. An exception
                // here is logged and start-up continues.
                if (EnableMultiAccountManage)
                {
                    MultiAccountLogin();
                }
                else
                {
                    MultiAccountService.Instance.AutoLogined();
                    if (SettingService.Read<bool>("AutoLoginOtherAccount"))
                    {
                        await AutoLoginOtherAccounts();
                    }
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex, null);
            }
            // The bank transfer list, terminal notice and user info load in that order after the
            // logins, whether or not those failed.
            ConfigMenu();
            await BottomPlugin.InitTerminalNotice();
            await QueryUserInfo();

            //等待shell加载完成，再执行
            while (!Global.IsShellReady)
            {
                // Blocks this pool thread in 100 ms sleeps; the loop has no timeout, so the steps
                // below wait for however long IsShellReady stays false.
                System.Threading.Thread.Sleep(100);
            }
            bool isHideTip = SettingService.Read<bool>("HideTip");
            // Competition mode shows the quote-service notice unless "HideTip" is set.
            if (Global.RunMode == RunMode.PriceCompetitionMode && !isHideTip)
            {
                Bribebex.WPF.Core.MessageBox.Info("競賽評分的客戶端下的報價服務暫不可用。如需對01基金進行比價，請使用「交易中心」下的報價模塊。", "提示");
            }
            CheckApproprate(SecuUser);
            // Right- and left-asset nodes are told when their ClientRights lack "QUANT_RIGHT".
            if (SecuUser.NodeType == NodeType.RIGHTASSETS || SecuUser.NodeType == NodeType.LEFTASSETS)
            {
                if (!SecuUser.ClientRights.Contains("QUANT_RIGHT"))
                {
                    Bribebex.WPF.Core.MessageBox.Info("您的账户尚未开通相关权限，请联系客户经理开通。", "提示");
                }
            }
            // The pay-info page is shown unless the pay model reads "1". It is set before
            // ShowAIToolNotice, which returns false while IsShowAIPayInfo is false.
            if (IsShowAITool)
            {
                AIPersonalCenterViewModel aICenter = new AIPersonalCenterViewModel();
                string payModel = await aICenter.GetAIPayModel();
                IsShowAIPayInfo = payModel != "1";
            }
            ShowAIToolNotice();
            // The AI float plugin is resolved here at the end of start-up, and the vote pop-up
            // gets true, whereas a later credit login passes false.
            IoC.Get<IPlugin>("AIFloatViewModel");
            IoC.Get<IPlugin>(Constant.WINDOW_VOTEINFO_POPUP).UpdateParam(true);
        }

        /// <summary>
        /// Runs on a thread-pool thread every _sendDate milliseconds.
        /// </summary>
        private void DateCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CheckTradeDate();
        }

        /// <summary>
        /// Clearing the reference lets ShowSimulateTradeWindow build a new window next time.
        /// </summary>
        private void SimulateWindow_Closed(object sender, EventArgs e)
        {
            _simulateWindow = null;
        }

        private void HeartTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            OnHeartElapsed();
        }

        /// <summary>
        /// Predicate for FindIndex in GetTradeDateState: matches the calendar entry whose InitDate
        /// equals the user's init date.
        /// </summary>
        private bool IsCurrentInitDate(ExchangeDateQryResponse info)
        {
            return info.InitDate == SecuUser.InitDate;
        }
    }
}
