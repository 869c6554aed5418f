/*
 * Runs a templated WPF control that starts and stops an AIRobot strategy trade and keeps its
 * screen state in line with the server. A one-shot threading timer polls GetStrategyTradeInfo off
 * the UI thread, hands the result to the Dispatcher, and re-arms itself after each update, so
 * polls never overlap. StartTradeCommand, built in OnApplyTemplate, calls StartTrade. StartTrade
 * stops a running trade when EnableStop is set, and otherwise checks the selected strategies and
 * fund allocation settings and then starts a trade on a worker thread. The current trade id is
 * kept in _tradeId, and each change of it is published through AIRobotContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// <para>开始AIRobot交易界面</para>
    /// </summary>
    [TemplatePart(Name = "PART_PromptProgressRing", Type = typeof(HsProgressRing))]
    [TemplatePart(Name = "PART_btnStartTrade", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_cboFrequencySet", Type = typeof(ComboBox))]
    public class AIRobotTrade : ComponentBase
    {
        /// <summary>
        /// Id of the trade this control believes is running, or null. It is set from start results
        /// and polls and cleared on stop. It is compared before publishing, so listeners only hear
        /// of changes.
        /// </summary>
        private string _tradeId;

        private ComboBox cboFrequencySet;
        private HsButton btnStartTrade;
        private HsProgressRing _PromptProgressRing;
        /// <summary>
        /// Created disabled (due time -1) and only ever armed one shot at a time, through Change
        /// with an infinite period. Disposed on Unloaded.
        /// </summary>
        private Timer timerConnectStatus;
        /// <summary>
        /// Arms one poll after dueTime milliseconds. The default waits 60 seconds, 0 polls at once,
        /// and -1 suspends polling until it is re-armed. Does nothing while the timer is null, as
        /// after Unloaded.
        /// </summary>
        private void ConnectTimerCheck(int dueTime = 60 * 1000)
        {
            timerConnectStatus?.Change(dueTime, Timeout.Infinite);
        }
        private void TimerConnectStatusCallBack(object state)
        {
            // Runs on a thread-pool thread, so the blocking API call stays off the UI thread. Only
            // the result is handed to the Dispatcher.
            AIRobotApiResult<StrategyTradeInfo> ret = AIRobotStatic.Api.GetStrategyTradeInfo();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ret.ErrorNo == 0)
                {
                    StrategyTradeInfo info = ret.Result;
                    // A trade_status of 0 is handled as a running trade: the frequency choice is
                    // locked, Stop is offered and the prompt shows the running text.
                    if (info.trade_status == 0)
                    {
                        this.cboFrequencySet.IsEnabled = false;
                        EnableStop = true;

                        // Maps the server frequency back to the combo box: "1" selects the first
                        // item, and any other value selects the second.
                        if (info.frequency == "1")
                        {
                            this.cboFrequencySet.SelectedIndex = 0;
                        }
                        else
                        {
                            this.cboFrequencySet.SelectedIndex = 1;
                        }

                        _PromptProgressRing.IsActive = true;
                        this.TradePrompt = CrossedContext.AITradeRunTxt;

                        // Publishes only when the id differs, so repeated polls of the same trade
                        // raise no event.
                        if (this._tradeId != info.trade_id)
                        {
                            this._tradeId = info.trade_id;
                            AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, this._tradeId);
                        }
                    }
                    else
                    {
                        this.cboFrequencySet.IsEnabled = true;
                        EnableStop = false;
                        this.TradePrompt = "";
                        _PromptProgressRing.IsActive = false;
                        // This cleanup runs once per stopped trade, because later idle polls find
                        // _tradeId already null. The id published here is null.
                        if (this._tradeId != null)
                        {
                            _tradeId = null;
                            //关闭运行中运行日志弹出窗口
                            AIRobotContext.CloseGraphWindow( true);
                            AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, this._tradeId);
                        }
                    }
                }
                else
                {
                    // On a query error the frequency box is locked and the error text is shown.
                    // EnableStop is set true only when a trade id is known, so a running trade can
                    // still be stopped while the query fails. Otherwise EnableStop keeps its
                    // previous value.
                    cboFrequencySet.IsEnabled = false;
                    this.TradePrompt = ret.ErrorInfo;
                    _PromptProgressRing.IsActive = false;
                    if(this._tradeId!=null)
                    {
                        EnableStop = true;
                    }
                }
                // Re-arming happens inside the Dispatcher callback after the UI update, so the
                // next poll is due 60 seconds after this result was applied.
                ConnectTimerCheck();
            }));
        }

        /// <summary>
        ///静态构造
        /// </summary>
        static AIRobotTrade()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AIRobotTrade), new FrameworkPropertyMetadata(typeof(AIRobotTrade)));
        }

        public AIRobotTrade()
        {
            Loaded += (s, e) =>
            {
                // The guard keeps a timer already created by OnApplyTemplate. After an
                // Unloaded/Loaded cycle it builds a new timer and polls after one second.
                if (timerConnectStatus == null)
                {
                    timerConnectStatus = new Timer(TimerConnectStatusCallBack, null, -1, -1);
                    ConnectTimerCheck(1000);
                }
            };
            Unloaded += (s, e) =>
            {
                // After this, a callback already in flight still updates the UI, but its re-arm
                // does nothing because the field is null.
                timerConnectStatus?.Dispose();
                timerConnectStatus = null;
            };
        }

        public static readonly DependencyProperty StartTradeCommandProperty =
            DependencyProperty.Register(nameof(StartTradeCommand), typeof(System.Windows.Input.ICommand), typeof(AIRobotTrade));

        public static readonly DependencyProperty StopTradeCommandProperty =
            DependencyProperty.Register(nameof(StopTradeCommand), typeof(System.Windows.Input.ICommand), typeof(AIRobotTrade));

        [Browsable(true)]
        [Description("开始交易按钮")]
        public System.Windows.Input.ICommand StartTradeCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(StartTradeCommandProperty); }
            set { SetValue(StartTradeCommandProperty, value); }
        }
        [Browsable(true)]
        [Description("停止交易按钮")]
        public System.Windows.Input.ICommand StopTradeCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(StopTradeCommandProperty); }
            set { SetValue(StopTradeCommandProperty, value); }
        }
       
        public static readonly DependencyProperty TradePromptProperty =
           DependencyProperty.Register("TradePrompt", typeof(string), typeof(AIRobotTrade), new PropertyMetadata(""));
        [Browsable(true)]
        [Description("提示信息")]
        public string TradePrompt
        {
            get { return (string)GetValue(TradePromptProperty); }
            set { SetValue(TradePromptProperty, value); }
        }

        public static readonly DependencyProperty EnableStopProperty =
           DependencyProperty.Register("EnableStop", typeof(bool), typeof(AIRobotTrade), new PropertyMetadata(false));
        [Browsable(true)]
        public bool EnableStop
        {
            get { return (bool)GetValue(EnableStopProperty); }
            set { SetValue(EnableStopProperty, value); }
        }

        /// <summary>
        /// 模板初始化。
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AIRobotContext.RegisterPublish(AIRobotPanel.AIRobotTrade);
            this.cboFrequencySet = (cboFrequencySet = GetTemplateChild("PART_cboFrequencySet") as ComboBox);
            if (this.cboFrequencySet != null)
            {
                // Index 0 holds AITradeDanCi and index 1 AITradeLianXu, the order the poll's
                // frequency mapping relies on. Index 1 is the default.
                this.cboFrequencySet.ItemsSource = new System.Collections.Generic.List<string> { CrossedContext.AITradeDanCi, CrossedContext.AITradeLianXu };
                this.cboFrequencySet.SelectedIndex = 1;
            }
            btnStartTrade = GetTemplateChild("PART_btnStartTrade") as HsButton;
            this._PromptProgressRing = GetTemplateChild("PART_PromptProgressRing") as HsProgressRing;

            // Any earlier timer, including one made in Loaded, is disposed before a fresh one is
            // armed for a first poll after one second. Reapplying the template therefore leaves a
            // single live timer.
            timerConnectStatus?.Dispose();
            timerConnectStatus = new Timer(TimerConnectStatusCallBack, null, -1, -1);
            timerConnectStatus.Change(1000, Timeout.Infinite);

            // The command is replaced each time the template is applied, overriding any value
            // bound to StartTradeCommand.
            StartTradeCommand = new RelayCommand<object>((o) => { this.StartTrade(); });
        }

        /// <summary>
        /// Serves the single start button, which acts as Stop when EnableStop is true and as Start
        /// otherwise.
        /// </summary>
        private void StartTrade()
        {

            if (this.EnableStop)
            {
                TradePrompt = $"正在停止交易...";
                // The button and EnableStop are reset before the worker thread runs, so a second
                // click cannot send another stop request.
                this.btnStartTrade.IsEnabled = false;
                EnableStop = false;
                Thread thread1 = new Thread(() =>
                {
                    var ret = AIRobotStatic.Api.StrategyTradeStop(this._tradeId);

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // On success the state is cleared the same way an idle poll clears it. On
                        // failure the running state is restored and a poll is triggered at once
                        // (due time 0) to resync with the server.
                        if (ret.ErrorNo == 0)
                        {
                            cboFrequencySet.IsEnabled = true;
                            this.btnStartTrade.IsEnabled = true;
                            EnableStop = false;
                            this.TradePrompt = "";
                            _PromptProgressRing.IsActive = false;
                            if (this._tradeId != null)
                            {
                                this._tradeId = null;
                                //关闭运行中运行日志弹出窗口
                                AIRobotContext.CloseGraphWindow(true);
                                AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, this._tradeId);
                            }
                        }
                        else
                        {
                            this.TradePrompt = $"AIRobot交易正在运行中...";
                            Bribebex.WPF.Core.MessageBox.Error($"停止AIRobot交易失败！{ret.ErrorInfo}", "错误提示");
                            this.btnStartTrade.IsEnabled = true;
                            EnableStop = true;
                            ConnectTimerCheck(0);
                        }
                    }));
                });
                thread1.Start();
                return;
            }

            // A deferred query: each Count() and foreach below re-evaluates it against the current
            // checked flags.
            IEnumerable<StrategyViewModel> lst = AIRobotContext.StrategyViewModeltCollection.Where(i => i.IsChecked);

            // Starting needs at least one checked strategy or at least one chosen stock.
            if (lst.Count() == 0 && AIRobotContext.StockChooseCollection.Count == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("选股或执行策略至少选择一项", "提示");
                return;
            }

            //判断模型是否填写完整
            if (lst.Count() > 0)
            {
                string str = "";
                foreach (var m in lst)
                {
                    // The model id range picks which visibility flag must be set: up to 60 the
                    // first, 61 to 120 the second, 121 to 180 the third. Ids above 180 are never
                    // rejected. A non-numeric ModelId makes Convert.ToInt32 throw.
                    int modelId = Convert.ToInt32(m.ModelId);
                    if ((modelId <= 60 && !AIRobotStatic.IsFirstStrategyVisible) ||
                        (modelId > 60 && modelId <= 120 && !AIRobotStatic.IsSecondStrategyVisible) ||
                      (modelId > 120 && modelId <= 180 && !AIRobotStatic.IsThirdStrategyVisible))
                    {
                        str += $"策略：{m.StrategyName}未完工：{AIRobotContext.GetModelName(m.ModelId)}未填写完，请填写完后启动\n";
                    }
                }
                // All incomplete strategies are reported together, one per line, and nothing
                // starts.
                if (!string.IsNullOrEmpty(str))
                {
                    Bribebex.WPF.Core.MessageBox.Error(str, "错误提示");
                    return;
                }
            }

            //组合策略参数设置信息
            string desc = null, mdesc = null, strid = null, acmsg = null; ;
            List<TradeFactorKeyValue> listParam = new List<TradeFactorKeyValue>();
            if (lst.Count() == 0)
            {
                acmsg = "选股多因子交易";
            }
            else
            {
                acmsg = "策略多因子交易";
            }
            ObservableCollection<StrategyFundAllotVm> svlist = AIRobotContext.StrategyFundAllotCollection;
            // The confirmation text starts with the chosen frequency, and the checked allocation
            // items are appended to it in the loop.
            desc = "每" + (string)this.cboFrequencySet.SelectedValue + "交易一次 ;";
            for (int i = 0, count = svlist.Count; i < count; i++)
            {
                StrategyFundAllotVm item = svlist[i];
                //判断参数是否填写完整
                if (item.AllotNo == "ALLO0001"
                    || item.AllotNo == "ALLO0002"
                    || item.AllotNo
                    == "ALLO0003"
                    || item.AllotNo == "ALLO0004"
                    )
                {
                    // For the four listed allocation numbers, an unchecked item blocks the start.
                    // Answering Yes publishes FundAllotAllCheck for listeners, but the method
                    // returns either way and the user must press Start again.
                    if (!item.IsChecked)
                    {
                        if (Bribebex.WPF.Core.MessageBox.Confirm("部分参数未填写，是否使用系统默认值。", "系统提醒") == Bribebex.WPF.Core.MessageBoxResult.Yes)
                        {
                            AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.FundAllotAllCheck, null);

                        }
                        return;
                    }
                }
                TradeFactorKeyValue v = new TradeFactorKeyValue();
                v.Key = item.AllotKey;

                if (item.IsChecked)
                {
                    // The number comes from the item's position in the whole collection. With
                    // items 1 and 3 checked, the text reads "1、…" and then "3、…".
                    mdesc = (i + 1).ToString() + "、" + item.AllotCondition + item.AllotValue + item.AllotUnit + ";";
                    desc += mdesc;
                    v.Value = item.AllotValue.ToString();
                }
                else
                {
                    // Unchecked items still send their key with the default decimal value, so
                    // listParam gets one entry per collection item.
                    v.Value = AIRobotStatic.default_value_decimal.ToString();
                }
                listParam.Add(v);
            }
            desc += " 是否启动AIRobot交易？";
            // Declining the confirmation leaves every control unchanged.
            if (Bribebex.WPF.Core.MessageBox.Confirm(desc, acmsg) != Bribebex.WPF.Core.MessageBoxResult.Yes) return;

            string factorIdList = null;
            foreach (var m in lst)
            {
                // The first id is wrapped in semicolons, and each later id adds a comma, the id
                // and a semicolon, so ids 7 and 9 give ";7;,9;". With no strategies the list stays
                // null and is sent as an empty string.
                if (string.IsNullOrEmpty(factorIdList))
                    factorIdList = @";" + m.StrategyID + @";";
                else
                    factorIdList = factorIdList + "," + m.StrategyID + @";";
            }

            string frequency = null;

            // If the selection matches neither item, frequency stays null.
            if ((string)this.cboFrequencySet.SelectedValue == CrossedContext.AITradeDanCi)
            {
                frequency = AIRobotStatic.frequency_one;
            }
            if ((string)this.cboFrequencySet.SelectedValue == CrossedContext.AITradeLianXu)
            {
                frequency = AIRobotStatic.frequency_zero;
            }
            _PromptProgressRing.IsActive = true;
            cboFrequencySet.IsEnabled = false;
            this.btnStartTrade.IsEnabled = false;
            this.TradePrompt = $"AIRobot交易初始化中...";
            // Polling is suspended while the start request is in flight, so a poll cannot
            // overwrite the initializing state. The Dispatcher callback re-arms it with due time
            // 0.
            ConnectTimerCheck(-1);
            var thread = new Thread(() =>
            {
                var ret = AIRobotStatic.Api.StrategyTradeStart(frequency, strid,
                listParam,
                (factorIdList == null ? "" : factorIdList),
                AIRobotStatic.default_strategy_id);
                this.Dispatcher.BeginInvoke(delegate ()
                {
                    if (ret.ErrorNo == 0)
                    {

                        // The new id is published at once, so the next poll finds it already
                        // matching and does not publish it again.
                        this._tradeId = ret.Result.trade_id;
                        //成功
                        this.cboFrequencySet.IsEnabled = false;
                        this.btnStartTrade.IsEnabled = true;
                        EnableStop = true;
                        _PromptProgressRing.IsActive = true;
                        this.TradePrompt = $"AIRobot交易正在运行中...";
                        AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, this._tradeId);
                    }
                    else
                    {
                        this.TradePrompt = "";
                        _PromptProgressRing.IsActive = false;
                        Bribebex.WPF.Core.MessageBox.Error($"启动AIRobot交易失败！{ret.ErrorInfo}", "错误提示");
                        this.cboFrequencySet.IsEnabled = true;
                        this.btnStartTrade.IsEnabled = true;
                    }
                    ConnectTimerCheck(0);
                });

            });
            thread.Start();
        }

    }

}
