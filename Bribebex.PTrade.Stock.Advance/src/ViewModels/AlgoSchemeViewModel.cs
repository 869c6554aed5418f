/*
 * Shows the current securities user's algorithmic trading schemes in one tab, and manages them.
 * UpdateGroup picks the tab variant from the group id: day-trade, ordinary, or the one flagged
 * IsNortheastAlgo. OnOpened loads strategy data from the shared AlgoDataCenter and fills
 * SchemeInfos from the service's cached scheme list, keeping or dropping each scheme by whether
 * its strategy is in CurrDayStrategyList. Only after that first load does it start a one-second
 * timer and subscribe to scheme and strategy messages. Those messages either refresh one scheme at
 * once or set a flag that the next timer tick turns into a full rebuild from the cache. Toolbar
 * commands act on the checked rows, and the select-all, toolbar and reload code read or replace
 * SchemeInfos under _lock because the timer reloads on a worker thread.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    using TORREBEX.WPF.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Input;
    using Bribebex.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.PTrade.Stock.Advance.Properties;
    using Bribebex.PTrade.Stock.Advance.Views;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using Bribebex.WPF.Controls;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AlgoSchemeViewModel", typeof(IPlugin))]
    // The algo trade screens (AlgoTradeViewModel, AlgoTradeT0ViewModel) ask for this tab under QueryActivePlanViewModel.
    [Export("QueryActivePlanViewModel", typeof(IPlugin))]
    public class AlgoSchemeViewModel : QueryPlugin
    {
        /// <summary>
        /// Set once in the constructor from system configuration: true unless the
        /// IsUsePgHighSpeedExchange item casts to true.
        /// </summary>
        public bool IsHideT0ProfitColumn
        {
            get { return this.GetValue(() => IsHideT0ProfitColumn); }
            set { this.SetValue(() => IsHideT0ProfitColumn, value); }
        }

        /// <summary>
        /// False, with LoadContent showing the loading text, while OnOpened runs its first load; it
        /// becomes true once the first scheme list is built.
        /// </summary>
        public bool IsLoaded
        {
            get { return this.GetValue(() => IsLoaded); }
            set { this.SetValue(() => IsLoaded, value); }
        }

        public string LoadContent
        {
            get { return this.GetValue(() => LoadContent); }
            set { this.SetValue(() => LoadContent, value); }
        }

        /// <summary>
        /// Set in OnOpened to the shared AlgoDataCenter instance and null before that. Strategy
        /// data, the scheme cache, ExchangeType and the ToolMenuId used by every request come from
        /// it.
        /// </summary>
        public AlgoDataCenter Service
        {
            get { return this.GetValue(() => Service); }
            set { this.SetValue(() => Service, value); }
        }

        #region 公共属性

        /// <summary>
        /// True only for groups 201 and 202 when the user IsTwoHub (see UpdateGroup). When it is
        /// true, OnOpened starts the service with ExchangeType "1".
        /// </summary>
        public bool EnableExchangeType
        {
            get { return this.GetValue(() => EnableExchangeType); }
            set { this.SetValue(() => EnableExchangeType, value); }
        }

        /// <summary>
        /// Builds a new two-item list of anonymous objects on every read. SystemCode "1" is the
        /// same value OnOpened assigns to Service.ExchangeType.
        /// </summary>
        public List<object> ExchangeTypeList
        {
            get
            {
                return new List<object>()
                {
                    new { SystemCode = "1", Name = "全部" },
                    new { SystemCode = "0", Name = "上海" }
                };
            }
        }

        /// <summary>
        /// After the value changes, copies it to IsChecked on each row whose CanCancel is true;
        /// rows that cannot be cancelled keep their own check state. The loop holds _lock so it
        /// cannot interleave with a timer reload replacing SchemeInfos.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return this.GetValue(() => IsSelectedAll); }
            set
            {
                this.SetValue(() => IsSelectedAll, value, () =>
                {
                    lock (this._lock)
                    {
                        if (this.SchemeInfos != null && this.SchemeInfos.Count > 0)
                        {
                            foreach (var item in this.SchemeInfos)
                            {
                                if (item.CanCancel)
                                {
                                    item.IsChecked = value;
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// True for groups 201 and 202, false for group 175.
        /// </summary>
        public bool IsAlgoBar
        {
            get { return this.GetValue(() => IsAlgoBar); }
            set { this.SetValue(() => IsAlgoBar, value); }
        }

        /// <summary>
        /// The constructor sets this true; OnOpened then narrows it to groups 201 and 202.
        /// </summary>
        public bool ShowSyncPassword
        {
            get { return this.GetValue(() => ShowSyncPassword); }
            set { this.SetValue(() => ShowSyncPassword, value); }
        }

        /// <summary>
        /// Also acts as the busy flag of SyncPassword: it is false while a sync request is
        /// outstanding, so repeated clicks are ignored.
        /// </summary>
        public bool EnableSyncPassword
        {
            get { return this.GetValue(() => EnableSyncPassword); }
            set { this.SetValue(() => EnableSyncPassword, value); }
        }

        /// <summary>
        /// Copied from the service's algo configuration in InitAlgoConfig.
        /// </summary>
        public bool EnableRecoverAndPause
        {
            get { return this.GetValue(() => EnableRecoverAndPause); }
            set { this.SetValue(() => EnableRecoverAndPause, value); }
        }

        /// <summary>
        /// True for group 201. The message handlers route by this flag rather than by group id, so
        /// group 175, where it stays false, reacts to schemes whose strategy is not in
        /// CurrDayStrategyList.
        /// </summary>
        public bool IsT0Algo
        {
            get { return this.GetValue(() => IsT0Algo); }
            set { this.SetValue(() => IsT0Algo, value); }
        }

        public bool IsOrdinaryAlgo
        {
            get { return this.GetValue(() => IsOrdinaryAlgo); }
            set { this.SetValue(() => IsOrdinaryAlgo, value); }
        }

        public bool IsNortheastAlgo
        {
            get { return this.GetValue(() => IsNortheastAlgo); }
            set { this.SetValue(() => IsNortheastAlgo, value); }
        }

        /// <summary>
        /// Rows shown in the grid. Each reload builds a new collection instead of editing the old
        /// one, and a reload whose filtered list is empty leaves the previous collection in place.
        /// </summary>
        public ObservableCollection<QuerySchemeInfoResponse> SchemeInfos
        {
            get { return this.GetValue(() => SchemeInfos); }
            set { this.SetValue(() => SchemeInfos, value); }
        }

        /// <summary>
        /// Strategy ids the service reports as day-trade for this user. Group 201 shows schemes of
        /// these strategies and group 202 shows all others. OnOpened fills it and
        /// StrategyDataChanged replaces it.
        /// </summary>
        public List<int> CurrDayStrategyList { get; set; }

        /// <summary>
        /// The selected row. Every change publishes SchemeSelectedChangedMessage, including the
        /// change to null when the cache is empty.
        /// </summary>
        public QuerySchemeInfoResponse CurrSchemeInfo
        {
            get { return this.GetValue(() => CurrSchemeInfo); }
            set { this.SetValue(() => CurrSchemeInfo, value, PublishSchemeSelectedChanged); }
        }

        /// <summary>
        /// Set by each reload to the row in the new list whose OriginNo equals CurrSchemeInfo's,
        /// falling back to the first row when nothing is selected or nothing matches.
        /// </summary>
        public QuerySchemeInfoResponse OldSchemeInfo
        {
            get { return this.GetValue(() => OldSchemeInfo); }
            set { this.SetValue(() => OldSchemeInfo, value); }
        }

        #endregion // IViewModel 公共属性

        #region 私有字段

        /// <summary>
        /// Plugin name that Build resolves for a new scheme. UpdateGroup sets it, and it stays
        /// empty for groups other than 175, 201 and 202.
        /// </summary>
        private string AlgoView;
        /// <summary>
        /// Guards SchemeInfos and CurrDayStrategyList between the UI thread and the timer thread.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Ids of strategies whose configuration has IsAutoDrop set. InitAlgoConfig fills it, and
        /// Stop uses it to decide whether to offer the auto-drop option.
        /// </summary>
        private List<int> queryAutoStrategyList;
        private List<int> queryContinuedStrategyList;
        /// <summary>
        /// Scheme code of the last row opened through ModifyStrategy, or 0 until then.
        /// RefreshScheme sends it with each SchemeCodeChangedMessage.
        /// </summary>
        private long plugFlag = 0L;
        private Timer refreshTimer = null;
        /// <summary>
        /// Timer period in milliseconds.
        /// </summary>
        private int refreshInterval = 1000;
        /// <summary>
        /// Cleared while a timer-driven reload is awaiting, so a tick that fires in the meantime
        /// does nothing.
        /// </summary>
        private bool canSchemeListRefresh = true;
        /// <summary>
        /// Set by SchemeDataChanged and consumed by RefreshInterval, so several messages within one
        /// tick cause only one reload.
        /// </summary>
        private bool schemeModifyMessageFlag = false;

        #endregion // IViewModel 私有字段

        #region 构造函数

        /// <summary>
        /// Only collections and flags are set here; access to the service and data loading wait for
        /// OnOpened. The configuration value is cast with false as the fallback, so a value that
        /// cannot be read as a bool hides the T0 profit column.
        /// </summary>
        public AlgoSchemeViewModel()
        {
            this.AlgoView = string.Empty;
            this._lock = new object();
            this.queryContinuedStrategyList = new List<int>();
            this.queryAutoStrategyList = new List<int>();
            this.CurrDayStrategyList = new List<int>();
            this.refreshInterval = 1000;
            this.canSchemeListRefresh = true;
            this.ShowSyncPassword = true;
            this.IsHideT0ProfitColumn = !Bribebex.Core.ObjectHelper.CastTo<bool>(this.Global.SystemConfig.GetItem("IsUsePgHighSpeedExchange").Value, false);
        }

        #endregion // IViewModel 构造函数

        #region 初始化
        /// <summary>
        /// Order matters here. The strategy dictionary and the user strategy list are loaded before
        /// the day-trade ids are read. CurrDayStrategyList must be filled before the first
        /// RefreshSchemeList, because that filter decides which schemes each group shows. The first
        /// load uses the service cache without a server query. The timer and message subscriptions
        /// start only afterwards, so no handler runs before Service and SchemeInfos exist.
        /// </summary>
        public override async void OnOpened()
        {
            this.IsLoaded = false;
            this.LoadContent = "加载中...";
            this.IsIdle = false;
            this.EnableSyncPassword = true;
            this.ShowSyncPassword = this.GroupId == 202 || this.GroupId == 201;
            this.Service = AlgoDataCenter.Instance;
            if (this.EnableExchangeType)
            {
                // "1" is the SystemCode of the first ExchangeTypeList entry, so a two-hub user
                // starts on that entry.
                this.Service.ExchangeType = "1";
            }
            await this.Service.InitStrategyDictionary(this.SecuUser);
            InitAlgoConfig();
            await this.Service.RefreshUserStrategyList();
            List<int> t0StrategyInfo = this.Service.GetT0StrategyInfo(this.SecuUser);
            if (t0StrategyInfo != null)
            {
                this.CurrDayStrategyList.AddRange(t0StrategyInfo);
            }
            // An empty collection is set first so the grid has a list even when the filtered
            // result is empty and RefreshSchemeList leaves SchemeInfos untouched.
            this.SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>();
            await this.RefreshSchemeList(false);
            this.IsIdle = true;
            this.IsLoaded = true;
            this.LoadRefreshTimer();
            RegisterMessage();
        }

        /// <summary>
        /// Appends, without clearing, the keys of the DayTradeStrategyDic entries flagged
        /// IsAutoDrop, and copies the recover/pause switch.
        /// </summary>
        private void InitAlgoConfig()
        {
            this.EnableRecoverAndPause = AlgoDataCenter.Instance.AlgoConfigInfo.EnableRecoverAndPause;
            foreach (var item in AlgoDataCenter.Instance.AlgoConfigInfo.DayTradeStrategyDic)
            {
                if (item.Value.IsAutoDrop)
                {
                    this.queryAutoStrategyList.Add(item.Key);
                }
            }
        }


        #endregion // 初始化

        #region 更新/查询/刷新/打开窗体

        /// <summary>
        /// Groups 201 and 202 share the main algo view and differ only by IsT0Algo and
        /// IsOrdinaryAlgo. Group 175 uses the TS view with the exchange selector off. Any other id
        /// only reaches the base call and keeps the defaults.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            if (groupId == 202 || groupId == 201)
            {
                this.AlgoView = "App.App_Advance_Algo_AlgoMainView";
                this.EnableExchangeType = base.Global.SecuUser.IsTwoHub;
                this.IsAlgoBar = true;
                this.IsT0Algo = groupId == 201;
                this.IsOrdinaryAlgo = groupId == 202;
            }
            else if (groupId == 175)
            {
                this.AlgoView = "App.App_Advance_Algo_AlgoTSMainView";
                this.EnableExchangeType = false;
                this.IsAlgoBar = false;
                this.IsNortheastAlgo = true;
            }
        }

        #endregion // 更新/查询/刷新/打开窗体

        #region 工具栏事件

        #region 新建
        public ICommand BuildCommand
        {
            get
            {
                return new DelegateCommand(Build);
            }
        }

        /// <summary>
        /// Group 202 with IsAlgoIntegration enabled opens AlgoFormalRightView; every other case
        /// resolves the plugin named by AlgoView. The plugin receives this tab's group id before
        /// its modal dialog is shown. Any failure is reported with the AlgoView name and logged,
        /// not rethrown.
        /// </summary>
        private void Build()
        {
            try
            {
                if (this.GroupId == 202 && Service.AlgoConfigInfo.IsAlgoIntegration)
                {
                    var viewModel = IoC.Get<IPlugin>("AlgoFormalRightView");
                    viewModel.UpdateGroup(this.GroupId);
                    base.WindowManager.ShowDialog(viewModel);
                }
                else
                {
                    var viewModel = IoC.Get<IPlugin>(AlgoView);
                    viewModel.UpdateGroup(this.GroupId);
                    base.WindowManager.ShowDialog(viewModel);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(string.Format(Resources.OpenPluginExceptionFormat, this.AlgoView), Resources.Tip);
                UcfContext.LogException(ex);
            }
        }
        #endregion // 新建

        #region 停止
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand(Stop);
            }
        }

        public ICommand ExchangeTypeChangedCommand
        {
            get
            {
                return new DelegateCommand(ExchangeTypeChanged);
            }
        }

        /// <summary>
        /// A change of exchange selection triggers the base refresh of the list.
        /// </summary>
        private async void ExchangeTypeChanged()
        {
            await OnRefresh();
        }

        /// <summary>
        /// True when the scheme's strategy is one of the auto-drop strategies collected by
        /// InitAlgoConfig.
        /// </summary>
        private bool IsAutoDropStrategy(QuerySchemeInfoResponse a)
        {
            return this.queryAutoStrategyList.Contains(a.StrategyId);
        }

        /// <summary>
        /// Checked rows are copied under _lock, then split by status into ones that cannot be
        /// stopped, which are listed in the prompt, and ones that are sent. Nothing is sent unless
        /// the withdraw dialog returns true.
        /// </summary>
        private async void Stop()
        {
            List<QuerySchemeInfoResponse> list = new List<QuerySchemeInfoResponse>();
            lock (_lock)
            {
                if (this.SchemeInfos != null && this.SchemeInfos.Count > 0)
                {
                    list = this.SchemeInfos.Where(i => i.IsChecked).ToList();
                }
            }
            if (list.Count <= 0)
            {
                MessageBox.Error("请选择方案", "提示");
                return;
            }
            string schemeCodeInfo = string.Empty;
            List<long> schemeCodes = new List<long>();
            foreach (var item in list)
            {
                // Statuses in this list block stopping. For example, checked schemes 101 (status
                // 3), 102 (status 2) and 103 (status 9) give schemeCodeInfo "101、103" and
                // schemeCodes [102], so the prompt asks whether to stop the others.
                if ("1/3/4/5/9/C".Contains(item.SchemeStatus))
                {
                    if (schemeCodeInfo.IsEmpty())
                    {
                        schemeCodeInfo = item.SchemeCode.ToString();
                    }
                    else
                    {
                        schemeCodeInfo += $"、{item.SchemeCode}";
                    }
                }
                else
                {
                    schemeCodes.Add(item.SchemeCode);
                }
            }
            if (string.IsNullOrEmpty(schemeCodeInfo))
            {
                schemeCodeInfo = "停止选中方案";
            }
            else
            {
                // When every checked scheme is blocked there is nothing to send, so the user only
                // gets an error.
                if (schemeCodes.Count == 0)
                {
                    MessageBox.Error($"方案{schemeCodeInfo}状态不支持停止", "提示");
                    return;
                }

                schemeCodeInfo = $"方案{schemeCodeInfo}无法停止，是否停止其他方案";
            }
            // The auto-drop choice is shown and pre-set when any checked scheme, stoppable or not,
            // uses an auto-drop strategy.
            bool exists = list.Where(IsAutoDropStrategy).Count() > 0;
            AlgoWithdrawSchemeViewModel viewModel = new AlgoWithdrawSchemeViewModel()
            {
                MessageInfo = schemeCodeInfo,
                IsShowAutoDrop = exists,
                AutoDropFlag = exists,
            };
            // The user's final auto-drop choice is read back from the dialog's view model when the
            // request is built.
            var ret = base.WindowManager.ShowDialog(viewModel);
            if (ret == true)
            {
                // Only the stoppable codes are sent. AutoDropFlag is the char '1' or '0' from the
                // dialog, and SchemeStopFlag is '1'.
                SchemeForceCancelRequest request = new SchemeForceCancelRequest(this.SecuUser)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, this.SecuUser),
                    ExchangeType = Service.ExchangeType,
                    SchemeCodes = schemeCodes,
                    AutoDropFlag = viewModel.AutoDropFlag ? '1' : '0',
                    SchemeStopFlag = '1'
                };
                var reply = await this.SecuUser.Api.SchemeForceCancel(request);

                string sb = string.Empty;
                // Per-scheme failures are gathered one line each. With no request-level error they
                // are shown only if any exist; otherwise the request error is shown above them. A
                // full success shows nothing.
                if (reply.Result.Exists(a => a.ErrorNo != 0))
                {
                    foreach (var item in reply.Result)
                    {
                        if (item.ErrorNo != 0)
                        {
                            sb += $"方案{item.SchemeCode}：{item.ErrorInfo}" + Environment.NewLine;
                        }
                    }
                }
                if (!reply.HasError)
                {
                    if (!string.IsNullOrEmpty(sb))
                    {
                        MessageBox.Error(sb, Resources.Tip);
                    }
                }
                else
                {
                    MessageBox.Error($"{reply.ErrorInfo}{Environment.NewLine}{sb}", Resources.Tip);
                }
            }
        }
        #endregion // 停止



        #region 恢复和暂停

        public ICommand RecoverCommand
        {
            get
            {
                return new DelegateCommand(Recover);
            }
        }

        public ICommand PauseCommand
        {
            get
            {
                return new DelegateCommand(Pause);
            }
        }

        /// <summary>
        /// Same flow as Stop, but with a yes/no confirmation and a shorter blocked list: status 5
        /// blocks stopping but not recovery. It sends SchemeOperateType '1' to the same endpoint
        /// Pause uses.
        /// </summary>
        private async void Recover()
        {
            List<QuerySchemeInfoResponse> models = new List<QuerySchemeInfoResponse>();
            lock (this._lock)
            {
                if (this.SchemeInfos != null && this.SchemeInfos.Count > 0)
                {
                    models = this.SchemeInfos.Where(i => i.IsChecked).ToList();
                }
            }
            if (models.Count <= 0)
            {
                MessageBox.Error("请选择方案", "提示");
                return;
            }
            string str = string.Empty;
            List<long> list = new List<long>();
            foreach (var item in models)
            {
                // Statuses that block recovery. Their codes go into the prompt and only the rest
                // are sent.
                if ("1/3/4/9/C".Contains(item.SchemeStatus))
                {
                    if (str.IsEmpty())
                    {
                        str = item.SchemeCode.ToString();
                    }
                    else
                    {
                        str += $"、{item.SchemeCode}";
                    }
                }
                else
                {
                    list.Add(item.SchemeCode);
                }
            }

            if (string.IsNullOrEmpty(str))
            {
                str = $"确定对选中方案恢复吗";
            }
            else
            {
                // All checked schemes blocked: error and no request.
                if (list.Count == 0)
                {
                    MessageBox.Error($"方案{str}不支持恢复", Resources.Tip);
                    return;
                }
                str = $"方案{str}不支持恢复,是否恢复其他方案";
            }

            if (MessageBox.Confirm(str) != MessageBoxResult.Yes)
            {
                return;
            }
            SchemeRecoverOrPauseRequest request = new SchemeRecoverOrPauseRequest(this.SecuUser)
            {
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, this.SecuUser),
                ExchangeType = Service.ExchangeType,
                SchemeCodes = list,
                SchemeOperateType = '1'
            };
            var reply = await this.SecuUser.Api.SchemeRecoverOrPause(request);

            string sb = string.Empty;
            // Same per-scheme error reporting as in Stop.
            if (reply.Result.Exists(a => a.ErrorNo != 0))
            {
                foreach (var item in reply.Result)
                {
                    if (item.ErrorNo != 0)
                    {
                        sb += $"方案{item.SchemeCode}：{item.ErrorInfo}" + Environment.NewLine;
                    }
                }
            }
            if (!reply.HasError)
            {
                if (!string.IsNullOrEmpty(sb))
                {
                    MessageBox.Error(sb, Resources.Tip);
                }
            }
            else
            {
                MessageBox.Error($"{reply.ErrorInfo}{Environment.NewLine}{sb}", Resources.Tip);
            }
        }

        /// <summary>
        /// Mirror of Recover, with only statuses 3, 9 and C blocked, and SchemeOperateType '2' on
        /// the same endpoint.
        /// </summary>
        private async void Pause()
        {
            List<QuerySchemeInfoResponse> models = new List<QuerySchemeInfoResponse>();
            lock (this._lock)
            {
                if (this.SchemeInfos != null && this.SchemeInfos.Count > 0)
                {
                    models = this.SchemeInfos.Where(i => i.IsChecked).ToList();
                }
            }
            if (models.Count <= 0)
            {
                MessageBox.Error("请选择方案", "提示");
                return;
            }
            string str = string.Empty;
            List<long> list = new List<long>();
            foreach (var item in models)
            {
                // Statuses that block pausing. Their codes go into the prompt and only the rest
                // are sent.
                if ("3/9/C".Contains(item.SchemeStatus))
                {
                    if (str.IsEmpty())
                    {
                        str = item.SchemeCode.ToString();
                    }
                    else
                    {
                        str += $"、{item.SchemeCode}";
                    }
                }
                else
                {
                    list.Add(item.SchemeCode);
                }
            }

            if (string.IsNullOrEmpty(str))
            {
                str = $"确定对选中方案暂停吗";
            }
            else
            {
                // All checked schemes blocked: error and no request.
                if (list.Count == 0)
                {
                    MessageBox.Error($"方案{str}不支持暂停", Resources.Tip);
                    return;
                }
                str = $"方案{str}不支持暂停,是否暂停其他方案";
            }

            if (MessageBox.Confirm(str) != MessageBoxResult.Yes)
            {
                return;
            }
            SchemeRecoverOrPauseRequest request = new SchemeRecoverOrPauseRequest(this.SecuUser)
            {
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, this.SecuUser),
                ExchangeType = Service.ExchangeType,
                SchemeCodes = list,
                SchemeOperateType = '2'
            };
            var reply = await this.SecuUser.Api.SchemeRecoverOrPause(request);

            string sb = string.Empty;
            // Same per-scheme error reporting as in Stop.
            if (reply.Result.Exists(a => a.ErrorNo != 0))
            {
                foreach (var item in reply.Result)
                {
                    if (item.ErrorNo != 0)
                    {
                        sb += $"方案{item.SchemeCode}：{item.ErrorInfo}" + Environment.NewLine;
                    }
                }
            }
            if (!reply.HasError)
            {
                if (!string.IsNullOrEmpty(sb))
                {
                    MessageBox.Error(sb, Resources.Tip);
                }
            }
            else
            {
                MessageBox.Error($"{reply.ErrorInfo}{Environment.NewLine}{sb}", Resources.Tip);
            }
        }

        #endregion // 恢复和暂停

        #region 修改方案
        public ICommand ModStrategyCommand
        {
            get
            {
                return new DelegateCommand<QuerySchemeInfoResponse>(ModifyStrategy);
            }
        }

        private void ModifyStrategy(QuerySchemeInfoResponse param)
        {
            // Remembered so that later single-scheme refreshes publish it alongside the refreshed
            // code.
            plugFlag = param.SchemeCode;//赋值plugFlag
            // The clicked row, passed as the command parameter, is handed to the order dialog,
            // which gets this tab's group id before it opens modally.
            var viewModel = new AlgoSchemeOrderViewModel(param);
            viewModel.UpdateGroup(this.GroupId);
            base.WindowManager.ShowDialog(viewModel);
        }

        #endregion // 修改策略

        #region 同步密码

        public ICommand SyncPasswordCommand
        {
            get
            {
                return new DelegateCommand(SyncPassword);
            }
        }

        /// <summary>
        /// The early return and the flag reset around the await keep at most one sync request
        /// running from this tab. An error reply is shown as an error; anything else shows a
        /// success message.
        /// </summary>
        private async void SyncPassword()
        {
            if (!this.EnableSyncPassword)
            {
                return;
            }
            this.EnableSyncPassword = false;
            AlgoBusSyncPasswordRequest request = new AlgoBusSyncPasswordRequest(this.SecuUser);
            // This goes through the API the service returns for this user, not the SecuUser.Api
            // the other commands use.
            var reply = await Service.GetApi(this.SecuUser).AlgoBusSyncPassword(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Resources.Tip);
            }
            else
            {
                MessageBox.Success("操作成功!", Resources.Info);
            }
            this.EnableSyncPassword = true;
        }

        #endregion // 同步密码
        #endregion // 工具栏事件


        #region 订阅消息 & 取消订阅

        /// <summary>
        /// Called from OnOpened after the first load. Each message type goes to its own handler
        /// below.
        /// </summary>
        private void RegisterMessage()
        {
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeModifyMessage>>().Subscribe(SchemeModify);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeDataChangedMessage>>().Subscribe(SchemeDataChanged);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyDataChangedMessage>>().Subscribe(StrategyDataChanged);
        }

        /// <summary>
        /// The day-trade tab (IsT0Algo) handles schemes of strategies in CurrDayStrategyList, and
        /// every other tab handles the rest. The matching tab re-queries just that scheme right
        /// away instead of waiting for the timer.
        /// </summary>
        private void SchemeModify(SchemeModifyMessage message)
        {
            if (CurrDayStrategyList.Contains(message.StrategyID))
            {
                if (IsT0Algo)
                {
                    RefreshScheme(message.SchemeCode);
                }
            }
            else
            {
                if (!IsT0Algo)
                {
                    RefreshScheme(message.SchemeCode);
                }
            }
        }

        /// <summary>
        /// Uses the same routing as SchemeModify, but only raises the flag; within about one
        /// refresh interval the timer rebuilds the list from the cache.
        /// </summary>
        private void SchemeDataChanged(SchemeDataChangedMessage message)
        {
            if (CurrDayStrategyList != null)
            {
                if (CurrDayStrategyList.Contains(message.StrategyID))
                {
                    if (IsT0Algo)
                    {
                        schemeModifyMessageFlag = true;
                    }
                }
                else
                {
                    if (!IsT0Algo)
                    {
                        schemeModifyMessageFlag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the day-trade ids under _lock; a null answer keeps the old list. No reload
        /// starts here, so the new split applies from the next rebuild.
        /// </summary>
        private void StrategyDataChanged(StrategyDataChangedMessage message)
        {
            List<int> list = this.Service.GetT0StrategyInfo(this.SecuUser);
            if (list != null)
            {
                lock (this._lock)
                {
                    this.CurrDayStrategyList.Clear();
                    this.CurrDayStrategyList.AddRange(list);
                }
            }
        }
        #endregion // 订阅消息 & 取消订阅

        #region 刷新数据

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread every refreshInterval
        /// milliseconds until stopped, which is why list access is locked.
        /// </summary>
        private void LoadRefreshTimer()
        {
            this.refreshTimer = new Timer(refreshInterval) { AutoReset = true };
            this.refreshTimer.Elapsed += RefreshTimer_Elapsed;
            this.refreshTimer.Start();
        }

        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RefreshInterval();
        }



        /// <summary>
        /// A user-triggered refresh re-queries all schemes from the server before rebuilding,
        /// unlike the timer path.
        /// </summary>
        protected override async Task Refresh()
        {
            await this.RefreshSchemeList(true);
        }

        /// <summary>
        /// Ticks do nothing unless a scheme data message arrived, and they are skipped while a
        /// previous tick's reload is still awaiting.
        /// </summary>
        private async void RefreshInterval()
        {
            if (!this.canSchemeListRefresh)
            {
                return;
            }
            this.canSchemeListRefresh = false;
            if (schemeModifyMessageFlag)
            {
                // The flag is cleared before the await, so a message arriving during the reload
                // causes another reload on a later tick.
                schemeModifyMessageFlag = false;
                await RefreshSchemeList(false);
            }
            this.canSchemeListRefresh = true;
        }



        /// <summary>
        /// With needQuery true, the service re-queries every scheme first, passing 0 where
        /// RefreshScheme passes one code. A query error is shown, but the list is still rebuilt
        /// from whatever the cache holds.
        /// </summary>
        private async Task RefreshSchemeList(bool needQuery = false)
        {
            if (needQuery)
            {
                Reply reply = await this.Service.RefreshUserSchemeInfos(this.SecuUser, 0);
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, Resources.Tip);
                }
            }
            lock (this._lock)
            {
                // The cache is read per fund account and asset property inside _lock, so the
                // filter and the replacement of SchemeInfos happen together.
                List<QuerySchemeInfoResponse> schemeInfos = this.Service.GetSchemeInfoList(this.SecuUser.FundAccount, this.SecuUser.AssetProp);
                if (schemeInfos != null && schemeInfos.Count > 0)
                {
                    if (this.GroupId == 202)
                    {
                        // For example, with CurrDayStrategyList [7] and cached schemes of
                        // strategies 7, 8 and 8, group 202 gets the two strategy-8 rows and group
                        // 201 gets the strategy-7 row. Other groups keep their current SchemeInfos
                        // while the cache is non-empty.
                        var list = schemeInfos.Where(a => !this.CurrDayStrategyList.Contains(a.StrategyId)).ToList();
                        if (list != null && list.Count > 0)
                        {
                            this.OldSchemeInfo = null;
                            if (this.CurrSchemeInfo != null)
                            {
                                this.OldSchemeInfo = list.FirstOrDefault(a => a.OriginNo == this.CurrSchemeInfo.OriginNo);
                            }
                            if (this.OldSchemeInfo == null)
                            {
                                this.OldSchemeInfo = list.FirstOrDefault();
                            }
                            this.SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>(list);
                        }
                    }
                    else if (this.GroupId == 201)
                    {
                        var list = schemeInfos.Where(a => this.CurrDayStrategyList.Contains(a.StrategyId)).ToList();
                        if (list != null && list.Count > 0)
                        {
                            this.OldSchemeInfo = null;
                            if (this.CurrSchemeInfo != null)
                            {
                                this.OldSchemeInfo = list.FirstOrDefault(a => a.OriginNo == this.CurrSchemeInfo.OriginNo);
                            }
                            if (this.OldSchemeInfo == null)
                            {
                                this.OldSchemeInfo = list.FirstOrDefault();
                            }
                            this.SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>(list);
                        }
                    }
                }
                else
                {
                    // An empty cache clears both selections. Setting CurrSchemeInfo to null
                    // publishes a selection change with scheme code 0.
                    this.OldSchemeInfo = this.CurrSchemeInfo = null;
                    this.SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>();
                }
            }
        }

        /// <summary>
        /// Called by the CurrSchemeInfo setter. It publishes the selected code, or 0 when nothing
        /// is selected, together with this tab's group id; failures are logged and swallowed.
        /// </summary>
        private void PublishSchemeSelectedChanged()
        {
            try
            {
                long schemeCode = 0L;
                if (this.CurrSchemeInfo != null)
                {
                    schemeCode = this.CurrSchemeInfo.SchemeCode;
                }
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeSelectedChangedMessage>>().Publish(new SchemeSelectedChangedMessage(schemeCode, this.GroupId));
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
        }

        /// <summary>
        /// 单个方案数据刷新
        /// </summary>
        private async void RefreshScheme(long schemeCode)
        {
            // Re-queries only this scheme in the service cache. On error it shows the message and
            // publishes nothing. It does not rebuild SchemeInfos; subscribers receive plugFlag and
            // the refreshed code instead.
            Reply reply = await this.Service.RefreshUserSchemeInfos(this.SecuUser, schemeCode);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Resources.Tip);
                return;
            }
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SchemeCodeChangedMessage>>().Publish(new SchemeCodeChangedMessage(plugFlag, schemeCode));
        }

        #endregion // 刷新数据
    }
}
