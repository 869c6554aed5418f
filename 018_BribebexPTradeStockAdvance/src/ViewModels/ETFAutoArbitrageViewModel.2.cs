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
        private void UpdateETFCodeEntrust(int processNo, EntrustQryResponse entrust)
        {
            if (entrust.EntrustProp == "")
            {
                return;
            }

            ETFAutoArbitrageProcessInfo arbitrageProcessInfo;
            if (etfCodeDictionary.ContainsKey(entrust.StockCode) && processInfoDictionary.TryGetValue(processNo, out arbitrageProcessInfo))
            {
                ETFCodeQryResponse etfCode = etfCodeDictionary[entrust.StockCode];
                ETFProcessInfo processInfo = arbitrageProcessInfo.ETFProcessInfo;
                AddEntrustInfo(arbitrageProcessInfo.EntrustInfoDictionary, entrust);
                // Keeps the entrust number list free of duplicates, because the same entrust can
                // be reported many times while its fills accumulate.
                if (!processInfo.ETFCodeEntrustNos.Contains(entrust.EntrustNo))
                {
                    processInfo.ETFCodeEntrustNos.Add(entrust.EntrustNo);
                }

                // Sums the traded amount over every recorded entrust number of this process.
                // Entrusts not yet in the trade data add nothing, so the total can lag behind the
                // real fills.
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
                    // Completion needs an exact match with the report unit. A total that
                    // overshoots will never complete this step.
                    if (businessAmount == etfCode.ReportUnit)
                    {
                        processInfo.CompleteCount = 1;
                        processInfo.Status = "";
                        processInfo.EndTime = DateTime.Now.ToString("");
                        processInfo.IsStart = false;
                        // Element 0 is the buy balance and element 1 is the sell balance. Income
                        // is sell minus buy, so with buy 100.0 and sell 100.5 the income is 0.5.
                        double[] balances = CalculateBalance(arbitrageProcessInfo.EntrustInfoDictionary);
                        processInfo.BuyBalance = balances[0];
                        processInfo.SellBalance = balances[1];
                        processInfo.IncomeBalance = processInfo.SellBalance - processInfo.BuyBalance;
                        Log(processNo, false, processInfo.ETFCode, "");
                        DePy9IQ2WV = processInfo.EndTime;
                        return;
                    }
                }
                else if (processInfo.Status == "" && processInfo.TradeType == "" && businessAmount == etfCode.ReportUnit)
                {
                    processInfo.CompleteCount = 1;
                    processInfo.Status = "";
                    Log(processNo, false, processInfo.ETFCode, "");
                    if (processInfo.IsStart)
                    {
                        Log(processNo, false, processInfo.ETFCode, "");
                        // Component trading starts only while the process is still marked started.
                        // Stopping a process in between leaves this step finished without going
                        // on.
                        StartComponentTrade(processInfo.ETFCode, processInfo.Direction, processNo);
                    }
                }
            }
        }

        /// <summary>
        /// ETF委托状态更新
        /// </summary>
        private void UpdatePurchaseRedeemEntrust(int processNo, EntrustQryResponse entrust)
        {
            ETFAutoArbitrageProcessInfo arbitrageProcessInfo;
            if (processInfoDictionary.TryGetValue(processNo, out arbitrageProcessInfo))
            {
                string etfCode = arbitrageProcessInfo.ETFProcessInfo.ETFCode;
                ETFCodeQryResponse etfCodeInfo = etfCodeDictionary[etfCode];
                // Ignores entrusts whose stock code is neither the fund code nor the stock code of
                // this process's ETF. The dictionary lookup above throws if the ETF code is
                // absent.
                if (etfCodeInfo.FundCode != entrust.StockCode && etfCodeInfo.StockCode != entrust.StockCode)
                {
                    return;
                }

                AddEntrustInfo(processInfoDictionary[processNo].EntrustInfoDictionary, entrust);
                if (entrust.EntrustStatus == '8' && entrust.EntrustProp == "")
                {
                    ETFProcessInfo processInfo = processInfoDictionary[processNo].ETFProcessInfo;
                    // CompleteCount guards against repeated status pushes for the same entrust, so
                    // the reload below is launched at most once.
                    if (processInfo.CompleteCount == 1)
                    {
                        return;
                    }

                    processInfo.CompleteCount = 1;
                    processInfo.Status = processInfo.Direction == "" ? "" : "";
                    Log(processNo, false, entrust.StockCode, processInfo.Direction == "" ? "" : "");
                    if (processInfo.IsStart)
                    {
                        string tip = processInfo.Direction == "" ? "" : "";
                        Log(processNo, false, processInfo.ETFCode, tip);
                        MonitorTip = "";
                        IsDataLoaded = false;
                        // The component quote reload runs off the UI thread, and its completion
                        // handler runs whether or not the reload faulted. IsDataLoaded stays false
                        // until that handler resets it.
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
            // Entrust dictionaries are shared with other update paths. The first report for an
            // entrust number is kept and later reports are not stored again.
            lock (t5lymXZEhn)
            {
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
            if (entrustNoProcessDictionary.TryGetValue(entrustNo, out entrustInfo) && processInfoDictionary.TryGetValue(entrustInfo.ProcessNo, out processInfo))
            {
                // Stops the auto-withdraw timer and clears the flag before recalculating, so the
                // same entrust is not withdrawn again.
                etfAutoWithdrawTimer.Stop();
                isAutoWithdrawing = false;

                string tip = string.Format("委托{0}，委托数量：{1}股，不符合撤单要求被交易所自动撤单了。", entrustInfo.EntrustRequest.EntrustAmount, errorInfo);
                Log(entrustInfo.ProcessNo, false, entrustInfo.EntrustRequest.StockCode, tip);

                ETFComponentInfo componentInfo;
                // Only component stock orders are recalculated. The branch is skipped for
                // split-order failures and for ETF code orders.
                if (!errorInfo.Contains("拆单失败") && !etfCodeDictionary.ContainsKey(entrustInfo.EntrustRequest.StockCode)
                    && processInfo.ComponentInfoDictionary.TryGetValue(entrustInfo.EntrustRequest.StockCode, out componentInfo))
                {
                    int entrustAmount = 0;
                    int businessAmount = 0;
                    for (int i = 0; i < componentInfo.ComponentEntrustNos.Count; i++)
                    {
                        string componentEntrustNo = componentInfo.ComponentEntrustNos[i];
                        EntrustQryResponse entrust;
                        if (base.SecuUser.TradeData.EntrustDictionary.TryGetValue(componentEntrustNo, out entrust))
                        {
                            // Entrusts with status '9' add nothing to the open amount, while their
                            // traded amount still counts toward the deal amount.
                            if (entrust.EntrustStatus != '9')
                            {
                                entrustAmount += (entrust.EntrustAmount - entrust.WithdrawAmount);
                            }

                            businessAmount += entrust.BusinessAmount;
                        }
                    }

                    lock (CC9yOJumTo)
                    {
                        // Wait amount equals calculated minus entrust minus deal. For example,
                        // with calculated 1000, open 300 and dealt 200, EntrustAmount is 700 and
                        // WaitAmount is 100.
                        componentInfo.EntrustAmount = componentInfo.CalculateEntrustAmount - entrustAmount;
                        componentInfo.DealAmount = businessAmount;
                        componentInfo.WaitAmount = (componentInfo.CalculateEntrustAmount - componentInfo.EntrustAmount) - componentInfo.DealAmount;
                    }
                }

                if (SelectedProcessNo > 0 && SelectedProcessNo == entrustInfo.ProcessNo)
                {
                    RefreshProcessDetail(SelectedProcessNo);
                }

                // Sets this flag only after the component amounts and the detail view have been
                // updated.
                isProcessChange = true;
            }
        }

        /// <summary>
        /// 重置监控
        /// </summary>
        public ICommand ResetMonitorCommand
        {
            // Each read returns a new command instance. Bindings read it once, so this is
            // harmless, but code must not compare instances.
            get
            {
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
                return new DelegateCommand<ETFMonitorInfo>(TriggerDetailHandler);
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
                return new DelegateCommand<ETFMonitorInfo>(ComponentDetailHandler);
            }
        }

        /// <summary>
        /// 停止过程
        /// </summary>
        public ICommand StopProcessCommand
        {
            get
            {
                return new DelegateCommand(StopProcessHandler);
            }
        }

        /// <summary>
        /// 删除过程
        /// </summary>
        public ICommand DeleteProcessCommand
        {
            get
            {
                return new DelegateCommand(DeleteProcessHandler);
            }
        }

        /// <summary>
        /// 过程鼠标双击命令
        /// </summary>
        public ICommand ProcessMouseDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<ETFProcessInfo>(ProcessMouseDoubleClickHandler);
            }
        }

        /// <summary>
        /// 成分证券详情
        /// </summary>
        public ICommand ComponentProcessDetailCommand
        {
            get
            {
                return new DelegateCommand<ETFProcessInfo>(ComponentProcessDetailHandler);
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        public ICommand WithdrawCommand
        {
            get
            {
                return new DelegateCommand(WithdrawHandler);
            }
        }

        /// <summary>
        /// 详情鼠标双击命令
        /// </summary>
        public DelegateCommand<EntrustQryResponse> EntrustMouseDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<EntrustQryResponse>(EntrustMouseDoubleClickHandler);
            }
        }

        /// <summary>
        /// 重置监控
        /// </summary>
        private void ResetMonitorHandler()
        {
            // Only the first row's IsMonitor is checked, because start and stop always set every
            // row the same way.
            lock (monitorLocker)
            {
                if (MonitorInfos.Count > 0
                    && MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前已开启监控，无法重置监控列表。", "信息");
                    return;
                }
            }

            // The dialog receives a snapshot copy of the current list, so edits made there do not
            // touch MonitorInfos until they are confirmed.
            ETFAutoArbitrageAddCodeViewModel addCodeViewModel = new ETFAutoArbitrageAddCodeViewModel(etfCodeDictionary, xXFyE71HqQ, MonitorInfos.ToList());
            bool? result = WindowManager.ShowDialog(addCodeViewModel, null, true, false);
            if (result == true)
            {
                MonitorTip = string.Format("正在加载ETF实时行情，请耐心等待...", new object[0]);
                IsDataLoaded = false;

                // The monitor state is replaced, not cleared, before loading begins. If loading
                // later fails, the user is left with an empty list.
                monitorInfoDictionary = new ConcurrentDictionary<string, ETFAutoArbitrageMonitorInfo>();
                MonitorInfos = new List<ETFMonitorInfo>();
                monitorTriggerKeyDictionary = new Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>>();

                List<string> monitorETFCodeList = new List<string>();
                // With nothing enabled, no subscription is made and the screen is marked loaded
                // straight away with an empty list.
                if (addCodeViewModel.ETFCodeInfos.Count(p => p.IsEnable) > 0)
                {
                    addCodeViewModel.ETFCodeInfos.Where(p => p.IsEnable).ToList().ForEach(p =>
                    {
                        monitorETFCodeList.Add(p.ETFCode);
                        monitorETFCodeList.AddRange(etfCodeDictionary[p.ETFCode].ComponentCodeInfoList.Select(t => t.ComponentCode));
                    });
                    Task.Run(() =>
                    {
                        QuaberixContext.QuoteAdapter.Subscribe(monitorETFCodeList, this, false, async q =>
                        {
                            // Waits up to ten seconds for ETF prices. A true result is treated as
                            // failure, and the screen tip is set on the UI thread because this
                            // callback runs off it.
                            if (await WaitForetfCodePriceEmpty(10 * 1000))
                            {
                                Log(LogTip.OneKey, "获取ETF行情失败，请稍后重试！");
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MonitorTip = "获取ETF行情失败，请稍后重试！";
                                });
                            }
                            else
                            {
                                // Waits three seconds after the first quotes arrive before
                                // checking component coverage. The loop below counts as done only
                                // once every component of every ETF in the dictionary has a price.
                                await Task.Delay(3 * 1000);
                                if (etfCodeDictionary.Any(v => v.Value.ComponentCodeInfoList.Any(m => !xXFyE71HqQ.ContainsKey(m.ComponentCode))))
                                {
                                    // Retries at most five times and re-subscribes only the
                                    // component codes that still have no price. Each pass rebuilds
                                    // the list from the dictionary, so codes that arrived in an
                                    // earlier pass are not requested again.
                                    for (var i = 0; i < 5; i++)
                                    {
                                        var codeList = etfCodeDictionary.Where(v => v.Value.ComponentCodeInfoList.Any(m => !xXFyE71HqQ.ContainsKey(m.ComponentCode)))
                                                                        .ToList();
                                        if (codeList.Count == 0)
                                        {
                                            break;
                                        }
                                        var list = new List<string>();
                                        codeList.ForEach(p =>
                                        {
                                            p.Value.ComponentCodeInfoList.ForEach(m =>
                                            {
                                                list.Add(m.ComponentCode);
                                            });
                                        });

                                        var list2 = list.Where(v => !xXFyE71HqQ.ContainsKey(v)).Select(x => x).ToList();


                                        QuaberixContext.QuoteAdapter.SubscribeUnique(list2, data =>
                                        {
                                            if (data != null && data.Count > 0)
                                            {
                                                data.ForEach(p =>
                                                {
                                                    double price;
                                                    // If any of the three numeric fields equals -9999,
                                                    // the price is parsed from the matching string field
                                                    // instead. A failed parse leaves price at 0, and
                                                    // that 0 is still stored.
                                                    if (p.HighestPrice == -9999 || p.OpenPrice == -9999 || p.MatchPrice == -9999)
                                                    {
                                                        double.TryParse(p.HighestPrice == -9999 ? p.KzzHighestVlaue : p.OpenPrice == -9999 ? p.KzzOpenValue : p.KzzNewValue, out price);
                                                    }
                                                    else
                                                    {
                                                        price = p.HighestPrice == -9999 ? p.MatchPrice : p.HighestPrice;
                                                    }
                                                    // Prices arrive scaled by 10000 and are stored
                                                    // divided back, so a raw value of 123400 is stored
                                                    // as 12.34. Later lookups only test whether a
                                                    // component code has an entry, so any price written
                                                    // here counts as loaded.
                                                    xXFyE71HqQ[p.InstrumentID] = Convert.ToDouble(price) / Convert.ToDouble(10000);
                                                });
                                            }

                                        });

                                        if (etfCodeDictionary.All(v => v.Value.ComponentCodeInfoList.All(m => xXFyE71HqQ.ContainsKey(m.ComponentCode))))
                                        {
                                            break;
                                        }
                                    }
                                }
                                // This final check also runs when the retry loop never ran. Any
                                // component still without a price aborts the load, and the monitor
                                // list stays empty.
                                if (etfCodeDictionary.Any(v => v.Value.ComponentCodeInfoList.Any(m => !xXFyE71HqQ.ContainsKey(m.ComponentCode))))
                                {
                                    Log(LogTip.OneKey, "获取ETF行情失败，请稍后重试！");
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        MonitorTip = "获取ETF行情失败，请稍后重试！";
                                    });
                                    return;
                                }

                                if (addCodeViewModel.ETFCodeInfos.Count(p => p.IsEnable) > 0)
                                {

                                    addCodeViewModel.ETFCodeInfos.Where(a => a.IsEnable).ToList().ForEach(p =>
                                    {
                                        // Skips ETF codes already in the list, so duplicate
                                        // enabled rows in the dialog add only one monitor entry.
                                        if (!MonitorInfos.Any(m => m.ETFCode == p.ETFCode))
                                        {
                                            ETFMonitorInfo monitorInfo = new ETFMonitorInfo
                                            {
                                                ETFCode = p.ETFCode,
                                                ETFName = etfCodeDictionary[p.ETFCode].FundName,
                                                IsMonitor = false,
                                                TriggerCount = 0,
                                                TriggerCodeInfo = p,
                                                CalculateDetailInfo = null,
                                                ETFComponentCodeInfo = null
                                            };
                                            ETFAutoArbitrageMonitorInfo arbitrageMonitorInfo = new ETFAutoArbitrageMonitorInfo
                                            {
                                                ETFCode = monitorInfo.ETFCode,
                                                ETFMonitorInfo = monitorInfo,
                                                ETFTriggerInfoList = new List<ETFAutoArbitrageTriggerInfo>()
                                            };
                                            // The concurrent dictionary and MonitorInfos are
                                            // filled together so that both hold the same ETF
                                            // codes. Start and stop walk both of them.
                                            monitorInfoDictionary[monitorInfo.ETFCode] = arbitrageMonitorInfo;
                                            MonitorInfos.Add(monitorInfo);
                                        }
                                    });
                                }

                                Log(LogTip.OneKey, "ETF行情订阅成功，数据加载完毕！");
                                IsDataLoaded = true;
                                MonitorTip = string.Empty;
                            }
                        }, false, false);
                    });
                }
                else
                {
                    IsDataLoaded = true;
                    MonitorTip = string.Empty;
                }
            }
        }

        /// <summary>
        /// 开始监控
        /// </summary>
        private void StartMonitorHandler()
        {
            // The lock keeps start, stop, reset and setting checks from interleaving on the
            // monitor list.
            lock (monitorLocker)
            {
                if (MonitorInfos.Count == 0)
                {
                    MessageBox.Warn("当前ETF监控列表为空，请重置监控后重试。", "信息");
                    return;
                }

                if (MonitorInfos[0].IsMonitor)
                {
                    MessageBox.Warn("当前ETF监控状态已开启，请勿重复操作。", "信息");
                    return;
                }

                // Start is refused when the data folder is missing, because the monitor state
                // could not be saved.
                if (!IsDataFolderExists())
                {
                    MessageBox.Warn("当前数据目录不存在，无法保存监控状态信息。", "信息");
                    return;
                }

                if (MessageBox.Confirm("确认开启ETF监控吗？", "确认") != MessageBoxResult.Yes)
                {
                    return;
                }

                DePy9IQ2WV = string.Empty;
                isMonitorStart = true;
                // Trigger history is reset on every start, and trigger counts are zeroed below.
                monitorTriggerKeyDictionary = new Dictionary<ETFAutoArbitrageMonitorTriggerKey, List<ETFAutoArbitrageTriggerInfo>>();

                string[] keys = monitorInfoDictionary.Keys.ToArray();
                for (int i = 0; i < keys.Length; i++)
                {
                    ETFAutoArbitrageMonitorInfo monitorInfo = monitorInfoDictionary[keys[i]];
                    monitorInfo.ETFMonitorInfo.IsMonitor = true;
                    // Each monitor entry is flagged before its initial comparison runs.
                    CompareInPriceAndOptimalSpread(monitorInfo);
                }

                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    MonitorInfos[i].TriggerCount = 0;
                    MonitorInfos[i].IsMonitor = true;
                }

                // The timer starts only after every entry is flagged as monitoring.
                hVgyPkgQD0.Start();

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

                // The timer is stopped before the subscription is cancelled, so no tick works on
                // quotes that are being torn down.
                hVgyPkgQD0.Stop();
                isMonitorStart = false;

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
            // Settings cannot change while monitoring is on. After the dialog is confirmed, the
            // configuration is reloaded from its saved source.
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
            if (WindowManager.ShowDialog(settingViewModel, null, true, false) == true)
            {
                LoadETFSettingConfiguration();
            }
        }
    }
}
