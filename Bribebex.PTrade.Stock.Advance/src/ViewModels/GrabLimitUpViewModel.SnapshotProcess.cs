/*
 * Turns incoming quote snapshots into grab-limit-up monitoring and automatic forbidding of stock
 * codes. ProcessSnapshot keeps the first snapshot seen for each code as a baseline in
 * _snapshotDict and opens an automatic monitor when a later snapshot reaches the limit and that
 * baseline did not. It also feeds updates to user-defined (custom) monitors. DetectAutoForbid runs
 * on monitors that have reached Triggered status. Once enough trading seconds have passed since
 * the trigger and the first bid level is at or below the set closure value, it moves the code from
 * the monitor lists to the forbid list and cancels the triggered entrusts. Monitor lists and
 * dictionaries are shared across three 2-second timers, so list changes are wrapped in the
 * matching lock.
 */
using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 快速抢板插件
    /// </summary>
    public partial class GrabLimitUpViewModel : ToolPlugin
    {
        #region 事件处理
        /// <summary>
        /// 处理行情逻辑
        /// </summary>
        /// <param name="snapshot"></param>
        private void ProcessSnapshot(QuoteSnapshot snapshot)
        {
            // Only automatic monitoring depends on IsMonitoring; custom monitors below are updated
            // whether or not it is on.
            if (IsMonitoring)
            {
                // A snapshot counts as limit-up either by QuoteHelper's own test or by reaching
                // the configured rise percentage (see IsReachedLimit).
                var isLimitUp =QuoteHelper.IsLimitUp(snapshot) || IsReachedLimit(snapshot);
                //处理备选数据
                if (!_snapshotDict.ContainsKey(snapshot.ProdCode))
                {
                    if (isLimitUp)
                    {
                        var msg = $"{snapshot.ProdCode}三档及以上行情更新，进入涨停备选池";
                        LogPlugin.AddLog(msg);
                        LogInfo($"{msg}；最新价：{snapshot.LastPrice},涨停价：{snapshot.UpPrice},买一价：{snapshot.OfferInfos[0].Price}");
                    }
                    // Only the first snapshot seen for a code is stored, and it serves as the
                    // baseline for the comparison below.
                    _snapshotDict.TryAdd(snapshot.ProdCode, snapshot);
                }
                var originalSnapshot = snapshot;
                // A new automatic monitor is considered only for codes without one and only
                // against the stored baseline.
                if(!_monitorInfoDict.ContainsKey(snapshot.ProdCode) && _snapshotDict.TryGetValue(snapshot.ProdCode,out originalSnapshot))
                {
                    var prevIsLimitUp = QuoteHelper.IsLimitUp(originalSnapshot) || IsReachedLimit(originalSnapshot);
                    // Monitoring opens on a move into limit-up: the current snapshot is at the
                    // limit and the baseline was not.
                    if (isLimitUp && !prevIsLimitUp)
                    {
                        var info = new GrabLimitUpMonitorInfo(_parameter, snapshot);
                        // StartMonitor may complete the monitor at once if the code has already
                        // triggered, but the info is still added to both the list and the
                        // dictionary.
                        StartMonitor(info);
                        lock (_monitorLock)
                        {
                            MonitorInfos.Add(info);
                        }
                        _monitorInfoDict.TryAdd(info.StockCode, info);
                    }
                    else
                    {
                        originalSnapshot = snapshot;
                    }
                }

                if (_monitorInfoDict.TryGetValue(snapshot.ProdCode, out var monitorInfo))
                {
                    // Cancelled or completed monitors no longer receive market updates.
                    if(monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring || monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
                    {
                        monitorInfo.UpdateMarketInfo(snapshot);
                    }
                }
            }
            if (_customMonitorInfoDict.TryGetValue(snapshot.ProdCode, out var customMonitorInfo))
            {
                // The first snapshot after a custom monitor starts is a one-time check: a code
                // already at the limit is cancelled rather than watched.
                if (customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring && !customMonitorInfo.CustomSnapshotInitialed)
                {
                    customMonitorInfo.CustomSnapshotInitialed = true;
                    //判断是否涨停
                    if (QuoteHelper.IsLimitUp(snapshot) || IsReachedLimit(snapshot))
                    {
                        customMonitorInfo.UpdateStatus(GrabLimitUpMonitorStatus.Cancelled);
                        var msg = $"{snapshot.ProdCode}已涨停，取消监控";
                        LogPlugin.AddLog(msg);
                        LogInfo($"{msg}；最新价：{snapshot.LastPrice},涨停价：{snapshot.UpPrice},买一价：{snapshot.OfferInfos[0].Price}");
                    }
                }
                // This re-reads the status, so a monitor cancelled just above gets no update.
                if (customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Monitoring || customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
                {
                    customMonitorInfo.UpdateMarketInfo(snapshot);
                }
            }
        }

        /// <summary>
        /// 自动过撤单扫描
        /// </summary>
        /// <param name="snapshot"></param>
        private void DetectAutoForbid(QuoteSnapshot snapshot)
        {
            LogDebugInfo($"===========开始执行{snapshot.ProdCode}自动封禁检测===========");
            // Custom monitors take precedence: when both kinds exist for a code and the custom one
            // is Triggered, the automatic one is not checked in this pass.
            if (_customMonitorInfoDict.TryGetValue(snapshot.ProdCode, out var customMonitorInfo) && customMonitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
            {
                DetectAutoForbid(snapshot, customMonitorInfo);
                return;
            }
            if (_monitorInfoDict.TryGetValue(snapshot.ProdCode, out var monitorInfo) && monitorInfo.MonitorStatus == GrabLimitUpMonitorStatus.Triggered)
            {
                DetectAutoForbid(snapshot, monitorInfo);
                return;
            }
            LogDebugInfo($"不存在{snapshot.ProdCode}代码的监控信息，跳过自动封禁检测");
        }

        /// <summary>
        /// 自动过撤单
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="info"></param>
        private void DetectAutoForbid(QuoteSnapshot snapshot,GrabLimitUpMonitorInfo info)
        {
            // Each guard below logs the reason it skips and returns, so the order only changes
            // which reason is logged.
            if (info == null)
            {
                LogDebugInfo($"{snapshot.ProdCode}未获取到对应监控信息，跳过自动封禁检测");
                return;
            }
            if (snapshot.TradeStatus != TradeStatus.Trading)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前交易状态为{snapshot.TradeStatus}，跳过自动封禁检测");
                return;
            }
            if (info.MonitorStatus != GrabLimitUpMonitorStatus.Triggered)
            {
                LogDebugInfo($"{snapshot.ProdCode}当前监控状态为{info.MonitorStatus}，跳过自动封禁检测");
                return;
            }
            // Skips when the user's InitDate (compared as an integer in the HSConst day format) is
            // not today's date.
            if (SecuUser.InitDate != int.Parse(DateTime.Now.ToString(HSConst.Format_YYYYMMDD)))
            {
                LogDebugInfo($"{snapshot.ProdCode}当前用户初始化日期{SecuUser.InitDate}与系统当前日期{DateTime.Now.ToString(HSConst.Format_YYYYMMDD)}不一致，跳过自动封禁检测");
                return;
            }
            _triggeredInfoDict.TryGetValue(info.StockCode,out var triggeredInfo);
            // Cancelling needs the entrust numbers recorded at trigger time, so a trigger record
            // without any is skipped.
            if (triggeredInfo == null|| triggeredInfo.EntrustNos==null || triggeredInfo.EntrustNos.Count==0)
            {
                var errorMsg = triggeredInfo == null ? $"{snapshot.ProdCode}未获取到触发时间信息，跳过自动封禁检测" : $"{snapshot.ProdCode}未获取到触发时的委托单信息，跳过自动封禁检测";
                LogDebugInfo(errorMsg);
                return;
            }
            // TriggerTime holds only a time of day, so the parsed DateTime falls on today's date.
            var originalDateTime = DateTime.ParseExact(triggeredInfo.TriggerTime, HSConst.Format_HHMMSS, CultureInfo.CurrentCulture);
            var triggleTimeInterval = GetTriggeredTimeInterval(originalDateTime);
            // Elapsed time is counted in trading seconds by GetTriggeredTimeInterval, then
            // compared with the per-monitor wait.
            if (triggleTimeInterval.DoubleGreaterThanEquals(info.AutoWithdrawWaitTime))
            {
                #region 计算书单金额
                //【获取封单额=委卖一量 * 涨停价 ， 获取封单量=委卖一量（当前位置的满足该条件的量）】
                bool condition = info.ClosureValueType == ClosureValueType.ClosureAmount ? snapshot.BidInfos[0].Amount <= info.ClosureAmount : ((double)(snapshot.BidInfos[0].Amount * snapshot.SharesPerHand * snapshot.BidInfos[0].Price)) <= info.ClosureBalance;
                #endregion
                // Example for the balance type: bid-one amount 500, 100 shares per hand, price
                // 10.00 gives 500,000, which passes when ClosureBalance is 1,000,000 or more.
                if (QuoteHelper.IsLimitUp(snapshot) & condition)
                {
                    var msg = $"{snapshot.ProdCode}已入围自动封单且大于等待时间,判断封单小于设定值,开始过撤单!";
                    LogPlugin.AddLog(msg);
                    LogInfo($"{msg};闭合值类型：{info.ClosureValueType},当前卖一量：{snapshot.BidInfos[0].Amount},设定闭合值量：{info.ClosureAmount},卖一价：{snapshot.BidInfos[0].Price}，设定闭合值额：{info.ClosureBalance}");
                    // Removal from monitoring and adding to the forbid list happen before the
                    // entrusts are cancelled.
                    TriggeredAutoForbid(snapshot, triggeredInfo);
                    CancelTriggeredEntrusts(triggeredInfo);
                }
                else
                {
                    if (!QuoteHelper.IsLimitUp(snapshot))
                    {
                        LogDebugInfo($"{snapshot.ProdCode}当前六档行情不满足涨停行情，跳过自动封禁检测");
                        return;
                    }
                    var debugInfo = $"{snapshot.ProdCode}已入围自动封单且大于等待时间,判断封单大于设定值,跳过自动封禁检测;闭合值类型：{info.ClosureValueType},当前卖一量：{snapshot.BidInfos[0].Amount},设定闭合值量：{info.ClosureAmount},卖一价：{snapshot.BidInfos[0].Price}，设定闭合值额：{info.ClosureBalance}";
                    LogDebugInfo(debugInfo);
                }
            }
            else
            {
                var debugInfo = $"{snapshot.ProdCode}当前入围时间{triggleTimeInterval}秒不满足等待时间{info.AutoWithdrawWaitTime},跳过自动封禁检测;当前时间：{triggleTimeInterval},成交时间：{originalDateTime},过撤单等待时间：{info.AutoWithdrawWaitTime}";
                LogDebugInfo(debugInfo);
            }
        }

        /// <summary>
        /// 获取当前时间至{originalDateTime}的秒数
        /// </summary>
        /// <param name="originalDateTime"></param>
        /// <returns></returns>
        private double GetTriggeredTimeInterval(DateTime originalDateTime)
        {
            // Times are turned into HHMMSS integers so they can be compared with 113000 (11:30:00)
            // and 130000 (13:00:00).
            if (originalDateTime.ToString(HSConst.Format_HHMMSS).CastTo<int>() < 113000)
            {
                if (DateTime.Now.ToString(HSConst.Format_HHMMSS).CastTo<int>() <= 113000)
                {
                    // Both times are in the morning: plain elapsed seconds.
                    return (DateTime.Now - originalDateTime).TotalSeconds;
                }
                else if (DateTime.Now.ToString(HSConst.Format_HHMMSS).CastTo<int>() > 113000)
                {
                    if (DateTime.Now.ToString(HSConst.Format_HHMMSS).CastTo<int>() < 130000)
                    {
                        // Now falls between 11:30 and 13:00, so counting stops at 11:30; example:
                        // trigger 10:00:00 and now 12:00 gives 5400.
                        return (Convert.ToDateTime("11:30:00") - originalDateTime).TotalSeconds;
                    }
                }
                // Now is 13:00 or later, so the 90-minute gap is removed; example: trigger
                // 10:00:00 and now 13:30:00 gives 12600 − 5400 = 7200. A trigger at exactly
                // 11:30:00 skips both branches and uses the last return.
                return (DateTime.Now - originalDateTime).TotalSeconds - (90 * 60);
            }
            else if (originalDateTime.ToString(HSConst.Format_HHMMSS).CastTo<int>() > 113000 && originalDateTime.ToString(HSConst.Format_HHMMSS).CastTo<int>() < 130000)
            {
                if (DateTime.Now.ToString(HSConst.Format_HHMMSS).CastTo<int>() < 130000)
                {
                    // Trigger and now both fall inside the 11:30–13:00 gap: no trading time has
                    // passed.
                    return 0;
                }
                else
                {
                    // Counting starts at 12:59:59; example: now 13:10:00 gives 601 seconds.
                    return (DateTime.Now - Convert.ToDateTime("12:59:59")).TotalSeconds;
                }
            }
            return (DateTime.Now - originalDateTime).TotalSeconds;
        }


        #endregion

        #region 方法

        /// <summary>
        /// 结束指定代码的监控
        /// </summary>
        /// <param name="info"></param>
        private void CompleteMonitor(GrabLimitUpMonitorInfo info)
        {
            // Only the first list entry with a matching code is completed, then the dictionary
            // entry is completed as well.
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var customMonitor = CustomMonitorInfos[i];
                if (customMonitor.StockCode == info.StockCode)
                {
                    customMonitor.CompleteMonitor();
                    break;
                }
            }
            if (_customMonitorInfoDict.TryGetValue(info.StockCode, out var customMonitorInfo))
            {
                customMonitorInfo.CompleteMonitor();
            }
            // Automatic monitors follow the same pattern as custom ones: first list match, then
            // dictionary entry.
            for (int i = 0; i < MonitorInfos.Count; i++)
            {
                if (MonitorInfos[i].StockCode == info.StockCode)
                {
                    MonitorInfos[i].CompleteMonitor();
                    break;
                }
            }
            if (_monitorInfoDict.TryGetValue(info.StockCode, out var monitorInfo))
            {
                monitorInfo.CompleteMonitor();
            }
        }

        /// <summary>
        /// 开启监控
        /// </summary>
        /// <param name="info"></param>
        private void StartMonitor(GrabLimitUpMonitorInfo info)
        {
            //如果当前状态是已触发，是不允许撤销监控
            if (_triggeredInfoDict.ContainsKey(info.StockCode))
            {
                // A code that already triggered is completed rather than restarted, so a fresh
                // limit-up does not arm it again.
                info.CompleteMonitor();
                return;
            }
            info.StartMonitor(); 
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        private void LogInfo(string message)
        {
            LogHelper.LogInfo(string.Format("{0}",message));
        }

        /// <summary>
        /// 输出debug日志
        /// </summary>
        /// <param name="message"></param>
        private void LogDebugInfo(string message)
        {
            // Debug messages are written at info level with a prefix, and only while
            // IsRecordDebugLog is set.
            if (!IsRecordDebugLog)
            {
                return;
            }
            LogHelper.LogInfo(string.Format("{0}", $@"[调试]-{message}"));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Each timer fires every 2000 ms, but none is started here. System.Timers.Timer raises
            // Elapsed on thread-pool threads when no SynchronizingObject is set, which is why
            // shared collections use locks and concurrent dictionaries.
            _monitorTimer = new Timer(2000);
            _monitorTimer.Elapsed += DetectionTimer_Elapsed;
            _refreshTimer = new Timer(2000);
            _refreshTimer.Elapsed += CustomDetectionTimer_Elapsed;
            _withdrawTimer = new Timer(2000);
            _withdrawTimer.Elapsed += AutoForbidTimer_Elapsed;
        }

        /// <summary>
        /// 释放定时器
        /// </summary>
        private void UnInitTimer()
        {
            // Null checks let this run before Init. Timers are stopped and handlers detached, but
            // not disposed.
            if (_monitorTimer != null)
            {
                _monitorTimer.Stop();
                _monitorTimer.Elapsed -= DetectionTimer_Elapsed;
            }
            if (_refreshTimer != null)
            {
                _refreshTimer.Stop();
                _refreshTimer.Elapsed -= CustomDetectionTimer_Elapsed;
            }
            if (_withdrawTimer != null)
            {
                _withdrawTimer.Stop();
                _withdrawTimer.Elapsed -= AutoForbidTimer_Elapsed;
            }
        }

        /// <summary>
        /// 触发自动封禁
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="triggeredInfo"></param>
        private void TriggeredAutoForbid(QuoteSnapshot snapshot, GrabLimitUpTriggeredInfo triggeredInfo)
        {
            //清除监控列表
            #region remove code when triggered in order not to detect it later on the loop
            //清除自选监控
            if (_customMonitorInfoDict.TryGetValue(triggeredInfo.StockCode, out var customMonitorInfo))
            {
                // Every custom entry for the code is removed; i-- keeps the loop from skipping the
                // element that shifts into the removed slot.
                for (var i=0;i< CustomMonitorInfos.Count;i++)
                {
                    var customMonitor=CustomMonitorInfos[i];
                    if (customMonitor.StockCode == triggeredInfo.StockCode)
                    {
                        lock (_customLock)
                        {
                            CustomMonitorInfos.Remove(customMonitor);
                        }
                        i--;
                    }
                }
                // The dictionary is rebuilt from the remaining list so that both hold the same
                // codes after removal.
                _customMonitorInfoDict.Clear();
                //重置自选监控表
                for(var i = 0; i < CustomMonitorInfos.Count; i++)
                {
                    var monitorInfo = CustomMonitorInfos[i];
                    _customMonitorInfoDict.TryAdd(monitorInfo.StockCode, monitorInfo);
                }
            }
            //清除自动监控
            if (_monitorInfoDict.TryGetValue(triggeredInfo.StockCode, out var monitorInfo1))
            {
                // Same removal and rebuild as above, for automatic monitors under _monitorLock.
                for (int i = 0; i < MonitorInfos.Count; i++)
                {
                    var monitorInfo = MonitorInfos[i];
                    if (monitorInfo.StockCode == triggeredInfo.StockCode)
                    {
                        lock (_monitorLock)
                        {
                            MonitorInfos.Remove(monitorInfo);
                        }
                        i--;
                    }
                }
                _monitorInfoDict.Clear();
                //重置自动监控表
                for (var i = 0; i < MonitorInfos.Count; i++)
                {
                    var monitorInfo = MonitorInfos[i];
                    _monitorInfoDict.TryAdd(monitorInfo.StockCode, monitorInfo);
                }
            }
            #endregion
            var forbidInfo = new GrabLimitUpForbidCodeInfo
            {
                StockCode = snapshot.ProdCode,
                StockName = snapshot.Name,
                MarketCode = snapshot.MarketCode,
                ExchangeType = snapshot.MarketCode.MarketCodeToExchangeType(),
                Source = GrabLimitUpForbidCodeInfo.AUTO_FORBID_SOURCE
            };
            // A code already forbidden is not added twice, but the list is still saved and the
            // change notified.
            if (!_forbidCodeInfoDict.ContainsKey(forbidInfo.StockCode))
            {
                _forbidCodeInfoDict.TryAdd(forbidInfo.StockCode, forbidInfo);
                lock (_forbidLock)
                {
                    ForbidCodeInfos.Add(forbidInfo);
                }
            }
            SaveGrabLimitUpForbidInstrument();
            NotifyForbidCodeInfosChanged();
        }

        /// <summary>
        /// 修改参数
        /// </summary>
        /// <param name="isInteractive">是否用户交互</param>
        private void UpdateParameterInfo(bool isInteractive)
        {
            // Removals from MonitorInfos use the same _monitorLock as ProcessSnapshot's additions.
            var lockObj = this._monitorLock;

            //遍历自选监控信息
            for (int i = 0; i < CustomMonitorInfos.Count; i++)
            {
                var info = CustomMonitorInfos[i];
                // Only custom monitors that use the template take the new parameters; the others
                // keep their own.
                if (info.UseTemplate)
                {
                    info.UpdateParameterInfo(_parameter);
                }
            }
            // Pruning happens only when the change is interactive and monitoring is on.
            isInteractive = IsMonitoring && isInteractive;
            //遍历监控信息，并修改
            for (int i = 0; i < MonitorInfos.Count; i++)
            {
                var info = MonitorInfos[i];
                //判断当前是否正在监控，并且用户是否允许强制刷新
                if (isInteractive)
                {
                    var snapshot = info.Snapshot;//获取当前快照
                                                 //判断当前的快照是否还处于涨停状态，如果不是则移除监控
                    if (!QuoteHelper.IsLimitUp(snapshot) && !IsReachedLimit(snapshot))
                    {
                        _monitorInfoDict.TryRemove(info.StockCode, out var value);
                        lock (lockObj)
                        {
                            MonitorInfos.Remove(info);
                        }
                        i--;
                        continue;
                    }
                }
                //更新参数
                info.UpdateParameterInfo(_parameter);
            }
        }

        /// <summary>
        /// 检查用户类型
        /// </summary>
        /// <returns></returns>
        private bool CheckUserType()
        {
            // LoginHelper.CheckUser is asked about the Secu user type; a result of None means no
            // login request is needed and the check passes.
            UserType userType = UserType.Secu;
            userType = LoginHelper.CheckUser(userType);
            if (userType != UserType.None)
            {
                NeedUserMessage message = new NeedUserMessage();
                message.UserType = userType;
                // The result is read right after Publish returns, so it depends on a subscriber
                // setting IsSuccess during the publish.
                EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                return message.IsSuccess;
            }
            return true;
        }

        /// <summary>
        /// 获取融资买入委托类型
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private char GetCreditEntrustType(GrabLimitUpMonitorInfo info)
        {
            // Without credit, '0' is returned. With credit, codes in _marginTargetStocks use the
            // monitor's CrdtBuyEntrustType, and all others get '9'.
            char entrustType = '0';
            if (UseCredit)
            {
                entrustType = _marginTargetStocks.FirstOrDefault(item => item.StockCode == info.StockCode) != null ? info.CrdtBuyEntrustType : '9';
            }
            return entrustType;
        }

        /// <summary>
        /// 判断是否创业/科创板进行调整
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        private bool IsReachedLimit(QuoteSnapshot snapshot)
        {
            bool result;
            // The growth and science-and-technology boards (the quote adapter's CY and KC, told by the
            // code's segment) use GEMUpDownPercent, and every other market uses UpDownPercent.
            // The comparison is greater-or-equal.
            if (QuaberixQuoteAdapter.OnBoard("CY", snapshot.MarketCode, snapshot.ProdCode) || QuaberixQuoteAdapter.OnBoard("KC", snapshot.MarketCode, snapshot.ProdCode))
            {
                result = QuoteHelper.IsReachedLimit(snapshot, (decimal)_parameter.GEMUpDownPercent, TriggerOperator.GreatEqual);
            }
            else
            {
                result = QuoteHelper.IsReachedLimit(snapshot, (decimal)_parameter.UpDownPercent, TriggerOperator.GreatEqual);
            }
            return result;
        }
        #endregion

    }

}
