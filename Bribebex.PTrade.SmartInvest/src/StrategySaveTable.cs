/*
 * Shows the list of saved strategies, loads it from the API and drives the selection, backtest,
 * delete, detail, import and export actions on it. OnApplyTemplate must run first: it finds the
 * template buttons, creates the backtest engine, subscribes to other panels through
 * AIRobotContext, shares DataSource as AIRobotContext.StrategyViewModeltCollection, starts the
 * load and starts a one-shot timer. The timer and the load both run off the UI thread and hand
 * their work back through Dispatcher.BeginInvoke. A stock-choose run is tracked through _chooseId
 * and IsRunning, which StockChoose, InvokeRun, the engine event and Dispose all read or reset.
 * Import and Export use one 31-column CSV layout, built by GetStrategyFactorStringInfo and read
 * back by GetStrategyFactorInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using QUABERIX.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Bribebex.WPF.Controls;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 已保存策略列表
    /// </summary>
    [TemplatePart(Name = "PART_btnBackTest", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_btnStockChoose", Type = typeof(HsButton))]
    public class StrategySaveTable : ComponentBase, IDisposable
    {
        /// <summary>
        /// Created in OnApplyTemplate, so StockChoose, InvokeRun and Dispose may only use it after
        /// the template has been applied.
        /// </summary>
        private AIRobotBackTestEngine _backTestEngine;
        /// <summary>
        /// Both buttons come from the template by part name and stay null if the template does not
        /// have those parts.
        /// </summary>
        private HsButton _btnBackTest;
        private HsButton _btnStockChoose;
        /// <summary>
        /// Backtest id of the running stock-choose job. InvokeRun and StockChoose set it when a
        /// start succeeds; it is passed to EndBacktest when the run is stopped or the control is
        /// disposed.
        /// </summary>
        private string _chooseId;
        /// <summary>
        /// One-shot timer: it is created with period Timeout.Infinite, so each firing must be
        /// rescheduled through LoopTimer, which InvokeRun does on every pass.
        /// </summary>
        private Timer _timer;

        //是否在交易
        private bool _isTrade;

        /// <summary>
        /// The default collection in this metadata is one instance shared by every control of this
        /// type, which is why the constructor sets a fresh collection.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(ObservableCollection<StrategyViewModel>), typeof(StrategySaveTable),
            new PropertyMetadata(new ObservableCollection<StrategyViewModel>()));

        public static readonly DependencyProperty DeleteItemCommandProperty =
            DependencyProperty.Register("DeleteItemCommand", typeof(ICommand), typeof(StrategySaveTable));

        public static readonly DependencyProperty DetailItemCommandProperty =
            DependencyProperty.Register("DetailItemCommand", typeof(ICommand), typeof(StrategySaveTable));

        public static readonly DependencyProperty StockChooseCommandProperty =
            DependencyProperty.Register("StockChooseCommand", typeof(ICommand), typeof(StrategySaveTable));

        public static readonly DependencyProperty BackTestCommandProperty =
            DependencyProperty.Register("BackTestCommand", typeof(ICommand), typeof(StrategySaveTable));

        /// <summary>
        /// True while a stock-choose run started here is active. It is set after a successful start
        /// and cleared by a successful stop, by Dispose, or when the engine reports a result other
        /// than -1.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register("IsRunning",
            typeof(bool), typeof(StrategySaveTable), new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty ImportCommandProperty =
            DependencyProperty.Register("ImportCommand", typeof(ICommand), typeof(StrategySaveTable));

        public static readonly DependencyProperty ExportCommandProperty =
            DependencyProperty.Register("ExportCommand", typeof(ICommand), typeof(StrategySaveTable));

        /// <summary>
        /// Points the default style key at this type, so WPF looks up the control template in the
        /// theme resources.
        /// </summary>
        static StrategySaveTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategySaveTable),
                new FrameworkPropertyMetadata(typeof(StrategySaveTable)));
        }

        public StrategySaveTable()
        {
            // SetCurrentValue gives each instance its own collection without replacing a value
            // that a binding or style may set later.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<StrategyViewModel>());
        }

        /// <summary>
        /// The strategy query runs on a new thread so the API call does not block the UI. BgThread
        /// moves the results back to the dispatcher, so the table fills some time after this method
        /// returns.
        /// </summary>
        private void LoadStrategyTable()
        {
            //窗体加载时
            Thread thread = new Thread(BgThread);
            thread.Start();
        }

        /// <summary>
        /// Stops the automatic timer first so that InvokeRun cannot start a new run while the
        /// control is being torn down.
        /// </summary>
        public void Dispose()
        {
            //清除本地数据
            _timer?.Dispose();
            _timer = null;

            // EndBacktest is called only while IsRunning is true, which means _chooseId holds the
            // id of a started run.
            if (IsRunning)
            {
                _backTestEngine.EndBacktest(_chooseId, BackTestType.StrategyStockChoose);
                _chooseId = null;
                IsRunning = false;
            }
        }

        /// <summary>
        /// 定时器 默认30秒 收卖出条件对应回测执行
        /// </summary>
        /// <param name="dueTime"></param>
        public void LoopTimer(int dueTime = 30000)
        {
            // Change only reschedules the timer that OnApplyTemplate creates; before that, or after
            // Dispose, calling this does nothing.
            if (_timer != null)
            {
                _timer?.Change(dueTime, -1);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timer fires; it only queues InvokeRun on the
        /// dispatcher, because InvokeRun touches buttons and dependency properties.
        /// </summary>
        private void LoopTimerMethod(object t)
        {
            Dispatcher.BeginInvoke(InvokeRun);
        }

        /// <summary>
        /// Starts an automatic stock choose once a day during minute 9:15. Outside that minute it
        /// re-arms the timer for 30 s. Inside it, it waits 120 s instead, so the next check falls
        /// after 9:16 and the run cannot start twice. Example: a check at 9:15:10 starts the run
        /// and the next check is at about 9:17:10.
        /// </summary>
        private void InvokeRun()
        {
            if (DateTime.Now.Hour == 9)
            {
                if (DateTime.Now.Minute == 15)
                {
                    // The run is skipped when no strategies are saved or when TradeNotification
                    // reported a trade in progress. The 120 s delay still applies when it is
                    // skipped.
                    if (DataSource.Count > 0 && !_isTrade)
                    {
                        // Start and end date are both today's date, so the backtest covers a
                        // single day at daily frequency with a start balance of 1000000.
                        BackTestInfo info = new BackTestInfo();
                        info.start_date = DateTime.Now.ToString("yyyy-MM-dd");
                        info.end_date = DateTime.Now.ToString("yyyy-MM-dd");
                        info.start_balance = "1000000";

                        info.testType = "0";
                        info.frequency = "d";

                        // Passes the same request as a manual start in StockChoose, so the
                        // automatic and manual runs differ only in their trigger.
                        AIRobotApiResult<BackTestIdlInfo> result = _backTestEngine.StartBacktest(info, BackTestType.StrategyStockChoose, null);
                        // A null result or a nonzero ErrorNo leaves the button state, IsRunning
                        // and _chooseId unchanged, and no message is published.
                        if (result != null && result.ErrorNo == 0)
                        {
                            _chooseId = result.Result.backtest_id;
                            // The button stays disabled until the engine's StockChooseEvent or a
                            // notification from the Combin panel re-enables it.
                            _btnStockChoose.IsEnabled = false;

                            //通知 正在执行
                            StockChooseMessage msg = new StockChooseMessage();
                            msg.ResultType = BackTestType.StrategyStockChoose;
                            // ResultNo 0 marks a running job in this message;
                            // FundAllotNotification reads the same code to disable both buttons.
                            msg.ResultNo = 0;
                            msg.ResultInfo = "正在执行";
                            IsRunning = true;

                            AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.StockChoose, msg);
                        }
                    }

                    // The longer delay moves the next check past the current minute, as traced
                    // above.
                    this.LoopTimer(120000);
                    return;
                }
            }

            // Default 30 s interval, so the 9:15 minute gets at least one check.
            LoopTimer();
        }

        #region 属性

        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<StrategyViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        [Description("删除命令")]
        [Browsable(true)]
        public ICommand DeleteItemCommand
        {
            get { return (ICommand)GetValue(DeleteItemCommandProperty); }
            set { SetValue(DeleteItemCommandProperty, value); }
        }

        [Description("详情命令")]
        [Browsable(true)]
        public ICommand DetailItemCommand
        {
            get { return (ICommand)GetValue(DetailItemCommandProperty); }
            set { SetValue(DetailItemCommandProperty, value); }
        }

        [Description("筛选命令")]
        [Browsable(true)]
        public ICommand StockChooseCommand
        {
            get { return (ICommand)GetValue(StockChooseCommandProperty); }
            set { SetValue(StockChooseCommandProperty, value); }
        }

        [Description("回测命令")]
        [Browsable(true)]
        public ICommand BackTestCommand
        {
            get { return (ICommand)GetValue(BackTestCommandProperty); }
            set { SetValue(BackTestCommandProperty, value); }
        }

        [Description("是否正在筛选")]
        [Browsable(true)]
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        [Description("导入命令")]
        [Browsable(true)]
        public ICommand ImportCommand
        {
            get { return (ICommand)GetValue(ImportCommandProperty); }
            set { SetValue(ImportCommandProperty, value); }
        }

        [Description("导出命令")]
        [Browsable(true)]
        public ICommand ExportCommand
        {
            get { return (ICommand)GetValue(ExportCommandProperty); }
            set { SetValue(ExportCommandProperty, value); }
        }

        #endregion

        /// <summary>
        /// The steps depend on each other: the buttons must be found before the visibility check
        /// and before the timer can fire, the engine must exist before any command or timer can
        /// start a run, and DataSource is cleared and shared before the load fills it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _btnBackTest = GetTemplateChild("PART_btnBackTest") as HsButton;
            _btnStockChoose = GetTemplateChild("PART_btnStockChoose") as HsButton;

            // When the current license does not allow backtests, the stock-choose button is
            // collapsed, while the timer and command stay in place.
            if (_btnStockChoose != null && !AIRobotStatic.IsCanBackTest)
            {
                _btnStockChoose.Visibility = Visibility.Collapsed;
            }

            // A new engine is created on each call. Removing the handler before adding it keeps a
            // single subscription on this engine.
            _backTestEngine = new AIRobotBackTestEngine();
            _backTestEngine.StockChooseEvent -= _backTestEngine_StockChooseEvent;
            _backTestEngine.StockChooseEvent += _backTestEngine_StockChooseEvent;

            //加载页面订阅
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyGrid);

            //获取发布的通知
            //组合预测页面
            AIRobotContext.AddObserver(AIRobotPanel.Combin, FundAllotNotification);

            //因子重命名
            AIRobotContext.AddObserver(AIRobotPanel.FactorReName, FactorNameNotification);

            //交易是否在执行
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, TradeNotification);

            //全部策略回测
            AIRobotContext.AddObserver(AIRobotPanel.BackTest, BackTestNotification);

            //初始化 清空
            DataSource.Clear();
            // Shares the same collection instance, so other panels reading AIRobotContext see the
            // rows that BgThread adds later.
            AIRobotContext.StrategyViewModeltCollection = DataSource;

            //页面初始化
            LoadStrategyTable();

            //9:15 自动筛选的定时器
            _timer?.Dispose();
            // A due time of 0 makes InvokeRun run as soon as possible; every later firing depends
            // on the LoopTimer calls made inside InvokeRun.
            _timer = new Timer(LoopTimerMethod, null, 0, Timeout.Infinite);

            //命令
            StockChooseCommand = new RelayCommand<object>(StockChoose);
            // The commands are created here, so they are null until the template has been applied,
            // and bindings to them do nothing before that.
            BackTestCommand = new RelayCommand(BackTest);
            DeleteItemCommand = new RelayCommand<StrategyViewModel>(DeleteItem);
            DetailItemCommand = new RelayCommand<StrategyViewModel>(DetailItem);

            ImportCommand = new RelayCommand(Import);
            ExportCommand = new RelayCommand(Export);
        }

        /// <summary>
        /// 后台线程
        /// </summary>
        private void BgThread()
        {
            //策略管理
            AIRobotApiResult<StrategyFactorInfoList> ret = AIRobotStatic.Api.QueryFactorInfoList();
            
            // The list is fetched on the background thread, but everything inside this delegate,
            // including each per-strategy QueryStrategyFactor call, runs on the dispatcher thread.
            Dispatcher.BeginInvoke(() =>
            {
                // Stays false when the query fails or returns no strategies, so listeners receive
                // false in both cases.
                bool canBackTest = false;
                //获取成功
                if (ret.ErrorNo == 0)
                {
                    // The table is cleared only after a successful query, so a failed refresh
                    // keeps the rows already shown.
                    DataSource.Clear();

                    List<StrategyFactorInfo> list = ret.Result.factor_list;
                    int length = list.Count;

                    for (int i = 0; i < length; i++)
                    {
                        StrategyFactorInfo model = list[i];

                        StrategyViewModel vm = new StrategyViewModel();
                        // ID is the 1-based row number, not the server id: the third strategy in
                        // the list gets "3". StrategyID holds the server's factor_id.
                        vm.ID = (i + 1).ToString();
                        vm.StrategyID = model.factor_id;
                        vm.StrategyName = model.factor_name;

                        // Each strategy needs a second request to learn its model. If that request
                        // fails, the row is still added, without a ModelId.
                        AIRobotApiResult<StrategyFactorDetailInfo> ret1 =
                            AIRobotStatic.Api.QueryStrategyFactor(vm.StrategyID);
                        if (ret1.ErrorNo == 0 && ret1.Result.model_id_list.Count > 0)
                        {
                            // Takes only the first model id. An empty model_id_list leaves ModelId
                            // unset.
                            vm.ModelId = ret1.Result.model_id_list[0];
                        }
                        DataSource.Add(vm);
                    }

                    // Backtesting is offered only when at least one strategy loaded.
                    if (length > 0)
                    {
                        canBackTest = true;
                    }
                }

                // Published on every completed load, successful or not, with a bool payload.
                AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.Change, canBackTest);
            });
        }

        /// <summary>
        /// Raised by the engine, which may use another thread, so the handling is dispatched to the
        /// UI thread.
        /// </summary>
        private void _backTestEngine_StockChooseEvent(object sender, StockChooseMessage e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (e.ResultType == BackTestType.StrategyStockChoose)
                {
                    // ResultNo -1 carries an error text. In that case the message is only shown;
                    // the button, IsRunning and _chooseId stay as they were.
                    if (e.ResultNo == -1)
                    {
                        MessageBox.Info(e.ResultInfo, AIRobotStatic.Tip);
                    }
                    else
                    {
                        // Any other result ends the run from this control's view. The button is
                        // re-enabled and the message is forwarded to StrategyGrid listeners.
                        _btnStockChoose.IsEnabled = true;
                        IsRunning = false;

                        //通知
                        AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.StockChoose, e);
                    }
                }
            });
        }

        /// <summary>
        /// 生成唯一名称
        /// </summary>
        private string CreateGuid()
        {
            // Guid.ToString() uses the default "D" format: 32 hex digits in hyphen-separated
            // groups. Import uses it as a temporary factor name.
            Guid guid = Guid.NewGuid();
            return guid.ToString();
        }


        #region 筛选

        /// <summary>
        /// 开始执行策略
        /// </summary>
        private void StockChoose(object type)
        {
            // The command parameter picks the action: the text "Start" begins a run, and any other
            // value stops the current one.
            if (type.ToString() == "Start")
            {
                // Nothing is started with an empty table; the user is told to save a strategy
                // first.
                if (DataSource.Count == 0)
                {
                    MessageBox.Info("请先保存策略。", AIRobotStatic.Tip);
                    return;
                }

                // Same one-day, daily-frequency request as the automatic run in InvokeRun.
                BackTestInfo info = new BackTestInfo();
                info.start_date = DateTime.Now.ToString("yyyy-MM-dd");
                info.end_date = DateTime.Now.ToString("yyyy-MM-dd");

                info.start_balance = "1000000";

                info.testType = "0";
                info.frequency = "d";
                AIRobotApiResult<BackTestIdlInfo> result = _backTestEngine.StartBacktest(info, BackTestType.StrategyStockChoose, null);
                // A failed start leaves the state untouched and reports nothing here.
                if (result != null && result.ErrorNo == 0)
                {
                    _chooseId = result.Result.backtest_id;
                    _btnStockChoose.IsEnabled = false;

                    //通知 正在执行
                    StockChooseMessage msg = new StockChooseMessage();
                    msg.ResultType = BackTestType.StrategyStockChoose;
                    msg.ResultNo = 0;
                    msg.ResultInfo = "正在执行";
                    IsRunning = true;

                    AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.StockChoose, msg);
                }
            }
            else
            {
                //中止
                bool ret = _backTestEngine.EndBacktest(_chooseId, BackTestType.StrategyStockChoose);

                // State is cleared only when EndBacktest reports success. On failure IsRunning
                // stays true, so a later stop or Dispose tries again with the same id. The
                // stock-choose button is not re-enabled on this path.
                if (ret)
                {
                    _chooseId = null;
                    IsRunning = false;
                }
            }
        }

        #endregion
        
        /// <summary>
        /// 指标回测 多组
        /// 是否在执行回测
        /// </summary>
        private void BackTest()
        {
            //是否可以新开窗口
            if (!AIRobotContext.IsCanAddPopWindow())
            {
                // Only one pop-up is allowed at a time under AIRobotContext's window management,
                // so the backtest window is not opened while another is active.
                MessageBox.Info("有正在存在正在操作的窗口。", AIRobotStatic.Tip);
                return;
            }

            //必须是选中的
            List<StrategyViewModel> list = DataSource.Where(i => i.IsChecked).ToList();
            // Only checked rows take part; an empty selection stops here with a prompt.
            if (list.Count == 0)
            {
                MessageBox.Info("请选择至少一个策略。", AIRobotStatic.Tip);
                return;
            }

            // Collects one line per strategy whose model is not allowed by the license, so the
            // user sees every problem at once rather than only the first.
            string str = "";
            foreach (var vm in list)
            {
                //1-60
                int modelId = Convert.ToInt32(vm.ModelId);
                // License checks go by numeric model id range: up to 60, 61 to 120 and 121 to 180,
                // each behind its own flag. An id above 180 matches no branch and adds no message.
                if (modelId <= 60)
                {
                    if (!AIRobotStatic.IsFirstStrategyVisible)
                    {
                        // The inner Format builds the text; the outer Format gets no arguments and
                        // returns that text as its format string.
                        str += string.Format(
                            string.Format("[{0}]模型[{1}]在当前许可下不支持，详情请联系客服人员。\n\n", vm.StrategyName,
                                AIRobotContext.GetModelName(vm.ModelId)));
                    }
                }
                else if (modelId > 60 && modelId <= 120)
                {
                    //61-120
                    if (!AIRobotStatic.IsSecondStrategyVisible)
                    {
                        str += string.Format(
                            string.Format("[{0}]模型[{1}]在当前许可下不支持，详情请联系客服人员。\n\n", vm.StrategyName,
                                AIRobotContext.GetModelName(vm.ModelId)));
                    }
                }
                else if (modelId > 120 && modelId <= 180)
                {
                    //121-180
                    if (!AIRobotStatic.IsThirdStrategyVisible)
                    {
                        str += string.Format(
                            string.Format("[{0}]模型[{1}]在当前许可下不支持，详情请联系客服人员。\n\n", vm.StrategyName,
                                AIRobotContext.GetModelName(vm.ModelId)));
                    }
                }
            }
            // A single unsupported strategy cancels the whole backtest; nothing is built or
            // opened.
            if (!string.IsNullOrEmpty(str))
            {
                MessageBox.Error(str, "提示");
                return;
            }


            // The allocation options come from the shared context and are turned into two lists:
            // display lines for checked options and key/value pairs for every option.
            ObservableCollection<StrategyFundAllotVm> allots = AIRobotContext.StrategyFundAllotCollection;
            int allotCount = allots.Count;

            //合成字符串 内容list
            List<ContentNameType> lists = new List<ContentNameType>();
            //合成字符串 因子list
            List<TradeFactorKeyValue> factors = new List<TradeFactorKeyValue>();

            for (int i = 0; i < allotCount; i++)
            {
                // For the options whose AllotNo is "0", "8", "4" or "11", an unchecked state
                // blocks the run.
                StrategyFundAllotVm vm = allots[i];
                //判断权重
                if (vm.AllotNo == "0" || vm.AllotNo == "8" || vm.AllotNo == "4" || vm.AllotNo == "11")
                {
                    //还没选择
                    if (!vm.IsChecked)
                    {
                        // Whichever button the user picks, the method returns. Answering Yes only
                        // asks the trade panel to check all options, so the user must start the
                        // backtest again afterwards.
                        MessageBoxResult result = MessageBox.Confirm("权重选项中，没有[是]时，该单选是不能执行的。\n确定切换为[是]，再运行？", "提示");
                        if (result == MessageBoxResult.Yes)
                        {
                            AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.FundAllotAllCheck, null);
                        }
                        return;
                    }
                }

                //获取
                TradeFactorKeyValue factor = new TradeFactorKeyValue();
                // Every option produces a factor, so the factors list always has one entry per
                // allocation option, checked or not.
                factor.Key = vm.AllotKey;

                if (vm.IsChecked)
                {
                    // A checked option sends its own value; an unchecked one sends
                    // default_value_decimal.
                    factor.Value = vm.AllotValue.ToString();

                    //判断是否 选择
                    ContentNameType content = new ContentNameType();
                    // The display text joins condition, value and unit with no separators.
                    content.contentName = vm.AllotCondition + vm.AllotValue + vm.AllotUnit;
                    content.contentType = "DataDetail";
                    //合成
                    lists.Add(content);
                }
                else
                {
                    factor.Value = AIRobotStatic.default_value_decimal.ToString();
                }
                //合成
                factors.Add(factor);
            }

            // The id text has two formats: a single strategy passes its bare StrategyID, and
            // several pass quoted ids joined by commas.
            string strategyName = null;

            if (list.Count == 1)
            {
                strategyName = list.First()?.StrategyID;
            }
            else
            {
                //合成 id
                foreach (StrategyViewModel vm in list)
                {
                    if (string.IsNullOrEmpty(strategyName))
                    {
                        // For ids a and b the result is "a","b", each id in double quotes, with no
                        // trailing comma.
                        strategyName = "\"" + vm.StrategyID + "\"";
                    }
                    else
                    {
                        strategyName = strategyName + ",\"" + vm.StrategyID + "\"";
                    }
                }
            }

            // The window gets the allocation lines, the strategy id text and the factors, and runs
            // the StrategyBackTest type; the empty string is the title argument.
            PopStrategyBackTestDetail popStrategyBackTest = new PopStrategyBackTestDetail(
                null, null, BackTestType.StrategyBackTest, lists
                , null, "", strategyName, factors);
            // The window is registered with AIRobotContext before it is shown, so
            // IsCanAddPopWindow sees it from now on.
            popStrategyBackTest.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            //窗口管理
            AIRobotContext.AddPopWindow(popStrategyBackTest);
            popStrategyBackTest.Show();
        }


        #region 处理


        /// <summary>
        /// 删除策略
        /// </summary>
        /// <param name="vm"></param>
        private void DeleteItem(StrategyViewModel vm)
        {
            // Deletion is sent straight to the server with no confirmation prompt.
            AIRobotApiResult<StrategyFactorIdInfo> ret = AIRobotStatic.Api.DelStrategyFactor(vm.StrategyID);
            // On success the table is reloaded in the background, so the row may still be visible
            // briefly after the Delete notification is published.
            if (ret.ErrorNo == 0)
            {
                //刷新
                LoadStrategyTable();

                //通知
                AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.Delete, AIRobotStatic.Success);
            }
            else
            {
                // On failure the table is not reloaded and the server's error text is shown.
                MessageBox.Error("删除失败：" + ret.ErrorInfo, "提示");
            }
        }

        /// <summary>
        /// 策略 --> 详细
        /// </summary>
        /// <param name="vm"></param>
        private void DetailItem(StrategyViewModel vm)
        {
            //获取
            AIRobotApiResult<StrategyFactorDetailInfo> ret = AIRobotStatic.Api.QueryStrategyFactor(vm.StrategyID);

            // The detail is copied into the shared AIRobotContext.StrategyDetailInfo before the
            // publish, so listeners read the new values from that object.
            if (ret.ErrorNo == 0)
            {
                StrategyFactorDetailInfo model = ret.Result;
                // The returned detail's factor_id is replaced with the row's StrategyID before the
                // copy, because VMInitData copies factor_id from this model.
                model.factor_id = vm.StrategyID;
                //赋值
                VMInitData(model);

                //通知
                AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.StrategyQuery,
                    AIRobotContext.StrategyDetailInfo);
            }
            else
            {
                // On failure the shared detail object is left as it was.
                MessageBox.Error("查询失败：" + ret.ErrorInfo, "提示");
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="model"></param>
        private void VMInitData(StrategyFactorDetailInfo model)
        {
            // Writes field by field into the existing shared object rather than replacing it, so
            // any code holding a reference to AIRobotContext.StrategyDetailInfo sees the new
            // values.
            AIRobotContext.StrategyDetailInfo.factor_id = model.factor_id;
            AIRobotContext.StrategyDetailInfo.factor_name = model.factor_name;

            // Clears the custom strategy id and name, so the shared detail no longer refers to the
            // previously shown custom strategy.
            AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
            AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;

            AIRobotContext.StrategyDetailInfo.strategy.circulation = model.strategy.circulation;
            AIRobotContext.StrategyDetailInfo.strategy.circulation_low = model.strategy.circulation_low;
            AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio = model.strategy.dividend_ratio;
            AIRobotContext.StrategyDetailInfo.strategy.float_value = model.strategy.float_value;
            AIRobotContext.StrategyDetailInfo.strategy.growing_forecast = model.strategy.growing_forecast;
            AIRobotContext.StrategyDetailInfo.strategy.naps = model.strategy.naps;
            AIRobotContext.StrategyDetailInfo.strategy.pb_times_high = model.strategy.pb_times_high;
            AIRobotContext.StrategyDetailInfo.strategy.pb_times_low = model.strategy.pb_times_low;
            AIRobotContext.StrategyDetailInfo.strategy.pe_times_high = model.strategy.pe_times_high;
            AIRobotContext.StrategyDetailInfo.strategy.pe_times_low = model.strategy.pe_times_low;
            AIRobotContext.StrategyDetailInfo.strategy.roe = model.strategy.roe;
            AIRobotContext.StrategyDetailInfo.strategy.total_value_high = model.strategy.total_value_high;
            AIRobotContext.StrategyDetailInfo.strategy.total_value_low = model.strategy.total_value_low;
            AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio = model.strategy.transfer_ratio;


            // The six moving-average risk flags are copied one by one; together with the strategy
            // and entrust blocks these are the fields that the CSV format also holds.
            AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up = model.risk.indus_ma10_up;
            AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up = model.risk.indus_ma120_up;
            AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up = model.risk.indus_ma20_up;
            AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up = model.risk.indus_ma30_up;
            AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up = model.risk.indus_ma5_up;
            AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up = model.risk.indus_ma60_up;

            AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = model.entrust.buy_refer_ratio;
            AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = model.entrust.capital_of_per_share;
            AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = model.entrust.capital_of_transaction;
            AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = model.entrust.capital_use_ratio;
            AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = model.entrust.loss_refer_ratio;
            AIRobotContext.StrategyDetailInfo.entrust.max_position = model.entrust.max_position;
            AIRobotContext.StrategyDetailInfo.entrust.hold_days = model.entrust.hold_days;
            AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = model.entrust.profit_refer_ratio;
            AIRobotContext.StrategyDetailInfo.entrust.sell_refer_ratio = model.entrust.sell_refer_ratio;

            // Only the first model id is kept. If the source list is empty, the shared list keeps
            // its previous entries.
            if (model.model_id_list.Count > 0)
            {
                AIRobotContext.StrategyDetailInfo.model_id_list.Clear();
                AIRobotContext.StrategyDetailInfo.model_id_list.Add(model.model_id_list[0]);
            }
        }

        /// <summary>
        /// 导入策略
        /// </summary>
        private void Import()
        {
            // Collects the outcome text of each row and the text of any exception; the result is
            // shown in one message at the end.
            string str = "";
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                //设置文件多选属性false
                openFileDialog.Multiselect = false;
                openFileDialog.Title = "请选择策略";
                openFileDialog.Filter = "策略文件|*.csv";
                // Cancelling the dialog goes to the else branch and returns, with no reload and no
                // message.
                if (openFileDialog.ShowDialog() == true)
                {
                    FileStream fs = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read);
                    // The file is read as gb2312 text, the same encoding Export writes with.
                    StreamReader sr = new StreamReader(fs, Encoding.GetEncoding("gb2312"));

                    string line = "";
                    string[] fields = null;

                    IList<string[]> factorList = new List<string[]>();

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Fields are split on every comma with no quote handling, so a name
                        // containing a comma changes the field count.
                        fields = line.Split(',');
                        if (fields != null)
                        {
                            // Only lines with exactly 30 or 31 fields are taken, so header lines
                            // or lines of any other length are skipped without notice. A 31-field
                            // row carries hold_days, as written by Export.
                            if (fields.Count() == 30 || fields.Count() == 31)
                            {
                                factorList.Add(fields);
                            }
                        }
                    }

                    // The streams are closed after the whole file is read; rows are processed only
                    // after that.
                    fs.Close();
                    sr.Close();

                    if (factorList.Count > 0)
                    {
                        foreach (string[] factor in factorList)
                        {
                            // Column 2 is the model id. Convert.ToInt32 throws on non-numeric
                            // text, and the catch below then ends the import for the remaining
                            // rows.
                            string modelId = factor[2];
                            //判断
                            int modelInt = Convert.ToInt32(modelId);
                            // Same license ranges as BackTest and Export, but an unsupported row
                            // is skipped with a message while the other rows continue.
                            if (modelInt <= 60)
                            {
                                if (!AIRobotStatic.IsFirstStrategyVisible)
                                {
                                    str += string.Format(
                                        "[{0}]模型[{1}]在当前许可下不支持，无法导入回测，详情请联系客服人员。\n",
                                        factor[1], AIRobotContext.GetModelName(modelId));
                                    continue;
                                }
                            }
                            else if (modelInt > 60 && modelInt <= 120)
                            {
                                //61-120
                                if (!AIRobotStatic.IsSecondStrategyVisible)
                                {
                                    str += string.Format(
                                        "[{0}]模型[{1}]在当前许可下不支持，无法导入回测，详情请联系客服人员。\n",
                                        factor[1], AIRobotContext.GetModelName(modelId));
                                    continue;
                                }
                            }
                            else if (modelInt > 120 && modelInt <= 180)
                            {
                                //121-180
                                if (!AIRobotStatic.IsThirdStrategyVisible)
                                {
                                    str += string.Format(
                                        "[{0}]模型[{1}]在当前许可下不支持，无法导入回测，详情请联系客服人员。\n",
                                        factor[1], AIRobotContext.GetModelName(modelId));
                                    continue;
                                }
                            }


                            // Parsing happens here, so a malformed number in any of columns 3 to
                            // 30 ends the loop through the catch; rows saved before it stay saved.
                            StrategyFactorDetailInfo info = GetStrategyFactorInfo(factor);
                            // The name from the file is kept aside because the first save below
                            // uses a GUID name in its place.
                            string autoFactorName = info.factor_name;
                            //自动生成
                            info.factor_name = CreateGuid();

                            //保存
                            AIRobotApiResult<StrategyFactorIdInfo> ret = AIRobotStatic.Api.SaveFactorInfo(info);

                            // Two steps: SaveFactorInfo creates the record under the GUID name,
                            // then on success the returned id and the file's name are put back and
                            // sent with ModFactorInfo.
                            if (ret.ErrorNo == 0)
                            {
                                //ID替换
                                info.factor_id = ret.Result.factor_id;
                                // The factor_id from the file is overwritten by the server's id,
                                // so an imported strategy is always stored as a new record.
                                info.factor_name = autoFactorName;
                                //保存到云端
                                AIRobotApiResult ret1 = AIRobotStatic.Api.ModFactorInfo(info);
                                if (ret1.ErrorNo == 0)
                                {
                                    str += string.Format("策略[{0}]导入成功\n", info.factor_name);
                                }
                                else
                                {
                                    // If the second step fails, the record created by the first
                                    // step keeps the GUID name; the message reports the name taken
                                    // from the file.
                                    str += string.Format("策略[{0}]导入本地保存失败[{1}]\n", info.factor_name, ret1.ErrorInfo);
                                }
                            }
                            else
                            {
                                // If the first step fails, nothing was created for this row.
                                str += string.Format("策略[{0}]导入本地保存失败[{1}]\n", autoFactorName, ret.ErrorInfo);
                            }
                        }
                    }

                    //重新读取数据
                    AIRobotContext.ReadVMData();

                    //页面初始化
                    AIRobotContext.Publish(AIRobotPanel.StrategyGrid, AIRobotOperation.ContentDetail, "");
                }
                else
                {
                    // Returning here skips LoadStrategyTable and the final message.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Rows handled before the exception keep their messages, and this text is appended
                // after them.
                str += string.Format("读取文件发生错误：{0}", ex.Message);
            }

            // Reached after both a normal import and a caught exception, so the table always
            // reflects what was saved.
            LoadStrategyTable();

            // Each processed row appends a line, so the default text appears only when no line had
            // 30 or 31 fields.
            if (str == "")
            {
                str = "导入成功";
            }

            //提示
            MessageBox.Info(str, "提示");
        }

        /// <summary>
        /// 指标堆叠 导出csv
        /// </summary>
        private void Export()
        {
            // Only checked rows are exported; a missing DataSource counts the same as an empty
            // selection.
            List<StrategyViewModel> list = DataSource?.Where(i => i.IsChecked).ToList();
            if (list == null || list.Count == 0)
            {
                MessageBox.Info("没有选中有任何策略。", AIRobotStatic.Tip);
                return;
            }


            string message = "";
            StreamWriter writer = null;

            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "请选择要保存到的文件名和位置";
                saveFileDialog.Filter = "策略文件|*.csv";
                // The default file name carries the current time to the second, for example a
                // stamp like 20240101093000 followed by _1.
                saveFileDialog.FileName = string.Format("导出策略_{0}_{1}", DateTime.Now.ToString("yyyyMMddHHmmss"), "1");
                saveFileDialog.RestoreDirectory = true;
                // Cancelling returns before any file is created; finally still runs with a null
                // writer.
                if (saveFileDialog.ShowDialog() != true)
                {
                    return;
                }

                string strItem = "";
                // The file is created before any strategy is queried, so an empty file remains if
                // every selected strategy is skipped. On an exception the writer is closed in finally.
                writer = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create),
                    Encoding.GetEncoding("gb2312"));
                // Each selected strategy is queried fresh from the server, so the file holds
                // server values rather than what the table shows.
                foreach (var vm in list)
                {
                    AIRobotApiResult<StrategyFactorDetailInfo> ret = AIRobotStatic.Api.QueryStrategyFactor(vm.StrategyID);
                    if (ret.ErrorNo == 0 && ret.Result != null)
                    {
                        StrategyFactorDetailInfo model = ret.Result;
                        // factor_id is replaced with the row's StrategyID, so column 0 of the
                        // written line is the id shown in the table.
                        model.factor_id = vm.StrategyID;

                        // A strategy with no model list cannot be written, because column 2 of the
                        // format needs a model id.
                        if (model.model_id_list == null)
                        {
                            message += string.Format("策略[{0}]没有指定模型,无法导出\n", vm.StrategyName);
                        }
                        else
                        {
                            string modelId = model.model_id_list[0];
                            //判断
                            int modelInt = Convert.ToInt32(modelId);
                            // Same license ranges as Import and BackTest; an unsupported strategy
                            // is left out of the file and the loop continues.
                            if (modelInt <= 60)
                            {
                                if (!AIRobotStatic.IsFirstStrategyVisible)
                                {
                                    message += string.Format("[{0}]模型[{1}]在当前许可下不支持，无法导出，详情请联系客服人员。\n",
                                        vm.StrategyName, AIRobotContext.GetModelName(modelId));
                                    continue;
                                }
                            }
                            else if (modelInt > 60 && modelInt <= 120)
                            {
                                //61-120
                                if (!AIRobotStatic.IsSecondStrategyVisible)
                                {
                                    message += string.Format("[{0}]模型[{1}]在当前许可下不支持，无法导出，详情请联系客服人员。\n",
                                        vm.StrategyName, AIRobotContext.GetModelName(modelId));
                                    continue;
                                }
                            }
                            else if (modelInt > 120 && modelInt <= 180)
                            {
                                //121-180
                                if (!AIRobotStatic.IsThirdStrategyVisible)
                                {
                                    message += string.Format("[{0}]模型[{1}]在当前许可下不支持，无法导出，详情请联系客服人员。\n",
                                        vm.StrategyName, AIRobotContext.GetModelName(modelId));
                                    continue;
                                }
                            }

                            strItem = GetStrategyFactorStringInfo(model);

                            // One strategy per line, with no header line, so the file can be read
                            // back by Import directly.
                            writer.WriteLine(strItem);
                            message += string.Format("导出策略[{0}]成功\n", model.factor_name);
                        }
                    }
                    else
                    {
                        message += string.Format("导出策略[{0}]失败[{1}]\n", vm.StrategyName, ret.ErrorInfo);
                    }
                }

                // Closing here flushes the data before the success message; the call in finally
                // covers the exception path.
                writer.Close();
            }
            catch (Exception ex)
            {
                // An exception stops the remaining strategies, while lines already written stay in
                // the file.
                message += string.Format("保存文件发生错误{0}", ex.Message);
            }
            finally
            {
                writer?.Close();
            }

            // Each strategy adds a line, so the default text appears only when no line was added.
            if (message == "")
            {
                message = "导出成功";
            }

            //提示
            MessageBox.Info(message, "提示");
        }

        /// <summary>
        /// 指标堆叠 导出
        /// </summary>
        /// <param name="model"></param>
        private string GetStrategyFactorStringInfo(StrategyFactorDetailInfo model)
        {
            // Writes 31 comma-separated fields in the column order GetStrategyFactorInfo reads: 0
            // id, 1 name, 2 first model id, 3 to 16 the fourteen strategy values, 17 to 22 the six
            // risk flags, 23 to 29 the seven entrust values and 30 hold_days. Values are joined
            // with their default string conversion and no quoting. The 3 + 14 + 6 + 7 + 1 = 31
            // fields match the 31-field case in Import.
            return model.factor_id + "," +
                   model.factor_name + "," +
                   model.model_id_list[0] + "," +

                   model.strategy.pb_times_low + "," +
                   model.strategy.pb_times_high + "," +
                   model.strategy.pe_times_low + "," +
                   model.strategy.pe_times_high + "," +
                   model.strategy.total_value_low + "," +
                   model.strategy.total_value_high + "," +
                   model.strategy.dividend_ratio + "," +
                   model.strategy.transfer_ratio + "," +
                   model.strategy.growing_forecast + "," +
                   model.strategy.float_value + "," +
                   model.strategy.naps + "," +
                   model.strategy.roe + "," +
                   model.strategy.circulation + "," +
                   model.strategy.circulation_low + "," +

                   model.risk.indus_ma5_up + "," +
                   model.risk.indus_ma10_up + "," +
                   model.risk.indus_ma20_up + "," +
                   model.risk.indus_ma30_up + "," +
                   model.risk.indus_ma60_up + "," +
                   model.risk.indus_ma120_up + "," +

                   model.entrust.buy_refer_ratio + "," +
                   model.entrust.profit_refer_ratio + "," +
                   model.entrust.loss_refer_ratio + "," +

                   model.entrust.capital_use_ratio + "," +
                   model.entrust.capital_of_per_share + "," +
                   model.entrust.max_position + "," +
                   model.entrust.capital_of_transaction + "," + 
                   model.entrust.hold_days;
        }

        /// <summary>
        /// 指标堆叠 导入
        /// </summary>
        /// <param name="strArr"></param>
        private StrategyFactorDetailInfo GetStrategyFactorInfo(string[] strArr)
        {
            // Expects at least 30 fields; Import only passes rows of 30 or 31. decimal.Parse and
            // int.Parse throw FormatException on bad text, and Import's catch handles it.
            StrategyFactorDetailInfo result = new StrategyFactorDetailInfo();
            //ID
            result.factor_id = strArr[0];
            // The id set from column 0 is kept only until Import replaces it with the id returned
            // by SaveFactorInfo.
            result.factor_name = strArr[1];

            // The model id is added as text, unchanged from column 2.
            result.model_id_list.Add(strArr[2]); 

            // Columns 3 to 16 map to the strategy block in the same order that
            // GetStrategyFactorStringInfo writes them.
            result.strategy.pb_times_low = decimal.Parse(strArr[3]);
            result.strategy.pb_times_high = decimal.Parse(strArr[4]);
            result.strategy.pe_times_low = decimal.Parse(strArr[5]);
            result.strategy.pe_times_high = decimal.Parse(strArr[6]);
            result.strategy.total_value_low = decimal.Parse(strArr[7]);
            result.strategy.total_value_high = decimal.Parse(strArr[8]);
            result.strategy.dividend_ratio = decimal.Parse(strArr[9]);
            result.strategy.transfer_ratio = decimal.Parse(strArr[10]);
            result.strategy.growing_forecast = decimal.Parse(strArr[11]);
            result.strategy.float_value = decimal.Parse(strArr[12]);
            result.strategy.naps = decimal.Parse(strArr[13]);
            result.strategy.roe = decimal.Parse(strArr[14]);
            result.strategy.circulation = decimal.Parse(strArr[15]);
            result.strategy.circulation_low = decimal.Parse(strArr[16]);

            // The risk columns 17 to 22 are parsed as int, unlike the other numeric columns, so a
            // decimal point there makes the import fail.
            result.risk.indus_ma5_up = int.Parse(strArr[17]);
            result.risk.indus_ma10_up = int.Parse(strArr[18]);
            result.risk.indus_ma20_up = int.Parse(strArr[19]);
            result.risk.indus_ma30_up = int.Parse(strArr[20]);
            result.risk.indus_ma60_up = int.Parse(strArr[21]);
            result.risk.indus_ma120_up = int.Parse(strArr[22]);

            // Columns 23 to 29 fill the entrust block, again mirroring the export order.
            result.entrust.buy_refer_ratio = decimal.Parse(strArr[23]);
            result.entrust.profit_refer_ratio = decimal.Parse(strArr[24]);
            result.entrust.loss_refer_ratio = decimal.Parse(strArr[25]);
            result.entrust.capital_use_ratio = decimal.Parse(strArr[26]);
            result.entrust.capital_of_per_share = decimal.Parse(strArr[27]);
            result.entrust.max_position = decimal.Parse(strArr[28]);
            result.entrust.capital_of_transaction = decimal.Parse(strArr[29]);

            // A 30-field row has no hold_days column, so default_value_decimal is used instead.
            // Example: a row ending at column 29 imports with the default holding days.
            if (strArr.Count() == 31)
            {
                result.entrust.hold_days = decimal.Parse(strArr[30]);
            }
            else
            {
                result.entrust.hold_days = AIRobotStatic.default_value_decimal;
            }

            return result;
        }
        
        #endregion


        #region 通知

        /// <summary>
        /// 交易中
        /// 是否存在交易
        /// </summary>
        /// <param name="aIRobotOperation"></param>
        /// <param name="o"></param>
        private void TradeNotification(AIRobotOperation aIRobotOperation, object o)
        {
            // Only the Trade operation changes the flag; other operations on this panel are
            // ignored.
            if (aIRobotOperation == AIRobotOperation.Trade)
            {
                // A string payload means a trade is running. Any other payload, including null,
                // clears the flag. InvokeRun reads it before the automatic 9:15 run.
                if (o is string)
                {
                    //说明有交易 自动筛选时 判断是否存在交易
                    _isTrade = true;
                }
                else
                {
                    _isTrade = false;
                }
            }
        }

        /// <summary>
        /// 因子重命名
        /// </summary>
        /// <param name="aIRobotOperation"></param>
        /// <param name="o"></param>
        private void FactorNameNotification(AIRobotOperation aIRobotOperation, object o)
        {
            //因子导入
            if (aIRobotOperation == AIRobotOperation.Change || aIRobotOperation == AIRobotOperation.Add)
            {
                //获取执行
                LoadStrategyTable();
            }
        }

        /// <summary>
        /// 回测 的通知
        /// 使用全部策略回测
        /// </summary>
        /// <param name="aIRobotOperation"></param>
        /// <param name="o"></param>
        private void BackTestNotification(AIRobotOperation aIRobotOperation, object o)
        {
            // Backtests all saved strategies, checked or not, when another panel publishes
            // BackTest. The guards and the allocation handling match BackTest.
            if (aIRobotOperation == AIRobotOperation.BackTest)
            {
                //是否可以新开窗口
                if (!AIRobotContext.IsCanAddPopWindow())
                {
                    // Only one pop-up window at a time, as in BackTest.
                    MessageBox.Info("有正在存在正在操作的窗口。", AIRobotStatic.Tip);
                    return;
                }

                // The check is on the whole table, not on a selection.
                if (DataSource.Count == 0)
                {
                    MessageBox.Info("没有已保存的策略。", AIRobotStatic.Tip);
                    return;
                }

                ObservableCollection<StrategyFundAllotVm> allots = AIRobotContext.StrategyFundAllotCollection;
                int allotCount = allots.Count;

                //合成字符串 内容list
                List<ContentNameType> lists = new List<ContentNameType>();
                //合成字符串 因子list
                List<TradeFactorKeyValue> factors = new List<TradeFactorKeyValue>();

                // Same allocation handling as BackTest: options "0", "8", "4" and "11" must be
                // checked, every option adds a factor, and only checked ones add a display line.
                for (int i = 0; i < allotCount; i++)
                {
                    StrategyFundAllotVm vm = allots[i];
                    //判断权重
                    if (vm.AllotNo == "0" || vm.AllotNo == "8" || vm.AllotNo == "4" || vm.AllotNo == "11")
                    {
                        //还没选择
                        if (!vm.IsChecked)
                        {
                            // The method returns after either answer; Yes only asks the trade
                            // panel to check all options.
                            MessageBoxResult result = MessageBox.Confirm("权重选项中，没有[是]时，该单选是不能执行的。\n确定切换为[是]，再运行？", "提示");
                            if (result == MessageBoxResult.Yes)
                            {
                                AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.FundAllotAllCheck, null);
                            }
                            return;
                        }
                    }

                    //获取
                    TradeFactorKeyValue factor = new TradeFactorKeyValue();
                    factor.Key = vm.AllotKey;

                    if (vm.IsChecked)
                    {
                        factor.Value = vm.AllotValue.ToString();

                        ContentNameType content = new ContentNameType();
                        content.contentName = vm.AllotCondition + vm.AllotValue + vm.AllotUnit;
                        content.contentType = "DataDetail";
                        //合成
                        lists.Add(content);
                    }
                    else
                    {
                        // Unchecked options send default_value_decimal, as in BackTest.
                        factor.Value = AIRobotStatic.default_value_decimal.ToString();
                    }
                    //合成
                    factors.Add(factor);
                }

                //合成 id
                string strategyName = null;
                // This id text differs from BackTest: the ids are unquoted and each one is
                // followed by a comma. For ids a and b the result is a,b, including the trailing
                // comma.
                foreach (StrategyViewModel vm in DataSource)
                {
                    strategyName = strategyName + vm.StrategyID + ",";
                }

                // Unlike BackTest, "提示" is passed as the title argument.
                PopStrategyBackTestDetail popStrategyBackTest = new PopStrategyBackTestDetail(
                    null, null, BackTestType.StrategyBackTest, lists
                    , null, "提示", strategyName, factors);
                // Registered with the window manager before showing, as in BackTest.
                popStrategyBackTest.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                //窗口管理
                AIRobotContext.AddPopWindow(popStrategyBackTest);
                popStrategyBackTest.Show();
            }
        }

        /// <summary>
        /// 组合预测 的通知
        /// </summary>
        private void FundAllotNotification(AIRobotOperation operation, object obj)
        {
            //筛选
            if (operation == AIRobotOperation.StockChoose)
            {
                // The payload is expected to be a StockChooseMessage, as published for StockChoose
                // operations.
                StockChooseMessage message = obj as StockChooseMessage;

                //在执行
                if (message.ResultNo == 0)
                {
                    // ResultNo 0 means a run is in progress, so both buttons are disabled to
                    // prevent a second run or a backtest meanwhile.
                    _btnBackTest.IsEnabled = false;
                    _btnStockChoose.IsEnabled = false;
                }
                    //执行结束
                else if (message.ResultNo == 1 || message.ResultNo == 2)
                {
                    // ResultNo 1 or 2 re-enables both buttons. Other values, such as -1, leave
                    // them as they are.
                    _btnBackTest.IsEnabled = true;
                    _btnStockChoose.IsEnabled = true;
                }
            }
        }

        #endregion

    }
}
