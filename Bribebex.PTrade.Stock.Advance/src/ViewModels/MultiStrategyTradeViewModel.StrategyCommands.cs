/*
 * Handles the condition-sheet commands of the multi-strategy trade view: creating, editing,
 * starting, pausing and deleting sheets, pausing an APSign strategy for a while, exporting AP and
 * signal data to CSV, and routing strategy logs. Sheets are held both in the TradeInfos collection
 * and in tradeInfoMap, keyed by trade number, and creating or deleting a sheet updates both.
 * Starting a sheet sets it Running and subscribes to quotes for its stock. Pausing drops that
 * subscription only once no running sheet on the stock is left. Each strategy gets a log callback
 * and a key before AddStrategyTriggerDic is called on its sheet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 综合交易
    /// </summary>
    public partial class MultiStrategyTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 设置策略
        /// </summary>
        private void SetStrategy()
        {
            // The new sheet is built only when DialogResult is true, so cancelling or closing the
            // dialog changes nothing.
            var setView = new MultiStrategyConditionSheetSetViewModel();
            WindowManager.ShowDialog(setView);
            if (setView.DialogResult == true)
            {
                // The cap of 200 counts every sheet in TradeInfos, whatever its status. It is
                // checked only after the dialog is confirmed, so input is thrown away once the cap
                // is reached.
                if (TradeInfos.Count >= 200)
                {
                    MessageBox.Error("您新增的条件单数量已到上限(200)，请先清除暂无用处的条件单再进行后续操作。", "JalroVan");
                    return;
                }
                // The trade number is InitDate followed by the sequence padded to five digits, so
                // sequence 7 appends "00007". PadLeft never truncates, so 123456 would append six
                // digits.
                sequenceId++;
                string tradeNo = this.SecuUser.InitDate + sequenceId.ToString().PadLeft(5, '0');
                if (tradeInfoMap.ContainsKey(tradeNo))
                {
                    MessageBox.Error($"条件单{tradeNo}已存在", "JalroVan");
                    // Undoing the increment on a clash keeps the failed number from being used up.
                    sequenceId--;
                    return;
                }
                // A new sheet starts Stopped and checked, and it keeps only the strategies ticked
                // in the dialog.
                MultiStrategyTradeInfo tradeInfo = new MultiStrategyTradeInfo
                {
                    IsChecked = true,
                    TradeNo = tradeNo,
                    StockCode = setView.StockCode,
                    MarketCode = setView.MarketCode,
                    StockName = setView.StockName,
                    ExchangeType = setView.ExchangeType,
                    BuyBalance = setView.BuyBalance,
                    SellAmount = setView.SellAmount,
                    ConditionSheetStatus = ConditionSheetStatus.Stopped,
                    DeadLine = setView.DeadLine,
                    StrategyList = setView.StrategyList.Where(p => p.IsChecked).ToList(),
                    EntrustAmountInterval = setView.EntrustAmountInterval //流程图挂单数量区间
                };
                foreach (var strategy in tradeInfo.StrategyList)
                {
                    // This subscription sends each strategy message through AddLog at Debug level.
                    strategy.LogAction += AddLog;
                    string strategyType = strategy.StrategyType.GetDescription();
                    // For trade number T, type description D, code C and name N, the key is
                    // "策略(T)D_C_N". A BuyAtLimitUpStrategy also gets a suffix chosen by
                    // EnableStrategy1, so its two modes give different keys.
                    strategy.StrategyKey = $"策略({tradeNo}){strategyType}_{tradeInfo.StockCode}_{tradeInfo.StockName}";
                    if (strategy is BuyAtLimitUpStrategy buyAtLimitUpStrategy)
                    {
                        string title = buyAtLimitUpStrategy.EnableStrategy1 ? "附加委托查询" : "额度保护查询";
                        buyAtLimitUpStrategy.StrategyKey += title;
                    }
                }
                // This runs only after every strategy in the final list has its key and log
                // callback.
                tradeInfo.AddStrategyTriggerDic();
                TradeInfos.Add(tradeInfo);
                if (!tradeInfoMap.ContainsKey(tradeNo))
                {
                    tradeInfoMap.Add(tradeNo, tradeInfo);
                }
                LogPlugin.AddLog($"条件单{tradeNo}新增成功", TORREBEX.Log.HSLogLevel.Information);
                if (setView.ImmediateStart)
                {
                    // DeadLine is parsed as an integer, so a non-numeric value makes int.Parse
                    // throw. A deadline equal to InitDate still starts. An earlier one leaves the
                    // sheet added but Stopped, with an Error log.
                    if (int.Parse(tradeInfo.DeadLine) < this.SecuUser.InitDate)
                    {
                        LogPlugin.AddLog($"条件单{tradeNo}时间大于截至日期", TORREBEX.Log.HSLogLevel.Error);
                    }
                    else
                    {
                        tradeInfo.ConditionSheetStatus = ConditionSheetStatus.Running;
                        QuoteSubscribe(tradeInfo.StockCode, tradeInfo.ExchangeType);
                        // Unchecking a started sheet keeps a later batch Start or Stop from
                        // picking it up again by accident.
                        tradeInfo.IsChecked = false;
                        LogPlugin.AddLog($"条件单{tradeNo}已启动", TORREBEX.Log.HSLogLevel.Information);
                    }
                }
                RefreshList();
            }
        }

        /// <summary>
        /// 编辑策略
        /// </summary>
        private void EditStrategy(MultiStrategyTradeInfo tradeInfo)
        {
            // Edits are allowed only when the sheet is not Running, so a running strategy list is
            // never swapped out.
            if (tradeInfo.ConditionSheetStatus == ConditionSheetStatus.Running)
            {
                MessageBox.Info("只有在停止状态下才能修改", "JalroVan");
                return;
            }
            var setView = new MultiStrategyConditionSheetSetViewModel(tradeInfo);
            WindowManager.ShowDialog(setView);
            // Changes go to the instance found in tradeInfoMap by TradeNo, and nothing is applied
            // if that number is absent. Only balance, sell amount, deadline and the strategy list
            // are copied back. Stock, exchange type and entrust interval stay as they were.
            if (setView.DialogResult == true && tradeInfoMap.TryGetValue(tradeInfo.TradeNo, out var oldTradeInfo))
            {
                oldTradeInfo.BuyBalance = setView.BuyBalance;
                oldTradeInfo.SellAmount = setView.SellAmount;
                oldTradeInfo.DeadLine = setView.DeadLine;
                oldTradeInfo.StrategyList = setView.StrategyList.Where(p => p.IsChecked).ToList();
                foreach (var strategy in oldTradeInfo.StrategyList)
                {
                    // The handler is added only when LogAction is null, so a strategy that already
                    // has a callback is not subscribed twice.
                    if (strategy.LogAction == null) strategy.LogAction += AddLog;
                    string strategyType = strategy.StrategyType.GetDescription();
                    strategy.StrategyKey = $"策略({oldTradeInfo.TradeNo}){strategyType}_{oldTradeInfo.StockCode}_{oldTradeInfo.StockName}";
                    if (strategy is BuyAtLimitUpStrategy buyAtLimitUpStrategy)
                    {
                        string title = buyAtLimitUpStrategy.EnableStrategy1 ? "附加委托查询" : "额度保护查询";
                        buyAtLimitUpStrategy.StrategyKey += title;
                    }
                }
                oldTradeInfo.AddStrategyTriggerDic();
                // StrategyInfos is replaced with a new collection so the detail list shows the
                // edited strategies.
                StrategyInfos = new ObservableCollection<IStrategy>(oldTradeInfo.StrategyList);
                LogPlugin.AddLog($"条件单{oldTradeInfo.TradeNo}修改成功", TORREBEX.Log.HSLogLevel.Information);
                if (setView.ImmediateStart)
                {
                    if (int.Parse(oldTradeInfo.DeadLine) < this.SecuUser.InitDate)
                    {
                        LogPlugin.AddLog($"条件单{oldTradeInfo.TradeNo}时间大于截至日期", TORREBEX.Log.HSLogLevel.Error);
                    }
                    else
                    {
                        oldTradeInfo.ConditionSheetStatus = ConditionSheetStatus.Running;
                        QuoteSubscribe(oldTradeInfo.StockCode, oldTradeInfo.ExchangeType);
                        oldTradeInfo.IsChecked = false;
                        LogPlugin.AddLog($"条件单{oldTradeInfo.TradeNo}已启动", TORREBEX.Log.HSLogLevel.Information);
                    }
                }
                RefreshList();
            }
        }

        /// <summary>
        /// 展开查看子策略详情
        /// </summary>
        private void ExpandStrategyInfo(MultiStrategyTradeInfo tradeInfo)
        {
            // A new collection is built from the sheet's list each time, so the detail view shows
            // the current strategies.
            StrategyInfos = new ObservableCollection<IStrategy>(tradeInfo.StrategyList);
        }

        /// <summary>
        /// 开始条件单
        /// </summary>
        private void StartStrategy()
        {
            // Start, Stop and Delete all act only on the checked sheets.
            var tradeInfoList = TradeInfos.Where(p => p.IsChecked == true).ToList();
            if (tradeInfoList.Count == 0)
            {
                MessageBox.Info("请勾选条件单", "JalroVan");
                return;
            }
            foreach (var t in tradeInfoList)
            {
                // A sheet that is already running is logged and skipped, and the rest of the batch
                // goes on.
                if (t.ConditionSheetStatus == ConditionSheetStatus.Running)
                {
                    LogPlugin.AddLog($"{t.TradeNo}条件单已经启动", TORREBEX.Log.HSLogLevel.Error);
                    continue;
                }
                if (int.Parse(t.DeadLine) < this.SecuUser.InitDate)
                {
                    LogPlugin.AddLog($"条件单{t.TradeNo}时间大于截至日期", TORREBEX.Log.HSLogLevel.Error);
                    continue;
                }
                t.ConditionSheetStatus = ConditionSheetStatus.Running;
                QuoteSubscribe(t.StockCode, t.ExchangeType);
                t.IsChecked = false;
                LogPlugin.AddLog($"条件单{t.TradeNo}启动", TORREBEX.Log.HSLogLevel.Information);
            }
        }

        /// <summary>
        /// 暂停策略
        /// </summary>
        private void StopStrategy()
        {
            var tradeInfoList = TradeInfos.Where(p => p.IsChecked == true).ToList();
            if (tradeInfoList.Count == 0)
            {
                MessageBox.Info("请勾选条件单", "JalroVan");
                return;
            }
            foreach (var t in tradeInfoList)
            {
                // Sheets that are not running are skipped and stay checked.
                if (t.ConditionSheetStatus != ConditionSheetStatus.Running)
                {
                    continue;
                }
                t.ConditionSheetStatus = ConditionSheetStatus.Stopped;
                // Pausing resets every strategy of the sheet.
                t.StrategyList.ForEach(p => p.Reset());
                // The count runs after this sheet is set Stopped, so it does not count itself. If
                // two running sheets share a stock, pausing the first keeps the subscription and
                // pausing the second drops it.
                if (TradeInfos.Where(p => p.StockCode == t.StockCode && p.ConditionSheetStatus == ConditionSheetStatus.Running).Count() == 0)
                {
                    QuoteUnSubscribe(t.StockCode, t.ExchangeType);
                }
                t.IsChecked = false;
                LogPlugin.AddLog($"条件单{t.TradeNo}暂停成功", TORREBEX.Log.HSLogLevel.Information);
            }
        }

        /// <summary>
        /// 删除策略
        /// </summary>
        private void DeleteStrategy()
        {
            var tradeInfoList = TradeInfos.Where(p => p.IsChecked == true).ToList();
            if (tradeInfoList.Count == 0)
            {
                MessageBox.Info("请勾选条件单", "JalroVan");
                return;
            }
            // A single confirmation covers the whole batch and is asked before any status check.
            if (MessageBox.Confirm("确定要删除停止运行的条件单？", "JalroVan") != MessageBoxResult.Yes)
            {
                return;
            }
            foreach (var t in tradeInfoList)
            {
                // Only Stopped sheets are removed. Running ones get an Error log and stay in both
                // collections.
                if (t.ConditionSheetStatus == ConditionSheetStatus.Stopped)
                {
                    // The sheet is removed from both tradeInfoMap and TradeInfos so the two stay in
                    // step.
                    tradeInfoMap.Remove(t.TradeNo);
                    TradeInfos.Remove(t);
                    LogPlugin.AddLog($"删除条件单{t.TradeNo}成功", TORREBEX.Log.HSLogLevel.Information);
                }
                else
                {
                    LogPlugin.AddLog($"删除前请先明确{t.TradeNo}条件单是否已经成交，再进行删除", TORREBEX.Log.HSLogLevel.Error);
                }
            }
            // The list is refreshed once, after the whole batch.
            RefreshList();
        }

        /// <summary>
        /// 查看APSign
        /// </summary>
        private void ViewAPSign(IStrategy strategy)
        {
            // Strategies of any other type are ignored without a message.
            if (strategy is APSignStrategy apSignStrategy)
            {
                // The check uses the TradeInfo property, not the sheet that owns this strategy. A
                // null TradeInfo counts as not running.
                if (TradeInfo?.ConditionSheetStatus == ConditionSheetStatus.Running)
                {
                    apSignStrategy.IsPausing = true;
                    LogPlugin.AddLog($"策略:{apSignStrategy.StrategyKey} 暂停运行", TORREBEX.Log.HSLogLevel.Information);
                    // The old timer is disposed first, so a repeated call restarts the pause
                    // window instead of stacking timers.
                    apSignStrategy.APStrategyTimer?.Dispose();
                    // 2 * 60 * 1000 is 120000 ms, and with AutoReset false the timer fires once,
                    // two minutes after Start.
                    apSignStrategy.APStrategyTimer = new System.Timers.Timer(2 * 60 * 1000);
                    apSignStrategy.APStrategyTimer.AutoReset = false;
                    // Elapsed is raised on a thread-pool thread, and it clears IsPausing so the
                    // strategy resumes.
                    apSignStrategy.APStrategyTimer.Elapsed += (obj, args) =>
                    {
                        apSignStrategy.IsPausing = false;
                        LogPlugin.AddLog($"策略:{apSignStrategy.StrategyKey} 恢复运行", TORREBEX.Log.HSLogLevel.Information);
                    };
                    apSignStrategy.APStrategyTimer.Start();
                }
                else
                {
                    MessageBox.Info("条件单未开启", "JalroVan");
                }
            }
        }

        /// <summary>
        /// 导出CSV文件
        /// </summary>
        private void ExportCSVFile()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("成交时间", Type.GetType("System.String"));
            dt.Columns.Add("收盘价", Type.GetType("System.String"));
            dt.Columns.Add("开盘价", Type.GetType("System.String"));
            dt.Columns.Add("HP", Type.GetType("System.String"));
            dt.Columns.Add("LP", Type.GetType("System.String"));
            dt.Columns.Add("趋势值", Type.GetType("System.String"));
            dt.Columns.Add("底部信号", Type.GetType("System.String"));
            dt.Columns.Add("关注信号", Type.GetType("System.String"));
            dt.Columns.Add("关注信号备用", Type.GetType("System.String"));
            dt.Columns.Add("出清信号", Type.GetType("System.String"));
            dt.Columns.Add("第一阶段", Type.GetType("System.String"));
            dt.Columns.Add("第二阶段", Type.GetType("System.String"));
            // Rows pair APList and SignList by index, so SignList must hold at least as many items
            // as APList or the indexer throws.
            for (int i = 0; i < APList.Count; i++)
            {
                var item = APList[i];
                var sign = SignList[i];
                dt.Rows.Add(item.Time, item.ClosePrice, item.LP, item.HP, item.PowerValue, item.TrendStatus, sign.BottomValue, sign.AttentionValue, sign.Attention2Value, sign.CleanValue, sign.Stage1Value, sign.Stage2Value);
            }
            // The export name is the StockCode followed by "APSign".
            FileHelper.ExportCSVFile(dt, $"{StockCode}APSign", false);
        }

        /// <summary>
        /// 策略日志
        /// </summary>
        private void AddLog(string message)
        {
            // Every strategy message is logged at Debug level, below the Information and Error
            // entries for sheet actions.
            LogPlugin.AddLog(message, TORREBEX.Log.HSLogLevel.Debug);
        }

        /// <summary>
        /// 清空子策略列表
        /// </summary>
        private void ClearStrategyInfos()
        {
            // The existing collection is cleared in place, while other methods replace
            // StrategyInfos with a new one.
            StrategyInfos.Clear();
        }

        private void RunQueryTradeData()
        {
            // QueryEntrustInfo is handed to TaskHelper.Run, so the caller does not wait for the
            // entrust query.
            TaskHelper.Run<object>(QueryEntrustInfo);
        }
    }
}
