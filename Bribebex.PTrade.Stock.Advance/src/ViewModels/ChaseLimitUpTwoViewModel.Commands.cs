/*
 * Keeps the chase-limit-up monitor list in step with the user's actions and with the trading
 * session. It saves the template parameter, subscribes to login, entrust and quote events, and
 * rebuilds monitors by stopping all of them and restarting the marked ones. It also exposes the
 * commands that add, delete, modify, start, stop and import monitors. MonitorInfos (the bound
 * list) and _monitorInfoDic (keyed by product code) must hold the same monitors, so both are
 * edited together under _monitorInfosLock. Most edits end with saveStockMonitorData.
 */
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 涨停追单回马枪插件定义
    /// </summary>
    public partial class ChaseLimitUpTwoViewModel : ToolPlugin
    {
        #region Public Override Methods

        /// <summary>
        /// Writes the template parameter to config, one key per property, under the
        /// "ChaseLimitUpTwoViewModel" section. Each key is the property's name, so renaming a key
        /// string changes where that value is stored.
        /// </summary>
        protected override void SaveParameter()
        {
            // When Parameter is null or is not a ChaseLimitUpTwoParameter, the cast gives null and
            // nothing is saved.
            var parameter = Parameter as ChaseLimitUpTwoParameter;
            if (parameter != null)
            {
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "IsUsed", value: parameter.IsUsed);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "BalanceType", parameter.BalanceType);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "EntrustBalance", parameter.EntrustBalance);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "EntrustType", parameter.EntrustType);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "AssetRatio", parameter.AssetRatio);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "EnableBalanceRatio", parameter.EnableBalanceRatio);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "UpDownPercent", parameter.UpDownPercent);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "LimitUpTime", parameter.LimitUpTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "BusinessBalance", parameter.BusinessBalance);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "ChangePctMin5", parameter.ChangePctMin5);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "GearValueType", parameter.GearValueType);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "GearValue", parameter.GearValue);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "GearBalance", parameter.GearBalance);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "OfferOneAmountTime", parameter.OfferOneAmountTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "BeginTime", parameter.BeginTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "EndTime", parameter.EndTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "EnableCallAuction", value: parameter.EnableCallAuction);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "CancelReachedUpPrice", value: parameter.CancelReachedUpPrice);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "EnableRestart", value: parameter.EnableRestart);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "InitializedAutoRestart", value: parameter.InitializedAutoRestart);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "TotalAmountTime", parameter.TotalAmountTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "TailAmountTime", parameter.TailAmountTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "AmountRate", parameter.AmountRate);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "TickNo", parameter.TickNo);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "ClosureRate", parameter.ClosureRate);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "ClosureCircleTime", parameter.ClosureCircleTime);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "ClosureAmount", parameter.ClosureAmount);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "ClosureBalance", parameter.ClosureBalance);
                ConfigHelper.Save("ChaseLimitUpTwoViewModel", "ClosureValueType", parameter.ClosureValueType);
            }
        }

        protected override void RegisterMessages()
        {
            // The base registrations run first, then this plugin's own subscriptions are added.
            base.RegisterMessages();
            // The login handler runs on a background thread, which is why HandleInitData and the
            // list edits lock _monitorInfosLock.
            SubscribeMessage<UserLoginMessage>(OnUserLogin, null, ThreadOption.BackgroundThread);
            // Entrust updates use the default subscription options, unlike the login message
            // above.
            SubscribeMessage<SecuEntrustUpdateMessage>(OnSecuEntrustUpdate);
            SubscribeMessage<MarginEntrustUpdateMessage>(OnMarginEntrustUpdate);
            // The quote handler is attached with +=, so each call to this method attaches one more
            // handler.
            QuaberixContext.QuoteAdapter.OnPublished += OnSnapshotUpdate;
        }

        protected override void HandleInitData()
        {
            lock (_monitorInfosLock)
            {
                // IsReady stays false for the whole restore, so anything that checks it sees the
                // plugin as busy until the second pass ends.
                IsReady = false;

                LogPlugin.AddLog("【开始恢复监控】,", HSLogLevel.Info, null);

                // First pass: every monitor is unsubscribed, stopped and reset, whatever its
                // status. Codes that were Monitoring beforehand are saved in _monitoringStockCodes so they
                // can be restarted.
                foreach (var monitorInfo in MonitorInfos)
                {
                    // The status is read before StopMonitor and ResetMonitor run, because after
                    // them a monitor no longer reports Monitoring.
                    if (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Monitoring)
                    {
                        _monitoringStockCodes.Add(monitorInfo.StockCode);
                    }
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.StopMonitor();
                    monitorInfo.ResetMonitor();
                }

                // Second pass: only the saved codes are restarted. A code missing from _monitorInfoDic
                // is skipped.
                foreach (var _stockCode in _monitoringStockCodes)
                {
                    ChaseLimitUpTwoMonitorInfo monitorInfo;
                    // When the code is missing, TryGetValue leaves monitorInfo null, and the null
                    // check below skips it.
                    _monitorInfoDic.TryGetValue(_stockCode, out monitorInfo);

                    if (monitorInfo != null)
                    {
                        // The monitor's own parameter takes priority. When it is null, the
                        // template _parameter decides whether the monitor restarts on its own.
                        // Monitors that are not restarted stay stopped after the reset.
                        if ((monitorInfo.Parameter ?? this._parameter).InitializedAutoRestart)
                        {
                            // The monitor is started before its quote subscription is added.
                            monitorInfo.StartMonitor();
                            SubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                        }
                    }
                }
                // Clearing the saved codes means the next restore only sees monitors that were
                // running at that time, not codes left over from this run.
                _monitoringStockCodes.Clear();

                LogPlugin.AddLog("【结束恢复监控】。", HSLogLevel.Info, null);

                IsReady = true;
            }
        }

        #endregion

        #region Commands

        public ICommand AddMonitorCommand
        {
            // Every read of a command property builds a new command object; no instance is cached.
            get { return new DelegateCommand(OnAddMonitor); }
        }

        public ICommand BatchDeleteMonitorCommand
        {
            get { return new DelegateCommand(OnBatchDeleteMonitor); }
        }

        public ICommand DeleteMonitorCommand
        {
            get { return new DelegateCommand<ChaseLimitUpTwoMonitorInfo>(OnDeleteMonitor); }
        }

        public ICommand ModifyMonitorCommand
        {
            get { return new DelegateCommand<ChaseLimitUpTwoMonitorInfo>(OnModifyMonitor); }
        }

        public ICommand StartCommand
        {
            get { return new DelegateCommand(OnStart); }
        }

        public ICommand StopCommand
        {
            get { return new DelegateCommand(OnStop); }
        }

        public ICommand ImportCommand
        {
            get { return new DelegateCommand(OnImport); }
        }

        public ICommand ExportCommand
        {
            // Export is carried out by Download.
            get { return new DelegateCommand(Download); }
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        public ICommand WithdrawCheckedCommand
        {
            // The command takes the entrust row to cancel as its parameter, typed
            // IEntrustQryResponse.
            get { return new AsyncCommand<IEntrustQryResponse>(CancelEntrustAsync); }
        }

        /// <summary>
        /// 全部撤单
        /// </summary>
        public ICommand WithdrawAllCommand
        {
            get { return new AsyncCommand(BatchCancelAsync); }
        }

        public ICommand RefreshCommand
        {
            get { return new AsyncCommand(RefreshEntrustAsync); }
        }

        #endregion

        #region Private Methods

        #region - 添加监控 -

        /// <summary>
        /// 添加监控
        /// </summary>
        private void OnAddMonitor()
        {
            LogHelper.LogInfo("【添加监控】", "ViewModel --> ");

            // Nothing happens when no quote code has been resolved, or when the entered StockCode
            // does not match the resolved product code. In that case the user gets no message.
            if (QuoteCode == null || StockCode != QuoteCode.ProdCode)
                return;

            #region - 防止重复添加相同代码 -

            // _monitorInfoDic is keyed by the bare product code without the market. The same code on
            // two markets therefore counts as a duplicate, and Dictionary.Add would throw on it.
            if (_monitorInfoDic.ContainsKey(QuoteCode.ProdCode))
            {
                MessageBox.Info("重复添加相同代码监控！", "信息");
                return;
            }

            #endregion

            // A null snapshot covers three cases: a wrong code, a stock suspended today, or a new
            // stock not yet listed. All three share one message.
            var quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            if (quoteSnapshot == null)
            {
                MessageBox.Info("代码错误，或者今日停牌，或者今日新股未上市！", "信息");
                return;
            }

            // A new monitor starts from the shared template _parameter.
            var monitorInfo = new ChaseLimitUpTwoMonitorInfo(quoteSnapshot, this._parameter);
            lock (_monitorInfosLock)
            {
                // The list and the dictionary are filled inside one lock, so another thread
                // holding the lock never sees one without the other.
                MonitorInfos.Add(monitorInfo);
                _monitorInfoDic.Add(monitorInfo.StockCode, monitorInfo);
            }

            saveStockMonitorData();
        }

        #endregion

        #region - 批量删除监控 -

        /// <summary>
        /// 批量删除监控
        /// </summary>
        private void OnBatchDeleteMonitor()
        {
            LogHelper.LogInfo("【批量删除监控】", "ViewModel --> ");

            if (MessageBox.Confirm("删除以下选中的监控吗？") != MessageBoxResult.Yes)
                return;

            // Only checked monitors that are not Monitoring are picked. Running ones are skipped
            // without a message. For example, with three checked rows where one is running, two
            // are deleted. ToList takes a snapshot, so the removals below do not change the
            // sequence being looped over.
            var monitorInfos =
                _monitorInfoDic.Values.Where(p => p.IsChecked && p.MonitorStatus != ChaseLimitUpTwoMonitorStatus.Monitoring).ToList();
            // This message also appears when rows are checked but every one of them is running.
            if (monitorInfos.Count() == 0)
            {
                MessageBox.Info("没有选中的项可进行删除操作。", "信息");
                return;
            }
            lock (_monitorInfosLock)
            {
                foreach (var monitorInfo in monitorInfos)
                {
                    // The quote subscription is cancelled and the monitor stopped before it is
                    // removed from both collections.
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.StopMonitor();
                    this._monitorInfoDic.Remove(monitorInfo.StockCode);
                    this.MonitorInfos.Remove(monitorInfo);
                }
            }

            saveStockMonitorData();
        }

        #endregion

        #region - 删除监控 -

        /// <summary>
        /// 删除监控
        /// </summary>
        /// <param name="monitorInfo">监控信息</param>
        private void OnDeleteMonitor(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            LogHelper.LogInfo("【删除监控】", "ViewModel --> ");

            // The confirmation is asked before the null check, so a null argument still shows the
            // prompt and then does nothing.
            if (MessageBox.Confirm("删除以下选中的监控吗？") != MessageBoxResult.Yes)
                return;

            // Unlike the batch delete, this path does not check MonitorStatus, so a running
            // monitor is stopped and removed.
            if (monitorInfo != null)
            {
                lock (_monitorInfosLock)
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    monitorInfo.StopMonitor();
                    this._monitorInfoDic.Remove(monitorInfo.StockCode);
                    this.MonitorInfos.Remove(monitorInfo);
                }

                saveStockMonitorData();
            }
        }

        #endregion

        #region - 修改监控 -

        /// <summary>
        /// 修改监控
        /// </summary>
        private void OnModifyMonitor(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            LogHelper.LogInfo("【修改监控】", "ViewModel --> ");

            if (monitorInfo == null)
                return;
            // The monitor and template parameters are logged as JSON before and after the dialog,
            // so the log shows what the edit changed.
            LogHelper.LogInfo(string.Format("修改参数暂存信息：【代码：{0}】【监控参数：{1}】【模版参数：{2}】", monitorInfo.StockCode,
                    JsonConvert.SerializeObject(monitorInfo.Parameter), JsonConvert.SerializeObject(this._parameter)), "ViewModel --> ");

            // The dialog receives the template, whether the monitor is running, and the monitor's
            // current parameter.
            ChaseLimitUpTwoConfigViewModel configVm =
                new ChaseLimitUpTwoConfigViewModel(this._parameter, monitorInfo.IsMonitoringStatus, monitorInfo.Parameter);

            // Comparing with true makes both a false and a null dialog result count as a cancel.
            if (WindowManager.ShowDialog(configVm) == true)
            {
                // Choosing the template binds the monitor to the shared _parameter instead of a
                // copy. Both branches call saveStockMonitorData, so the choice survives a reload.
                if (configVm.UseTemplate)
                {
                    monitorInfo.SetParameter(this._parameter);
                    saveStockMonitorData();
                }
                else
                {
                    // The custom parameter is a new object built from the dialog fields. Editing
                    // it later does not touch the template _parameter.
                    var parameter = new ChaseLimitUpTwoParameter()
                    {
                        BalanceType = configVm.BalanceType,
                        EntrustBalance = configVm.EntrustBalance,
                        EntrustType = configVm.EntrustType,
                        AssetRatio = configVm.AssetRatio,
                        EnableBalanceRatio = configVm.EnableBalanceRatio,
                        UpDownPercent = configVm.UpDownPercent,
                        LimitUpTime = configVm.LimitUpTime,
                        ChangePctMin5 = configVm.ChangePctMin5,
                        GearValueType = configVm.GearValueType,
                        GearValue = configVm.GearValue,
                        GearBalance = configVm.GearBalance,
                        OfferOneAmountTime = configVm.OfferOneAmountTime,
                        BeginTime = configVm.BeginTime,
                        EndTime = configVm.EndTime,
						EnableCallAuction = configVm.EnableCallAuction,
                        CancelReachedUpPrice = configVm.CancelReachedUpPrice,
                        EnableRestart = configVm.EnableRestart,
                        BusinessBalance = configVm.BusinessBalance,
                        TotalAmountTime = configVm.TotalAmountTime,
                        TailAmountTime = configVm.TailAmountTime,
                        AmountRate = configVm.AmountRate,
                        TickNo = configVm.TickNo,
                        ClosureRate = configVm.ClosureRate,
                        ClosureCircleTime = configVm.ClosureCircleTime,
                        ClosureAmount = configVm.ClosureAmount,
                        ClosureValueType = configVm.ClosureValueType,
                        ClosureBalance = configVm.ClosureBalance,
                        InitializedAutoRestart = configVm.InitializedAutoRestart,
                    };
                    monitorInfo.SetCustomParameter(parameter);
                    saveStockMonitorData();
                }
                LogHelper.LogInfo(string.Format("修改参数完成：【代码：{0}】【监控参数：{1}】【模版参数：{2}】", monitorInfo.StockCode,
                    JsonConvert.SerializeObject(monitorInfo.Parameter), JsonConvert.SerializeObject(this._parameter)), "ViewModel --> ");
            }
            else
            {
                // A cancelled dialog changes nothing and only logs the stock code.
                LogHelper.LogInfo(string.Format("取消【{0}】修改参数。", monitorInfo.StockCode), "ViewModel --> ");
            }
        }

        #endregion

        #region - 开始执行 -

        /// <summary>
        /// 开始执行
        /// </summary>
        private void OnStart()
        {
            LogHelper.LogInfo("【开始执行】", "ViewModel --> ");

            // The monitors are started on a thread-pool task. The command returns at once and does
            // not wait for them.
            Task.Run(new Action(OnStartMonitor));
        }

        #endregion

        #region - 终止执行 -

        /// <summary>
        /// 终止执行
        /// </summary>
        private void OnStop()
        {
            LogHelper.LogInfo("【终止执行】", "ViewModel --> ");

            // Stopping also runs on a thread-pool task and is not awaited, so monitors may still
            // be running when the command returns.
            Task.Run(new Action(OnStopMonitor));

        }

        #endregion

        #region - 导入数据 -

        /// <summary>
        /// 导入数据
        /// </summary>
        private void OnImport()
        {
            LogHelper.LogInfo("【导入数据】", "ViewModel --> ");

            int importCount = 0;
            lock (_monitorInfosLock)
            {
                // The count is taken under the lock because the login handler can edit the list on
                // a background thread.
                importCount = MonitorInfos.Count(p => p.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Monitoring);
            }
            // An import is refused while any monitor is running. For example, one running monitor
            // among ten blocks the whole import.
            if (importCount > 0)
            {
                MessageBox.Info("存在执行中的监控任务，正忙碌中。", "信息");
                return;
            }

            // IsReady is cleared before the background import starts; this method does not set it
            // back.
            IsReady = false;
            Task.Run(new Action(DoImport));
        }

        #endregion

        #endregion

    }
}
