/*
 * Supplies the user-action handlers of the ETF auto-arbitrage view model: exporting stored trigger
 * data to CSV files, showing component lists in a dialog, stopping, clearing and switching
 * arbitrage runs, cancelling orders, and resetting data, timers and per-fund turnover. The
 * handlers share state held by the class. monitorTriggerKeyDictionary and monitorInfoDictionary
 * are keyed by ETF code, processInfoDictionary is keyed by run number and mirrored in the
 * displayed ProcessInfos, and EntrustInfos holds orders. Run state is changed under processLocker,
 * and the order list is read under entrustDealLocker. ClearData and InitTimer create the
 * collections and timers the other handlers use, so they must run first; ChangeSelectProcess, for
 * one, stops etfAutoWithdrawTimer without a null check.
 */
using DevExpress.Xpf.Charts;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using CreationPolicy = System.ComponentModel.Composition.CreationPolicy;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF自动套利 ViewModel
    /// </summary>
    public partial class ETFAutoArbitrageViewModel : ToolPlugin
    {      
        #region 导出

        /// <summary>
        /// 监控导出
        /// </summary>
        /// <param name="etfMonitorInfo"></param>
        private void Export(ETFMonitorInfo etfMonitorInfo)
        {
            // Writes every trigger record stored for the given ETF to CSV files in a folder the
            // user picks. A null argument returns without any prompt.
            if (etfMonitorInfo == null) return;

            // Checks whether any trigger key, buy or sell, exists for this ETF code. With none, no
            // folder dialog opens and only the "operation none" notice is shown.
            bool isMonitorDt = monitorTriggerKeyDictionary.Any(t => t.Key.ETFCode == etfMonitorInfo.ETFCode);

            if (isMonitorDt)
            {
                // Any exception from the dialog or the file writes is shown as its message. Files
                // written before the failure stay on disk, and the success notice is skipped.
                try
                {
                    using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        dialog.Description = EtfAuxiliaryResource.Current.ChooseExportFolder;
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string path = dialog.SelectedPath;
                            // Both lists start empty, so a missing buy or sell key adds nothing to
                            // the export.
                            List<ETFAutoArbitrageTriggerInfo> buyInfos = new List<ETFAutoArbitrageTriggerInfo>();
                            List<ETFAutoArbitrageTriggerInfo> sellInfos = new List<ETFAutoArbitrageTriggerInfo>();

                            ETFAutoArbitrageMonitorTriggerKey buyKey = new ETFAutoArbitrageMonitorTriggerKey(etfMonitorInfo.ETFCode, ETFAutoArbitrageResource.Current.BuyTriggerType);

                            if (monitorTriggerKeyDictionary.ContainsKey(buyKey))
                            {
                                buyInfos = monitorTriggerKeyDictionary[buyKey];
                            }

                            ETFAutoArbitrageMonitorTriggerKey sellKey = new ETFAutoArbitrageMonitorTriggerKey(etfMonitorInfo.ETFCode, ETFAutoArbitrageResource.Current.SellTriggerType);

                            if (monitorTriggerKeyDictionary.ContainsKey(sellKey))
                            {
                                sellInfos = monitorTriggerKeyDictionary[sellKey];
                            }

                            // Records are copied into a new list, buy entries first and sell
                            // entries after, so the lists held in monitorTriggerKeyDictionary are
                            // not changed. With two buy records and one sell record, indexes 0 and
                            // 1 are buy and index 2 is sell.
                            List<ETFAutoArbitrageTriggerInfo> totalMonitorInfos = new List<ETFAutoArbitrageTriggerInfo>();
                            buyInfos.ForEach(t => totalMonitorInfos.Add(t));
                            sellInfos.ForEach(t => totalMonitorInfos.Add(t));

                            // The timestamp is taken once and reused in the prefix and in every
                            // file name, so all files of one export share it.
                            string nowString = DateTime.Now.ToString(BaseResource.Current.FormatTime3);
                            // fileName is a prefix ending in a PathFlag separator, built from the
                            // selected folder, the ETF code, CharUnderline and the timestamp.
                            string fileName = path + CsvResource.Current.PathFlag + etfMonitorInfo.ETFCode + BaseResource.Current.CharUnderline + nowString + CsvResource.Current.PathFlag;

                            // Each record yields three CSV files, from its ETFMonitorDt,
                            // ComponentBalanceDt and CurrentBalanceDt tables, so three records
                            // produce nine files. Each name repeats the index on both sides of
                            // CharUnderline, then adds the table label, the timestamp and
                            // FileSuffix. For index 2 the name starts with 2, the separator, then
                            // 2.
                            for (int i = 0; i < totalMonitorInfos.Count(); i++)
                            {
                                ETFAutoArbitrageTriggerInfo dataInfo = totalMonitorInfos.ElementAt(i);

                                string path1 = fileName + i + BaseResource.Current.CharUnderline + i + TradingResource.Current.FileMonitorTime + nowString + CsvResource.Current.FileSuffix;
                                FileHelper.ExportCSVFile(dataInfo.ETFMonitorDt, path1);

                                string path2 = fileName + i + BaseResource.Current.CharUnderline + i + EtfAuxiliaryResource.Current.ComponentMonitor + nowString + CsvResource.Current.FileSuffix;
                                FileHelper.ExportCSVFile(dataInfo.ComponentBalanceDt, path2);

                                string path3 = fileName + i + BaseResource.Current.CharUnderline + i + EtfAuxiliaryResource.Current.ComponentTransaction + nowString + CsvResource.Current.FileSuffix;
                                FileHelper.ExportCSVFile(dataInfo.CurrentBalanceDt, path3);
                            }
                            MessageBox.Success(TradingResource.Current.ExportSuccessTip, ModelResource.Current.Info);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Info(string.Format(EtfOptionalResource.Current.OperationNoneTip, etfMonitorInfo.ETFCode), EtfOptionalResource.Current.Warning);
            }            
        }

        #endregion

        #region 标的详情

        /// <summary>
        /// 当前标的详情
        /// </summary>
        /// <param name="monitorInfo"></param>
        private void CurrentComponentInfo(ETFMonitorInfo monitorInfo)
        {
            // Asks for a folder and, on OK, hands the chosen path and the ETF to
            // SaveCurrentComponentInfo. Cancel ends with nothing shown.
            if (monitorInfo == null) return;

            // This dialog is wrapped in using, like the one in Export.
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = EtfAuxiliaryResource.Current.ChooseExportFolder;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SaveCurrentComponentInfo(dialog.SelectedPath, monitorInfo);
                }
            }
        }

        /// <summary>
        /// 持久化当前标的详情
        /// </summary>
        /// <param name="fileOutPath"></param>
        /// <param name="monitorInfo"></param>
        private void SaveCurrentComponentInfo(string fileOutPath, ETFMonitorInfo monitorInfo)
        {
            if (monitorInfo == null) return;

            // Only ETFs present in monitorInfoDictionary can show details. An unknown code returns
            // silently without a dialog.
            if (monitorInfoDictionary.TryGetValue(monitorInfo.ETFCode, out ETFAutoArbitrageMonitorInfo monitorInfoRecord))
            {
                // Each component is copied field by field into a new ETFComponentInfo, so the
                // dialog receives separate objects while ComponentInfoDictionary keeps its own
                // instances. Only the eight listed fields are carried over.
                List<ETFComponentInfo> components = new List<ETFComponentInfo>();
                // Keys are copied to an array first, so the loop walks a fixed set of codes.
                string[] codes = monitorInfoRecord.ComponentInfoDictionary.Keys.ToArray();

                for (int i = 0; i < codes.Length; i++)
                {
                    ETFComponentInfo record = monitorInfoRecord.ComponentInfoDictionary[codes[i]];

                    ETFComponentInfo component = new ETFComponentInfo
                    {
                        ComponentName = record.ComponentName,
                        ComponentCode = record.ComponentCode,
                        ComponentMarket = record.ComponentMarket,
                        Status = record.Status,
                        ReplaceFlag = record.ReplaceFlag,
                        ReplaceRatio = record.ReplaceRatio,
                        ReplaceBalance = record.ReplaceBalance,
                        ComponentUnit = record.ComponentUnit
                    };

                    components.Add(component);
                }
                // The true flag is passed here. CurrentSelectProcess passes false along with the
                // stored instances themselves.
                ETFAutoArbitrageComponentViewModel vm = new ETFAutoArbitrageComponentViewModel(true, components);
                base.WindowManager.ShowDialog(vm);
            }
        }

        #endregion

        #region 套利进程

        /// <summary>
        /// 停止监控
        /// </summary>
        private void AboutToStopMonitor()
        {
            // Checks run in order: some run exists, a run is selected (0 means none), and that run
            // is still started. Each failure warns and returns before the confirmation prompt.
            if (ProcessInfos.Count == 0)
            {
                MessageBox.Warn(TradingResource.Current.MonitorNotRunning, ModelResource.Current.Tip);
                return;
            }

            if (SelectedProcessNo == 0)
            {
                MessageBox.Warn(TradingResource.Current.NotSelectedMonitorID, ModelResource.Current.Tip);
                return;
            }

            // First throws if SelectedProcessNo is not in ProcessInfos, so the selection must name
            // a listed run.
            if (!ProcessInfos.First(t => t.TradeNo == SelectedProcessNo).IsStart)
            {
                MessageBox.Warn(TradingResource.Current.SelectedMonitorNoIsStop, ModelResource.Current.Tip);
                return;
            }

            if (MessageBox.Confirm(string.Format(TradingResource.Current.StopProcessTip, SelectedProcessNo), BaseResource.Current.Confirm) != MessageBoxResult.Yes)
            {
                return;
            }

            // The run state lives both in the displayed ProcessInfos and in processInfoDictionary. Both
            // are updated under processLocker so the two views agree on IsStart and EndTime.
            lock (processLocker)
            {
                ProcessInfos.First(t => t.TradeNo == SelectedProcessNo).IsStart = false;
                ProcessInfos.First(t => t.TradeNo == SelectedProcessNo).EndTime = DateTime.Now.ToString(BaseResource.Current.FormatTime2);
                // The indexer throws KeyNotFoundException if processInfoDictionary lacks the
                // selected number, so both stores must hold the run.
                processInfoDictionary[SelectedProcessNo].ETFProcessInfo.IsStart = false;
                processInfoDictionary[SelectedProcessNo].ETFProcessInfo.EndTime = DateTime.Now.ToString(BaseResource.Current.FormatTime2);

                // etfAccountNo is set to the stop time inside the same lock, in the same
                // FormatTime2 form as EndTime.
                etfAccountNo = DateTime.Now.ToString(BaseResource.Current.FormatTime2);
            }
            
            // The auto-withdraw timer is stopped only when an automatic withdrawal is in progress.
            // The other timers keep running.
            if (isAutoWithdrawing)
            {
                etfAutoWithdrawTimer.Stop();
                isAutoWithdrawing = false;
            }

            // isProcessChange is set last, after the locked update, on every confirmed stop.
            isProcessChange = true;           
        }

        /// <summary>
        /// 套利清空
        /// </summary>
        private void AboutToClear()
        {
            // Unlike stopping, clearing does not check IsStart, so a started run can be removed
            // once the user confirms.
            if (ProcessInfos.Count == 0)
            {
                MessageBox.Warn(TradingResource.Current.NoArbitrageProcessToDelete, ModelResource.Current.Tip);
                return;
            }

            if (SelectedProcessNo == 0)
            {
                MessageBox.Warn(TradingResource.Current.NotSelectedMonitorID, ModelResource.Current.Tip);
                return;
            }

            if (MessageBox.Confirm(string.Format(TradingResource.Current.ClearProcessTip, SelectedProcessNo), BaseResource.Current.Confirm) != MessageBoxResult.Yes)
            {
                return;
            }

            // The order and log views are replaced with empty collections before the run is
            // removed, whichever run is selected next.
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            LogInfos = new ObservableCollection<ETFAutoArbitrageLogInfo>();

            List<ETFProcessInfo> etfProcessInfos = new List<ETFProcessInfo>();

            lock (processLocker)
            {
                // ProcessInfos is rebuilt from what remains in processInfoDictionary instead of removing
                // one item. The selection falls back to the first remaining run, or to 0 when none
                // are left.
                processInfoDictionary.TryRemove(SelectedProcessNo, out _);

                // Example: with runs 3, 5 and 7 and run 5 selected, 5 is removed. ProcessInfos is
                // rebuilt from 3 and 7 in the dictionary's enumeration order, and the first of
                // them becomes selected. ConcurrentDictionary gives no ordering guarantee, so the
                // new selection is not tied to the smallest number.
                long[] tradeKeys = processInfoDictionary.Keys.ToArray();

                for (int j = 0; j < tradeKeys.Length; j++)
                {
                    ETFProcessInfo processInfo = processInfoDictionary[tradeKeys[j]].ETFProcessInfo;

                    etfProcessInfos.Add(processInfo);
                }

                ProcessInfos = new ObservableCollection<ETFProcessInfo>(etfProcessInfos);

                SelectedProcessNo = etfProcessInfos.Count > 0 ? etfProcessInfos[0].TradeNo : 0;
            }

            // getProcessInfo runs outside the lock, and only when some run remains.
            if (SelectedProcessNo > 0)
            {
                getProcessInfo(SelectedProcessNo);
            }

            isProcessChange = true;
        }

        /// <summary>
        /// 选择套利进程改变
        /// </summary>
        /// <param name="etfProcessInfo"></param>
        private void ChangeSelectProcess(ETFProcessInfo etfProcessInfo)
        {
            // Switching is refused with a warning while any listed run is started. With an empty
            // list it returns silently.
            if (ProcessInfos.Count == 0)
            {
                return;
            }

            if (ProcessInfos.Any(t => t.IsStart))
            {
                MessageBox.Warn(TradingResource.Current.ArbitrageProcessRunning, ModelResource.Current.Tip);
                return;
            }

            // Any automatic withdrawal is stopped before the selection moves. etfProcessInfo must
            // not be null, because its TradeNo is read without a check.
            etfAutoWithdrawTimer.Stop();
            isAutoWithdrawing = false;
            SelectedProcessNo = etfProcessInfo.TradeNo;

            // getProcessInfo then runs for the newly selected number.
            getProcessInfo(SelectedProcessNo);
        }

        /// <summary>
        /// 当前套利进程
        /// </summary>
        /// <param name="etfProcessInfo"></param>
        private void CurrentSelectProcess(ETFProcessInfo etfProcessInfo)
        {
            if (etfProcessInfo == null) return;

            // A run number missing from processInfoDictionary shows nothing. The dialog receives
            // the stored ETFComponentInfo objects themselves, not copies, with the false flag.
            if (processInfoDictionary.TryGetValue(etfProcessInfo.TradeNo, out ETFAutoArbitrageProcessInfo record))
            {
                List<ETFComponentInfo> components = new List<ETFComponentInfo>();

                string[] codes = record.ComponentInfoDictionary.Keys.ToArray();

                for (int i = 0; i < codes.Length; i++)
                {
                    ETFComponentInfo component = record.ComponentInfoDictionary[codes[i]];

                    components.Add(component);
                }

                ETFAutoArbitrageComponentViewModel vm = new ETFAutoArbitrageComponentViewModel(false, components);
                base.WindowManager.ShowDialog(vm);
            }
        }

        /// <summary>
        /// 停止全部监控
        /// </summary>
        private void StopMonitor()
        {
            // isMonitorStart is cleared before the quote subscriptions for subscribeQuoteList are
            // cancelled, so it is already false while the cancellation runs.
            isMonitorStart = false;
            QuaberixContext.QuoteAdapter.CancelSubscribe(subscribeQuoteList, this);

            // Both the displayed MonitorInfos and the records in monitorInfoDictionary carry IsMonitor, so
            // both are reset before the view is refreshed.
            for (int i = 0; i < MonitorInfos.Count; i++)
            {
                MonitorInfos[i].IsMonitor = false;
            }

            string[] etfCodes = monitorInfoDictionary.Keys.ToArray();

            for (int i = 0; i < etfCodes.Length; i++)
            {
                monitorInfoDictionary[etfCodes[i]].ETFMonitorInfo.IsMonitor = false;
            }

            // RefreshMonitorInfos runs only after both IsMonitor resets.
            RefreshMonitorInfos();

            // The null checks let this run even when InitTimer has not created the timers.
            if (etfAutoWithdrawTimer != null)
            {
                etfAutoWithdrawTimer.Stop();
            }

            if (autoTriggerTimer != null)
            {
                autoTriggerTimer.Stop();
            }

            // isAutoWithdrawing is reset whether or not the timer existed.
            isAutoWithdrawing = false;

            long[] tradeKeys = processInfoDictionary.Keys.ToArray();

            for (int j = 0; j < tradeKeys.Length; j++)
            {
                ETFAutoArbitrageProcessInfo processInfo = processInfoDictionary[tradeKeys[j]];

                // Only runs still started get an EndTime, so runs stopped earlier keep their
                // original end time.
                if (processInfo.ETFProcessInfo.IsStart)
                {
                    processInfo.ETFProcessInfo.IsStart = false;
                    processInfo.ETFProcessInfo.EndTime = DateTime.Now.ToString(BaseResource.Current.FormatTime2);
                }
            }

            // RefreshProcessInfos updates the view after every started run has been stopped.
            RefreshProcessInfos();
        }

        #endregion       

        #region 逐笔成交	

        /// <summary>
        /// 全部撤单
        /// </summary>
        private void AboutToWithdraw()
        {
            // Refuses with an error when the list is empty or nothing in it can be cancelled, both
            // with the same message, and while automatic withdrawal is running. Confirmation is
            // asked only after these checks pass.
            if (EntrustInfos.Count == 0)
            {
                MessageBox.Error(TradingResource.Current.WithdrawRecordNone, ModelResource.Current.Error);
                return;
            }

            if (!EntrustInfos.Any(t => t.CanCancel))
            {
                MessageBox.Error(TradingResource.Current.WithdrawRecordNone, ModelResource.Current.Error);
                return;
            }

            if (isAutoWithdrawing)
            {
                MessageBox.Error(TradingResource.Current.AutoCanceling, ModelResource.Current.Error);
                return;
            }

            if (MessageBox.Confirm(TradingResource.Current.ConfirmWithAll, BaseResource.Current.Confirm) != MessageBoxResult.Yes)
            {
                return;
            }

            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();

            // The cancellable orders are copied under entrustDealLocker, so the sends below iterate
            // a snapshot while EntrustInfos may keep changing.
            lock (entrustDealLocker)
            {
                entrustInfos = EntrustInfos.Where(t => t.CanCancel).ToList();
            }

            int count = 0;

            // One withdrawal request is sent per cancellable order in the snapshot. Each carries a
            // fresh RequestId, the order's EntrustNo and ExchangeType, EntrustProp from
            // BaseResource.Current.Status, and TradeMenuId as PtEntrustSrc. No message follows the
            // sends.
            foreach (EntrustQryResponse entrustInfo in entrustInfos)
            {
                WithdrawRequest withdrawRequest = new WithdrawRequest(SecuUser)
                {
                    EntrustNo = entrustInfo.EntrustNo,
                    EntrustProp = BaseResource.Current.Status,
                    ExchangeType = entrustInfo.ExchangeType
                };

                withdrawRequest.PtEntrustSrc = TradeMenuId;

                int requestID = RequestId.New();
                SubmitWithdraw(withdrawRequest, requestID);

                count++;
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        private void Withdraw(EntrustQryResponse entrustInfo)
        {
            // Checks run in this order: empty list, automatic withdrawal running, null order,
            // order not cancellable. The null check comes after the first two, so an empty list
            // reports an error even with a null argument.
            if (EntrustInfos.Count == 0)
            {
                MessageBox.Error(TradingResource.Current.WithdrawRecordNone, ModelResource.Current.Error);
                return;
            }

            if (isAutoWithdrawing)
            {
                MessageBox.Error(TradingResource.Current.AutoCanceling, ModelResource.Current.Error);
                return;
            }

            if (entrustInfo == null) return;

            if (!entrustInfo.CanCancel)
            {
                MessageBox.Error(EtfAuxiliaryResource.Current.NotWithdrawal, ModelResource.Current.Error);
                return;
            }

            if (MessageBox.Confirm(string.Format(TradingResource.Current.ConfirmWithdrawalEntrust, entrustInfo.EntrustNo), BaseResource.Current.Confirm) != MessageBoxResult.Yes)
            {
                return;
            }

            // The request is built the same way as each request in AboutToWithdraw.
            WithdrawRequest withdrawRequest = new WithdrawRequest(SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = BaseResource.Current.Status,
                ExchangeType = entrustInfo.ExchangeType
            };

            withdrawRequest.PtEntrustSrc = TradeMenuId;

            int requestID = RequestId.New();
            SubmitWithdraw(withdrawRequest, requestID);

            // The message is shown right after SubmitWithdraw returns, with the number formatted
            // by GetEntrustNoView.
            MessageBox.Show(string.Format(AuxiliaryResource.Current.EntrustNoWithdrawSuccess, GetEntrustNoView(entrustInfo.EntrustNo)));
        }     

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void ClearData()
        {
            // Replaces every cache and view collection with a new empty instance and sets
            // SelectedProcessNo to 0, the value the run handlers treat as no selection. Timers are
            // not touched here.
            etfArbitageService = new ETFArbitageService();
            etfCodeDictionary = new Dictionary<string, ETFCodeQryResponse>();
            monitorInfoDictionary = new ConcurrentDictionary<string, ETFAutoArbitrageMonitorInfo>();
            processInfoDictionary = new ConcurrentDictionary<long, ETFAutoArbitrageProcessInfo>();
            fundBalanceDictionary = new Dictionary<string, double>();
            monitorTriggerKeyDictionary = new Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>>();
            MonitorInfos = new List<ETFMonitorInfo>();
            MonitorTip = string.Empty;
            ProcessInfos = new ObservableCollection<ETFProcessInfo>();
            SelectedProcessNo = 0;
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            LogInfos = new ObservableCollection<ETFAutoArbitrageLogInfo>();
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            // etfAutoWithdrawTimer and autoTriggerTimer tick every 1000 ms but are only created here. Other code
            // starts them. processTimeTimer ticks every 2000 ms and starts immediately.
            // System.Timers.Timer raises Elapsed on a thread-pool thread.
            etfAutoWithdrawTimer = new System.Timers.Timer(1000d);
            etfAutoWithdrawTimer.Elapsed += _AutoWithdrawTimer_Elapsed;
            // timerTickCount is reset together with the creation of the auto-withdraw timer.
            timerTickCount = 0;

            autoTriggerTimer = new System.Timers.Timer(1000d);
            autoTriggerTimer.Elapsed += EtfAutoArbitrageMonitorTimer_Elapsed;

            processTimeTimer = new System.Timers.Timer(2000d);
            processTimeTimer.Elapsed += SaveMonitorTimer_Elapsed;
            // Only processTimeTimer is started here, so its SaveMonitorTimer_Elapsed handler runs
            // every 2 s from this point.
            processTimeTimer.Start();
        }

        /// <summary>
        /// 加载ETF成交金额
        /// </summary>
        private void LoadETFBalance()
        {
            // Rebuilds fundBalanceDictionary from scratch, one entry per fund in
            // etfCodeDictionary, keyed by FundCode. Dictionary.Add throws if two entries share a
            // FundCode.
            fundBalanceDictionary = new Dictionary<string, double>();

            foreach (KeyValuePair<string, ETFCodeQryResponse> etfCode in etfCodeDictionary)
            {
                double balance = 0d;
                // An ExchangeType equal to ExchangeTypeKey selects the primary quote market. Any
                // other value selects the secondary one.
                string market = etfCode.Value.ExchangeType == TradingResource.Current.ExchangeTypeKey ? TradingResource.Current.QuoteMarketPrimary : TradingResource.Current.QuoteMarketSecondary;

                // Day K-lines are requested backward with the arguments shown, and only the first
                // returned bar's Balance is used.
                IList<KLineInfo> kLineInfos = QuaberixContext.QuoteAdapter.GetKLineByOffset(etfCode.Value.FundCode, market, KLinePeriod.Day, 0, 0, 2, SearchDirection.Backward, RightRecoveryMode.None, null);

                // A null or empty result leaves the balance at 0, so the fund still gets an entry.
                if (kLineInfos != null && kLineInfos.Count > 0)
                {
                    balance = kLineInfos[0].Balance;
                }

                fundBalanceDictionary.Add(etfCode.Value.FundCode, balance);
            }
        }

        #endregion
    }
}
