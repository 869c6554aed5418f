/*
 * Drives the chase-limit-up monitors from two push sources: quote snapshots and order updates.
 * Their handlers only queue the data, and blocking consumer loops drain it later. HandleQuote
 * keeps the newest snapshot per product code in _quoteSnapshotDic and queues that code for
 * HandleMonitor, which runs snapshotPipe under _monitorInfosLock. HandleEntrust matches this
 * plugin's own orders to monitors by stock code and marks them completed or cancelled. Start and
 * stop take the same lock and use IsReady as a busy flag: it is false while they work and true
 * again when they finish. The withdraw builders only create cancel requests; they do not send
 * them.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ChaseLimitUpTwoViewModel : ToolPlugin
    {
        #region Event handler

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <returns></returns>
        private Task InitializeAysnc( )
        {
            // Initialization is left entirely to the base plugin's InitData; this class adds no
            // steps of its own.
            return base.InitData();
        }

        /// <summary>
        /// 接收用户登录消息
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private async void OnUserLoginMsg(UserLoginMessage msg)
        {
        }

        /// <summary>
        /// 接收委托更新消息
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void OnSecuEntrustUpdate(SecuEntrustUpdateMessage msg)
        {
            // The fund account and asset property come from the message wrapper and are copied onto
            // the order so HandleEntrust can match it to this plugin's orders.
            msg.EntrustInfo.FundAccount = msg.FundAccount;
            msg.EntrustInfo.AssetProp = msg.AssetProp;

            // The order is only queued here; HandleEntrust consumes the bag on its own loop, so
            // the message callback does no matching work.
            _entrustResponseBag.Add(msg.EntrustInfo);
        }

        /// <summary>
        /// 融资委托更新消息
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void OnMarginEntrustUpdate(MarginEntrustUpdateMessage msg)
        {
            // This is the same copy as for ordinary orders, so margin orders pass the same
            // FundAccount/AssetProp check in HandleEntrust.
            msg.EntrustInfo.FundAccount = msg.FundAccount;
            msg.EntrustInfo.AssetProp = msg.AssetProp;

            _entrustResponseBag.Add(msg.EntrustInfo);
        }

        /// <summary>
        /// 行情推送
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="snapshot">The snapshot.</param>
        private void OnSnapshotUpdate(object provider, QuoteSnapshot snapshot)
        {
            // The snapshot is only queued; HandleQuote drains the bag, so the push callback
            // returns without touching any monitor state.
            _quoteSnapshotBag.Add(snapshot);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// 启动监控
        /// </summary>
        private void OnStartMonitor()
        {
            lock (_monitorInfosLock)
            {
                // A second start, stop or reset in progress leaves IsReady false, so this call
                // does nothing rather than running alongside it.
                if (IsReady == false)
                    return;

                IsReady = false;

                var runMonitorInfos = MonitorInfos.Where(p => p.IsChecked).ToList();

                // With no checked rows, IsReady must be restored here; otherwise every later start
                // or stop would return at the check above.
                if(runMonitorInfos.Count == 0)
                {
                    LogPlugin.AddLog(ConstMessage.MsgStockRequired, TORREBEX.Log.HSLogLevel.Info);
                    IsReady = true;
                    return;
                }

                int monitorCount = 0;

                foreach (var monitorInfo in runMonitorInfos)
                {
                    // A cancelled monitor that allows restart is stopped first, so that the
                    // NoMonitoring check below can pick it up in the same pass.
                    if (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Cancelled)
                    {
                        // The row's own Parameter overrides the shared _parameter; when it is
                        // null, the shared settings decide whether restart is allowed.
                        if (((monitorInfo.Parameter == null ? _parameter : monitorInfo.Parameter)).EnableRestart)
                        {
                            monitorInfo.StopMonitor();
                        }
                    }

                    if (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.NoMonitoring)
                    {
                        // A monitor starts if its entrust type is '0' or a margin user (CreUser)
                        // is logged in. Otherwise it is marked Cancelled with the CreUser-required
                        // message and is not subscribed.
                        if ((monitorInfo.Parameter == null ? _parameter : monitorInfo.Parameter).EntrustType == '0' || CreUser != null)
                        {
                            monitorInfo.StartMonitor();
                            // Subscribing is what makes snapshots for this code reach
                            // OnSnapshotUpdate and, through the queues, snapshotPipe.
                            SubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                            LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringStarted, monitorInfo.StockCode), TORREBEX.Log.HSLogLevel.Info);
                            monitorCount++;
                        }
                        else
                        {
                            var msg = ConstMessage.MsgCreUserRequired;
                            monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, msg);
                            LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringInfo, monitorInfo.StockCode, monitorInfo.StockName, msg), TORREBEX.Log.HSLogLevel.Info);
                        }
                    }
                }

                // This logs selected against started rows. For example, 5 checked rows of which 2
                // were already monitoring and 1 lacked CreUser gives counts 5 and 2.
                LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringStartCount, runMonitorInfos.Count, monitorCount), TORREBEX.Log.HSLogLevel.Info);

                IsReady = true;
            }
        }

        /// <summary>
        /// 停止监控
        /// </summary>
        private void OnStopMonitor()
        {
            lock (_monitorInfosLock)
            {
                if (IsReady == false)
                {
                    return;
                }
                IsReady = false;

                var runMonitorInfos = MonitorInfos.Where(p => p.IsChecked).ToList();

                // The empty case restores IsReady in the same way as in OnStartMonitor.
                if(runMonitorInfos.Count == 0)
                {
                    LogPlugin.AddLog(ConstMessage.MsgRequireKeepMonitorAndOperation, TORREBEX.Log.HSLogLevel.Info);
                    IsReady = true;
                    return;
                }

                int monitorCount = 0;
                foreach (var monitorInfo in runMonitorInfos)
                {
                    // Only rows currently in a monitoring state are stopped and unsubscribed;
                    // checked rows that are idle, completed or cancelled are left as they are.
                    if (monitorInfo.IsChecked == true && monitorInfo.IsMonitoringStatus == true)
                    {
                        monitorInfo.StopMonitor();
                        CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                        LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringCancelled, monitorInfo.StockCode), TORREBEX.Log.HSLogLevel.Info);
                        monitorCount++;
                    }
                }

                // The log shows checked rows against rows actually stopped.
                LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringCancelCount, runMonitorInfos.Count, monitorCount), TORREBEX.Log.HSLogLevel.Info);

                IsReady = true;
            }
        }

        /// <summary>
        /// 重置监控
        /// </summary>
        private void OnResetCondition()
        {
            try
            {
                LogPlugin.AddLog(ConstMessage.MsgResetMonitoringCount, TORREBEX.Log.HSLogLevel.Info);

                ResetMonitor();
            }
            catch (Exception ex)
            {
                LogPlugin.AddLog(string.Format(ConstMessage.MsgResetMonitoringCountException, ex.Message), TORREBEX.Log.HSLogLevel.Info);
                MessageBox.Error(ex.Message, ConstValue.MessageTitle);
            }
            finally
            {
                // IsReady is left true whether ResetMonitor finishes or throws. The exception
                // itself is only logged and shown in a message box.
                IsReady = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 发送撤单请求，执行撤单
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private WithdrawRequest CreateWithdrawRequest(EntrustQryResponse entrustInfo)
        {
            // The cancel targets the order by its EntrustNo, EntrustProp and ExchangeType. The
            // entrust way comes from the tool menu and SecuUser, and PtEntrustSrc carries
            // TradeMenuId.
            var request = new WithdrawRequest(SecuUser)
            {
                OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(ToolMenuId, SecuUser),
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(SecuUser)
            };

            return request;
        }

        /// <summary>
        /// 发送融资撤单请求，执行撤单
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private MarginWithdrawRequest CreateCreWithdrawRequest(IEntrustQryResponse entrustInfo)
        {
            // The margin variant uses CreUser and its AssetProp, and it also passes the order's
            // EntrustType, which the ordinary request does not set.
            var request = new MarginWithdrawRequest(CreUser)
            {
                OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(ToolMenuId, CreUser),
                AssetProp = CreUser.AssetProp,
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustType = entrustInfo.EntrustType,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(CreUser)
            };

            return request;
        }

        /// <summary>
        /// 处理行情队列
        /// </summary>
        /// <returns></returns>
        private void HandleQuote()
        {
            // GetConsumingEnumerable blocks until a snapshot arrives, so this loop runs for as
            // long as the bag stays open.
            foreach (var snapshot in _quoteSnapshotBag.GetConsumingEnumerable())
            {
                try
                {
                    // Only the newest snapshot per product code is kept. HandleMonitor reads this
                    // dictionary, not the queued item.
                    _quoteSnapshotDic[snapshot.ProdCode] = snapshot;

                    UpdateQuoteInfo(snapshot);

                    // A code still waiting in the monitor queue is not added again. Three pushes
                    // for one code before HandleMonitor runs therefore give a single evaluation
                    // against the third snapshot.
                    if (!_updateMonitorInfoGUIBag.Any(p => p == snapshot.ProdCode))
                    {
                        _updateMonitorInfoGUIBag.Add(snapshot.ProdCode);
                    }
                }
                catch(Exception ex)
                {
                    // A failure on one snapshot is logged and the loop goes on, so the consumer
                    // keeps running.
                    TORREBEX.WPF.Core.UcfContext.LogException(ex);
                    LogPlugin.AddLog(string.Format(ConstMessage.MsgSnapshotUpdateException, snapshot.ProdCode, ex.Message), TORREBEX.Log.HSLogLevel.Error);
                }
            }
        }

        /// <summary>
        /// 处理委托更新队列
        /// </summary>
        /// <returns></returns>
        private void HandleEntrust()
        {
            foreach (var entrustInfo in _entrustResponseBag.GetConsumingEnumerable())
            {
                // Updates for orders not placed by this plugin are dropped, which is why the
                // handlers copy FundAccount and AssetProp onto each order.
                if (!DataService.IsPluginEntrust(entrustInfo.FundAccount, entrustInfo.AssetProp, entrustInfo.EntrustNo))
                {
                    continue;
                }

                // Monitors are found by stock code alone. If no monitor exists, monitorInfo stays
                // null and the update is skipped.
                _monitorInfoDic.TryGetValue(entrustInfo.StockCode, out ChaseLimitUpTwoMonitorInfo monitorInfo);

                if (monitorInfo == null) continue;

                // Status '8' completes the monitor. The snapshot subscription is left in place on
                // this path.
                if (entrustInfo.EntrustStatus == '8')
                {
                    var message = ConstMessage.MsgDone;
                    LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringInfo, monitorInfo.StockCode, monitorInfo.StockName, message), TORREBEX.Log.HSLogLevel.Info);
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Completed, message);
                    continue;
                }

                // The string test matches any of the characters '6', '7' or '9'. For example, '9'
                // unsubscribes and uses MsgPartCanceled, while '6' or '7' uses MsgCanceled.
                if ("679".Contains(entrustInfo.EntrustStatus))
                {
                    CancelSubscribeSnapshot(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));

                    var message = entrustInfo.EntrustStatus == '9' ? ConstMessage.MsgPartCanceled : ConstMessage.MsgCanceled;
                    monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, message);
                    LogPlugin.AddLog(string.Format(ConstMessage.MsgStockMonitoringInfo, monitorInfo.StockCode, monitorInfo.StockName, message), TORREBEX.Log.HSLogLevel.Info);
                }
            }
        }

        /// <summary>
        /// 处理监控队列
        /// </summary>
        private void HandleMonitor()
        {
            // Each queued code is evaluated under _monitorInfosLock, so snapshotPipe never runs
            // while a start or stop is changing monitor state.
            foreach (var prodCode in _updateMonitorInfoGUIBag.GetConsumingEnumerable())
            {
                try
                {
                    lock (_monitorInfosLock)
                    {
                        // The snapshot is read from the dictionary at processing time, so the
                        // newest data is used even if later pushes arrived after the code was
                        // queued.
                        _quoteSnapshotDic.TryGetValue(prodCode, out QuoteSnapshot snapshot);

                        if (snapshot == null) continue;

                        //是否启用集合竞价
                        if (!_parameter.EnableCallAuction && snapshot.TradeStatus != TradeStatus.Opened)
                        {
                            // With call auction disabled, snapshots whose TradeStatus is not
                            // Opened are ignored, so no action is taken before continuous trading.
                            continue;
                        }

                        //追涨停封板
                        snapshotPipe(snapshot);
                    }
                }
                catch(Exception ex)
                {
                    // Exceptions from snapshotPipe are caught per code, so one failing stock does
                    // not end the monitor loop.
                    TORREBEX.WPF.Core.UcfContext.LogException(ex);
                    LogPlugin.AddLog(string.Format(ConstMessage.MsgMonitoringException, prodCode, ex.Message), TORREBEX.Log.HSLogLevel.Error);
                }
            }
        }

        #endregion
    }
}
