/*
 * Tracks the progress of ETF arbitrage processes from entrust updates and exposes the view model's
 * user commands. The entrust update handlers find the process in processInfoDictionary by process
 * number and record each entrust in that process's EntrustInfoDictionary. They then total filled
 * amounts from the user's trade data to decide when a step is complete. A completed step may start
 * the next arbitrage round or reload component quotes in the background. Exchange auto-withdrawals
 * recompute a component's amounts. Start, stop and settings share monitorLocker and treat the
 * first monitor row's IsMonitor as the state of the whole list.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {
        /// <summary>
        /// ETF代码委托更新
        /// </summary>
        private void UpdateETFCodeEntrust(long processNo, EntrustQryResponse entrust)
        {
            if (entrust.EntrustProp == "")
            {
                return;
            }

            ETFAutoArbitrageProcessInfo arbitrageProcessInfo;
            // Only entrusts for a known ETF code that belong to a known process are handled;
            // anything else leaves all state unchanged.
            if (etfCodeDictionary.ContainsKey(entrust.StockCode) && processInfoDictionary.TryGetValue(processNo, out arbitrageProcessInfo))
            {
                ETFCodeQryResponse etfCode = etfCodeDictionary[entrust.StockCode];
                ETFProcessInfo processInfo = arbitrageProcessInfo.ETFProcessInfo;
                AddEntrustInfo(arbitrageProcessInfo.EntrustInfoDictionary, entrust);
                // Entrust numbers are recorded once each, so repeated status pushes for the same
                // entrust do not count its fill twice.
                if (!processInfo.ETFCodeEntrustNos.Contains(entrust.EntrustNo))
                {
                    processInfo.ETFCodeEntrustNos.Add(entrust.EntrustNo);
                }

                // The fill total is rebuilt from the live trade data on every update rather than
                // added to, so partial fills reported more than once stay correct; numbers missing
                // from EntrustDictionary add nothing.
                int businessAmount = 0;
                for (int i = 0; i < processInfo.ETFCodeEntrustNos.Count; i++)
                {
                    string entrustNo = processInfo.ETFCodeEntrustNos[i];
                    EntrustQryResponse entrustInfo;
                    if (base.SecuUser.TradeData.EntrustDictionary.TryGetValue(entrustNo, out entrustInfo))
                    {
                        businessAmount += entrustInfo.BusinessAmount;
                    }
                }

                if (processInfo.Status == "" && processInfo.TradeType == "")
                {
                    // Completion needs the total to equal ReportUnit exactly, e.g. fills of 600
                    // and 400 against a unit of 1000 complete the step, while 1200 or 900 do not.
                    if (businessAmount == etfCode.ReportUnit)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = "";
                        processInfo.EndTime = DateTime.Now.ToString("");
                        processInfo.IsStart = false;
                        // The helper returns buy balance at index 0 and sell balance at index 1,
                        // taken from the entrusts gathered for this process.
                        double[] balances = createAndGetETFComponentMonitorBalances2(arbitrageProcessInfo.EntrustInfoDictionary);
                        processInfo.BuyBalance = balances[0];
                        processInfo.SellBalance = balances[1];
                        // Income is sell minus buy, e.g. sell 100500 and buy 100000 give 500; a
                        // loss comes out negative.
                        processInfo.IncomeBalance = processInfo.SellBalance - processInfo.BuyBalance;
                        addAutoArbitrageLog(processNo, false, processInfo.ETFCode, "");
                        etfAccountNo = processInfo.EndTime;
                        return;
                    }
                }
                else if (processInfo.Status == "" && processInfo.TradeType == "" && businessAmount == etfCode.ReportUnit)
                {
                    // In this case the step is marked complete once the fill total reaches
                    // ReportUnit, and if the process is still started the next round begins with
                    // the same code, direction and process number.
                    processInfo.CompleteCount = 1;
                    processInfo.Status = "";
                    addAutoArbitrageLog(processNo, false, processInfo.ETFCode, "");
                    if (processInfo.IsStart)
                    {
                        addAutoArbitrageLog(processNo, false, processInfo.ETFCode, "");
                        StartArbitrage(processInfo.ETFCode, processInfo.Direction, processNo);
                    }
                }
            }
        }

        /// <summary>
        /// ETF委托状态更新
        /// </summary>
        private void UpdatePurchaseRedeemEntrust(long processNo, EntrustQryResponse entrust)
        {
            ETFAutoArbitrageProcessInfo arbitrageProcessInfo;
            if (processInfoDictionary.TryGetValue(processNo, out arbitrageProcessInfo))
            {
                string etfCode = arbitrageProcessInfo.ETFProcessInfo.ETFCode;
                // The process's ETF code must be a key of etfCodeDictionary, because the indexer
                // throws when it is missing.
                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[etfCode];
                // Only entrusts on the ETF's fund code or its stock code belong to this step;
                // entrusts for other codes are not recorded here.
                if (etfCodeInfo.FundCode != entrust.StockCode && etfCodeInfo.StockCode != entrust.StockCode)
                {
                    return;
                }

                AddEntrustInfo(processInfoDictionary[processNo].EntrustInfoDictionary, entrust);
                // Only entrusts with status '8' and the matching entrust property can complete the
                // step.
                if (entrust.EntrustStatus == '8' && entrust.EntrustProp == "")
                {
                    ETFProcessInfo processInfo = processInfoDictionary[processNo].ETFProcessInfo;
                    // CompleteCount works as a once-only guard, so later pushes of the same final
                    // status do not log again or start a second quote reload.
                    if (processInfo.CompleteCount == 1)
                    {
                        return;
                    }

                    processInfo.CompleteCount = 1;
                    processInfo.Status = processInfo.Direction == "" ? "" : "";
                    addAutoArbitrageLog(processNo, false, entrust.StockCode, processInfo.Direction == "" ? "" : "");
                    if (processInfo.IsStart)
                    {
                        string tip = processInfo.Direction == "" ? "" : "";
                        addAutoArbitrageLog(processNo, false, processInfo.ETFCode, tip);
                        MonitorTip = "";
                        IsDataLoaded = false;
                        // The quote reload runs on the thread pool, and
                        // ReloadComponentQuoteCompleted is chained with ContinueWith, which runs
                        // it however the reload task ended, including when it faulted.
                        Task.Run(() => ReloadComponentQuoteAsync(processNo, etfCode, processInfo)).ContinueWith(t => ReloadComponentQuoteCompleted(processNo, etfCode, processInfo));
                    }
                }
            }
        }

        /// <summary>
        /// 增加委托信息
        /// </summary>
        private void AddEntrustInfo(Dictionary<string, EntrustQryResponse> entrustDictionary, EntrustQryResponse entrust)
        {
            // entrustDealLocker serializes writes to the per-process entrust dictionaries, which
            // can be reached from more than one update path.
            lock (entrustDealLocker)
            {
                // The first entrust object stored for an entrust number is kept; later objects
                // with the same number are not stored.
                if (!entrustDictionary.ContainsKey(entrust.EntrustNo))
                {
                    entrustDictionary.Add(entrust.EntrustNo, entrust);
                }
            }
        }

        /// <summary>
        /// 自动撤单处理
        /// </summary>
        private void AutoWithdrawHandler(int errorCode, string errorInfo, int errorType, int entrustNo)
        {
            ETFAutoArbitrageEntrustInfo entrustInfo;
            ETFAutoArbitrageProcessInfo processInfo;
            // The withdrawn entrust must map to a known process through
            // entrustNoProcessDictionary, or the notice is ignored.
            if (entrustNoProcessDictionary.TryGetValue(entrustNo, out entrustInfo) && processInfoDictionary.TryGetValue(entrustInfo.ProcessNo, out processInfo))
            {
                // Stopping the withdraw timer and clearing isAutoWithdrawing ends the pending
                // withdraw cycle, because the exchange has already cancelled the order.
                etfAutoWithdrawTimer.Stop();
                isAutoWithdrawing = false;

                string tip = string.Format("委托{0}，委托数量：{1}股，不符合撤单要求被交易所自动撤单了。", entrustNo, entrustInfo.EntrustRequest.EntrustAmount);
                addAutoArbitrageLog(entrustInfo.ProcessNo, false, entrustInfo.EntrustRequest.StockCode, tip);

                ETFComponentInfo componentInfo;
                // Amounts are recomputed only for component stocks of the process, not for the ETF
                // code itself, and not when the error text reports an order-split failure.
                if (!errorInfo.Contains("拆单失败") && !etfCodeDictionary.ContainsKey(entrustInfo.EntrustRequest.StockCode)
                    && processInfo.ComponentInfoDictionary.TryGetValue(entrustInfo.EntrustRequest.StockCode, out componentInfo))
                {
                    int entrustAmount = 0;
                    int businessAmount = 0;
                    // Entrusts with status '9' are left out of the outstanding total, while their
                    // filled amount still counts toward the deal total.
                    for (int i = 0; i < componentInfo.ComponentEntrustNos.Count; i++)
                    {
                        string componentEntrustNo = componentInfo.ComponentEntrustNos[i];
                        EntrustQryResponse entrust;
                        if (base.SecuUser.TradeData.EntrustDictionary.TryGetValue(componentEntrustNo, out entrust))
                        {
                            if (entrust.EntrustStatus != '9')
                            {
                                entrustAmount += (entrust.EntrustAmount - entrust.WithdrawAmount);
                            }

                            businessAmount += entrust.BusinessAmount;
                        }
                    }

                    lock (componentLocker)
                    {
                        // With CalculateEntrustAmount 1000, outstanding entrusts of 600 and fills
                        // of 200, this gives EntrustAmount 400, DealAmount 200 and WaitAmount
                        // (1000 - 400) - 200 = 400.
                        componentInfo.EntrustAmount = componentInfo.CalculateEntrustAmount - entrustAmount;
                        componentInfo.DealAmount = businessAmount;
                        componentInfo.WaitAmount = (componentInfo.CalculateEntrustAmount - componentInfo.EntrustAmount) - componentInfo.DealAmount;
                    }
                }

                // The detail view is refreshed only when the affected process is the one currently
                // selected.
                if (SelectedProcessNo > 0 && SelectedProcessNo == entrustInfo.ProcessNo)
                {
                    getProcessInfo(SelectedProcessNo);
                }

                // The change flag is set even when no component amounts were recomputed.
                isProcessChange = true;
            }
        }

        /// <summary>
        /// 重置监控
        /// </summary>
        public ICommand ResetMonitorCommand
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand bound to its
                // handler.
                return new DelegateCommand(ResetMonitorHandler);
            }
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        public ICommand StartMonitorCommand
        {
            get
            {
                return new DelegateCommand(StartMonitorHandler);
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        public ICommand StopMonitorCommand
        {
            get
            {
                return new DelegateCommand(StopMonitorHandler);
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        public ICommand SettingCommand
        {
            get
            {
                return new DelegateCommand(SettingHandler);
            }
        }

        /// <summary>
        /// 触发详情
        /// </summary>
        public ICommand TriggerDetailCommand
        {
            get
            {
                return new DelegateCommand<ETFMonitorInfo>(Export);
            }
        }

        /// <summary>
        /// 计算详情
        /// </summary>
        public ICommand CalculateDetailCommand
        {
            get
            {
                return new DelegateCommand<ETFMonitorInfo>(CalculateDetailHandler);
            }
        }

        /// <summary>
        /// 成分证券详情
        /// </summary>
        public ICommand ComponentDetailCommand
        {
            get
            {
                return new DelegateCommand<ETFMonitorInfo>(CurrentComponentInfo);
            }
        }

        /// <summary>
        /// 停止过程
        /// </summary>
        public ICommand StopProcessCommand
        {
            get
            {
                return new DelegateCommand(AboutToStopMonitor);
            }
        }

        /// <summary>
        /// 删除过程
        /// </summary>
        public ICommand DeleteProcessCommand
        {
            get
            {
                return new DelegateCommand(AboutToClear);
            }
        }

        /// <summary>
        /// 过程鼠标双击命令
        /// </summary>
        public ICommand ProcessMouseDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<ETFProcessInfo>(ChangeSelectProcess);
            }
        }

        /// <summary>
        /// 成分证券详情
        /// </summary>
        public ICommand ComponentProcessDetailCommand
        {
            get
            {
                return new DelegateCommand<ETFProcessInfo>(CurrentSelectProcess);
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public ICommand WithdrawCommand
        {
            get
            {
                return new DelegateCommand(AboutToWithdraw);
            }
        }

        /// <summary>
        /// 详情鼠标双击命令
        /// </summary>
        public DelegateCommand<EntrustQryResponse> EntrustMouseDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<EntrustQryResponse>(Withdraw);
            }
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        private void StartMonitorHandler()
        {
            // monitorLocker keeps start, stop and settings from changing monitor state at the same
            // time.
            lock (monitorLocker)
            {
                if (MonitorInfos.Count == 0)
                {
                    MessageBox.Warn("当前ETF监控列表为空，请重置监控后重试。", "信息");
                    return;
                }

                // The first row stands for the whole list, because start and stop set IsMonitor on
                // every row together.
                if (MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前ETF监控状态已开启，请勿重复操作。", "信息");
                    return;
                }

                // Monitoring refuses to start without the data folder, which monitoring state is
                // saved to.
                if (!IsDataFolderExists())
                {
                    MessageBox.Warn("当前数据目录不存在，无法保存监控状态信息。", "信息");
                    return;
                }

                // Every check and the user's confirmation happen before any state changes, so a
                // refusal or a "No" leaves monitoring untouched.
                if (MessageBox.Confirm("确认开启ETF监控吗？", "确认") != MessageBoxResult.Yes)
                {
                    return;
                }

                etfAccountNo = string.Empty;
                isMonitorStart = true;
                // A fresh trigger dictionary drops trigger records from any earlier monitoring
                // run.
                monitorTriggerKeyDictionary = new Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>>();

                // The keys are copied to an array before the loop, so the loop runs over a fixed
                // snapshot of them.
                string[] keys = monitorInfoDictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    ETFAutoArbitrageMonitorInfo monitorInfo = monitorInfoDictionary[keys[i]];
                    monitorInfo.ETFMonitorInfo.IsMonitor = true;
                    InitSubscribeCode(monitorInfo);
                }

                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    // Trigger counts restart at zero on every start.
                    MonitorInfos[i].TriggerCount = 0;
                    MonitorInfos[i].IsMonitor = true;
                }

                // The auto-trigger timer starts only after every monitor is flagged and
                // subscribed.
                autoTriggerTimer.Start();

                isETFMonitorChange = true;
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        private void StopMonitorHandler()
        {
            lock (monitorLocker)
            {
                if (MonitorInfos.Count == 0)
                {
                    MessageBox.Warn("当前ETF监控列表为空，请重置监控后重试。", "信息");
                    return;
                }

                if (!MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前ETF监控状态已关闭，请勿重复操作。", "信息");
                    return;
                }

                if (MessageBox.Confirm("确认停止ETF监控吗？", "确认") != MessageBoxResult.Yes)
                {
                    return;
                }

                // Stopping the timer first means no further timer ticks begin while subscriptions
                // and flags are torn down.
                autoTriggerTimer.Stop();
                isMonitorStart = false;

                // All quote subscriptions in subscribeQuoteList held by this view model are
                // cancelled together.
                QuaberixContext.QuoteAdapter.CancelSubscribe(subscribeQuoteList, this);

                string[] keys = monitorInfoDictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    monitorInfoDictionary[keys[i]].ETFMonitorInfo.IsMonitor = false;
                }

                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    MonitorInfos[i].IsMonitor = false;
                }

                isETFMonitorChange = true;
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        private void SettingHandler()
        {
            // The lock covers only the state check and is released before the settings dialog
            // opens.
            lock (monitorLocker)
            {
                if (MonitorInfos.Count > 0
                    && MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前ETF监控状态已开启，请先关闭后再操作。", "信息");
                    return;
                }
            }

            ETFAutoArbitrageSettingViewModel settingViewModel = new ETFAutoArbitrageSettingViewModel();
            // Settings are reloaded only when the dialog returns true; a false or null result
            // keeps the current settings.
            if (WindowManager.ShowDialog(settingViewModel, null, true, false) == true)
            {
                LoadSettting();
            }
        }
    }
}
