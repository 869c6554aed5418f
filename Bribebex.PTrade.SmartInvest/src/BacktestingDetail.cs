/*
 * Shows one backtest in a templated WPF control. It starts a run, resumes one from history, or
 * cancels it through an AIRobotBackTestEngine. The engine's events become log text, a twelve-row
 * metric summary, chart JSON pushed into an embedded browser, and trade and holding rows. An
 * opener subscribes to ComponentOpened, which fires once the template parts and commands exist. It
 * then calls InitBacktestingDetail or InitHisBacktestingDetail, which create the engine, hook the
 * handlers and start a worker thread that fetches condition text for the content list. Each engine
 * handler posts its work through Dispatcher.BeginInvoke, and UnInitBacktestingDetail clears the
 * views and disposes the browser and engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using QUABERIX.Core;
using TORREBEX.WPF.Core;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Bribebex.WPF.Core;
using Newtonsoft.Json.Linq;
using ICSharpCode.AvalonEdit;
using System.Windows.Threading;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 20180108新AI——回测(详情)
    /// </summary>
    [TemplatePart(Name = "PART_datePickerEnd", Type = typeof(TORREBEX.WPF.Controls.HsDatePicker))]
    [TemplatePart(Name = "PART_btnBackTest", Type = typeof(TORREBEX.WPF.Controls.HsButton))]
    [TemplatePart(Name = "PART_datePickerStart", Type = typeof(TORREBEX.WPF.Controls.HsDatePicker))]
    [TemplatePart(Name = "PART_outErrorPutView", Type = typeof(TextEditor))]
    [TemplatePart(Name = "PART_outNormalPutView", Type = typeof(TextEditor))]
    [TemplatePart(Name = "Part_HoldingDetail", Type = typeof(BackTestHoldingDetailGridEx))]
    [TemplatePart(Name = "Part_TradeDetail", Type = typeof(BackTestTradeDetailGridEx))]
    [TemplatePart(Name = "Part_ContentDetail", Type = typeof(BackTestConentDetail))]
    [TemplatePart(Name = "PART_cboFrequencySet", Type = typeof(ComboBox))]
    [TemplatePart(Name = "Part_ResultBrowser", Type = typeof(TORREBEX.WPF.WebBrowser.ZaldeTroBrowser))]
    public class BacktestingDetail : ComponentBase
    {
        /// <summary>
        /// Visibility is kept as strings bound by the template; these two constants are the only
        /// values the code itself assigns to the Visibility* properties below.
        /// </summary>
        public const String VisibilityVisible = "Visible";
        public const String VisibilityHidden = "Hidden";

        /// <summary>
        /// Save and both Init methods compare and set StrategyButtonName against
        /// StrategyStockChoose and StrategyBacktest. The caption therefore also acts as state that
        /// picks between creating a new factor combination and renaming an existing one.
        /// </summary>
        public const String FactorBacktest = "因子组合详情";
        public const String FactorStockChoose = "策略因子组合筛选";
        public const String StrategyBacktest = "全策略回测";
        public const String StrategyStockChoose = "全策略筛选";

        /// <summary>
        /// Flat list that mixes per-day header rows with sell and buy rows, in the order ShowResult
        /// appends them. Besides feeding the trade grid, it is the only input to the win-rate count
        /// computed when a run ends.
        /// </summary>
        private ObservableCollection<TradeDetailModel> _tradeDetails;
        /// <summary>
        /// Per day this holds a header row, one row per position, a cash row and a totals row, all
        /// appended by ShowResult from AddDetails.
        /// </summary>
        private ObservableCollection<HoldingDetailModel> _holdingDetails;
        /// <summary>
        /// Filled on the UI thread, either directly by InitContentDetail or from the posted block
        /// at the end of QueryContentDetail; nothing in this class clears it.
        /// </summary>
        private ObservableCollection<ContentDetailVm> _contentDetails;
        private BackTestTradeDetailGridEx _tradeDetailGrid;
        private BackTestHoldingDetailGridEx _holdingDetailGrid;
        private BackTestConentDetail _contentDetailView;
        private TORREBEX.WPF.WebBrowser.ZaldeTroBrowser _resultBrowser;
        private ComboBox _cboFrequencySet;
        private TORREBEX.WPF.Controls.HsButton _btnBackTest;
        /// <summary>
        /// Set to a clone by InitBacktestingDetail and overwritten by QueryFactorContent after each
        /// successful fetch, so after a multi-id lookup it holds the last id fetched.
        /// ExecuteBackTest reads its ids and Save hands it to the naming dialogs.
        /// </summary>
        private StrategyFactorDetailInfo _factorDetail;
        /// <summary>
        /// Created anew by each Init call and null before that; ExecuteBackTest and MoreLog use it
        /// without a null check.
        /// </summary>
        private AIRobotBackTestEngine _backTestEngine;
        /// <summary>
        /// Comes from StartBacktest on success or from the history record. It is passed to
        /// EndBacktest and QueryBacktestEntrust, and is nulled after a successful cancel.
        /// </summary>
        private string _backtestId;
        private BackTestType _backTestType;
        /// <summary>
        /// Sent as BackTestInfo.testType. The constructor sets "1"; the Init methods switch it to
        /// "8" for custom models or empty model lists and to "21" for strategy backtests.
        /// </summary>
        private string _testType;
        private TextEditor _errorLogView;
        private TextEditor _normalLogView;
        private TORREBEX.WPF.Controls.HsProgressRing _progressRing;
        /// <summary>
        /// Server-supplied trading dates; when non-empty, ShowResult uses them as the chart's
        /// x-axis instead of each detail's publish_time.
        /// </summary>
        private string[] _dates;
        private TORREBEX.WPF.Controls.HsDatePicker _datePickerStart;
        private TORREBEX.WPF.Controls.HsDatePicker _datePickerEnd;
        /// <summary>
        /// Extra trade parameters forwarded unchanged to StartBacktest; InitHisBacktestingDetail
        /// sets it to null.
        /// </summary>
        private List<TradeFactorKeyValue> _tradeParam;
        /// <summary>
        /// Raw id string kept so ExecuteBackTest can send it as factor_id_list, with null sent as
        /// an empty string.
        /// </summary>
        private string _factorIdList;

        /// <summary>
        /// 是否正在回测
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register(nameof(IsRunning), typeof(bool), typeof(BacktestingDetail), new PropertyMetadata(false));
        /// <summary>
        /// Turns true when StartBacktest succeeds or a history run resumes. It turns false when an
        /// end message arrives or a cancel is accepted.
        /// </summary>
        [Browsable(true), Description("是否正在回测")]
        public bool IsRunning
        {
            get
            {
                return (bool)GetValue(IsRunningProperty);
            }
            set
            {
                SetValue(IsRunningProperty, value);
            }
        }

        /// <summary>
        /// 控件是否可用
        /// </summary>
        public static readonly DependencyProperty IsControlEnableProperty =
            DependencyProperty.Register(nameof(IsControlEnable), typeof(bool), typeof(BacktestingDetail), new PropertyMetadata(true));
        /// <summary>
        /// Only InitHisBacktestingDetail sets this to false. After that, starting a run is refused,
        /// and end or cancel leaves the backtest button disabled.
        /// </summary>
        [Browsable(true), Description("控件是否可用")]
        public bool IsControlEnable
        {
            get
            {
                return (bool)this.GetValue(IsControlEnableProperty);
            }
            set
            {
                SetValue(IsControlEnableProperty, value);
            }
        }

        /// <summary>
        /// 回测结果
        /// </summary>
        public static readonly DependencyProperty ResultCollectionProperty =
            DependencyProperty.Register(nameof(ResultCollection), typeof(ObservableCollection<ResultModel>), typeof(BacktestingDetail));
        /// <summary>
        /// Twelve label/value rows whose order is fixed by ResetResult and the end-of-run block in
        /// ShowResult; both must stay in the same order.
        /// </summary>
        [Browsable(true), Description("回测结果")]
        public ObservableCollection<ResultModel> ResultCollection
        {
            get
            {
                return (ObservableCollection<ResultModel>)GetValue(ResultCollectionProperty);
            }
            set
            {
                SetValue(ResultCollectionProperty, value);
            }
        }

        /// <summary>
        /// 回测开始时间
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register(nameof(StartDate), typeof(DateTime), typeof(BacktestingDetail), new PropertyMetadata(new DateTime(2018, 2, 1)));
        /// <summary>
        /// ExecuteBackTest compares only the date parts of StartDate and EndDate, so equal days
        /// pass, and sends both formatted as yyyy-MM-dd.
        /// </summary>
        [Browsable(true), Description("回测开始时间")]
        public DateTime StartDate
        {
            get
            {
                return (DateTime)GetValue(StartDateProperty);
            }
            set
            {
                SetValue(StartDateProperty, value);
            }
        }

        /// <summary>
        /// 回测结束时间
        /// </summary>
        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register(nameof(EndDate), typeof(DateTime), typeof(BacktestingDetail), new PropertyMetadata(new DateTime(2018, 2, 28)));
        [Browsable(true), Description("回测结束时间")]
        public DateTime EndDate
        {
            get
            {
                return (DateTime)GetValue(EndDateProperty);
            }
            set
            {
                SetValue(EndDateProperty, value);
            }
        }

        /// <summary>
        /// 起始值
        /// </summary>
        public static readonly DependencyProperty StartBalanceProperty =
            DependencyProperty.Register(nameof(StartBalance), typeof(decimal), typeof(BacktestingDetail), new PropertyMetadata(100000M));
        /// <summary>
        /// Must be above zero for ExecuteBackTest to start a run; it is sent to the engine as its
        /// decimal ToString text.
        /// </summary>
        [Browsable(true), Description("回测金额")]
        public decimal StartBalance
        {
            get
            {
                return (decimal)GetValue(StartBalanceProperty);
            }
            set
            {
                SetValue(StartBalanceProperty, value);
            }
        }

        /// <summary>
        /// 回测提示信息
        /// </summary>
        public static readonly DependencyProperty BackTestPromptProperty =
            DependencyProperty.Register(nameof(BackTestPrompt), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(""));
        /// <summary>
        /// Set to an in-progress text when a run starts, then replaced by the content of every
        /// engine MessageEvent, null content included.
        /// </summary>
        [Browsable(true), Description("回测提示信息")]
        public string BackTestPrompt
        {
            get
            {
                return (string)GetValue(BackTestPromptProperty);
            }
            set
            {
                SetValue(BackTestPromptProperty, value);
            }
        }

        /// <summary>
        /// 内容
        /// </summary>
        public static readonly DependencyProperty ContentDetailProperty =
            DependencyProperty.Register(nameof(ContentDetail), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(""));
        /// <summary>
        /// Both Init branches set this to the same caption, so it only differs from the empty
        /// default once an Init method has run.
        /// </summary>
        [Browsable(true), Description("组合还是策略")]
        public string ContentDetail
        {
            get
            {
                return (string)GetValue(ContentDetailProperty);
            }
            set
            {
                SetValue(ContentDetailProperty, value);
            }
        }

        /// <summary>
        /// 可见状态
        /// </summary>
        public static readonly DependencyProperty VisibilityStatusProperty =
            DependencyProperty.Register(nameof(VisibilityStatus), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(VisibilityVisible));
        /// <summary>
        /// Hidden for strategy backtests, for custom-model factors, and for history views with no
        /// factor detail or an empty model list.
        /// </summary>
        [Browsable(true), Description("保存策略是否可见")]
        public string VisibilityStatus
        {
            get
            {
                return (string)GetValue(VisibilityStatusProperty);
            }
            set
            {
                SetValue(VisibilityStatusProperty, value);
            }
        }

        /// <summary>
        /// 策略按钮名称
        /// </summary>
        public static readonly DependencyProperty StrategyButtonNameProperty =
            DependencyProperty.Register(nameof(StrategyButtonName), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(StrategyStockChoose));
        /// <summary>
        /// Starts as the create caption. Save and the Init methods flip it to the rename caption
        /// once the factor is known to be saved.
        /// </summary>
        [Browsable(true), Description("策略保存按钮名称")]
        public string StrategyButtonName
        {
            get
            {
                return (string)GetValue(StrategyButtonNameProperty);
            }
            set
            {
                SetValue(StrategyButtonNameProperty, value);
            }
        }

        /// <summary>
        /// 可见状态
        /// </summary>
        public static readonly DependencyProperty VisibilityTimeProperty =
            DependencyProperty.Register(nameof(VisibilityTime), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(VisibilityVisible));
        /// <summary>
        /// Both Init branches leave this Visible.
        /// </summary>
        [Browsable(true), Description("时间是否可见")]
        public string VisibilityTime
        {
            get
            {
                return (string)GetValue(VisibilityTimeProperty);
            }
            set
            {
                SetValue(VisibilityTimeProperty, value);
            }
        }

        /// <summary>
        /// 执行回测
        /// </summary>
        public static readonly DependencyProperty BackTestCommandProperty =
            DependencyProperty.Register(nameof(BackTestCommand), typeof(System.Windows.Input.ICommand), typeof(BacktestingDetail));
        /// <summary>
        /// Assigned in OnApplyTemplate; the parameter's ToString text picks the start branch or the
        /// cancel branch in ExecuteBackTest.
        /// </summary>
        [Browsable(true), Description("开始回测命令")]
        public System.Windows.Input.ICommand BackTestCommand
        {
            get
            {
                return (ICommand)GetValue(BackTestCommandProperty);
            }
            set
            {
                SetValue(BackTestCommandProperty, value);
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register(nameof(SaveCommand), typeof(System.Windows.Input.ICommand), typeof(BacktestingDetail));
        /// <summary>
        /// Assigned in OnApplyTemplate; runs Save, which opens a create or rename dialog depending
        /// on StrategyButtonName.
        /// </summary>
        [Browsable(true), Description("保存命令")]
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return (ICommand)GetValue(SaveCommandProperty);
            }
            set
            {
                SetValue(SaveCommandProperty, value);
            }
        }

        /// <summary>
        /// 显示更多日志命令
        /// </summary>
        public static readonly DependencyProperty MoreLogCommandProperty =
            DependencyProperty.Register(nameof(MoreLogCommand), typeof(System.Windows.Input.ICommand), typeof(BacktestingDetail));
        /// <summary>
        /// Assigned in OnApplyTemplate; runs MoreLog.
        /// </summary>
        [Browsable(true), Description("更多日志")]
        public System.Windows.Input.ICommand MoreLogCommand
        {
            get
            {
                return (ICommand)GetValue(MoreLogCommandProperty);
            }
            set
            {
                SetValue(MoreLogCommandProperty, value);
            }
        }

        /// <summary>
        /// 更多日志的可见性
        /// </summary>
        public static readonly DependencyProperty VisibilityMoreLogProperty =
            DependencyProperty.Register(nameof(VisibilityMoreLog), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(VisibilityHidden));
        /// <summary>
        /// Starts hidden. OnNormalLog shows it the first time a normal-log message arrives with
        /// IsOver set, and nothing here hides it again.
        /// </summary>
        [Browsable(true), Description("更多日志按钮是否可见")]
        public string VisibilityMoreLog
        {
            get
            {
                return (string)GetValue(VisibilityMoreLogProperty);
            }
            set
            {
                SetValue(VisibilityMoreLogProperty, value);
            }
        }

        /// <summary>
        /// 回测记录可见性
        /// </summary>
        public static readonly DependencyProperty HisBackTestListVisibilityProperty =
            DependencyProperty.Register(nameof(HisBackTestListVisibility), typeof(string), typeof(BacktestingDetail), new PropertyMetadata(VisibilityVisible));
        /// <summary>
        /// Hidden by InitHisBacktestingDetail, so the history list is not offered while a history
        /// run is being viewed.
        /// </summary>
        [Browsable(true), Description("回测记录是否可见")]
        public string HisBackTestListVisibility
        {
            get
            {
                return (string)GetValue(HisBackTestListVisibilityProperty);
            }
            set
            {
                SetValue(HisBackTestListVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Points the default style key at this type so the theme's style and template for
        /// BacktestingDetail apply.
        /// </summary>
        static BacktestingDetail()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BacktestingDetail), new FrameworkPropertyMetadata(typeof(BacktestingDetail)));
        }

        /// <summary>
        /// 重载模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A fresh empty collection is made on every template application. ResetResult below
            // therefore takes its Count == 0 path and adds the twelve placeholder rows.
            ResultCollection = new ObservableCollection<ResultModel>();

            // Parts are looked up with as, so a missing or differently typed part leaves its field
            // null instead of throwing here.
            _tradeDetailGrid = this.GetTemplateChild("Part_TradeDetail") as BackTestTradeDetailGridEx;
            _holdingDetailGrid = this.GetTemplateChild("Part_HoldingDetail") as BackTestHoldingDetailGridEx;
            _contentDetailView = this.GetTemplateChild("Part_ContentDetail") as BackTestConentDetail;
            _cboFrequencySet = this.GetTemplateChild("PART_cboFrequencySet") as ComboBox;
            _resultBrowser = this.GetTemplateChild("Part_ResultBrowser") as TORREBEX.WPF.WebBrowser.ZaldeTroBrowser;
            _btnBackTest = this.GetTemplateChild("PART_btnBackTest") as TORREBEX.WPF.Controls.HsButton;
            _errorLogView = this.GetTemplateChild("PART_outErrorPutView") as TextEditor;
            _normalLogView = this.GetTemplateChild("PART_outNormalPutView") as TextEditor;
            _progressRing = this.GetTemplateChild("PART_progressRing") as TORREBEX.WPF.Controls.HsProgressRing;

            _datePickerStart = this.GetTemplateChild("PART_datePickerStart") as TORREBEX.WPF.Controls.HsDatePicker;
            _datePickerEnd = this.GetTemplateChild("PART_datePickerEnd") as TORREBEX.WPF.Controls.HsDatePicker;

            // Both pickers are limited to the span from a fixed earliest day up to yesterday,
            // computed once when the template is applied. Neither picker is limited unless both
            // parts exist.
            if (_datePickerStart != null && _datePickerEnd != null)
            {
                _datePickerStart.DisplayDateStart = new DateTime(2005, 1, 5);
                _datePickerStart.DisplayDateEnd = DateTime.Now.AddDays(-1);
                _datePickerStart.MinValue = new DateTime(2005, 1, 5);
                _datePickerStart.MaxValue = DateTime.Now.AddDays(-1);

                _datePickerEnd.DisplayDateStart = new DateTime(2005, 1, 5);
                _datePickerEnd.DisplayDateEnd = DateTime.Now.AddDays(-1);
                _datePickerEnd.MinValue = new DateTime(2005, 1, 5);
                _datePickerEnd.MaxValue = DateTime.Now.AddDays(-1);
            }

            // The grids get the same collection instances created in the constructor. Later Add
            // and Clear calls show up without rebinding.
            if (_tradeDetailGrid != null)
            {
                _tradeDetailGrid.DataSource = _tradeDetails;
            }

            if (_holdingDetailGrid != null)
            {
                _holdingDetailGrid.DataSource = _holdingDetails;
            }

            if (_contentDetailView != null)
            {
                _contentDetailView.DataSource = _contentDetails;
            }

            if (_resultBrowser != null)
            {
                // The start page is set only after the browser object exists: a local empty.html
                // under the application's html folder. Chart data is pushed into it later by
                // script.
                _resultBrowser.AfterBrowserCreated += (sender, e) =>
                {
                    if (_resultBrowser != null && _resultBrowser.Browser != null)
                    {
                        _resultBrowser.StartUrl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "html", "empty.html");
                    }
                };
            }

            // Clears the logs, reloads the blank page if the browser is ready, empties trades and
            // holdings, and fills the placeholder metric rows.
            ResetResult();

            // Commands exist only from here on, so template buttons have no command until the
            // template is applied.
            MoreLogCommand = new RelayCommand(() =>
            {
                MoreLog();
            });

            SaveCommand = new RelayCommand(() =>
            {
                Save();
            });

            BackTestCommand = new RelayCommand<object>((parameter) =>
            {
                ExecuteBackTest(parameter);
            });

            // Raised last so subscribers can rely on every part, command and placeholder row being
            // in place before they call an Init method.
            ComponentOpened?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 模板已应用、各部件已就绪时发出，打开者此时再装入回测数据
        /// </summary>
        public event EventHandler ComponentOpened;

        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnErrorLog(object sender, AIRobotMessage e)
        {
            // Posted to the UI thread. Null or empty content, or a missing error view, is ignored,
            // any exception is swallowed, and the view is not scrolled to the end.
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                try
                {
                    if (e.Content != null && e.Content != "" && _errorLogView != null)
                    {
                        _errorLogView.AppendText(e.Content);
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// 日志事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNormalLog(object sender, AIRobotMessage e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                try
                {
                    // New text is appended and the view scrolled to the end.
                    if (e.Content != null && e.Content != "" && _normalLogView != null)
                    {
                        _normalLogView.AppendText(e.Content);
                        _normalLogView.ScrollToEnd();
                    }
                    // IsOver reveals the more-log button even when the same message carries no
                    // text.
                    if (e.IsOver)
                    {
                        VisibilityMoreLog = VisibilityVisible;
                    }
                        
                }
                catch { }
            }));
        }

        /// <summary>
        /// 回测提示事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMessage(object sender, AIRobotMessage e)
        {
            // Posted to the UI thread; the prompt is replaced, not appended, so only the latest
            // engine message shows.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BackTestPrompt = e.Content;
            }));
        }

        /// <summary>
        /// 回测结果事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnResult(object sender, AIRobotResultMessage e)
        {
            // Null messages are dropped; everything else goes through ShowResult, which does its
            // own dispatching.
            if (e != null)
            {
                ShowResult(e);
            }
        }

        /// <summary>
        /// 回测结果的事件
        /// </summary>
        /// <param name="message"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowResult(AIRobotResultMessage message)
        {
            // One UI-thread post runs three separate try blocks in turn: the end-of-run summary,
            // the chart update, then appending trade and holding rows. An exception in one block
            // is swallowed and does not stop the next.
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                if (message.IsEnd)
                {
                    // In history mode the backtest button stays disabled even after the run
                    // finishes.
                    if (!IsControlEnable)
                    {
                        _btnBackTest.IsEnabled = false;
                    }

                    // The last detail row carries the final totals. With no details, the ring is
                    // stopped and the method returns before the chart and row blocks, so nothing
                    // else from this message is shown.
                    var summary = message.Details.LastOrDefault();
                    if (summary == null)
                    {
                        try
                        {
                            IsRunning = false;
                            if (_progressRing != null)
                            {
                                _progressRing.IsActive = false;
                            }
                        }
                        catch { }
                        return;
                    }
                    try
                    {
                        //计算胜率
                        int rCount = 0;
                        int sCount = 0;
                        string rsrate = "-";
                        // Win/loss counting goes stock by stock over _tradeDetails in collection
                        // order. Buy rows add their TotalPrice to ainfo and all other rows add to
                        // ashare. A round is closed when a buy follows at least one non-buy, or
                        // after the stock's last row. Header rows carry no stock code and fall out
                        // through the IsEmpty test.
                        if (_tradeDetails != null)
                        {
                            var a1 = _tradeDetails.Select(t => t.StockCode).Distinct().ToList();
                            decimal ainfo = 0;
                            decimal ashare = 0;
                            foreach (var item in a1)
                            {
                                string stock = item;
                                if (!stock.IsEmpty())
                                {
                                    var b1 = _tradeDetails.Where(i => i.StockCode == stock);
                                    // Example for one stock, rows in order: buy 1000, sell 1200,
                                    // buy 500, sell 400. The second buy closes the first round,
                                    // 1000 - 1200 < 0, so rCount = 1. The tail then compares 500 -
                                    // 400 >= 0, so sCount = 1.
                                    foreach (var s in b1)
                                    {
                                        // Within each day, ShowResult appends sell rows before buy
                                        // rows. For a single day's rows a sell is therefore seen
                                        // before that day's buys.
                                        if (s.Direction == EntrustDirection.Marker)
                                        {
                                            if (ashare != 0)
                                            {
                                                // Both sums come from price times amount, so they
                                                // are normally non-negative. Example: a buy of
                                                // 1000.0000 followed by a sell of 1200.0000 gives
                                                // 1000 - 1200 = -200 < 0, so rCount goes up by one.
                                                if ((ainfo - ashare) >= 0)
                                                {
                                                    sCount++;
                                                }
                                                else
                                                {
                                                    rCount++;
                                                }
                                                ainfo = 0;
                                                ashare = 0;
                                            }
                                            // The buy that closes a round is not lost: it becomes
                                            // the first amount of the next round.
                                            ainfo += Decimal.Parse(s.TotalPrice);
                                        }
                                        else
                                        {
                                            ashare += Decimal.Parse(s.TotalPrice);
                                        }
                                    }
                                    // A stock whose trailing rows are only buys leaves ashare at
                                    // zero, so no round is counted for them.
                                    if (ashare != 0)
                                    {
                                        if ((ainfo - ashare) >= 0)
                                        {
                                            sCount++;
                                        }
                                        else
                                        {
                                            rCount++;
                                        }
                                    }
                                    ainfo = 0;
                                    ashare = 0;
                                }
                            }
                        }

                        // Example: rCount 3 and sCount 1 give 3 / 4 = 0.75, shown as "0.7500".
                        // With no closed rounds the rate stays "-".
                        if ((rCount > 0) || (sCount > 0))
                        {
                            double rate = rCount / (double)(rCount + sCount);
                            rsrate = rate.ToString("F4");
                        }

                        // The rows are rebuilt in the same order as ResetResult. The win and loss
                        // rows take rCount and sCount from the loop above; the rest take the last
                        // detail's values to four decimals.
                        ResultCollection.Clear();
                        ResultCollection.Add(new ResultModel("算法期间收益(%)", summary.algorithm_period_return.ToString("F4"), true));
                        ResultCollection.Add(new ResultModel("算法年化收益", summary.annualized_return.ToString("F4"), true));
                        ResultCollection.Add(new ResultModel("基准收益(%)", summary.benchmark_period_return.ToString("F4"), true));
                        ResultCollection.Add(new ResultModel("Alpha", summary.alpha.ToString("F4"), false));
                        ResultCollection.Add(new ResultModel("Beta", summary.beta.ToString("F4"), false));
                        ResultCollection.Add(new ResultModel("Sharpe", summary.sharpe.ToString("F4"), false));
                        ResultCollection.Add(new ResultModel("Sortino", summary.sortino.ToString("F4"), false));
                        ResultCollection.Add(new ResultModel("总交易次数", summary.number_of_transactions.ToString(), false));
                        ResultCollection.Add(new ResultModel("盈利次数", rCount.ToString(), false));
                        ResultCollection.Add(new ResultModel("亏损次数", sCount.ToString(), false));
                        ResultCollection.Add(new ResultModel("胜率", rsrate, false));
                        ResultCollection.Add(new ResultModel("最大回撤", summary.max_drawdown.ToString("F4"), false));
                        
                        // The run is marked finished only if every row above was added without an
                        // exception; otherwise the catch leaves IsRunning and the ring as they
                        // were.
                        IsRunning = false;
                        if (_progressRing != null)
                        {
                            _progressRing.IsActive = false;
                        }
                    }
                    catch { }
                }
                // This chart block runs for every message, ended or not, and uses the full Details
                // list of the message.
                try
                {
                    var rd = message.Details;
                    foreach (var item in rd)
                    {
                        // Each day's pnl goes into one of two bar series and the other is zeroed.
                        // Example: pnl -35 gives pnl_up 0 and pnl_down -35; pnl 0 counts as up.
                        if (item.pnl >= 0)
                        {
                            item.pnl_up = item.pnl;
                            item.pnl_down = 0;
                        }
                        else
                        {
                            item.pnl_down = item.pnl;
                            item.pnl_up = 0;
                        }
                    }

                    JObject result = new JObject();

                    // The x-axis uses the dates returned when the run started or resumed. Only
                    // when those are missing does it fall back to each detail's publish_time as
                    // yyyy-MM-dd.
                    if ((_dates != null) && (_dates.Length > 0))
                    {
                        result.Add("date", new JArray(_dates));
                    }
                    else
                    {
                        result.Add("date", new JArray(rd.Select(i => i.publish_time.ToString("yyyy-MM-dd")).ToArray()));
                    }

                    // Returns are scaled to percent with four decimals. Example: 0.0123 becomes
                    // "1.2300".
                    result.Add("algorithm_period_returns", new JArray(rd.Select(i => (i.algorithm_period_return * 100M).ToString("F4")).ToArray()));

                    result.Add("benchmark_period_returns", new JArray(rd.Select(i => (i.benchmark_period_return * 100M).ToString("F4")).ToArray()));

                    // The series keyed portfolio_value carries the excess return in percent.
                    // Example: algorithm 0.05 minus benchmark 0.03 gives "2.0000".
                    result.Add("portfolio_value", new JArray(rd.Select(i => ((i.algorithm_period_return - i.benchmark_period_return) * 100M).ToString("F4")).ToArray()));

                    result.Add("positions_value", new JArray(rd.Select(i => i.pnl.ToString("F4")).ToArray()));

                    result.Add("pnl_up", new JArray(rd.Select(i => i.pnl_up.ToString("F4")).ToArray()));

                    result.Add("pnl_down", new JArray(rd.Select(i => i.pnl_down.ToString("F4")).ToArray()));

                    // Per day, transactions holds the summed business_amount of B trades and
                    // transactions2 that of S trades; a day without trades sums to 0.
                    result.Add("transactions", new JArray(rd.Select(i => 
                    {
                        return i.transactions.Where(o => o.business_direction == "B").Sum(o => o.business_amount);
                    }).ToArray()));

                    result.Add("transactions2", new JArray(rd.Select(i =>
                    {
                        return i.transactions.Where(o => o.business_direction == "S").Sum(o => o.business_amount);
                    }).ToArray()));

                    // The script call is made only once the browser reports itself initialized; an
                    // update arriving earlier is not queued. The whole JSON object is inlined as
                    // the argument to line.DateSource.LoadData.
                    if (_resultBrowser != null && _resultBrowser.Browser != null && _resultBrowser.Browser.IsBrowserInitialized)
                    {

                        _resultBrowser.Browser.ExecuteJavaScriptAsync(string.Format("line.DateSource.LoadData({0});", result.ToString()));
                    }
                }
                catch { }

                try
                {
                    // Only AddDetails, not Details, feed the trade and holding rows, so rows are
                    // appended once per added day instead of being rebuilt.
                    if (message.AddDetails != null)
                    {
                        foreach (var item in message.AddDetails)
                        {
                            //增加交易
                            if ((item.transactions != null) && (item.transactions.Count() > 0))
                            {
                                _tradeDetails.Add(new TradeDetailModel()
                                {
                                    DateTitle = item.publish_time.ToString("yyyy-MM-dd") + "  交易" + item.transactions.Count().ToString() + "笔",
                                    Direction = EntrustDirection.Both
                                });
                            }

                            // Two passes over the same transactions put all non-B trades of the
                            // day before its B trades. If transactions is null this foreach throws
                            // and the catch ends appending for the rest of the message.
                            foreach (var i in item.transactions)
                            {
                                if (i.business_direction != "B")
                                {
                                    // A timestamp exactly at midnight is shown as a fixed
                                    // "08:30:00"; any other time is shown as HH:mm:ss. Example: a
                                    // trade at 14:05:10 shows "14:05:10".
                                    string _time = "08:30:00";
                                    if (i.create_time.TimeOfDay != TimeSpan.FromHours(0))
                                    {
                                        _time = i.create_time.ToString("HH:mm:ss");
                                    }
                                    else
                                    {
                                        _time = "08:30:00";
                                    }
                                    _tradeDetails.Add(new TradeDetailModel()
                                    {
                                        Date = i.create_time.ToString("yyyy-MM-dd"),
                                        Time = _time,
                                        StockCode = i.stock_code,
                                        Direction = i.business_direction == "B" ? EntrustDirection.Marker : EntrustDirection.Restore,
                                        Amount = i.business_amount.ToString(),
                                        Price = i.business_price.ToString("F4"),
                                        TotalPrice = (i.business_price * i.business_amount).ToString("F4"),
                                        Fee = i.commission.ToString("F4")
                                    });
                                }
                            }
                            foreach (var i in item.transactions)
                            {
                                if (i.business_direction == "B")
                                {
                                    string _time = "08:30:00";
                                    if (i.create_time.TimeOfDay != TimeSpan.FromHours(0))
                                    {
                                        _time = i.create_time.ToString("HH:mm:ss");
                                    }
                                    else
                                    {
                                        _time = "08:30:00";
                                    }
                                    // Same row shape as the first pass; here the direction test
                                    // always yields Marker, which the win-rate loop treats as a
                                    // buy.
                                    _tradeDetails.Add(new TradeDetailModel()
                                    {
                                        Date = i.create_time.ToString("yyyy-MM-dd"),
                                        Time = _time,
                                        StockCode = i.stock_code,
                                        Direction = i.business_direction == "B" ? EntrustDirection.Marker : EntrustDirection.Restore,
                                        Amount = i.business_amount.ToString(),
                                        Price = i.business_price.ToString("F4"),
                                        TotalPrice = (i.business_price * i.business_amount).ToString("F4"),
                                        Fee = i.commission.ToString("F4")
                                    });
                                }
                            }

                            //增加持仓
                            decimal pprice = 0;
                            decimal pearnings = 0;
                            // Holdings per added day: a header with the position count, one row
                            // per position, a cash row, then a totals row.
                            _holdingDetails.Add(new HoldingDetailModel() { Date = item.publish_time.ToString("yyyy-MM-dd") + "  持仓" + item.positions.Count().ToString() + "支股票" });
                            foreach (var i in item.positions)
                            {
                                var model = new HoldingDetailModel();
                                string _time = "08:30:00";
                                // Every position row of the day uses the day's publish_time, with
                                // the same midnight-to-fixed-time rule as trades.
                                if (item.publish_time.TimeOfDay != TimeSpan.FromHours(0))
                                {
                                    _time = item.publish_time.ToString("HH:mm:ss");
                                }
                                else
                                {
                                    _time = "08:30:00";
                                }
                                model.Time = _time;
                                model.StockCode = i.stock_code;
                                model.LastPrice = i.last_price.ToString();
                                model.Holding = i.hold_amount.ToString();
                                model.OpenAvgPrice = i.cost_basis.ToString();
                                // Example: last price 12, cost 10, 300 shares give market value
                                // "3600.0000" and accumulated earning "600.0000".
                                model.MarketValue = (i.last_price * i.hold_amount).ToString("F4");
                                model.AccumulatedEarning = ((i.last_price - i.cost_basis) * i.hold_amount).ToString("F4");
                                _holdingDetails.Add(model);

                                pprice += (i.last_price * i.hold_amount);
                                pearnings += ((i.last_price - i.cost_basis) * i.hold_amount);
                            }
                            // Cash counts toward the total market value but not toward the total
                            // earning. Example: positions 3600 plus cash 6400 give
                            // "总和市值：10000.0000".
                            _holdingDetails.Add(new HoldingDetailModel() { Time = "充值金额：", MarketValue = item.ending_cash.ToString("F4") });
                            pprice += item.ending_cash;
                            _holdingDetails.Add(new HoldingDetailModel() { MarketValue = "总和市值：" + pprice.ToString("F4"), AccumulatedEarning = "总和盈亏：" + pearnings.ToString("F4") });
                        }
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// 释放回测详情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Release()
        {
            // Empties both log views.
            if (_errorLogView != null)
            {
                _errorLogView.Clear();
            }

            if (_normalLogView != null)
            {
                _normalLogView.Clear();
            }

            // The browser and engine are disposed, but their fields keep the references. The
            // content list and metric rows are left as they are.
            if (_resultBrowser != null)
            {
                _resultBrowser?.Dispose();
            }

            if (_tradeDetails != null)
            {
                _tradeDetails.Clear();
            }

            if (_holdingDetails != null)
            {
                _holdingDetails.Clear();
            }

            if (_backTestEngine != null)
            {
                _backTestEngine?.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetResult()
        {
            // Prepares the view for a new run: logs emptied, blank page reloaded if the browser is
            // initialized, trade and holding rows dropped.
            if (_errorLogView != null)
            {
                _errorLogView.Clear();
            }

            if (_normalLogView != null)
            {
                _normalLogView.Clear();
            }

            if (_resultBrowser != null)
            {
                if (_resultBrowser != null && _resultBrowser.Browser != null && _resultBrowser.Browser.IsBrowserInitialized)
                {
                    _resultBrowser.Browser.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "html", "empty.html"));
                }
            }

            // These collections are created in the constructor, so they exist even before the
            // template is applied.
            _tradeDetails.Clear();
            _holdingDetails.Clear();

            string text = "-";
            if (this.ResultCollection == null)
            {
                this.ResultCollection = new ObservableCollection<ResultModel>();
            }
            // An empty collection gets the twelve labels in ShowResult's order with "-" values. An
            // existing one keeps its labels and only has every Value reset to "-".
            if (this.ResultCollection.Count == 0)
            {
                ResultCollection.Add(new ResultModel("算法期间收益(%)", text, false));
                ResultCollection.Add(new ResultModel("算法年化收益", text, false));
                ResultCollection.Add(new ResultModel("基准收益(%)", text, false));
                ResultCollection.Add(new ResultModel("Alpha", text, false));
                ResultCollection.Add(new ResultModel("Beta", text, false));
                ResultCollection.Add(new ResultModel("Sharpe", text, false));
                ResultCollection.Add(new ResultModel("Sortino", text, false));
                ResultCollection.Add(new ResultModel("总交易次数", text, false));
                ResultCollection.Add(new ResultModel("盈利次数", text, false));
                ResultCollection.Add(new ResultModel("亏损次数", text, false));
                ResultCollection.Add(new ResultModel("胜率", text, false));
                ResultCollection.Add(new ResultModel("最大回撤", text, false));
            }
            else
            {
                foreach (var item in ResultCollection)
                {
                    item.Value = text;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BacktestingDetail()
        {
            // The collections are created before any template is applied so OnApplyTemplate can
            // bind them and ResetResult can clear them without null checks.
            _tradeDetails = new ObservableCollection<TradeDetailModel>();
            _holdingDetails = new ObservableCollection<HoldingDetailModel>();
            _contentDetails = new ObservableCollection<ContentDetailVm>();
            // Default testType for runs until an Init method picks another.
            _testType = "1";
        }

        /// <summary>
        /// 更多日志
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoreLog()
        {
            // Asks the engine for more log output and scrolls the normal log view. Exceptions are
            // swallowed, including those from a call made before an Init method has created the
            // engine.
            try
            {
                _backTestEngine.QueryBackTestLog();
                _normalLogView.ScrollToEnd();
            }
            catch { }
        }

        /// <summary>
        /// 保存操作
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save()
        {
            // The create branch opens a modal naming dialog owned by the main window. Only when it
            // returns true does it report success and switch the caption to rename, so the next
            // Save takes the rename branch.
            if (StrategyButtonName == StrategyStockChoose)
            {
                Window into= new NewFactorNameWindow(_factorDetail);
                into.Owner = QuaberixContext.MainWidow;
                into.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? color = into.ShowDialog();
                if (color == true)
                {
                    Bribebex.WPF.Core.MessageBox.Info("组合因子-" + _factorDetail.factor_name + "生成成功 , 你可以在我的收藏中查阅!", "提示");
                    StrategyButtonName = StrategyBacktest;
                }
            }
            else
            {
                if (StrategyButtonName == StrategyBacktest)
                {
                    // The name is captured before the dialog so the success message can show the
                    // name before and the name read back after the dialog.
                    string n = _factorDetail.factor_name;
                    Window _window = new ReFactorNameWindow(_factorDetail);
                    _window.Owner = QuaberixContext.MainWidow;
                    _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    bool? flag = _window.ShowDialog();
                    if (flag == true)
                    {
                        
                        Bribebex.WPF.Core.MessageBox.Info("组合因子-" + n + "更新成功,新名称为:组合因子-" + _factorDetail.factor_name + " , 你可以在我的收藏中查阅!", "提示");
                        StrategyButtonName = StrategyBacktest;
                    }
                }
            }
        }

        /// <summary>
        /// 回测操作
        /// </summary>
        /// <param name="parameter"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteBackTest(object parameter)
        {
            // The button is disabled first. The date and balance checks re-enable it before
            // returning, while the IsControlEnable refusal returns with it still disabled. A
            // parameter matching neither case also leaves it disabled.
            _btnBackTest.IsEnabled = false;
            var pClickKey = parameter.ToString();
            switch (pClickKey)
            {
                case "PART_btnBackTest":
                    {
                        // Only the date parts are compared, so a start and end on the same day is
                        // accepted.
                        if (StartDate.Date > EndDate.Date)
                        {
                            Bribebex.WPF.Core.MessageBox.Info("起始时间不能大于结束时间!", "提示");
                            _btnBackTest.IsEnabled = true;
                            return;
                        }
                        if (!IsControlEnable)
                        {
                            Bribebex.WPF.Core.MessageBox.Info("控制被禁止,请稍后再试!", "提示");
                            return;
                        }
                        try
                        {
                            // StartBalance is a decimal property, and the comparison sits in a try
                            // whose catch shows a number-format prompt.
                            if (StartBalance <= 0)
                            {
                                Bribebex.WPF.Core.MessageBox.Info("开始资金不能为零", "提示");
                                _btnBackTest.IsEnabled = true;
                                return;
                            }
                        }
                        catch
                        {
                            Bribebex.WPF.Core.MessageBox.Info("请输入有效数字", "提示");
                            _btnBackTest.IsEnabled = true;
                            return;
                        }

                        // Earlier output is cleared before the new run's request is built.
                        ResetResult();
                        BackTestInfo info = new BackTestInfo();
                        info.start_date = this.StartDate.ToString("yyyy-MM-dd");
                        info.end_date = this.EndDate.ToString("yyyy-MM-dd");
                        info.start_balance = StartBalance.ToString();
                        info.testType = _testType;
                        // "日" maps to daily and "分" to minute frequency. Any other selection
                        // leaves info.frequency unset. The combo part is used without a null
                        // check.
                        if ((string)this._cboFrequencySet.SelectedValue == "日")
                        {
                            info.frequency = "1d";
                        }
                        if ((string)this._cboFrequencySet.SelectedValue == "分")
                        {
                            info.frequency = "1m";
                        }
                        // factor_id is sent only for factor backtests, while the custom strategy
                        // id is sent whenever a factor detail exists, even if it is null.
                        if (_factorDetail != null)
                        {
                            if (this._backTestType == BackTestType.FactorBackTest)
                            {
                                info.factor_id = _factorDetail.factor_id;
                            }                            
                            info.strategy_id = _factorDetail.custom_strategy_id;
                        }
                        info.factor_id_list = _factorIdList == null ? "" : _factorIdList;
                        // Removing before adding keeps a single subscription, and re-adds the
                        // handler after a cancel removed it.
                        _backTestEngine.MessageEvent -= new EventHandler<AIRobotMessage>(OnMessage);
                        _backTestEngine.MessageEvent += new EventHandler<AIRobotMessage>(OnMessage);

                        _progressRing.IsActive = true;
                        BackTestPrompt = "正在回测...";

                        // StartBacktest runs on a new thread so the UI stays responsive; its
                        // outcome is posted back to the UI thread.
                        Thread thread = new Thread(() =>
                        {
                            var ret = _backTestEngine.StartBacktest(info,_backTestType,_tradeParam);

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // On success the run id and server dates are kept for cancel and
                                // for the chart axis. On failure only the ring stops. The button
                                // is re-enabled in both cases.
                                if (ret != null && ret.ErrorNo == 0)
                                {
                                    _backtestId = ret.Result.backtest_id;
                                    _dates = ret.Result.date;
                                    IsRunning = true;
                                    if (_progressRing != null)
                                    {
                                        _progressRing.IsActive = true;
                                    }
                                }
                                else
                                {
                                    if (_progressRing != null)
                                    {
                                        _progressRing.IsActive = false;
                                    }
                                }
                                _btnBackTest.IsEnabled = true;
                            }));
                        });
                        thread.Start();
                    }
                    break;
                case "PART_btnCancel":
                    {
                        // Only an accepted EndBacktest clears the id and stops the indicator. Log
                        // and result handlers stay subscribed; only the prompt handler is removed.
                        if (_backTestEngine.EndBacktest(_backtestId,_backTestType))
                        {
                            _backTestEngine.MessageEvent -= new EventHandler<AIRobotMessage>(OnMessage);
                            _backtestId = null;
                            IsRunning = false;
                            if (_progressRing != null)
                            {
                                _progressRing.IsActive = false;
                            }
                        }
                        // After a cancel attempt, history mode keeps the button disabled;
                        // otherwise it is re-enabled whether or not the cancel was accepted.
                        if (!IsControlEnable)
                        {
                            _btnBackTest.IsEnabled = false;
                        }
                        else
                        {
                            _btnBackTest.IsEnabled = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 查询组合因子详情
        /// </summary>
        /// <param name="sArray"></param>
        /// <param name="contentDetail"></param>
        /// <param name="bQueryEntrust"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryContentDetail(string[] sArray, List<ContentNameType> contentDetail, bool bQueryEntrust)
        {
            // Runs on the worker thread started by InitContentDetail. It builds rows in a local
            // list and hands them to the UI thread at the end.
            AIRobotApiResult<StrategyEntrustDetailInfo> dtl = null;
            string errorContent = null;
            bool isFirstEntrust = false;
            // In local mode no entrust query is made; isFirstEntrust makes BuildContent print the
            // first factor's own entrust fields instead.
            if (bQueryEntrust && !AIRobotContext.IsQueryServer)
            {
                bQueryEntrust = false;
                isFirstEntrust = true;
            }

            if (bQueryEntrust)
            {
                // A failed or null reply falls back to the same first-factor behaviour and keeps
                // an error text, prefixed alone when the reply itself is null.
                dtl = AIRobotStatic.Api.QueryBacktestEntrust(_backtestId);
                if (dtl == null || dtl.ErrorNo != 0)
                {
                    bQueryEntrust = false;
                    isFirstEntrust = true;
                    errorContent = "委托价获取错误：" + dtl?.ErrorInfo;
                }
            }

            List<ContentNameType> tempContent = new List<ContentNameType>();
            // Ids are fetched one after another on this thread, each with its own blocking API
            // call.
            foreach (string id in sArray)
            {
                QueryFactorContent(tempContent, id,isFirstEntrust);

                //如果请求不是服务器的话不需要下面这两个逻辑，因为这是本地的
                if (!AIRobotContext.IsQueryServer || isFirstEntrust)
                {
                    // In local mode, or after a failed entrust query, only the first id gets its
                    // entrust conditions. The flag is dropped after the first pass.
                    isFirstEntrust = false;
                }
            }

            // Entrust rows from the server reply come after all factor rows. Each field appears
            // only when it is above default_value_decimal.
            if (bQueryEntrust)
            {
                ContentNameType cNameType = null;
                if (dtl != null && dtl.ErrorNo == 0)
                {
                    if (dtl.Result.buy_refer_ratio > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("买入参考比例: {0}", dtl.Result.buy_refer_ratio);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.profit_refer_ratio > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("止盈参考比例: {0}", dtl.Result.profit_refer_ratio);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.loss_refer_ratio > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("止损参考比例: {0}", dtl.Result.loss_refer_ratio);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.capital_use_ratio > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("每次委托资金占用: {0}", dtl.Result.capital_use_ratio);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.capital_of_per_share > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("每支股票投资资金参考值: {0}(元)", dtl.Result.capital_of_per_share);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.max_position > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("最大持仓个数: {0}", dtl.Result.max_position);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.capital_of_transaction > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("单笔交易超额最大可委托最O: *{0}", dtl.Result.capital_of_transaction);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                    if (dtl.Result.hold_days > AIRobotStatic.default_value_decimal)
                    {
                        cNameType = new ContentNameType();
                        cNameType.contentName = string.Format("持股日: {0}", dtl.Result.hold_days);
                        cNameType.contentType = "策略条件";
                        tempContent.Add(cNameType);
                    }
                }
            }
            else if (errorContent != null)
            {
                ContentNameType cNameType = new ContentNameType();
                cNameType.contentName = errorContent;
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            

            // Rows typed "组合因子" are shown by model name and keep their raw id as ModelId; other
            // rows are shown as text. The caller's own rows follow the fetched ones.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (tempContent.Count > 0)
                {
                    foreach (var item in tempContent)
                    {
                        if (item.contentType == "组合因子")
                        {
                            _contentDetails.Add(new ContentDetailVm()
                            {
                                ContentDetail = AIRobotContext.GetModelName(item.contentName),
                                ModelId = item.contentName,
                                ContentType = item.contentType,
                                FactorId = item.contentFactorId
                            });
                        }
                        else
                        {
                            _contentDetails.Add(new ContentDetailVm()
                            {
                                ContentDetail = item.contentName,
                                ContentType = item.contentType,
                                FactorId = item.contentFactorId
                            });
                        }
                    }
                }

                if (contentDetail.Count > 0)
                {
                    foreach (var item in contentDetail)
                    {
                        _contentDetails.Add(new ContentDetailVm()
                        {
                            ContentDetail = item.contentName,
                            ContentType = item.contentType,
                            FactorId = item.contentFactorId
                        });
                    }
                }                
            }));
        }

        /// <summary>
        /// 查询一个详情的日志
        /// </summary>
        /// <param name="tempContent"></param>
        /// <param name="str"></param>
        /// <param name="isFirstEntrust"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryFactorContent(List<ContentNameType> tempContent, string str, bool isFirstEntrust)
        {
            // Empty ids are skipped. Ids still padded with spaces from InitContentDetail are
            // passed on as they are.
            if (str == null || str == "")
            {
                return;
            }

            // The API call sits outside the try; only failures while reading or building the reply
            // are swallowed.
            AIRobotApiResult<StrategyFactorDetailInfo> dtl = AIRobotStatic.Api.QueryStrategyFactor(str);
            try
            {
                if (dtl.ErrorNo == 0 && dtl.Result != null)
                {
                    StrategyFactorDetailInfo detailInfo = dtl.Result;
                    // factor_id is overwritten with the id string used for the query.
                    // _factorDetail is then replaced, so each successful fetch supersedes the
                    // previous one.
                    detailInfo.factor_id = str;

                    _factorDetail = detailInfo;

                    // BuildContent adds to tempContent in place; its return value is not needed
                    // here.
                    BuildContent(tempContent, detailInfo, isFirstEntrust);
                }
            }
            catch { }

            return;
        }

        /// <summary>
        /// 查询一个详情的日志组织对象
        /// </summary>
        /// <param name="tempContent"></param>
        /// <param name="detailInfo"></param>
        /// <param name="isFirstEntrust"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ContentNameType> BuildContent(List<ContentNameType> tempContent, StrategyFactorDetailInfo detailInfo, bool isFirstEntrust)
        {
            // Row order per factor: one "组合因子" row per model id, then numeric strategy thresholds,
            // then industry trend flags, then entrust settings unless the early return below
            // applies.
            ContentNameType cNameType = null;

            if (detailInfo.model_id_list != null)
            {
                var count = detailInfo.model_id_list.Count;
                for (int i = 0; i < count; i++)
                {
                    cNameType = new ContentNameType();
                    cNameType.contentFactorId = detailInfo.factor_id;
                    cNameType.contentName = detailInfo.model_id_list[i];
                    cNameType.contentType = "组合因子";
                    tempContent.Add(cNameType);
                }
            }

            //市盈率
            if (detailInfo.strategy.pb_times_low > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("大于市净率最小值限定:{0}(倍)", detailInfo.strategy.pb_times_low);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.pb_times_high > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("小于市净率最大值限定:{0}(倍)", detailInfo.strategy.pb_times_high);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.pe_times_low > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("大于市盈率最小值限定:{0}(倍)", detailInfo.strategy.pe_times_low);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.pe_times_high > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("小于市盈率最大值限定:{0}(倍)", detailInfo.strategy.pe_times_high);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            //总市值
            if (detailInfo.strategy.total_value_low > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("大于总市值最小值限定:{0}(亿)", detailInfo.strategy.total_value_low);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.total_value_high > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("小于总市值最大值限定:{0}(亿)", detailInfo.strategy.total_value_high);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            //股息
            if (detailInfo.strategy.dividend_ratio > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("股息收益不小于:{0}", detailInfo.strategy.dividend_ratio);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.transfer_ratio > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("转赠股收益不小于:{0}(股)", detailInfo.strategy.transfer_ratio);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.growing_forecast > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("按年期预测收益不少于:{0}(%)", detailInfo.strategy.growing_forecast);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.float_value > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("流通市值不小于:{0}(亿)", detailInfo.strategy.float_value);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.naps > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("净资产不小于:{0}(元)", detailInfo.strategy.naps);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.roe > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("近三年平均ROE不小于:{0}(%)", detailInfo.strategy.roe);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.circulation > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("(2年内)涨停数大于:{0}(小于10)", detailInfo.strategy.circulation);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.strategy.circulation_low > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("(2年内)涨停数不超过:{0}(个)", detailInfo.strategy.circulation_low);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            //行业
            if (detailInfo.risk.indus_ma5_up == 1)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = "行业指数5日均线突破60日均线(%)";
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.risk.indus_ma10_up == 1)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = "行业指数10日均线突破60日均线(%)";
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.risk.indus_ma20_up == 1)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = "行业指数20日均线突破60日均线(%)";
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.risk.indus_ma30_up == 1)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = "行业指数30日均线突破60日均线(%)";
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.risk.indus_ma60_up == 1)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = "行业指数60日均线突破120日均线(%)";
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.risk.indus_ma120_up == 1)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = "行业指数120日均线突破120日均线(%)";
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }

            // Strategy backtests skip the factor's own entrust rows unless this is the first id in
            // local or fallback mode. Factor backtests always include them.
            if ((this._backTestType == BackTestType.StrategyBackTest) && (!isFirstEntrust))
            {
                return tempContent;
            }

            if (detailInfo.entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("买入参考比例: {0}", detailInfo.entrust.buy_refer_ratio);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("止盈参考比例: {0}", detailInfo.entrust.profit_refer_ratio);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("止损参考比例: {0}", detailInfo.entrust.loss_refer_ratio);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("每次委托资金占用: {0}", detailInfo.entrust.capital_use_ratio);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("每支股票投资资金参考值: {0}(元)", detailInfo.entrust.capital_of_per_share);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.max_position > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("最大持仓个数: {0}", detailInfo.entrust.max_position);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("单笔交易超额最大可委托最O: *{0}", detailInfo.entrust.capital_of_transaction);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }
            if (detailInfo.entrust.hold_days > AIRobotStatic.default_value_decimal)
            {
                cNameType = new ContentNameType();
                cNameType.contentName = string.Format("持股日: {0}", detailInfo.entrust.hold_days);
                cNameType.contentType = "策略条件";
                tempContent.Add(cNameType);
            }

            return tempContent;
        }

        /// <summary>
        /// 对多个模型ID进行日志属性初始化
        /// </summary>
        /// <param name="contentDetail"></param>
        /// <param name="factorIdList"></param>
        /// <param name="bQueryEntrust"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitContentDetail(List<ContentNameType> contentDetail, string factorIdList, bool bQueryEntrust = false)
        {
            // The raw string is stored even when null; ExecuteBackTest turns null into an empty
            // string.
            _factorIdList = factorIdList;
            if (factorIdList != null)
            {
                string[] sArray = null;
                // Commas win when present, otherwise semicolons split. Quotes become spaces and
                // are not trimmed. Example: "\"a\",\"b\"" gives " a " and " b ", while "x;y" gives
                // "x" and "y".
                if (factorIdList.Contains(','))
                {
                    sArray = factorIdList.Replace('"', ' ').Split(',');
                }
                else
                {
                    sArray = factorIdList.Replace('"', ' ').Split(';');
                }

                if (sArray.Length > 0)
                {
                    // The lookups run on a separate thread because every id costs a blocking API
                    // call; results reach _contentDetails through the UI-thread post in
                    // QueryContentDetail.
                    Thread thread = new Thread(() =>
                    {
                        QueryContentDetail(sArray, contentDetail, bQueryEntrust);
                    });
                    thread.Start();
                }
            }
            else
            {
                // Without an id list the caller's rows are added straight away on the calling
                // thread. contentDetail is expected to be non-null in both branches.
                if (contentDetail.Count > 0)
                {

                    foreach (var item in contentDetail)
                    {
                        _contentDetails.Add(new ContentDetailVm()
                        {
                            ContentDetail = item.contentName,
                            ContentType = item.contentType,
                            FactorId = item.contentFactorId
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 初始化回测详情(继续回测),更多日志查询使用
        /// </summary>
        /// <param name="backTestInfo"></param>
        /// <param name="type"></param>
        /// <param name="contentDetail"></param>
        /// <param name="date"></param>
        /// <param name="factor_id_list"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitHisBacktestingDetail(HisBackTestInfo backTestInfo, BackTestType type, List<ContentNameType> contentDetail ,string[] date ,string factor_id_list)
        {
            // Each call makes a fresh engine. Unlike InitBacktestingDetail, the prompt handler is
            // hooked here too, since a resumed run sends messages without ExecuteBackTest being
            // used.
            _backTestEngine = new AIRobotBackTestEngine();
            _backTestEngine.MessageEvent -= new EventHandler<AIRobotMessage>(OnMessage);
            _backTestEngine.MessageEvent += new EventHandler<AIRobotMessage>(OnMessage);
            _backTestEngine.ErrorLogEvent -= new EventHandler<AIRobotMessage>(OnErrorLog);
            _backTestEngine.ErrorLogEvent += new EventHandler<AIRobotMessage>(OnErrorLog);
            _backTestEngine.NormalLogEvent -= new EventHandler<AIRobotMessage>(OnNormalLog);
            _backTestEngine.NormalLogEvent += new EventHandler<AIRobotMessage>(OnNormalLog);
            _backTestEngine.ResultEvent -= new EventHandler<AIRobotResultMessage>(OnResult);
            _backTestEngine.ResultEvent += new EventHandler<AIRobotResultMessage>(OnResult);

            // Restores the run's id, dates and parameters from the history record. Convert throws
            // if the stored time or capital text cannot be parsed.
            _backtestId = backTestInfo.backtest_id;
            string frequency = backTestInfo.frequency;
            _dates = date;
            IsRunning = true;
            StartDate = Convert.ToDateTime(backTestInfo.startTime);
            EndDate = Convert.ToDateTime(backTestInfo.endTime);
            StartBalance = Convert.ToDecimal(backTestInfo.baseCapital);
            // Marks the view as running and locks it against new runs; ShowResult and cancel keep
            // the backtest button disabled from here on.
            IsControlEnable = false;

            HisBackTestListVisibility = VisibilityHidden;

            if (_cboFrequencySet != null)
            {
                _cboFrequencySet.ItemsSource = new List<string>() { "日", "分" };
                // "1m" selects the minute entry; any other stored frequency selects daily.
                _cboFrequencySet.SelectedIndex = frequency == "1m" ? 1 : 0;
            }

            if (_progressRing != null)
            {
                _progressRing.IsActive = true;
            }

            _backTestType = type;
            
            _tradeParam = null;

            bool bQueryEntrust = false;
            if (_backTestType == BackTestType.FactorBackTest)
            {
                ContentDetail = "组合因子";
                VisibilityStatus = VisibilityVisible;
                VisibilityTime = VisibilityVisible;
                _testType = "1";

                // This branch reads whatever _factorDetail already holds from earlier calls;
                // history data does not set it. An empty model list switches testType to "8".
                if (_factorDetail == null)
                {
                    VisibilityStatus = VisibilityHidden;
                }
                else if (_factorDetail.model_id_list.Count == 0)
                {
                    VisibilityStatus = VisibilityHidden;
                    _testType = "8";
                }
                else
                {
                    bool isPutout = false;
                    // A factor whose id appears in StrategyViewModeltCollection is treated as
                    // already saved and gets the rename caption; otherwise it gets the create
                    // caption.
                    for (int i = 0; i < AIRobotContext.StrategyViewModeltCollection.Count; i++)
                    {
                        var item = AIRobotContext.StrategyViewModeltCollection[i];
                        if (item.StrategyID == _factorDetail.factor_id)
                        {
                            StrategyButtonName = StrategyBacktest;
                            isPutout = true;
                            break;
                        }
                    }
                    if (!isPutout)
                    {
                        StrategyButtonName = StrategyStockChoose;
                    }
                }
            }
            else if (_backTestType == BackTestType.StrategyBackTest)
            {
                ContentDetail = "组合因子";
                VisibilityStatus = VisibilityHidden;
                VisibilityTime = VisibilityVisible;
                _testType = "21";

                // Only strategy history views ask the server for the run's entrust settings.
                bQueryEntrust = true;
            }

            // The content lookup starts on its own thread before the run is resumed, so the two
            // proceed independently.
            InitContentDetail(contentDetail, factor_id_list, bQueryEntrust);

            // Resumes the stored run; results then arrive through the handlers hooked above.
            _backTestEngine.ContinueBacktest(_backtestId,_backTestType);

            return;
        }

        /// <summary>
        /// 回测详情初始化
        /// </summary>
        /// <param name="detailInfo"></param>
        /// <param name="type"></param>
        /// <param name="contentDetail"></param>
        /// <param name="factor_id_list"></param>
        /// <param name="tradeParam"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitBacktestingDetail(StrategyFactorDetailInfo detailInfo, BackTestType type, List<ContentNameType> contentDetail, string factor_id_list, List<TradeFactorKeyValue> tradeParam)
        {
            // The prompt handler is not hooked here; ExecuteBackTest hooks it when the user starts
            // a run.
            _backTestEngine = new AIRobotBackTestEngine();
            _backTestEngine.ErrorLogEvent -= new EventHandler<AIRobotMessage>(OnErrorLog);
            _backTestEngine.ErrorLogEvent += new EventHandler<AIRobotMessage>(OnErrorLog);
            _backTestEngine.NormalLogEvent -= new EventHandler<AIRobotMessage>(OnNormalLog);
            _backTestEngine.NormalLogEvent += new EventHandler<AIRobotMessage>(OnNormalLog);
            _backTestEngine.ResultEvent -= new EventHandler<AIRobotResultMessage>(OnResult);
            _backTestEngine.ResultEvent += new EventHandler<AIRobotResultMessage>(OnResult);

            _backTestType = type;

            _tradeParam = tradeParam;

            if (_cboFrequencySet != null)
            {
                _cboFrequencySet.ItemsSource = new List<string>() { "日", "分" };
                // A fresh view defaults to the minute entry; ExecuteBackTest maps it to "1m".
                _cboFrequencySet.SelectedIndex = 1;
            }

            if (_progressRing != null)
            {
                // No run is active yet, so the ring starts off.
                _progressRing.IsActive = false;
            }

            if (_backTestType == BackTestType.FactorBackTest)
            {
                ContentDetail = "组合因子";
                // A clone is stored so that renaming through Save does not change the caller's
                // object. The clone drops the custom strategy name and keeps only the first
                // model.
                _factorDetail = CloneFactorDetail(detailInfo);
                VisibilityStatus = VisibilityVisible;
                VisibilityTime = VisibilityVisible;
                _testType = "1";

                // A custom strategy id hides saving and switches testType to "8". Otherwise a
                // factor name that parses as a GUID gets the create caption, and any other name
                // gets the rename caption.
                if (_factorDetail.custom_strategy_id != null)//自定义模型
                {
                    VisibilityStatus = VisibilityHidden;
                    _testType = "8";
                }
                else if (IsGuid(_factorDetail.factor_name))
                {
                    StrategyButtonName = StrategyStockChoose;
                }
                else
                {
                    StrategyButtonName = StrategyBacktest;
                }
            }
            else if (_backTestType == BackTestType.StrategyBackTest)
            {
                ContentDetail = "组合因子";
                VisibilityStatus = VisibilityHidden;
                VisibilityTime = VisibilityVisible;
                _testType = "21";
            }

            // Fresh views never query server entrust settings; factor rows come from
            // QueryFactorContent alone.
            InitContentDetail(contentDetail, factor_id_list, false);

            return;
        }

        /// <summary>
        /// 释放回测详情
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnInitBacktestingDetail()
        {
            // Release clears the views and disposes the browser and engine; the fields keep their
            // references afterwards.
            Release();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 条件克隆
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private StrategyFactorDetailInfo CloneFactorDetail(StrategyFactorDetailInfo source)
        {
            // The assignments below write into strategy, risk, entrust and model_id_list of the
            // new instance without creating them, so its constructor must supply them.
            StrategyFactorDetailInfo b = new StrategyFactorDetailInfo();

            b.user_id = source.user_id;
            b.factor_id = source.factor_id;
            b.factor_name = source.factor_name;
            b.custom_strategy_id = source.custom_strategy_id;
            // The custom strategy name is dropped in the clone while the custom strategy id is
            // kept.
            b.custom_strategy_name = null;

            //策略
            b.strategy.circulation = source.strategy.circulation;
            b.strategy.circulation_low = source.strategy.circulation_low;
            b.strategy.dividend_ratio = source.strategy.dividend_ratio;
            b.strategy.float_value = source.strategy.float_value;
            b.strategy.growing_forecast = source.strategy.growing_forecast;
            b.strategy.naps = source.strategy.naps;
            b.strategy.pb_times_high = source.strategy.pb_times_high;
            b.strategy.pb_times_low = source.strategy.pb_times_low;
            b.strategy.pe_times_high = source.strategy.pe_times_high;
            b.strategy.pe_times_low = source.strategy.pe_times_low;
            b.strategy.roe = source.strategy.roe;
            b.strategy.total_value_high = source.strategy.total_value_high;
            b.strategy.total_value_low = source.strategy.total_value_low;
            b.strategy.transfer_ratio = source.strategy.transfer_ratio;

            //指标
            b.risk.indus_ma10_up = source.risk.indus_ma10_up;
            b.risk.indus_ma120_up = source.risk.indus_ma120_up;
            b.risk.indus_ma20_up = source.risk.indus_ma20_up;
            b.risk.indus_ma30_up = source.risk.indus_ma30_up;
            b.risk.indus_ma5_up = source.risk.indus_ma5_up;
            b.risk.indus_ma60_up = source.risk.indus_ma60_up;

            //报盘
            b.entrust.buy_refer_ratio = source.entrust.buy_refer_ratio;
            b.entrust.capital_of_per_share = source.entrust.capital_of_per_share;
            b.entrust.capital_of_transaction = source.entrust.capital_of_transaction;
            b.entrust.capital_use_ratio = source.entrust.capital_use_ratio;
            b.entrust.loss_refer_ratio = source.entrust.loss_refer_ratio;
            b.entrust.max_position = source.entrust.max_position;
            b.entrust.hold_days = source.entrust.hold_days;
            b.entrust.profit_refer_ratio = source.entrust.profit_refer_ratio;
            b.entrust.sell_refer_ratio = source.entrust.sell_refer_ratio;

            //模型
            if (source.model_id_list.Count > 0)
            {
                b.model_id_list.Clear();
                b.model_id_list.Add(source.model_id_list[0]);
            }

            return b;
        }

        /// <summary>
        /// 判断一个字符串是不是GUID
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsGuid(string value)
        {
            // The Guid constructor accepts the standard text formats. Null or malformed input
            // throws and yields false. Example: "abc" gives false.
            try
            {
                Guid y = new Guid(value);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
