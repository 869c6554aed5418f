/*
 * Shows the user's back-test records in a list and wires the commands that refresh, delete, rename
 * and open them. OnApplyTemplate runs Init and then creates the four commands. Init asks
 * AIRobotStatic.Api for the list on a worker thread and hands the result to the dispatcher, which
 * turns each HisBackTestInfo into a HisBackTestViewModel in DataSource. Deleting calls the API
 * once per checked row and then reloads through Init. Clicking a row builds a detail window in
 * AddPopWindow. The _CanQuery flag is shared by Init and ClickCommand, so neither starts while a
 * list load or a detail open is in progress.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using TORREBEX.WPF.Core;

    /// <summary>
    /// A templated control; its look comes from a default style keyed by this type, and the
    /// commands exist only after a template has been applied.
    /// </summary>
    public class StrategyBackTestList : QUABERIX.Core.ComponentBase
    {

        #region 成员变量

        /// <summary>
        /// Set from the start of Init until its dispatcher callback runs, and for the length of
        /// each AddPopWindow call; Init and ClickCommand both return early while it is true, so a
        /// row click during loading is ignored.
        /// </summary>
        private bool _CanQuery = false;                   // 是否可以进行查询

        #endregion

        #region 公开属性

        /// <summary>
        /// 数据集合属性
        /// </summary>
        [System.ComponentModel.Description("DataSource")]
        [System.ComponentModel.Browsable(true)]
        public ObservableCollection<HisBackTestViewModel> DataSource
        {
            // Each control starts with its own collection, created in the constructor. Init
            // clears and fills whichever collection is current.
            get { return (ObservableCollection<HisBackTestViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("删除命令")]
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        
        /// <summary>
        /// 点击命令
        /// </summary>
        [System.ComponentModel.Description("ClickCommand")]
        [System.ComponentModel.Browsable(true)]
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
        
        /// <summary>
        /// 打开命令
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("OpenCommand")]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        /// <summary>
        /// 提示信息属性
        /// </summary>
        [System.ComponentModel.Description("提示信息")]
        [System.ComponentModel.Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        #endregion

        #region 依赖属性

        /// <summary>
        /// 数据集合属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<HisBackTestViewModel>), typeof(StrategyBackTestList), new PropertyMetadata(new ObservableCollection<HisBackTestViewModel>()));

        /// <summary>
        /// 刷新命令
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(StrategyBackTestList));

        /// <summary>
        /// 删除命令
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(StrategyBackTestList));

        /// <summary>
        /// 点击命令
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(StrategyBackTestList));
        
        /// <summary>
        /// 打开命令
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty =
            DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(StrategyBackTestList));

        /// <summary>
        /// 提示属性
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(StrategyBackTestList), new PropertyMetadata(""));

        #endregion

        #region 构造函数

        static StrategyBackTestList()
        {
            // Makes the default style lookup use this type, so the theme must supply a style for
            // StrategyBackTestList or no template is applied and OnApplyTemplate never runs.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyBackTestList), new FrameworkPropertyMetadata(typeof(StrategyBackTestList)));
        }

        public StrategyBackTestList()
        {
            // Each instance gets its own collection unless DataSource is set.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<HisBackTestViewModel>());
        }

        #endregion

        #region 公开重写函数

        /// <summary>
        /// 加载完成后初始化组件
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The list loads as soon as a template is applied; each later application loads again
            // and replaces all four commands with new instances.
            Init();
            RefreshCommand = new RelayCommand(() => { Init(); });
            DeleteCommand = new RelayCommand(() =>
            {
                // Nothing is deleted unless the user answers Yes; any other answer leaves the list
                // and the selection as they were.
                if (Bribebex.WPF.Core.MessageBox.Confirm("确认删除？", "信息") == Bribebex.WPF.Core.MessageBoxResult.Yes)
                {
                    bool Status = false;
                    // Status turns true as soon as any row is checked, whatever DelStrategyId
                    // returns, so it records that a selection existed rather than that a deletion
                    // succeeded.
                    foreach (HisBackTestViewModel item in DataSource)
                    {
                        if (item.IsChecked == true)
                        {
                            AIRobotStatic.Api.DelStrategyId(item.backtest_id);
                            Status = true;
                        }
                    }
                    // With no checked row only a prompt appears; otherwise Init reloads the whole
                    // list, which also rebuilds every row with IsChecked false.
                    if (Status == false) { Bribebex.WPF.Core.MessageBox.Info("请选中回测记录", "信息"); }
                    else { Init(); }
                }
            });
            ClickCommand = new RelayCommand<HisBackTestViewModel>(p =>
            {
                // The window limit is checked before the busy flag, so the limit message can
                // appear even while a load is running.
                if (!AIRobotContext.IsCanAddPopWindow())
                {
                    Bribebex.WPF.Core.MessageBox.Info("对不起，当前最多同时打开3个窗口，请关闭后再进行操作。", "信息");
                    return;
                }
                // Returns silently while Init is loading or another detail window is being built.
                if (_CanQuery == true)
                    return;
                _CanQuery = true;
                // AddPopWindow runs synchronously on the UI thread, so the flag is held only for
                // that call, and its early return on an API error still reaches the reset below.
                AddPopWindow(p);
                _CanQuery = false;
            });
            OpenCommand = new RelayCommand<HisBackTestViewModel>(vm =>
            {
                // The rename dialog is modal, owned by the main window, and seeded with the row's
                // id and current name.
                ReBackTestNameWindow w = new ReBackTestNameWindow(vm.backtest_id, vm.name);
                w.Owner = QUABERIX.Core.QuaberixContext.MainWidow;
                w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                bool? ret = w.ShowDialog();
                // Only a true dialog result copies StrategyNewName into the row; the change is
                // made locally and the list is not reloaded.
                if (ret == true)
                {
                    vm.name = w.StrategyNewName;
                }
            });
        }

        #endregion

        #region 公开方法

        /// <summary>
        /// 加载回测记录
        /// </summary>
        private void AddPopWindow(HisBackTestViewModel vm)
        {
            string backtest_id = vm.backtest_id;
            BackTestType backtest_type = BackTestType.None;
            string[] dateTime = null;
            // The factor details are fetched synchronously on the UI thread for the row's id and
            // date range; a nonzero ErrorNo shows the error text and no window opens.
            var ret = AIRobotStatic.Api.GetBackTestFactorInfo(backtest_id, vm.startTime, vm.endTime);
            if (ret.ErrorNo != 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("加载回测详情失败，请重新尝试或联系客服。" + ret.ErrorInfo, "提示");
                return;
            }
            List<ContentNameType> factors = new List<ContentNameType>();
            string ids = null;
            dateTime = ret.Result.date;
            ids = ret.Result.factor_id_list;
            // Only the timing type maps to FactorBackTest; the two rebalancing types and any other
            // value, null included, all end up as StrategyBackTest.
            if (ret.Result.backtest_type == "择时")
            {
                backtest_type = BackTestType.FactorBackTest;
            }
            else if (ret.Result.backtest_type == "动态调仓" || ret.Result.backtest_type == "静态调仓")
            {
                backtest_type = BackTestType.StrategyBackTest;
            }
            else
            {
                backtest_type = BackTestType.StrategyBackTest;
            }
            // Rebuilt from the row's text fields; return, drawdown and progress are set to 0
            // rather than parsed back from the formatted strings in the view model.
            HisBackTestInfo backtest = new HisBackTestInfo()
            {
                algorithm_period_return = 0,
                backtest_id = vm.backtest_id,
                baseCapital = vm.baseCapital,
                endTime = vm.endTime,
                frequency = vm.frequency,
                max_drawdown = 0,
                name = vm.name,
                speed_of_progress = 0,
                startTime = vm.startTime,
                time = vm.createTime,
            };

            // The factor list is passed empty, while the date array and factor id list come from
            // the API result.
            PopStrategyBackTestDetail w = new PopStrategyBackTestDetail(backtest, null, backtest_type, factors, dateTime, backtest.name, ids, null);
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The window is registered with AIRobotContext before it is shown without blocking, so
            // this command returns while the window stays open.
            AIRobotContext.AddPopWindow(w);
            w.Show();
        }

        /// <summary>
        /// 加载控件
        /// </summary>
        private void Init()
        {
            // A second Refresh during a load starts no new thread and leaves the list as the first
            // load fills it.
            if (_CanQuery == true)
                return;
            _CanQuery = true;
            // The list is emptied before the request, so the view shows the waiting prompt over an
            // empty list until the callback runs.
            DataSource.Clear();
            QueryPrompt = "加载策略，请耐心等待。";
            // The API call runs off the UI thread; every change to DataSource, QueryPrompt and
            // _CanQuery is made inside Dispatcher.BeginInvoke, because a bound
            // ObservableCollection must be changed on the thread that owns the control.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                AIRobotApiResult<HisBackTestListInfo> ret = AIRobotStatic.Api.GetBackTestListInfo(1);
                base.Dispatcher.BeginInvoke((Action)delegate
                {
                    if (ret.ErrorNo != 0)
                    {
                        QueryPrompt = "加载回测列表失败，请重试或联系客服。" + ret.ErrorInfo;
                    }
                    else
                    {
                        QueryPrompt = "";
                        List<HisBackTestInfo> items = ret.Result.backtest_list;
                        // A null or empty list leaves DataSource empty and shows the no-records
                        // prompt instead of the cleared one.
                        if (items == null || items.Count == 0)
                        {
                            QueryPrompt = "当前没有任何回测记录。";
                        }
                        else
                        {
                            // Rows are ordered by time, descending, before numbering, so ID is the
                            // 1-based position after sorting: three records get IDs 1, 2 and 3
                            // from the top.
                            items = items.OrderByDescending(s => s.time).ToList();
                            int count = items.Count;
                            HisBackTestInfo info = null;
                            HisBackTestViewModel model = null;
                            for (int i = 0; i < count; i++)
                            {
                                info = items[i];
                                model = new HisBackTestViewModel();
                                model.IsChecked = false;
                                model.ID = i + 1;
                                model.createTime = info.time;
                                model.frequency = info.frequency;
                                // Any frequency other than exactly "daily", null included, gets
                                // the monthly label.
                                if (info.frequency == "daily")
                                {
                                    model.strfrequency = "日线";
                                }
                                else { model.strfrequency = "月线"; }
                                // Numbers become text with two decimals: 3 becomes "3.00" and 0.1
                                // becomes "0.10", using the current culture's decimal separator.
                                model.algorithm_period_return = info.algorithm_period_return.ToString("0.00");
                                model.max_drawdown = info.max_drawdown.ToString("0.00");
                                model.name = info.name;
                                // The range is start and end joined by the Chinese word for "to",
                                // with no spaces, so start A and end B display as "A到B".
                                model.rangeTime = info.startTime + "到" + info.endTime;
                                model.startTime = info.startTime;
                                model.endTime = info.endTime;
                                model.speed_of_progress = info.speed_of_progress.ToString("0.00");
                                model.backtest_id = info.backtest_id;
                                model.baseCapital = info.baseCapital;
                                DataSource.Add(model);
                            }
                        }
                    }
                    // The flag is cleared on the UI thread once the list has been filled.
                    _CanQuery = false;
                });
            });
            // The thread starts only after the flag is set and the list cleared, so the callback
            // never races those two steps.
            thread.Start();
        }

        #endregion

        #region 内部类

        /// <summary>
        /// 模型视图，管理UI与数据的绑定
        /// </summary>
        public class HisBackTestViewModel : ViewModelBase
        {
            /// <summary>
            /// 选中
            /// </summary>
            public bool IsChecked
            {
                // Every property here is stored through ViewModelBase's GetValue and SetValue,
                // keyed by a lambda that names the property, so the view is told when rows change,
                // for example when IsChecked is toggled.
                get { return GetValue<bool>(() => IsChecked); }
                set { SetValue<bool>(() => IsChecked, value); }
            }

            /// <summary>
            /// ID
            /// </summary>
            public int ID
            {
                get { return GetValue<int>(() => ID); }
                set { SetValue<int>(() => ID, value); }
            }

            /// <summary>
            /// backtest_id
            /// </summary>
            public string backtest_id
            {
                // This id is the key passed to DelStrategyId, GetBackTestFactorInfo and the rename
                // dialog.
                get { return GetValue<string>(() => backtest_id); }
                set { SetValue<string>(() => backtest_id, value); }
            }

            /// <summary>
            /// 策略名称
            /// </summary>
            public string name
            {
                get { return GetValue<string>(() => name); }
                set { SetValue<string>(() => name, value); }
            }

            /// <summary>
            /// 初始资金
            /// </summary>
            public string baseCapital
            {
                get { return GetValue<string>(() => baseCapital); }
                set { SetValue<string>(() => baseCapital, value); }
            }

            /// <summary>
            /// 回测周期
            /// </summary>
            public string frequency
            {
                get { return GetValue<string>(() => frequency); }
                set { SetValue<string>(() => frequency, value); }
            }

            /// <summary>
            /// 回测周期
            /// </summary>
            public string strfrequency
            {
                // Display label derived from frequency in Init; setting frequency later does not
                // update it.
                get { return GetValue<string>(() => strfrequency); }
                set { SetValue<string>(() => strfrequency, value); }
            }

            /// <summary>
            /// 创建日期
            /// </summary>
            public string createTime
            {
                get { return GetValue<string>(() => createTime); }
                set { SetValue<string>(() => createTime, value); }
            }

            /// <summary>
            /// 起始日期
            /// </summary>
            public string startTime
            {
                get { return GetValue<string>(() => startTime); }
                set { SetValue<string>(() => startTime, value); }
            }

            /// <summary>
            /// 终止日期
            /// </summary>
            public string endTime
            {
                get { return GetValue<string>(() => endTime); }
                set { SetValue<string>(() => endTime, value); }
            }

            /// <summary>
            /// 日期范围
            /// </summary>
            public string rangeTime
            {
                // Built once in Init from startTime and endTime; it does not follow later changes
                // to either.
                get { return GetValue<string>(() => rangeTime); }
                set { SetValue<string>(() => rangeTime, value); }
            }

            /// <summary>
            /// 累计收益率
            /// </summary>
            public string algorithm_period_return
            {
                // Holds formatted text, not a number; AddPopWindow does not read it and sends 0
                // instead.
                get { return GetValue<string>(() => algorithm_period_return); }
                set { SetValue<string>(() => algorithm_period_return, value); }
            }

            /// <summary>
            /// 最大回撤
            /// </summary>
            public string max_drawdown
            {
                get { return GetValue<string>(() => max_drawdown); }
                set { SetValue<string>(() => max_drawdown, value); }
            }

            /// <summary>
            /// 回测进度
            /// </summary>
            public string speed_of_progress
            {
                // Also formatted to two decimals in Init and replaced by 0 when a detail window is
                // built.
                get { return GetValue<string>(() => speed_of_progress); }
                set { SetValue<string>(() => speed_of_progress, value); }
            }
        }

        #endregion
    }
}
