/*
 * Backs the algorithmic-order query screen. It exposes bindable flags for the view, a list of
 * scheme rows held by an AlgoBarService, and commands that act on the checked rows or on a passed
 * row. UpdateGroup picks the plugin name and algorithm kind from the tree node. OnOpened then uses
 * those flags to fetch the service for GroupId, set up columns and buttons, load strategies and
 * refresh the rows. Force withdraw, recover and pause snapshot the checked rows under a lock,
 * split off rows whose status blocks the action, confirm with the user, call the trade API and
 * then refresh quietly. A ten-second timer runs only when the open-settings button is shown; it
 * keeps that button enabled inside a daily time window until OnClosed disposes it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

using DSP = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 算法单查询界面视图模型
    /// </summary>
    [Export("AlgoQuerySchemeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoQuerySchemeViewModel : QueryPlugin
    {

        #region Properties

        /// <summary>
        /// 当前界面打开的算法插件名称
        /// </summary>
        private string algorithm = string.Empty;

        /// <summary>
        /// 读取勾选列表时使用的锁
        /// </summary>
        private readonly object lockObj = new object();

        /// <summary>
        /// 是否显示打开设置按钮
        /// </summary>
        public bool IsShowOpenSetButton
        {
            // Set in OnOpened only for the T0 group when the day-business setting is on. When it
            // is true, OnOpened also starts the timer that drives EnableOpenSet.
            get { return GetValue(() => IsShowOpenSetButton); }
            set { SetValue(() => IsShowOpenSetButton, value); }
        }

        /// <summary>
        /// 隐藏T0利润列
        /// </summary>
        public bool IsHideT0ProfitColumn
        {
            // The constructor sets this to the inverse of the T0PROFIT setting. OnOpened then ANDs
            // it with IsHideColumn, so the column stays hidden only when the setting is off and
            // the service is not in H5 mode.
            get { return GetValue(() => IsHideT0ProfitColumn); }
            set { SetValue(() => IsHideT0ProfitColumn, value); }
        }

        /// <summary>
        /// 算法单服务对象
        /// </summary>
        public AlgoBarService Service
        {
            // OnOpened replaces this with the instance AlgoBarService returns for GroupId. Every
            // command reads rows, exchange type and the API from it, so the commands depend on
            // OnOpened having run first.
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// 交易类型控件是否可用（开通）
        /// </summary>
        public bool EnableExchangeType
        {
            // True only for the T0 and T2 groups when the user is a two-hub account. When true,
            // OnOpened preselects exchange type "1", the first ExchangeTypeList entry.
            get { return GetValue(() => EnableExchangeType); }
            set { SetValue(() => EnableExchangeType, value); }
        }

        /// <summary>
        /// 获取所有两地一柜的交易类型
        /// </summary>
        public List<object> ExchangeTypeList
        {
            // Builds a fresh list on each get, pairing the exchange-type codes "1" and "2" with
            // display names.
            get
            {
                return new List<object>()
                {
                    new { Value = "1", Name = Strings.EX_Sh },
                    new { Value = "2", Name = Strings.EX_Sz }
                };
            }
        }

        /// <summary>
        /// 是否选中全部
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback passed to SetValue pushes the new value only to rows whose
                // CanCancel is true. Other rows keep their own check state, so select-all never
                // ticks them for the commands.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var t in this.Service.SchemeInfos)
                    {
                        if (t.CanCancel)
                        {
                            t.IsChecked = value;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 是否算法条
        /// </summary>
        public bool IsAlgoBar
        {
            // UpdateGroup sets this true for the T0 and T2 groups and false for Northeast; other
            // groups keep the default.
            get { return GetValue(() => IsAlgoBar); }
            set { SetValue(() => IsAlgoBar, value); }
        }

        /// <summary>
        /// 显示同步密码按钮
        /// </summary>
        public bool ShowSyncPassword
        {
            get { return GetValue(() => ShowSyncPassword); }
            set { SetValue(() => ShowSyncPassword, value); }
        }

        /// <summary>
        /// 启用同步密码
        /// </summary>
        public bool EnableSyncPassword
        {
            get { return GetValue(() => EnableSyncPassword); }
            set { SetValue(() => EnableSyncPassword, value); }
        }

        /// <summary>
        /// 恢复和暂停按钮是否可用
        /// </summary>
        public bool EnableRecoverAndPause
        {
            get { return GetValue(() => EnableRecoverAndPause); }
            set { SetValue(() => EnableRecoverAndPause, value); }
        }

        /// <summary>
        /// 是否T0算法
        /// </summary>
        public bool IsT0Algo
        {
            // OnOpened reads this to decide the open-settings button, so UpdateGroup must set it
            // before the screen opens.
            get { return GetValue(() => IsT0Algo); }
            set { SetValue(() => IsT0Algo, value); }
        }

        /// <summary>
        /// 是否普通算法
        /// </summary>
        public bool IsOrdinaryAlgo
        {
            get { return GetValue(() => IsOrdinaryAlgo); }
            set { SetValue(() => IsOrdinaryAlgo, value); }
        }

        /// <summary>
        /// 是否Northeast类算法
        /// </summary>
        public bool IsNortheastAlgo
        {
            get { return GetValue(() => IsNortheastAlgo); }
            set { SetValue(() => IsNortheastAlgo, value); }
        }

        /// <summary>
        /// 修改按钮是否可用
        /// </summary>
        public bool EnableModButton
        {
            get { return GetValue(() => EnableModButton); }
            set { SetValue(() => EnableModButton, value); }
        }

        /// <summary>
        /// Mirrors Service.IsH5Mode and is assigned in OnOpened.
        /// </summary>
        public bool IsShowStopButton
        {
            get { return GetValue(() => IsShowStopButton); }
            set { SetValue(() => IsShowStopButton, value); }
        }

        /// <summary>
        /// Holds the opposite of Service.IsH5Mode, assigned in OnOpened. It also narrows
        /// IsHideT0ProfitColumn.
        /// </summary>
        public bool IsHideColumn
        {
            get { return GetValue(() => IsHideColumn); }
            set { SetValue(() => IsHideColumn, value); }
        }

        /// <summary>
        /// 打开算法设置按钮是否可用及显示
        /// </summary>
        public bool EnableOpenSet
        {
            // CheckOpenSet recomputes this at open and on every timer tick. It is true only while
            // the current time of day lies inside the configured window.
            get { return GetValue(() => EnableOpenSet); }
            set { SetValue(() => EnableOpenSet, value); }
        }
        #endregion Properties

        /// <summary>
        /// Sets defaults before any group is known. OnOpened overwrites ShowSyncPassword later, so
        /// the true set here lasts only until the screen opens.
        /// </summary>
        public AlgoQuerySchemeViewModel()
        {
            this.ShowSyncPassword = true;
            // The setting is inverted here: a true T0PROFIT value makes the column visible.
            this.IsHideT0ProfitColumn = !Global.SystemConfig.GetItem("T0PROFIT").Value.CastTo(false);
        }

        #region Override Methods

        /// <summary>
        /// Order matters here. The flags that UpdateGroup set are read first, and Service must be
        /// fetched before any of its members are used. InitStrategyStopAndAutoDrop runs only after
        /// the strategy dictionary has been awaited, and before the row refresh.
        /// </summary>
        public override async void OnOpened()
        {
            IsIdle = false;
            EnableSyncPassword = true;
            // The sync-password button is shown only for group IDs 202 and 201. For other groups
            // it is hidden, even though the constructor made it visible.
            ShowSyncPassword = GroupId == 202 || GroupId == 201;
            IsShowOpenSetButton = IsT0Algo && Global.SystemConfig.GetItem(AlgoHelper.DayBusinessAlgorithmSet).Value.CastTo(false);
            // Every later step in this method and every command uses this instance, so it is
            // fetched before anything reads Service.
            this.Service = AlgoBarService.GetAlgoBarServiceInstance(GroupId);

            IsHideColumn = !Service.IsH5Mode;
            // Example: with T0PROFIT off, the constructor set true. In H5 mode IsHideColumn is
            // false, so the result is false and the column shows.
            IsHideT0ProfitColumn = IsHideT0ProfitColumn && IsHideColumn;
            IsShowStopButton = Service.IsH5Mode;

            if (EnableExchangeType)
            {
                Service.ExchangeType = "1";
            }

            // Reads the window bounds from the same config item's attributes before starting the
            // timer. This order is needed because StartStrategyStopTimer calls CheckOpenSet at
            // once and reads startTime and endTime.
            if (IsShowOpenSetButton)
            {
                var item = Global.SystemConfig.GetItem(AlgoHelper.DayBusinessAlgorithmSet);
                startTime = item.GetAttribute(AlgoHelper.StartTime);
                endTime = item.GetAttribute(AlgoHelper.EndTime);
                StartStrategyStopTimer();
            }
            await Service.InitStrategyDictionary();
            // Runs after the awaited dictionary step, so it reads the service's algorithm config
            // only once that step has completed.
            InitStrategyStopAndAutoDrop();
            // Group 175 skips the strategy-info refresh but still gets the row refresh below.
            if (GroupId != 175)
            {
                await Service.RefreshStrategyInfos();
            }
            await OnRefresh();
        }

        /// <summary>
        /// Routes the base refresh hook to RefreshUserSchemeInfos, with error display left on.
        /// </summary>
        protected override async Task Refresh()
        {
            await RefreshUserSchemeInfos();
        }

        /// <summary>
        /// Sets the plugin name that BuildCommand resolves and the kind flags that OnOpened reads.
        /// Group IDs other than the three handled here leave algorithm and the flags unchanged.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);

            if (groupId == (int)TreeNodeType.AlgorithmicT2 ||
                groupId == (int)TreeNodeType.AlgorithmicT0)
            {
                this.algorithm = "AlgoQueryScheme";
                // Only two-hub users get the exchange-type selector for T0 and T2.
                this.EnableExchangeType = Global.SecuUser.IsTwoHub;

                this.IsAlgoBar = true;
                // Exactly one of IsT0Algo and IsOrdinaryAlgo becomes true in this branch.
                this.IsT0Algo = groupId == (int)TreeNodeType.AlgorithmicT0;
                this.IsOrdinaryAlgo = groupId == (int)TreeNodeType.AlgorithmicT2;
            }
            else if (groupId == (int)TreeNodeType.Northeast)
            {
                this.algorithm = "NortheastAlgoQueryScheme";
                this.EnableExchangeType = false;
                this.IsAlgoBar = false;
                // IsT0Algo and IsOrdinaryAlgo are not cleared in this branch.
                this.IsNortheastAlgo = true;
            }
        }

        /// <summary>
        /// Stops and disposes the timer before the base close. The null-conditional calls cover
        /// screens where the timer never started, and clearing the field makes a second close do
        /// nothing.
        /// </summary>
        public override void OnClosed()
        {
            timer?.Stop();
            timer?.Dispose();
            timer = null;
            base.OnClosed();
        }


        /// <summary>
        /// 构建算法单
        /// </summary>
        public ICommand BuildCommand
        {
            get
            {
                // A new command is built on every property read. It opens the building dialog
                // modally, and afterwards refreshes rows only in H5 mode.
                return new DelegateCommand(() =>
                {
                    try
                    {
                        IPlugin plugin;
                        // T2 with algorithm integration opens the AlgoSchemeViewModel plugin
                        // instead and returns early, so this path skips the H5 refresh below.
                        if (this.GroupId == (int)TreeNodeType.AlgorithmicT2 && this.Service.AlgoConfigInfo.IsAlgoIntegration)
                        {
                            plugin = IoC.Get<IPlugin>("AlgoSchemeViewModel");
                            plugin.UpdateGroup(GroupId);
                            this.WindowManager.ShowDialog(plugin);
                            return;
                        }

                        // Resolves the plugin by the name UpdateGroup stored. A failed lookup
                        // lands in the catch below.
                        plugin = IoC.Get<IPlugin>(this.algorithm);
                        plugin.UpdateGroup(GroupId);
                        this.WindowManager.ShowDialog(plugin);
                        if (this.Service.IsH5Mode)//如果是H5模式，则刷新用户账户列表
                        {
                            this.Service.RefreshSchemeInfos();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whether from the lookup or from the dialog, shows the
                        // plugin-location message with the plugin name and is logged.
                        DSP.Error(string.Format(Strings.MSG_CANNOT_FIND_THE_LOCATION_OF_PLUGINS_DLL, this.algorithm), Strings.CM_PROMPT);
                        TORREBEX.WPF.Core.UcfContext.LogException(ex);
                    }
                });
            }
        }

        /// <summary>
        /// 强撤算法单
        /// </summary>
        public ICommand ForcedWithdrawCommand
        {
            get
            {
                // Force withdraw acts on the checked rows, not on a selected row, and sends only
                // those whose status allows it.
                return new DelegateCommand(async () =>
                {
                    var list = new List<QuerySchemeInfoResponse>();
                    // Copies the checked rows into a list under lockObj, so the loop below works
                    // on a fixed set even if Service.SchemeInfos changes afterwards.
                    lock (lockObj)
                    {
                        list = Service.SchemeInfos
                            .Where(i => i.IsChecked)
                            .ToList();
                    }
                    if (list.Count <= 0)
                    {
                        DSP.Error(Strings.MSG_NO_OPERATION_ORDER, Strings.CM_PROMPT);
                        return;
                    }

                    // Splits the snapshot into two groups. Codes of rows whose status is in the
                    // blocking set are joined into title, and the rest go to newList for the
                    // request.
                    var title = string.Empty;
                    var newList = new List<long>();
                    foreach (var item in list)
                    {
                        // Example: checked rows 101 (status '5'), 102 (status '1') and 103 (status
                        // '3') give title "101,103" and newList [102]. The title is then placed
                        // into the cannot-withdraw message.
                        if ("3456789".Contains(item.SchemeStatus))//已经终止的
                        {
                            if (title.IsEmpty())
                            {
                                title = item.SchemeCode.ToString();
                            }
                            else
                            {
                                // The interpolated string is already complete, so Format returns
                                // it unchanged and ",code" is appended.
                                title += string.Format($",{item.SchemeCode}");
                            }
                        }
                        else
                        {
                            newList.Add(item.SchemeCode);
                        }
                    }

                    if (String.IsNullOrEmpty(title))
                    {
                        title = Strings.MSG_CONFIRM_FORCED_WITHDRAW;
                    }
                    else
                    {
                        // If every checked row is blocked, there is nothing to send, so the user
                        // only sees the terminated-scheme message.
                        if (newList.Count == 0)
                        {
                            DSP.Error(string.Format(Strings.MSG_TERMINATED_SCHEME, title), Strings.CM_PROMPT);
                            return;
                        }

                        title = string.Format(Strings.MSG_CANNOT_FORCED_WITHDRAW_SCHEME, title);
                    }

                    // Auto-drop is offered, and preset on, when at least one checked row's
                    // strategy is in autoDropFlagEnableStrategies. This includes rows that were
                    // excluded from newList.
                    var autoDropFlagAvailable = list.Where(AutoDropFlagAvailable).Count() > 0;

                    var setting = new AlgoWithdrawSchemeViewModel
                    {
                        MessageInfo = title,
                        IsShowAutoDrop = autoDropFlagAvailable,
                        AutoDropFlag = autoDropFlagAvailable,
                    };
                    // ShowDialog returns a nullable bool, and only an explicit true proceeds, so
                    // closing the dialog cancels.
                    if (this.WindowManager.ShowDialog(setting) == true)
                    {
                        var error = string.Empty;
                        var response = new Reply<SchemeForceCancelResponse>();
                        // The batch number is the first checked row's code, even when that row was
                        // excluded from SchemeCodes. AutoDropFlag follows the dialog's final
                        // choice, sent as '1' or '0'.
                        response = await SecuUser.Api.SchemeForceCancel(new SchemeForceCancelRequest(SecuUser)
                        {
                            OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                            ExchangeType = Service.ExchangeType,
                            SchemeCodes = newList,
                            AutoDropFlag = setting.AutoDropFlag ? '1' : '0',
                            SchemeStopFlag = '1',
                            SchemeBatchNo = list.FirstOrDefault().SchemeCode
                        });
                        // Collects one "code:info" line for each scheme the server rejected.
                        if (response.Result.Exists(a => a.ErrorNo != 0))
                        {
                            foreach (var item in response.Result)
                            {
                                if (item.ErrorNo != 0)
                                {
                                    error += $"{item.SchemeCode}:{item.ErrorInfo}\r\n";
                                }
                            }
                        }

                        // On a top-level error, both the reply error and the per-scheme lines are
                        // shown and the rows are not refreshed. Otherwise the rows are refreshed
                        // quietly first, and any per-scheme failures are shown afterwards.
                        if (response.HasError)
                        {
                            DSP.Error(response.ErrorInfo + Strings.MSG_ERROR_TEXT_LINE + error, Strings.CM_PROMPT);
                        }
                        else
                        {
                            await RefreshUserSchemeInfos(false);
                            if (!string.IsNullOrEmpty(error))
                            {
                                DSP.Error(error, Strings.CM_PROMPT);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 判断强撤时自动强撤是否可用
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool AutoDropFlagAvailable(QuerySchemeInfoResponse item)
        {
            // A plain membership test on the strategy IDs collected by
            // InitStrategyStopAndAutoDrop. The list is empty until OnOpened has run, so no row
            // qualifies before then.
            return autoDropFlagEnableStrategies.Contains(item.StrategyId);
        }

        /// <summary>
        /// 停止策略命令
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                // Acts on the single row passed as the command parameter, not on the checked rows.
                // A null parameter means no row was selected.
                return new AsyncCommand<QuerySchemeInfoResponse>(async info =>
                {
                    if (info == null)
                    {
                        DSP.Error(Strings.MSG_NO_SELECT_ORDER, Strings.CM_PROMPT);
                        return;
                    }

                    var vm = new AlgoWithdrawSchemeViewModel();
                    vm.MessageInfo = String.Format(Strings.MSG_CONFIRM_FORCED_WITHDRAW);
                    // The auto-drop choice is hidden here, and the terminate request below carries
                    // no such flag.
                    vm.IsShowAutoDrop = false;
                    if (this.WindowManager.ShowDialog(vm) == true)
                    {
                        // Terminates using a batch number set to the row's scheme code. Success
                        // refreshes rows quietly; failure shows the reply error inside the
                        // stop-error message.
                        var request = new SchemeTerminateRequest(SecuUser)
                        {
                            OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                            SchemeBatchNo = info.SchemeCode
                        };
                        var response = await SecuUser.Api.SchemeTerminate(request);
                        if (!response.HasError)
                        {
                            await RefreshUserSchemeInfos(false);
                        }
                        else
                        {
                            DSP.Error(string.Format(Strings.MSG_STOP_STRATEGY_ERROR, response.ErrorInfo), Strings.CM_PROMPT);
                        }
                        response = null;
                    }
                });
            }
        }

        /// <summary>
        /// 切换交易类型
        /// </summary>
        public ICommand ExchangeTypeChangedCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Requests in this class send Service.ExchangeType, so rows are reloaded
                    // whenever it changes.
                    await OnRefresh();
                });
            }
        }

        /// <summary>
        /// 恢复算法
        /// </summary>
        public ICommand RecoverCommand
        {
            get
            {
                // Recover follows the force-withdraw flow, but with a narrower blocking set, a
                // plain Yes/No confirmation and no auto-drop option.
                return new DelegateCommand(async () =>
                {
                    var list = new List<QuerySchemeInfoResponse>();
                    lock (lockObj)
                    {
                        list = Service.SchemeInfos
                            .Where(i => i.IsChecked)
                            .ToList();
                    }
                    if (list.Count <= 0)
                    {
                        DSP.Error(Strings.MSG_NO_OPERATION_ORDER, Strings.CM_PROMPT);
                        return;
                    }

                    var title = string.Empty;
                    var newList = new List<long>();
                    foreach (var item in list)
                    {
                        // Statuses '3' and '9' block force withdraw but are not in this set, so
                        // such rows are sent for recovery.
                        if ("45678".Contains(item.SchemeStatus))//已经终止的
                        {
                            if (title.IsEmpty())
                            {
                                title = item.SchemeCode.ToString();
                            }
                            else
                            {
                                title += string.Format($",{item.SchemeCode}");
                            }
                        }
                        else
                        {
                            newList.Add(item.SchemeCode);
                        }
                    }

                    if (String.IsNullOrEmpty(title))
                    {
                        title = Strings.MSG_CONFIRM_RECOVER;
                    }
                    else
                    {
                        if (newList.Count == 0)
                        {
                            DSP.Error(string.Format(Strings.MSG_TERMINATED_SCHEME, title), Strings.CM_PROMPT);
                            return;
                        }

                        title = string.Format(Strings.MSG_CANNOT_RECOVER_SCHEME, title);
                    }

                    if (DSP.Confirm(title, Strings.MSG_CONFIRMATION) == MessageBoxResult.Yes)
                    {
                        var error = string.Empty;
                        var response = new Reply<SchemeRecoverOrPauseResponse>();
                        // Recover and pause share one request type: this command sends
                        // SchemeOperateType '1', and PauseCommand sends '2'.
                        response = await SecuUser.Api.SchemeRecoverOrPause(new SchemeRecoverOrPauseRequest(SecuUser)
                        {
                            OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                            ExchangeType = Service.ExchangeType,
                            SchemeCodes = newList,
                            SchemeOperateType = '1',
                        });
                        if (response.Result.Exists(a => a.ErrorNo != 0))
                        {
                            foreach (var item in response.Result)
                            {
                                if (item.ErrorNo != 0)
                                {
                                    error += $"{item.SchemeCode}:{item.ErrorInfo}\r\n";
                                }
                            }
                        }

                        if (response.HasError)
                        {
                            DSP.Error(response.ErrorInfo + Strings.MSG_ERROR_TEXT_LINE + error, Strings.CM_PROMPT);
                        }
                        else
                        {
                            await RefreshUserSchemeInfos(false);
                            if (!string.IsNullOrEmpty(error))
                            {
                                DSP.Error(error, Strings.CM_PROMPT);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 暂停算法
        /// </summary>
        public ICommand PauseCommand
        {
            get
            {
                // Pause mirrors RecoverCommand step for step, with the same blocking statuses and
                // error handling, and operate type '2'.
                return new DelegateCommand(async () =>
                {
                    var list = new List<QuerySchemeInfoResponse>();
                    lock (lockObj)
                    {
                        list = Service.SchemeInfos
                            .Where(i => i.IsChecked)
                            .ToList();
                    }
                    if (list.Count <= 0)
                    {
                        DSP.Error(Strings.MSG_NO_OPERATION_ORDER, Strings.CM_PROMPT);
                        return;
                    }

                    var title = string.Empty;
                    var newList = new List<long>();
                    foreach (var item in list)
                    {
                        if ("45678".Contains(item.SchemeStatus))//已经终止的
                        {
                            if (title.IsEmpty())
                            {
                                title = item.SchemeCode.ToString();
                            }
                            else
                            {
                                title += string.Format($",{item.SchemeCode}");
                            }
                        }
                        else
                        {
                            newList.Add(item.SchemeCode);
                        }
                    }

                    if (String.IsNullOrEmpty(title))
                    {
                        title = Strings.MSG_CONFIRM_PAUSE;
                    }
                    else
                    {
                        if (newList.Count == 0)
                        {
                            DSP.Error(string.Format(Strings.MSG_TERMINATED_SCHEME, title), Strings.CM_PROMPT);
                            return;
                        }

                        title = string.Format(Strings.MSG_CANNOT_RECOVER_SCHEME, title);
                    }

                    if (DSP.Confirm(title, Strings.MSG_CONFIRMATION) == MessageBoxResult.Yes)
                    {
                        var error = string.Empty;
                        var response = new Reply<SchemeRecoverOrPauseResponse>();
                        response = await SecuUser.Api.SchemeRecoverOrPause(new SchemeRecoverOrPauseRequest(SecuUser)
                        {
                            OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                            ExchangeType = Service.ExchangeType,
                            SchemeCodes = newList,
                            SchemeOperateType = '2',
                        });
                        if (response.Result.Exists(a => a.ErrorNo != 0))
                        {
                            foreach (var item in response.Result)
                            {
                                if (item.ErrorNo != 0)
                                {
                                    error += $"{item.SchemeCode}:{item.ErrorInfo}\r\n";
                                }
                            }
                        }

                        if (response.HasError)
                        {
                            DSP.Error(response.ErrorInfo + Strings.MSG_ERROR_TEXT_LINE + error, Strings.CM_PROMPT);
                        }
                        else
                        {
                            await RefreshUserSchemeInfos(false);
                            if (!string.IsNullOrEmpty(error))
                            {
                                DSP.Error(error, Strings.CM_PROMPT);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 修改算法单
        /// </summary>
        public ICommand ModStrategyCommand
        {
            get
            {
                // Opens the entrust dialog seeded with the passed row and passes this screen's
                // group to it. A null row only shows the no-selection message.
                return new DelegateCommand<QuerySchemeInfoResponse>(info =>
                {
                    if (info == null)
                    {
                        DSP.Error(Strings.MSG_NO_SELECT_ORDER, Strings.CM_PROMPT);
                        return;
                    }

                    var vm = new AlgoEntrustViewModel(info);
                    vm.UpdateGroup(GroupId);
                    this.WindowManager.ShowDialog(vm);

                    if (this.Service.IsH5Mode)//如果是H5模式，则刷新用户账户列表
                    {
                        this.Service.RefreshSchemeInfos();
                    }
                });
            }
        }

        /// <summary>
        /// 打开算法规则设置界面
        /// </summary>
        public ICommand OpenSetCommand
        {
            get
            {
                // Opens the algorithm rule settings dialog. Its result is ignored and nothing is
                // refreshed afterwards.
                return new DelegateCommand(() =>
                {
                    var setting = new AlgoOpenSetViewModel();
                    this.WindowManager.ShowDialog(setting);
                });
            }
        }

        /// <summary>
        /// 同步密码
        /// </summary>
        public ICommand SyncPasswordCommand
        {
            get
            {
                // EnableSyncPassword also works as a guard. It is cleared while the request runs,
                // so a second click is ignored until the reply arrives.
                return new DelegateCommand(async () =>
                {
                    if (EnableSyncPassword)
                    {
                        EnableSyncPassword = false;

                        var request = new AlgoBusSyncPasswordRequest(SecuUser);
                        // The API is cast to PTradeApi; the cast throws InvalidCastException if
                        // CurrApi is another type.
                        var response = await ((PTradeApi)Service.CurrApi).AlgoBusSyncPassword(request);
                        if (response.HasError)
                        {
                            DSP.Error(response.ErrorInfo, Strings.CM_PROMPT);
                        }
                        else
                        {
                            DSP.Success(Strings.MSG_SYNCHRONIZED_SUCCESS, Strings.CM_SUPPORT);
                        }
                        EnableSyncPassword = true;
                    }
                });
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        private async Task RefreshUserSchemeInfos(bool needShowError = true)
        {
            // Commands pass needShowError false, so a failed refresh after a successful operation
            // stays silent. The schedule refresh runs only for T2, and only when the row refresh
            // succeeded.
            var response = await Service.RefreshSchemeInfos();
            if (response.HasError)
            {
                if (needShowError)
                {
                    DSP.Error(response.ErrorInfo, Strings.CM_PROMPT);
                }
            }
            else if (GroupId == (int)TreeNodeType.AlgorithmicT2)
            {
                await Service.RefreshSchemeSchedule();
            }
        }

        #region 限制算法单服务调用

        /// <summary>
        /// Created only when the open-settings button is shown; OnClosed stops, disposes and clears
        /// it.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// 打开设置的开始时间
        /// </summary>
        private string startTime;

        /// <summary>
        /// 打开设置的结束时间
        /// </summary>
        private string endTime;

        /// <summary>
        /// 开始策略停止定时器
        /// </summary>
        private void StartStrategyStopTimer()
        {
            // An interval of 10000 ms rechecks the window every ten seconds. CheckOpenSet also
            // runs once right away, so the button state is right before the first tick.
            timer = new Timer();
            timer.Interval = 10000;
            timer.Elapsed += OnTimerEvent;
            timer.Start();
            CheckOpenSet();
        }

        /// <summary>
        /// 检查打开算法设置按钮是否可用
        /// </summary>
        private void CheckOpenSet()
        {
            // The default window is 16:00 to 18:00 today. It is used when either bound is missing
            // or fails to parse.
            var start = DateTime.Today.AddHours(16);
            var end = DateTime.Today.AddHours(18);
            if (!String.IsNullOrEmpty(startTime) && !String.IsNullOrEmpty(endTime))
            {
                try
                {
                    // ParseExact with a null provider uses the current culture. Only the parsed
                    // time of day is kept, moved onto today's date.
                    start = DateTime.ParseExact(startTime, SystemSettingHelper.timeFormat, null);
                    end = DateTime.ParseExact(endTime, SystemSettingHelper.timeFormat, null);
                    start = DateTime.Today.Add(start.TimeOfDay);
                    end = DateTime.Today.Add(end.TimeOfDay);
                }
                catch (FormatException)
                {
                    // A FormatException resets both bounds, even when only one of them was bad.
                    start = DateTime.Today.AddHours(16);
                    end = DateTime.Today.AddHours(18);
                }
            }

            var between = false;
            // Both bounds are inclusive. Example: at 17:30 with a 16:00–18:00 window, fromStart is
            // 5,400,000 ms and toEnd is −1,800,000 ms, so between is true; at 18:00:01 toEnd is
            // positive and between is false. A window whose start is later than its end never
            // matches.
            TimeSpan startSpan = DateTime.Now.TimeOfDay - start.TimeOfDay;
            TimeSpan endSpan = DateTime.Now.TimeOfDay - end.TimeOfDay;
            double fromStart = startSpan.TotalMilliseconds;
            double toEnd = endSpan.TotalMilliseconds;
            if (fromStart >= 0 && toEnd <= 0)
            {
                between = true;
            }

            // This also runs from timer callbacks, which System.Timers.Timer raises on thread-pool
            // threads when no SynchronizingObject is set.
            EnableOpenSet = between;
        }

        /// <summary>
        /// 初始化日内算法恢复暂停设置及可自动强撤的策略
        /// </summary>
        private void InitStrategyStopAndAutoDrop()
        {
            // Copies the recover/pause switch and gathers the IDs of day-trade strategies flagged
            // for auto drop. Entries are appended without clearing, so another OnOpened adds
            // duplicates, which leave the Contains result unchanged.
            this.EnableRecoverAndPause = this.Service.AlgoConfigInfo.EnableRecoverAndPause;

            foreach (var item in Service.AlgoConfigInfo.DayTradeStrategyDic)
            {
                if (item.Value.IsAutoDrop)
                {
                    this.autoDropFlagEnableStrategies.Add(item.Key);
                }
            }
        }

        /// <summary>
        /// 定时器触发
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnTimerEvent(Object source, ElapsedEventArgs e)
        {
            // Only re-evaluates the open-settings window; it does not restart or change the timer.
            CheckOpenSet();
        }
        #endregion 限制算法单服务调用

        #endregion Instance Methods

        #region 强撤自动强撤相关
        /// <summary>
        /// 可以参与自动强撤的策略id列表
        /// </summary>
        private List<int> autoDropFlagEnableStrategies = new List<int>();
        #endregion


    }
}
