/*
 * Runs a plugin screen that starts and stops a server-side monitored trade for "HA002" and sends
 * that strategy's parameters. On opening, a one-shot thread-pool timer fires at once. Each firing
 * fills the strategy list if it is empty, polls the template status and then re-arms the timer for
 * 30 seconds, so polling is a chain of single shots rather than a periodic timer. MonitorCommand
 * runs StartMonitor or StopMonitor on a background task, and both re-arm the timer at zero so the
 * next poll sets MonitorState and tradeId again. When tradeId changes, it is copied to
 * QuantizationStatic.StrategyMallTradeId and a StrategyMallTradeMessage is published.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as IPlugin under a string contract. NonShared gives each import its own instance,
    /// so the timer, tradeId and busy flag belong to one screen.
    /// </summary>
    [Export("HAStrategyMallTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class HAStrategyMallTradeViewModel : Plugin
    {
        /// <summary>
        /// Created with both times infinite, so it stays idle until AutoRefreshTimerStart sets a
        /// due time. It is never given a period, so each firing re-arms it once.
        /// </summary>
        private System.Threading.Timer autoRefreshTimer = null;
        /// <summary>
        /// Id of the trade reported as monitored, or null when there is none. CheckMonitor compares
        /// against it so messages go out only when the id changes.
        /// </summary>
        private string tradeId = null;
        /// <summary>
        /// Set before a start or stop task is queued and cleared in that task's finally block, so
        /// clicks during a request are dropped. It is volatile because the task clears it on
        /// another thread.
        /// </summary>
        private volatile bool monitorBusy = false;
        /// <summary>
        /// Serialises timer callbacks. A callback re-armed at zero by StartMonitor or StopMonitor
        /// while an earlier one is still running waits here instead of polling at the same time.
        /// </summary>
        private readonly object refreshLock = new object();

        public HAStrategyMallTradeViewModel()
        {
            // Starts empty so that CheckMallStrategyList fills it on the first poll.
            MallStrategyList = new List<KeyValuePair<string, string>>();
        }

        public override void OnOpened()
        {
            MonitorState = "无监控";
            IsCanModify = false;

            // The null check makes repeated OnOpened calls reuse one timer, so only the first
            // opening triggers an immediate poll. A due time of 0 runs that poll at once on a pool
            // thread.
            if (autoRefreshTimer == null)
            {
                autoRefreshTimer = new System.Threading.Timer(AutoRefreshTimer, null, Timeout.Infinite, Timeout.Infinite);
                AutoRefreshTimerStart(0);
            }
        }

        #region 监控界面

        public string MonitorState
        {
            get { return GetValue<string>(() => MonitorState); }
            set { SetValue(() => MonitorState, value); }
        }

        public string MonitorPrompt
        {
            get { return GetValue<string>(() => MonitorPrompt); }
            set { SetValue(() => MonitorPrompt, value); }
        }


        public bool IsCanModify
        {
            get { return GetValue<bool>(() => IsCanModify); }
            set { SetValue(() => IsCanModify, value); }
        }

        public IList<KeyValuePair<string, string>> MallStrategyList
        {
            get { return GetValue<IList<KeyValuePair<string, string>>>(() => MallStrategyList); }
            set { SetValue(() => MallStrategyList, value); }
        }

        public KeyValuePair<string, string> MallStrategy
        {
            get { return GetValue<KeyValuePair<string, string>>(() => MallStrategy); }
            set { SetValue(() => MallStrategy, value); }
        }

        public ICommand MonitorCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The state is set to "无监控" before the background call; clicks while a
                    // request is in flight are ignored, and the real status comes back from the
                    // next CheckMonitor.
                    if (monitorBusy)
                    {
                        return;
                    }
                    // Only "监控中" leads to a stop, and "无监控" or "监控出错" lead to a start. Any other
                    // status text from the server makes the click do nothing.
                    if (MonitorState == "监控中")
                    {
                        MonitorState = "无监控";
                        MonitorPrompt = "正在撤销监控……";
                        monitorBusy = true;
                        // StopMonitor runs off the UI thread. The finally block clears the busy
                        // flag even if the API call throws.
                        System.Threading.Tasks.Task.Run(() => { try { StopMonitor(); } finally { monitorBusy = false; } });
                    }
                    else if (MonitorState == "无监控" || MonitorState == "监控出错")
                    {
                        MonitorState = "无监控";
                        MonitorPrompt = "正在发起监控……";
                        monitorBusy = true;
                        Task.Run(() => { try { StartMonitor(); } finally { monitorBusy = false; } });
                    }
                });
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The re-arm comes after both checks, so the next poll is
        /// timed 30 seconds from the end of this one. A throw from either check skips the re-arm.
        /// </summary>
        private void AutoRefreshTimer(object state)
        {
            lock (refreshLock)
            {
                CheckMallStrategyList();
                CheckMonitor();

                AutoRefreshTimerStart(30000);
            }
        }

        /// <summary>
        /// 开始自动刷新。
        /// </summary>
        private void AutoRefreshTimerStart(int dueTime = 30 * 1000)
        {
            // The null-conditional call does nothing before the timer exists. A period of
            // Timeout.Infinite keeps each arming a single shot, and a later Change replaces any
            // pending due time.
            autoRefreshTimer?.Change(dueTime, Timeout.Infinite);
        }

        private void CheckMallStrategyList()
        {
            // The list is filled once. After the first poll the count is 1, and later polls return
            // here.
            if (MallStrategyList.Count > 0)
            {
                return;
            }

            // A fixed single-entry list, so the check below always selects that entry. Its Value
            // becomes the start of the trade name in StartMonitor.
            MallStrategyList = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("strategy1", "尾盘买入") };
            if (MallStrategyList.Count > 0)
            {
                MallStrategy = MallStrategyList[0];
            }
        }

        /// <summary>
        /// 校验监控状态。
        /// </summary>
        private void CheckMonitor()
        {
            var result = QuantizationStatic.GetApi().TradeTemplateStatusQuery("HA002", null);
            // The query succeeds only when ErrorNo is zero and Result is non-null. Otherwise the
            // else branch shows the error and locks editing.
            if (result.ErrorNo == 0 && result.Result != null)
            {
                // The server's trade_status string is shown as is, which is why MonitorCommand
                // compares it with fixed texts.
                MonitorState = result.Result.trade_status;
                // 开始监控。
                if (MonitorState == "监控中")
                {
                    // 开始监控。
                    if (tradeId != result.Result.trade_id)
                    {
                        tradeId = result.Result.trade_id;
                        // 切换到用户下单界面。
                        QuantizationStatic.StrategyMallTradeId = tradeId;
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(tradeId, false, DateTime.Today));
                    }
                    // Parameters are locked while monitoring runs and unlocked when it is not.
                    IsCanModify = false;
                    MonitorPrompt = "监控启动成功";
                }
                // 停止监控。
                else
                {
                    // Any status other than "监控中" clears a cached id and announces null once.
                    if (tradeId != null)
                    {
                        tradeId = null;
                        // 切换到用户下单界面。
                        QuantizationStatic.StrategyMallTradeId = tradeId;
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(tradeId, false, DateTime.Today));
                    }
                    MonitorPrompt = "";
                    IsCanModify = true;
                }
            }
            else
            {
                // On a failed query the cached tradeId is left unchanged. The state shows "无监控",
                // so the next click tries a start.
                IsCanModify = false;
                MonitorState = "无监控";
                MonitorPrompt = "监控出错。" + result.ErrorInfo;
            }
        }

        /// <summary>
        /// 停止监控。
        /// </summary>
        private void StopMonitor()
        {
            // Uses the id cached by CheckMonitor or StartMonitor. Success is judged by the Status
            // text "success", not by ErrorNo.
            var result = QuantizationStatic.GetApi().StopTrade(tradeId);
            if (result.Status == "success")
            {
                tradeId = null;
                QuantizationStatic.StrategyMallTradeId = tradeId;
                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(null, false, DateTime.Today));
            }
            else
            {
                MessageBox.Error("停止监控失败，" + result.Message, "出错啦！");
            }
            // Re-arms at zero on every outcome, so an immediate poll replaces the "无监控"
            // placeholder set by the command with the server's status.
            AutoRefreshTimerStart(0);
        }

        /// <summary>
        /// 启动监控。
        /// </summary>
        private void StartMonitor()
        {
            // 提交触发型条件。
            var conditions = QuantizationStatic.GetApi().StrategyMallParamsAdd("HA002", "conditions", "");
            // The three calls are chained: each step runs only if the one before it succeeded, and
            // each failure shows its own message.
            if (conditions.ErrorNo == 0)
            {
                // 提交交易模板。
                var strategy = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("HA002");
                // A null or empty strategy_id counts as failure because AddTrade is passed that
                // id.
                if (strategy.ErrorNo == 0 && strategy.Result != null && strategy.Result.strategy_id != null && strategy.Result.strategy_id != "")
                {
                    // 发起实盘下单。
                    var trade = QuantizationStatic.GetApi().AddTrade(MallStrategy.Value + DateTime.Now.ToString(), "HA002", strategy.Result.strategy_id, "2", "BUY", null, null, "auto", null, "Y", "Y", null);
                    // On success, Message carries the new trade id. The trade name passed above is
                    // MallStrategy.Value followed by DateTime.Now.ToString() in the current
                    // culture.
                    if (trade.Status == "success")
                    {
                        tradeId = trade.Message;
                        QuantizationStatic.StrategyMallTradeId = tradeId;
                        IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(tradeId, false, DateTime.Today));
                    }
                    else
                    {
                        tradeId = null;
                        MessageBox.Error("发起实盘下单失败，" + trade.Message, "出错啦！");
                    }
                }
                else
                {
                    MessageBox.Error("提交交易模板失败，" + strategy.ErrorInfo, "出错啦！");
                }
            }
            else
            {
                MessageBox.Error("提交触发型条件失败，" + conditions.ErrorInfo, "出错啦！");
            }
            // Also re-arms at zero on every path, so the next poll shows whatever status the
            // server now holds.
            AutoRefreshTimerStart(0);
        }

        #endregion 监控界面


        #region 参数设置

        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        public string StockCodeEx
        {
            get { return GetValue<string>(() => StockCodeEx); }
            set { SetValue(() => StockCodeEx, value); }
        }
        public string StockName
        {
            get { return GetValue<string>(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        public QuoteCode QuoteCode
        {
            get { return GetValue<QuoteCode>(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public DelegateCommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(StockCodeSelectedExecute); }
        }
        public DelegateCommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(StockCodeChangedExecute); }
        }
        public DelegateCommand StockAddCommand
        {
            get { return new DelegateCommand(StockAddExecute); }
        }

        /// <summary>
        /// Builds StockCodeEx as ProdCode + "." + Mic, so ProdCode "123456" with Mic "XSHG" gives
        /// "123456.XSHG", then reads the name from a snapshot. A null snapshot keeps the previous
        /// StockName, and any exception clears both fields.
        /// </summary>
        private void StockCodeSelectedExecute()
        {
            try
            {
                if (QuoteCode != null)
                {
                    StockCodeEx = QuoteCode.ProdCode + "." + QuoteCode.Mic;
                    var snap = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.Mic, null);
                    if (snap != null)
                    {
                        StockName = snap.Name;
                    }
                }
                else
                {
                    StockCodeEx = "";
                    StockName = "";
                }
            }
            catch
            {
                // 查询出错时清空代码和名称。
                StockCodeEx = "";
                StockName = "";
            }
        }
        /// <summary>
        /// Same lookup as the selection handler, but it runs only while the selected QuoteCode's
        /// ProdCode equals the typed StockCode. A mismatch clears both fields, so StockAddExecute
        /// would send empty values rather than those of another code.
        /// </summary>
        private void StockCodeChangedExecute()
        {
            try
            {
                if (QuoteCode != null && QuoteCode.ProdCode == StockCode)
                {
                    StockCodeEx = QuoteCode.ProdCode + "." + QuoteCode.Mic;
                    var snap = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.Mic, null);
                    if (snap != null)
                    {
                        StockName = snap.Name;
                    }
                }
                else
                {
                    StockCodeEx = "";
                    StockName = "";
                }
            }
            catch
            {
                // 查询出错时清空代码和名称。
                StockCodeEx = "";
                StockName = "";
            }
        }

        private void StockAddExecute()
        {
            // Keys "1" to "3" carry today's date as yyyy-MM-dd, StockCodeEx and StockName for the
            // "conditions" group. Empty values are sent as they are. On success,
            // StrategyMallParamsMessage("conditions") tells other listeners to reload.
            IList<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
            conditions.Add(new KeyValuePair<string, string>("1", DateTime.Now.ToString("yyyy-MM-dd")));
            conditions.Add(new KeyValuePair<string, string>("2", StockCodeEx));
            conditions.Add(new KeyValuePair<string, string>("3", StockName));
            var result = QuantizationStatic.GetApi().StrategyMallParamsAdd("HA002", "conditions", "", conditions);
            if (result.ErrorNo == 0)
            {
                MessageBox.Info("报错成功。", "提示");
                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallParamsMessage>>().Publish(new StrategyMallParamsMessage("conditions"));
            }
            else
            {
                MessageBox.Error("报错失败。", "出错啦！");
            }
        }


        /// <summary>
        /// 总净敞口。
        /// </summary>
        public decimal NetSize
        {
            get { return GetValue<decimal>(() => NetSize); }
            set { SetValue(() => NetSize, value); }
        }

        /// <summary>
        /// 总净头寸。
        /// </summary>
        public decimal NetNum
        {
            get { return GetValue<decimal>(() => NetNum); }
            set { SetValue(() => NetNum, value); }
        }

        /// <summary>
        /// 保留资金比例。
        /// </summary>
        public decimal Retain
        {
            get { return GetValue<decimal>(() => Retain); }
            set { SetValue(() => Retain, value); }
        }

        /// <summary>
        /// 最低单笔交易金额。
        /// </summary>
        public decimal BottomSize
        {
            get { return GetValue<decimal>(() => BottomSize); }
            set { SetValue(() => BottomSize, value); }
        }


        /// <summary>
        /// Each get returns a new command instance bound to CommonAddExecute.
        /// </summary>
        public DelegateCommand CommonAddCommand
        {
            get { return new DelegateCommand(CommonAddExecute); }
        }

        private void CommonAddExecute()
        {
            // Same pattern for the "commons" group. Keys "2" to "5" are the decimals converted
            // with ToString() in the current culture, so Retain 0.1 becomes "0.1" where the
            // culture uses a dot, or "0,1" where it uses a comma.
            IList<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
            conditions.Add(new KeyValuePair<string, string>("1", DateTime.Now.ToString("yyyy-MM-dd")));
            conditions.Add(new KeyValuePair<string, string>("2", NetSize.ToString()));
            conditions.Add(new KeyValuePair<string, string>("3", NetNum.ToString()));
            conditions.Add(new KeyValuePair<string, string>("4", Retain.ToString()));
            conditions.Add(new KeyValuePair<string, string>("5", BottomSize.ToString()));
            var result = QuantizationStatic.GetApi().StrategyMallParamsAdd("HA002", "commons", "", conditions);
            if (result.ErrorNo == 0)
            {
                MessageBox.Info("设置成功。", "提示");
                IoC.Get<IEventAggregator>(null).GetEvent<PubSubEvent<StrategyMallParamsMessage>>().Publish(new StrategyMallParamsMessage("commons"));
            }
            else
            {
                MessageBox.Error("设置失败。" + result.ErrorInfo, "出错啦！");
            }
        }

        #endregion 参数设置
    }
}
