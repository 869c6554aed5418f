using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;
using System.Linq;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Controls;
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多策略量化交易
    /// </summary>
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 执行委托撤销
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        public async Task ExecEntrustInfoWithdraw(MultiStrategyTradeEntrustInfo entrustInfo)
        {
            if (entrustInfo == null)
                return;

            // Orders that are already filled or already cancelled are ignored without any prompt.
            if (!entrustInfo.EntrustQryResponse.CanCancel)
                return;

            // Nothing is sent unless the user explicitly confirms.
            if (MessageBox.Confirm(string.Format("确定要撤销单据编号:{0}?", GetEntrustNoView(entrustInfo.EntrustQryResponse.EntrustNo)), "黍贝多策略交易") != MessageBoxResult.Yes)
                return;

            var response = await WithdrawEntrust(entrustInfo.EntrustQryResponse);
            if (response.HasError)
                MessageBox.Error(response.ErrorInfo, "委托撤销失败");
            else
                MessageBox.Success("委托撤销成功", "黍贝多策略交易");
        }

        /// <summary>
        /// 执行批量委托撤销
        /// </summary>
        /// <returns></returns>
        public async Task ExecBatchEntrustInfoWithdraw()
        {
            if (MessageBox.Confirm("确定要批量撤销可撤委托单？", "黍贝多策略交易") != MessageBoxResult.Yes)
                return;

            var entrustInfos = new List<MultiStrategyTradeEntrustInfo>();
            lock (PanelLockObj)
            {
                // The cancellable set is copied under the panel lock, so the awaited batch call
                // below runs without holding the lock.
                entrustInfos = EntrustInfos.ToList().FindAll(Filter);
            }

            if (entrustInfos.Count == 0)
            {
                MessageBox.Info("无可撤委托单", "信息提示");
                return;
            }

            string resultInfo = string.Empty;
            // After the empty check above, this branch is always taken.
            if (entrustInfos.Count > 0)
            {
                var withdrawRequests = entrustInfos.Select(ToWithdrawRequest).ToList();
                var response = await SecuUser.BatchWithdraw(withdrawRequests);
                if (response.HasError)
                    resultInfo = string.Format("委托撤销失败：{0}", response.ErrorInfo);
                else
                    resultInfo = string.Format("成功批量撤销 {0} 个委托单。", response.Response.SuccessNum);
            }

            MessageBox.Info(resultInfo, "信息提示");
        }

        /// <summary>
        /// 查询委托信息
        /// </summary>
        /// <returns></returns>
        public async Task QueryEntrustInfo()
        {
            // IsIdle stays false while the query and rebuild run.
            IsIdle = false;
            Predicate<EntrustQryResponse> match = EntrustQryFilter;
            await SecuUser.TradeData.QueryEntrustInfo();
            var entrustInfos = SecuUser.TradeData.GetEntrustInfos(match);
            lock (PanelLockObj)
            {
                EntrustInfos.Clear();
                List<MultiStrategyTradeEntrustInfo> list = new List<MultiStrategyTradeEntrustInfo>();
                foreach (EntrustQryResponse entrustInfo in entrustInfos)
                {
                    // Only orders recorded in EntrustDetailDic belong to this panel. All other
                    // orders of the account are skipped.
                    if (!EntrustDetailDic.ContainsKey(entrustInfo.EntrustNo)) continue;

                    var multiStrategyTradeEntrustInfo = new MultiStrategyTradeEntrustInfo();
                    multiStrategyTradeEntrustInfo.TradeNo = EntrustDetailDic[entrustInfo.EntrustNo].TradeNo;
                    multiStrategyTradeEntrustInfo.StrategyName = EntrustDetailDic[entrustInfo.EntrustNo].StrategyName;
                    multiStrategyTradeEntrustInfo.EntrustQryResponse = entrustInfo;
                    list.Add(multiStrategyTradeEntrustInfo);
                    // The detail entry keeps the latest query response, so later cancels see the
                    // current CanCancel state.
                    EntrustDetailDic[entrustInfo.EntrustNo].EntrustQryResponse = entrustInfo;
                }

                // The collection is replaced rather than refilled, so bindings that hold the old
                // instance see only the Clear.
                EntrustInfos = new ObservableCollection<MultiStrategyTradeEntrustInfo>(list);
            }

            IsIdle = true;
        }

        /// <summary>
        /// 暂停老的交易信号策略
        /// </summary>
        /// <param name="tradeInfo"></param>
        /// <param name="snapshot"></param>
        public void SuspendOldApSignStrategy(MultiStrategyTradeInfo tradeInfo, QuoteSnapshot snapshot)
        {
            foreach (var strategyKey in tradeInfo.StrategyTriggerDic.Keys)
            {
                // Any key that contains the prefix, not only one that starts with it, is treated
                // as a signal strategy.
                if (strategyKey.Contains(ApSignStrategyKeys.Prefix))
                {
                    var apSignStrategy = tradeInfo.GetApSignStrategy(strategyKey);

                    //将老的交易信号策略暂停，防止交易信号策略恢复正常的时候发送交易指令混乱
                    apSignStrategy.IsPausing = true;
                    LogPlugin.AddLog($"策略[{apSignStrategy.StrategyKey}]将触发器重置为false", TORREBEX.Log.HSLogLevel.Warning);
                    // The resume handler un-pauses the strategy only while the condition sheet is
                    // running. The timer is stopped and disposed only in that case, so otherwise
                    // the strategy stays paused.
                    apSignStrategy.APStrategyTimer.Elapsed += OnResumeTimerElapsed;

                    void OnResumeTimerElapsed(object s, ElapsedEventArgs e)
                    {
                        if (tradeInfo?.ConditionSheetStatus == ConditionSheetStatus.Running)
                        {
                            apSignStrategy.IsPausing = false;
                            LogPlugin.AddLog($"策略[{apSignStrategy.StrategyKey}]从暂停状态下恢复正常", TORREBEX.Log.HSLogLevel.Warning);
                            apSignStrategy.APStrategyTimer.Stop();
                            apSignStrategy.APStrategyTimer.Dispose();
                        }
                    }
                }
            }
        }

        public void OnQuoteSnapshotChanged(object sender, EventArgs e)
        {
            var snapshot = (QuoteSnapshot)sender;
            foreach (var info in TradeInfoDic.Values.Where(a => a.StockCode == ((QuoteCode)snapshot).ProdCode && a.ConditionSheetStatus == ConditionSheetStatus.Running))
            {
                // The async lambda is not awaited by ForEach. All strategies of a trade are
                // evaluated concurrently, and this handler returns before any order completes.
                info.Strategies.ForEach(async strategy =>
                {
                    if (!strategy.NeedCallAution)
                    {
                        // Strategies that don't need the call auction ignore call-auction
                        // snapshots and any snapshot stamped before 09:30 today.
                        if (QuoteHelper.IsCallAuction(snapshot) || snapshot.DataTime < DateTime.Today.AddHours(9).AddMinutes(30))
                            return;
                    }

                    if (strategy is APSignStrategy apSignStrategy && apSignStrategy.IsPausing)
                        return;

                    // Every strategy key must already be present in StrategyTriggerDic. A missing
                    // key throws from the indexer inside the un-awaited lambda.
                    if (info.StrategyTriggerDic[strategy.StrategyKey])
                        return;

                    var beginTime = strategy.BeginTime.ToString("yMdHms");
                    var endTime = strategy.EndTime.ToString("yMdHms");
                    var currTime = DateTime.Now.ToString("yMdHms");
                    // Begin, end and current times are formatted the same way and compared as
                    // integers. Outside that window the strategy only logs and does nothing.
                    if (int.Parse(currTime) < int.Parse(beginTime) || int.Parse(currTime) > int.Parse(endTime))
                    {
                        PanelLogMessage($"策略[{strategy.StrategyKey}]--当前时间：{currTime} 超过TA模式计算时段：{beginTime}-{endTime}");
                        return;
                    }

                    if (!strategy.Verify(snapshot))
                        return;

                    LogPlugin.AddLog($"策略[{strategy.StrategyKey}]触发...", TORREBEX.Log.HSLogLevel.Warning);
                    // The trigger flag is set before the order is awaited, so quote updates that
                    // arrive while the order is in flight skip this strategy. If the trade returns
                    // false, the flag and status are reset so the strategy can fire again.
                    info.StrategyTriggerDic[strategy.StrategyKey] = true;
                    strategy.StrategyStatus = StrategyStatus.Triggerd;
                    if (!await Trade(info, strategy, snapshot))
                    {
                        info.StrategyTriggerDic[strategy.StrategyKey] = false;
                        strategy.StrategyStatus = StrategyStatus.NotTriggerd;
                    }
                });
            }
        }

        public async Task<bool> Trade(MultiStrategyTradeInfo info, IStrategy strategy, QuoteSnapshot snapshot)
        {
            int position = SecuUser.TradeData.Positions.FindAll(a => a.StockCode == info.StockCode && a.ExchangeType == info.ExchangeType)
                .Sum(a => a.Usable);
            if (strategy.NeedSupplement)
            {
                var gapTime = strategy.EndTime - DateTime.Now;
                // Once past EndTime, a confirmation task is sent with the number of whole seconds
                // elapsed since EndTime. The method then returns false, so the caller clears the
                // trigger.
                if (gapTime.TotalMilliseconds <= 0)
                {
                    gapTime = DateTime.Now - strategy.EndTime;

                    //确认单
                    TradeTask task = new TradeTask();
                    var variables = Bribebex.PTrade.Helpers.ClosedRangeHelper.GetRangeVariables(strategy.SupplementParams, (int)gapTime.TotalSeconds, 0);
                    foreach (var variable in variables)
                    {
                        task.Params.AddVariable(variable);
                    }

                    await SecuUser.InputConfirm(info.StockCode, snapshot.BuyPrice[0], task, false);
                    return false;
                }
                else
                {
                    // Before EndTime, CacheList is filled once with one false per whole remaining
                    // second. For example, 90.6 s left gives 90 entries. A non-empty list is left
                    // as it is.
                    if (Math.Round(gapTime.TotalSeconds) > 0 && strategy.CacheList.Count == 0)
                    {
                        for (int i = 1; i <= (int)gapTime.TotalSeconds; i++)
                        {
                            strategy.CacheList.Add(false);
                        }
                    }
                }
            }

            var enableBuyResponse = await SecuUser.EnableBuyQryReq(info.StrategyName, info.StockCode, snapshot.BuyPrice[0]);
            // If the planned amount (price × count) differs from the enabled balance by more than
            // 0.1, the count is rebuilt from the balance and rounded down to a lot of 100. For
            // example, a balance of 10,050 at price 12.3 gives 817, which becomes 800.
            if (Math.Abs(info.TradePrice * info.TradeCount - enableBuyResponse.Response.GetEnableBalance()) > 0.1)
            {
                double gii = info.TradeCount * info.TradePrice;
                info.TradeCount = (int)(enableBuyResponse.Response.GetEnableBalance() / info.TradePrice);
                info.TradeCount = info.TradeCount / 100 * 100;
                LogPlugin.AddLog(string.Format("{0}-{1}-{2}，{3}-份额更新,{4}-更新到-{5}-", info.StrategyCode, info.StockCode, info.StockName, gii, enableBuyResponse.Response.GetEnableBalance(), info.TradeCount), TORREBEX.Log.HSLogLevel.Error);
            }

            TradeTask tradeTask = new TradeTask();
            List<TradeTaskStrategy> variableExternalFactors = new List<TradeTaskStrategy>();
            variableExternalFactors.Add(new TradeTaskStrategy((EtradeStrategy)strategy.StrategyType, strategy.StrategyKey, strategy.StrategyKey)
            {
                EtradeStragey = new EtradeStragey(strategy.Formula, strategy.StrategyKey == PriceStrategyKeys.FixedPrice ? "定价" : "策略", snapshot)
                {
                    BuySell = EntrustBs.Buy,
                    ConditionResult = true,
                    Price = snapshot.BuyPrice[0]
                }
            });
            tradeTask.Direction = "买";
            tradeTask.Params.Strategies.AddRange(variableExternalFactors);

            // A sell uses the whole usable position summed over every matching position row. A buy
            // uses the remaining TradeCount. A quantity of zero places no order and returns false.
            int entrustQty = info.IsSellStrategy ? position : info.TradeCount;
            if (entrustQty > 0)
            {
                var response = await SecuUser.Entrust(info.StockCode, info.IsSellStrategy ? EntrustBs.Sell : EntrustBs.Buy, snapshot.BuyPrice[0], entrustQty, info.UseMkt ? EntrustProp.MarketPrice : EntrustProp.LimitPrice, tradeTask);
                if (response.HasError)
                {
                    LogPlugin.AddLog(string.Format("{0}{1}{2}{3}股失败！,{4}", info.StockCode, info.StockName, info.IsSellStrategy ? "卖出" : "买入", info.TradeCount, response.ErrorInfo), TORREBEX.Log.HSLogLevel.Error);
                    APKernelV3.ReportTradeResult(info.ExchangeType, info.StockCode, info.IsSellStrategy ? "sell" : "buy", response.ErrorInfo, "委托");
                }
                else
                {
                    // Only a successful entrust reduces the remaining count, so a later trigger
                    // buys just what is left.
                    info.TradeCount -= entrustQty;
                    LogPlugin.AddLog(string.Format("{0}{1}{2}{3}股成功！流水号：{4}", info.StockCode, info.StockName, info.IsSellStrategy ? "卖出" : "买入", entrustQty, response.Response.LocalOrderID), TORREBEX.Log.HSLogLevel.Info);
                    APKernelV3.ReportTradeResult(info.ExchangeType, info.StockCode, info.IsSellStrategy ? "sell" : "buy", "成功", "委托");
                    return true;
                }
            }
            return false;
        }
    }
}
