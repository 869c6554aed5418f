/*
 * Drives the trading monitors of the view model's groups through their stages. Most bulk actions
 * take a snapshot, under the KhNng0Gx1o lock, of the current group's monitors in one status, then
 * hand that list to a background task that calls the matching monitor method. Group slots live in
 * HB6naL2IbZ, keyed 0 to 10, where a null value marks a free slot. eynnrn3xbt maps stock codes to
 * monitors and feeds the reset and the order-check timer. History is read from a per-account JSON
 * file: MangageDataFile first rewrites it in place, then it is filtered and registered on the UI
 * thread. A one-second timer queries entrusts for waiting buys until SJbnw6sugJ.WithdrawBuyTime.
 */
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls.Models;
using System.Timers;
using Newtonsoft.Json.Linq;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class HandicapSpreadTradeViewModel : ToolPlugin
    {
        private void StopMonitor()
        {
            // The empty list is only a starting value; it is replaced by the snapshot taken inside
            // the lock.
            var monitors = new List<HandicapSpreadTradeMonitorInfo>();

            // Only WaitBuy or Running monitors are taken, and none of them is Complete. So the
            // prompt below appears exactly when this snapshot is non-empty, and an empty snapshot
            // skips both the prompt and the loop.
            lock (KhNng0Gx1o)
                monitors = CurrentGroup.MonitorInfos.Where(r => (r.TradingStatus == HandicapSpreadTradeStatusEnum.WaitBuy || r.TradingStatus == HandicapSpreadTradeStatusEnum.Running)).ToList();

            // The modal confirmation runs outside the lock, so other code waiting on KhNng0Gx1o is
            // not held up while the dialog is open.
            if (monitors.Count(x => x.TradingStatus != HandicapSpreadTradeStatusEnum.Complete) > 0 && MessageBox.Confirm("有未成交的监控 , 是否强制结束 ?", "系统消息") != MessageBoxResult.Yes)
                return;

            lock (KhNng0Gx1o)
            {
                foreach (var monitor in monitors)
                {
                    // Each stopped monitor is removed from both the group's collection and the
                    // stock-code map, so later resets and timer ticks no longer see it. Monitors
                    // outside the snapshot stay where they are.
                    monitor.StopMonitor();

                    CurrentGroup.MonitorInfos.Remove(monitor);
                    
                    eynnrn3xbt.Remove(monitor.StockCode);
                }
            }
        }

        private void StartMonitors()
        {
            lock (KhNng0Gx1o)
            {

                // ToList takes the snapshot under the lock, before the background task runs.
                // Status is checked again per monitor there.
                var monitors = CurrentGroup.MonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.NotStarted).ToList();
                var groupName = CurrentGroup.Title;

                // IsReady is cleared before the work is queued.
                IsReady = false;

                LogPlugin.AddLog($"[{groupName}] - 开始全部监控", HSLogLevel.Trace);

                // The lock covers only taking the snapshot and queuing. The loop runs later on
                // another thread over the captured list.
                TaskHelper.Run(() =>
                {
                    foreach (var monitor in monitors)
                    {
                        // Status can change between the snapshot and this loop. A monitor that has
                        // reached Complete in the meantime is skipped.
                        if (monitor.TradingStatus != HandicapSpreadTradeStatusEnum.Complete)
                            monitor.Monitor();
                    }
                });
            }
        }

        private void StopMonitors()
        {
            lock (KhNng0Gx1o)
            {
                var monitors = CurrentGroup.MonitorInfos.Where(x => (x.TradingStatus == HandicapSpreadTradeStatusEnum.WaitBuy || x.TradingStatus == HandicapSpreadTradeStatusEnum.Running)).ToList();
                var groupName = CurrentGroup.Title;

                IsReady = false;

                LogPlugin.AddLog($"[{groupName}] - 开始全部停止", HSLogLevel.Trace);
                TaskHelper.Run(() =>
                {
                    foreach (var monitor in monitors)
                    {
                        monitor.StopMonitor();
                        // After stopping, each monitor's trading parameter is replaced with a new
                        // default HandicapSpreadTradeParameter. Unlike StopMonitor, the monitors
                        // stay in the group and in eynnrn3xbt.
                        monitor.UpdateTradingParameter(new HandicapSpreadTradeParameter(), true);
                    }
                });
            }
        }

        private void BatchModify(HandicapSpreadTradeMonitorInfo monitor)
        {
            if (monitor == null)
                return;

            // The dialog edits the monitor's current parameter for its stock and market code.
            var modifyViewModel = new HandicapSpreadTradeModifyViewModel(monitor.MonitorParameter, new QuoteCode(monitor.StockCode, monitor.MarketCode));
            // ShowDialog returns a nullable bool, so both false and null leave the monitor
            // unchanged.
            if (WindowManager.ShowDialog(modifyViewModel, null, true) == true)
                monitor.UpdateMonitorParameter(modifyViewModel.MonitorParameter);
        }

        private void ImplementMonitors()
        {
            lock (KhNng0Gx1o)
            {
                // Only Abnormal monitors are retried. Unlike the other bulk actions, IsReady is
                // not touched here.
                var monitors = CurrentGroup.MonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.Abnormal).ToList();

                if (monitors.Count > 0)
                {
                    TaskHelper.Run(() =>
                    {
                        foreach (var monitor in monitors)
                        {
                            // Reason is cleared before each retry. An exception from one monitor
                            // is logged as a warning and the loop moves on, so one failure does
                            // not stop the rest.
                            try
                            {
                                monitor.Reason = "";
                                monitor.Implement();
                            }
                            catch (Exception ex)
                            {
                                LogPlugin.AddLog("执行死机监控失败:" + ex.Message, HSLogLevel.Warn);
                            }
                        
                        }
                    });
                }
            }
        }

        private void CancelBackups()
        {
            lock (KhNng0Gx1o)
            {
                // BackedUp monitors get CancelBackup. IsReady is cleared and the log written only
                // when at least one monitor matches.
                var monitors = CurrentGroup.MonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.BackedUp).ToList();
                var groupName = CurrentGroup.Title;

                if (monitors.Count > 0)
                {
                    IsReady = false;

                    LogPlugin.AddLog($"[{groupName}] - 开始备战撤单", HSLogLevel.Trace);
                    TaskHelper.Run(() =>
                    {
                        foreach (var monitor in monitors)
                            monitor.CancelBackup();
                    });
                }
            }
        }

        private void Backups()
        {
            lock (KhNng0Gx1o)
            {
                // WaitBackup monitors get Backups. As with the cancel path, nothing happens when
                // none match.
                var monitors = CurrentGroup.MonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.WaitBackup).ToList();
                var groupName = CurrentGroup.Title;

                if (monitors.Count > 0)
                {
                    IsReady = false;

                    LogPlugin.AddLog($"[{groupName}] - 开始交易备战", HSLogLevel.Trace);
                    TaskHelper.Run(() =>
                    {
                        foreach (var monitor in monitors)
                            monitor.Backups();
                    });
                }
            }
        }

        private void CancelBoards()
        {
            lock (KhNng0Gx1o)
            {
                // Boarded monitors get CancelBoard, again only when at least one matches.
                var monitors = CurrentGroup.MonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.Boarded).ToList();
                var groupName = CurrentGroup.Title;

                if (monitors.Count > 0)
                {
                    IsReady = false;
                    LogPlugin.AddLog($"[{groupName}] - 开始收盘撤单", HSLogLevel.Trace);

                    TaskHelper.Run(() =>
                    {
                        foreach (var monitor in monitors)
                            monitor.CancelBoard();
                    });
                }
            }
        }

        private void ImplementBoards()
        {
            lock (KhNng0Gx1o)
            {
                // WaitBoard monitors get Board. There is no count check here, so IsReady is
                // cleared and the log written even when the list is empty.
                var monitors = CurrentGroup.MonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.WaitBoard).ToList();
                var groupName = CurrentGroup.Title;

                IsReady = false;
                LogPlugin.AddLog($"[{groupName}] - 开始收盘交易", HSLogLevel.Trace);

                TaskHelper.Run(() =>
                {
                    foreach (var monitor in monitors)
                        monitor.Board();
                });
            }
        }

        private void ResetMonitors()
        {
            lock (KhNng0Gx1o)
            {
                // Every monitor in eynnrn3xbt is reset, not only the current group's. The group
                // title is used only in the log text.
                var monitors = eynnrn3xbt.Values.ToList();
                var groupName = CurrentGroup.Title;
                if (monitors.Count > 0)
                {
                    IsReady = false;
                    LogPlugin.AddLog($"[{groupName}] - 开始重置监控", HSLogLevel.Trace);

                    // Statuses are reset first. Then the server pool for the 绑定一主多挡 operation is
                    // cleared for all entries, and only after both awaits is the progress update
                    // sent.
                    TaskHelper.Run(async () =>
                    {
                        foreach (var monitor in monitors)
                            monitor.ResetStatus();
                        
                        //清除涨停板一主多挡池
                        await CallMainBoardMaintainServerAsync(new MaintainControlRequest() { IsAll = true, OpType = (int)MaintainControlOpType.绑定一主多挡 });

                        await UpdateProgress(-1, "1");
                    });
                }
            }
        }

        private void CreateNewMonitorGroup()
        {
            // On a dictionary, FirstOrDefault yields a default pair with Key 0 when no value is
            // null. Because CreateConfigurationGroup fills slot 0, Key 0 here means slots 1 to 10
            // are all taken. Example: if slots 1 and 2 hold groups and 3 is null, key 3 is chosen
            // and the default name is 分组3.
            var noInitGroup = HB6naL2IbZ.FirstOrDefault(x => x.Value == null);

            if (noInitGroup.Key == 0)
            {
                MessageBox.Info("暂无分组可用 , 最高支持10个分组", "系统消息");
                return;
            }

            var mgrVM = new HandicapSpreadTradeGroupMgrViewModel($"分组{noInitGroup.Key}");

            if (WindowManager.ShowDialog(mgrVM, null, true) == true)
            {
                lock (KhNng0Gx1o)
                {
                    // The slot number becomes the group's Id, which RemoveMonitorGroup uses to
                    // free the same slot.
                    var group = new HandicapSpreadTradeGroupInfo()
                    {
                        Id = noInitGroup.Key,
                        Title = mgrVM.GroupName
                    };

                    HB6naL2IbZ[noInitGroup.Key] = group;
                    MonitorGroups.Add(group);
                }
            }
        }

        private void RemoveMonitorGroup(HandicapSpreadTradeGroupInfo monitorGroup)
        {
            if (monitorGroup != null)
            {
                // Any monitor that is not Complete triggers the prompt, whatever its status. The
                // prompt is shown before the lock is taken.
                if (monitorGroup.MonitorInfos.Count(x => x.TradingStatus != HandicapSpreadTradeStatusEnum.Complete) > 0 && MessageBox.Confirm("组内有未成交的监控 , 是否强制结束 ?", "系统消息") != MessageBoxResult.Yes)
                    return;

                lock (KhNng0Gx1o)
                {
                    // Every monitor in the group is stopped, whatever its status.
                    foreach (var monitor in monitorGroup.MonitorInfos)
                        monitor.StopMonitor();

                    // Setting the slot back to null lets CreateNewMonitorGroup offer this Id
                    // again.
                    HB6naL2IbZ[monitorGroup.Id] = null;
                    MonitorGroups.Remove(monitorGroup);
                }
            }
        }

        private void ModifyMonitorGroup(HandicapSpreadTradeGroupInfo monitorGroup)
        {
            if (monitorGroup == null)
                return;

            // The dialog opens with the current title. On a true result only the title changes.
            var mgrVM = new HandicapSpreadTradeGroupMgrViewModel(monitorGroup.Title, true);

            if (WindowManager.ShowDialog(mgrVM, null, true) == true)
                monitorGroup.Title = mgrVM.GroupName;
        }

        private void CreateConfigurationGroup()
        {
            // Dictionary.Add throws on an existing key, so this can run only once per dictionary.
            // It yields slot 0 for CurrentGroup plus ten empty slots, matching the limit in the
            // message at 247.
            HB6naL2IbZ.Add(0, CurrentGroup);

            for (int i = 1; i <= 10; i++)
                HB6naL2IbZ.Add(i, null);
        }

        /// <summary>
        /// 加载历史数据
        /// </summary>
        private void LoadHistoryData()
        {
            // Without a user there is no fund account to build the path from, so nothing is
            // loaded.
            if (SecuUser == null)
            {
                return;
            }

            // The file name combines ToolName, the fund account of SecuUser cast to User, and
            // DataHelper.UserToolDataSuffix.
            var historyPath = $"Pe.{ToolName}.History.{((User)SecuUser).FundAccount}" + DataHelper.UserToolDataSuffix;

            // The file is converted in place before it is deserialized, so the loader below reads
            // the rewritten layout.
            MangageDataFile(historyPath);
            
            DateTime lastDate = System.DateTime.Now.AddDays(-2);//只保留两日的历史合约
            // lastDate starts at two days before now and is passed by reference to the loader.
            var historyGroup = DataHelper.LoadUserToolJsonData<ObservableCollection<HandicapSpreadTradeGroupInfo>>(historyPath, ref lastDate);

            if (historyGroup != null)
            {
                lock (KhNng0Gx1o)
                {
                    Execute.OnUIThread(() =>
                    {
                        foreach (var info in historyGroup)
                        {
                            // Monitors that are Complete, or that carry a non-zero CancelOrderId,
                            // are dropped before registration.
                            info.MonitorInfos = new ObservableCollection<HandicapSpreadTradeMonitorInfo>
                                (info.MonitorInfos.Where(x => x.TradingStatus != HandicapSpreadTradeStatusEnum.Complete&&x.CancelOrderId==0));
                            foreach (var monitor in info.MonitorInfos)
                            {
                                // Each loaded monitor is registered by stock code, so reset and
                                // the order-check timer can reach it.
                                eynnrn3xbt.Add(monitor.StockCode, monitor);
                                // 此处（加载历史数据涉）有涉及到一主多档的，全部重新注册
                                if (monitor.MonitorParameter != null && monitor.MonitorParameter.HandicapSpreadTradingMode == (int)HandicapSpreadTradingModeEnum.OneMoreGear && monitor.TradingStatus != HandicapSpreadTradeStatusEnum.WaitBuy)
                                {
                                    // OneMoreGear monitors are bound to the main-board server
                                    // again unless they are still WaitBuy.
                                    monitor.BoundMainBoardMaintainServer(monitor, MaintainControlOpType.绑定一主多挡);
                                }
                            }
                        }
                    });
                }
            }
        }

        /// <param name="fileName"></param>
        private void MangageDataFile(string fileName)
        {
            try
            {
                // Any failure while reading or parsing the file, or while walking the probe path
                // below, is swallowed by the outer catch and leaves the file unchanged.
                string content = File.ReadAllText(fileName);
                JObject jo = JObject.Parse(content);
                // Only the first group's first monitor is probed. If its Parameter is an empty
                // string, the whole file is left as it is.
                if (!string.IsNullOrEmpty(jo["LastSaveData"].First["Monitors"].First["Parameter"].ToString()))
                {
                    foreach (var group in jo["LastSaveData"])
                    {
                        foreach (var item in group["Monitors"])
                        {
                            try
                            {
                                // Every field is read before any is written, and item["Parameter"]
                                // must hold the group's value before SaleOrderInfo copies it. A
                                // monitor missing any field is skipped whole by the inner catch,
                                // and the rest are still converted.
                                var parameter = group["Parameter"];
                                var tradingStatus = item["StandardBaseInfo"]["TradingStatus"];
                                var orderId = item["BuyOrderInfo"]["OrderId"];
                                var reason = parameter["OrderInfo"]["OrderId"];
                                item["Parameter"] = parameter;
                                item["TradingStatus"] = tradingStatus;
                                item["OrderId"] = orderId;
                                item["SaleOrderInfo"] = item["Parameter"];
                                item["SaleOrderInfo"]["Reason"] = reason;
                            }
                            catch (Exception ex)
                            {
                                LogPlugin.AddLog("转换历史监控数据失败:" + ex.Message, HSLogLevel.Warn);
                            }
                        }
                    }

                    // The whole modified tree is serialized and written back over the same file.
                    var content2 = jo.ToString();
                    File.WriteAllText(fileName, content2);
                }
            }
            catch
            {
            }
        }

        private void StartLoadOrderBack()
        {
            // The 1000 ms handler is attached either way, but the timer starts only while the
            // clock, read as an HHmmss integer, is below WithdrawBuyTime. For example, 09:30:05
            // gives 93005.
            _checkStatusTimer = new System.Timers.Timer(1000);
            _checkStatusTimer.Elapsed += _checkStatusTimer_Elapsed;
            if(int.Parse(DateTime.Now.ToString("HHmmss"))<SJbnw6sugJ.WithdrawBuyTime)
                _checkStatusTimer.Start();
        }

        //检测异常单
        //用委托查询并检测状态(即查询后回调后续处理)
        private async void _checkStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The clock is read once, so the whole tick, including the stop check at the end, uses
            // one time value.
            var now = int.Parse(DateTime.Now.ToString("HHmmss"));
            List<HandicapSpreadTradeMonitorInfo> allMonitorInfos;
            // Only the snapshot is taken under the lock; the queries and status updates run
            // outside it.
            lock (KhNng0Gx1o)
                allMonitorInfos = eynnrn3xbt.Values.ToList();
            var monitorInfos = allMonitorInfos.Where(x => x.TradingStatus == HandicapSpreadTradeStatusEnum.WaitBuy);
            // Distinct buy codes mean one entrust query per stock code, even when several monitors
            // share it.
            var buyStockCodes = monitorInfos.Select(m => m.BuyOrderInfo.StockCode).Distinct();
            var exBuyTimeInfos = new List<HandicapSpreadTradeMonitorInfo>();
            // 查询买入情况，如果当前时间大于规定的时间，没有完全成交，则在10点钟，撤掉买单
            try
            {
                foreach (var c in buyStockCodes)
                {
                    // Queries run one after another. An exception from any of them skips the
                    // remaining codes and the final cancel call, then is logged below.
                    var response = await QueryEntrust(new EntrustQryRequest {StockCode =c });

                    // The response for code c updates only the monitors whose buy order is for c.
                    monitorInfos.Where(m => m.BuyOrderInfo.StockCode == c).ToList().ForEach(m => m.ParseEntrustStatus(response));

                    // monitorInfos is a deferred query over a snapshot of eynnrn3xbt, so these lists are rebuilt
                    // on each pass and cover every waiting buy, not only stock code c.
                    var exInfos = monitorInfos.Where(x => x.Reason == HandicapSpreadTradeMonitorStatusReasonEnum.InsufficientFunds.GetDescription()).ToList();//场内撤单：资金可用不足以支持买入（节点有问题）原因
                    var exFIFOInfos = monitorInfos.Where(x => x.Reason == HandicapSpreadTradeMonitorStatusReasonEnum.FifoRule.GetDescription()).ToList();//场内撤单：FIFO规则，盘口积压的多，成交量不达标等原因
                    // The clock is read once per tick as an HHmmss integer, so FIFO-rejected buys
                    // are added to the cancel lists on the first tick at or after that time, the
                    // same tick that stops the timer.
                    if (exFIFOInfos.Count() > 0&&now >= SJbnw6sugJ.WithdrawBuyTime)//超过限定时间&&未完全成交
                    {
                        exInfos.AddRange(exFIFOInfos);
                        exBuyTimeInfos.AddRange(exFIFOInfos);
                    }
                    // MaintainAbnormal runs once per stock code, on the lists rebuilt in that
                    // pass.
                    await MaintainAbnormal(exInfos);
                }
                // This runs once after the loop with the gathered FIFO list, even when that list
                // is empty.
                _checkStatusTimer_elapsed(exBuyTimeInfos);//超过最晚买入时间，撤单
            }
            catch (Exception ex)
            {
                // The exception is logged. The stop check after it still runs, so the timer stops
                // at the cutoff even after a failed tick.
                LogPlugin.AddLog($"自动监测定交异常{ex.Message}");
            }

            //停止10点钟检测
            if (now >= SJbnw6sugJ.WithdrawBuyTime)
                _checkStatusTimer.Stop();
        }

        private void StartBackgroundLoop()
        {
            // The returned task is neither stored nor awaited, so nothing here observes its
            // exceptions or its completion.
            Task.Factory.StartNew(BackgroundLoop);
        }
    }
}
