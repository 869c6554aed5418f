/*
 * Shows one page of backtest records in a templated data grid with a pager, and lets the user
 * refresh, delete, rename and open details for them. OnApplyTemplate finds the grid and pager
 * parts, fixes the page size at 50, wires the pager events, loads the first page and then creates
 * the commands. RefreshSource fetches a page on a worker thread and hands the result back through
 * the Dispatcher, turning each record into a HisBackTestViewModel that is appended to DataSource.
 * The isRefreshing flag is shared by page loads and the details command, and the pager stays
 * disabled while a load runs.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Bribebex.PTrade.SmartInvest
{
    [TemplatePart(Name = "Part_DataGrid", Type = typeof(HsDataGrid))]
    [TemplatePart(Name = "PART_Pagination", Type = typeof(HsPagination))]
    public class StrategyBackTestListPagination : ComponentBase
    {

        /// <summary>
        /// Row model for one backtest record, with every property stored through the base class
        /// GetValue/SetValue keyed by a property expression. Return, drawdown and progress are each
        /// held twice: a string formatted to two decimals for display and a decimal with the raw
        /// value, both filled in RefreshSource.
        /// </summary>
        public class HisBackTestViewModel : ViewModelBase
        {
            /// <summary>
            /// Selection flag read by DeleteCommand; RefreshSource creates every row unchecked.
            /// </summary>
            public bool IsChecked
            {
                get { return GetValue<bool>(() => IsChecked); }
                set { SetValue<bool>(() => IsChecked, value); }
            }

            /// <summary>
            /// One-based position of the record across all pages, not only within the current page;
            /// RefreshSource shows the arithmetic.
            /// </summary>
            public int ID
            {
                get { return GetValue<int>(() => ID); }
                set { SetValue<int>(() => ID, value); }
            }

            /// <summary>
            /// Key passed to the API when ending, deleting, renaming or fetching details of this
            /// backtest.
            /// </summary>
            public string backtest_id
            {
                get { return GetValue<string>(() => backtest_id); }
                set { SetValue<string>(() => backtest_id, value); }
            }

            public string name
            {
                get { return GetValue<string>(() => name); }
                set { SetValue<string>(() => name, value); }
            }

            public string baseCapital
            {
                get { return GetValue<string>(() => baseCapital); }
                set { SetValue<string>(() => baseCapital, value); }
            }

            /// <summary>
            /// Raw frequency value from the API, kept so GetRegectResultInfo can pass it on
            /// unchanged.
            /// </summary>
            public string frequency
            {
                get { return GetValue<string>(() => frequency); }
                set { SetValue<string>(() => frequency, value); }
            }

            /// <summary>
            /// Only the value "day" maps to the day label; any other frequency, null included, gets
            /// the minute label.
            /// </summary>
            public string strfrequency
            {
                get { return GetValue<string>(() => strfrequency); }
                set { SetValue<string>(() => strfrequency, value); }
            }

            public string createTime
            {
                get { return GetValue<string>(() => createTime); }
                set { SetValue<string>(() => createTime, value); }
            }

            public string startTime
            {
                get { return GetValue<string>(() => startTime); }
                set { SetValue<string>(() => startTime, value); }
            }

            public string endTime
            {
                get { return GetValue<string>(() => endTime); }
                set { SetValue<string>(() => endTime, value); }
            }

            /// <summary>
            /// Display text joining startTime and endTime with " ~ ".
            /// </summary>
            public string rangeTime
            {
                get { return GetValue<string>(() => rangeTime); }
                set { SetValue<string>(() => rangeTime, value); }
            }

            public string algorithm_period_return
            {
                get { return GetValue<string>(() => algorithm_period_return); }
                set { SetValue<string>(() => algorithm_period_return, value); }
            }

            public decimal algorithm_period_return_decimal
            {
                get { return GetValue<decimal>(() => algorithm_period_return_decimal); }
                set { SetValue<decimal>(() => algorithm_period_return_decimal, value); }
            }


            public string max_drawdown
            {
                get { return GetValue<string>(() => max_drawdown); }
                set { SetValue<string>(() => max_drawdown, value); }
            }

            public decimal max_drawdown_decimal
            {
                get { return GetValue<decimal>(() => max_drawdown_decimal); }
                set { SetValue<decimal>(() => max_drawdown_decimal, value); }
            }

            public string speed_of_progress
            {
                get { return GetValue<string>(() => speed_of_progress); }
                set { SetValue<string>(() => speed_of_progress, value); }
            }

            public decimal speed_of_progress_decimal
            {
                get { return GetValue<decimal>(() => speed_of_progress_decimal); }
                set { SetValue<decimal>(() => speed_of_progress_decimal, value); }
            }

        }

        /// <summary>
        /// Set while a page load or a details request runs; RefreshSource and ClickCommand both
        /// return at once when it is already set. It is only changed on the UI thread, because the
        /// worker clears it inside a Dispatcher callback.
        /// </summary>
        private bool isRefreshing = false;

        /// <summary>
        /// Pager template part; RefreshSource reads CurrentPageIndex and PageSize from it and
        /// writes RecordCount and IsEnabled.
        /// </summary>
        private HsPagination pagination;
        private HsDataGrid _dataGrid;

        /// <summary>
        /// The default collection is a single instance shared by every control that doesn't set
        /// DataSource.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
         Strings.data, typeof(ObservableCollection<HisBackTestViewModel>), typeof(StrategyBackTestListPagination),
         new PropertyMetadata(new ObservableCollection<HisBackTestViewModel>()));
        [System.ComponentModel.Description("DataSource"), System.ComponentModel.Browsable(true)]
        public ObservableCollection<HisBackTestViewModel> DataSource
        {
            get { return (ObservableCollection<HisBackTestViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// All five command properties are assigned in OnApplyTemplate, so they stay null until the
        /// template is applied.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register(
         Strings.refresh_command, typeof(ICommand), typeof(StrategyBackTestListPagination));
        [System.ComponentModel.Description("刷新命令"), System.ComponentModel.Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register(
         Strings.delete_command, typeof(ICommand), typeof(StrategyBackTestListPagination));
        [System.ComponentModel.Description("删除命令"), System.ComponentModel.Browsable(true)]
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register(
         Strings.click_command, typeof(ICommand), typeof(StrategyBackTestListPagination));
        [System.ComponentModel.Description("ClickCommand"), System.ComponentModel.Browsable(true)]
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
        public static readonly DependencyProperty OpenCommandProperty = DependencyProperty.Register(
         Strings.open_command, typeof(ICommand), typeof(StrategyBackTestListPagination));

        [System.ComponentModel.Description("OpenCommand"), System.ComponentModel.Browsable(true)]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        /// <summary>
        /// RefreshSource sets this to a loading text, to an error text followed by the API message,
        /// to a no-data text, or to empty on success.
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty = DependencyProperty.Register(
         Strings.query_prompt, typeof(string), typeof(StrategyBackTestListPagination), new PropertyMetadata(""));
        /// <summary>
        /// 获取或设置提示信息
        /// </summary>
        [System.ComponentModel.Description("提示信息"), System.ComponentModel.Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so the theme style for
        /// StrategyBackTestListPagination supplies the template parts.
        /// </summary>
        static StrategyBackTestListPagination()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyBackTestListPagination),
                new FrameworkPropertyMetadata(typeof(StrategyBackTestListPagination)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyBackTest);

            _dataGrid = GetTemplateChild(Strings.Part_DataGrid) as HsDataGrid;
            if (_dataGrid != null)
            {
                // The row header shows the position within the page, starting at 1, while the ID
                // column holds the position across pages. On page 3 of 50-row pages, the first row
                // has header 1 and ID 101.
                _dataGrid.LoadingRow += (a, e) => {
                    e.Row.Header = e.Row.GetIndex() + 1;
                };
            }
            pagination = GetTemplateChild(Strings.PART_Pagination) as HsPagination;
            if (pagination != null)
            {
                // The page size is hidden and fixed at 50. RefreshSource numbers rows with this
                // value, so IDs are right only if the API also returns 50 records per page.
                pagination.PageSizeVisibility = false;
                pagination.PageSize = 50;
                pagination.CurrentPageIndex = 1;
                // Starts at zero and is set from total_bars on the first load that returns
                // records.
                pagination.RecordCount = 0;
                // Both the refresh button and page changes reload the page that is now selected; a
                // trigger that arrives while a load runs is dropped by the isRefreshing guard.
                pagination.RefreshButtonClick += (a, e) => { RefreshSource(); };
                pagination.PageIndexChanged += (a, e) =>
                {
                    RefreshSource();
                };
            }
            
            // The first page is requested before the commands exist, as soon as the template is
            // applied.
            RefreshSource();

            RefreshCommand = new RelayCommand(() =>
            {
                RefreshSource();
            });

            // Deletes every checked row after confirmation; if no row is checked, an info box is
            // shown and no API call is made. For each checked row, StrategyBackTestEnd runs on its
            // own new thread, while DelStrategyId is called right away on the UI thread.
            DeleteCommand = new RelayCommand(() =>
            {
                bool isChecked = false;
                foreach (HisBackTestViewModel item in DataSource)
                {
                    if (item.IsChecked == true)
                    {
                        isChecked = true;
                    }
                }
                if (isChecked == false)
                {
                    Bribebex.WPF.Core.MessageBox.Info(Strings.del_strategy_tip, Strings.title_info);
                    return;
                }
                var ret = Bribebex.WPF.Core.MessageBox.Confirm(Strings.confirm_del_strategy, Strings.title_warn);
                if (ret == Bribebex.WPF.Core.MessageBoxResult.Yes)
                {
                    foreach (HisBackTestViewModel strategy in DataSource)
                    {
                        if (strategy.IsChecked == true)
                        {
                            // Since C# 5 each foreach iteration has its own strategy variable, so
                            // each thread captures its own row.
                            Thread thread = new Thread(() =>
                            {
                                AIRobotStatic.Api.StrategyBackTestEnd(strategy.backtest_id);
                                
                            });
                            thread.Start();
                            AIRobotStatic.Api.DelStrategyId(strategy.backtest_id);
                        }
                    }
                }

                // Runs whatever the user answered; DataSource is cleared and refilled from the
                // server, so all check marks are reset.
                RefreshSource();


            });

            // Opens the details window for the clicked row, unless AIRobotContext reports that no
            // more pop windows can be added. isRefreshing is held across the synchronous
            // GetRegectResultInfo call, so a click during a page load is ignored without any
            // message.
            ClickCommand = new RelayCommand<HisBackTestViewModel>((HisBackTestViewModel vm) =>
            {
                if (AIRobotContext.IsCanAddPopWindow() == false)
                {
                    Bribebex.WPF.Core.MessageBox.Info(Strings.strategy_busy, Strings.title_info);
                    return;
                }

                if (isRefreshing == true)
                {
                    return;
                }
                isRefreshing = true;

                //获取回测详情
                GetRegectResultInfo(vm);
                isRefreshing = false;
            });

            // Shows the rename dialog modally, centered on the screen and owned by the main
            // window; the row's name is replaced only when the dialog returns true.
            OpenCommand = new RelayCommand<HisBackTestViewModel>((HisBackTestViewModel vm) =>
            {
                ReBackTestNameWindow window = new ReBackTestNameWindow(vm.backtest_id, vm.name) { Owner = QuaberixContext.MainWidow };
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? result = window.ShowDialog();
                if (result == true)
                {
                    vm.name = window.StrategyNewName;
                }
            });
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RefreshSource()
        {
            if (isRefreshing == true)
            {
                return;
            }
            // The pager stays disabled until the Dispatcher callback ends. Each exit path of that
            // callback re-enables it and clears isRefreshing, and any new exit path must do the
            // same or the control stays locked.
            pagination.IsEnabled = false;
           
            isRefreshing = true;
            // Rows are cleared before the request, so the grid is empty while loading and stays
            // empty after an error or an empty result.
            DataSource.Clear();

            QueryPrompt = Strings.strategy_list_refreshing;

            //后台刷新数据
            int nIndex = pagination.CurrentPageIndex;
            // The page index is read on the UI thread before the worker starts. The worker only
            // calls the API, and all changes to controls, the prompt and DataSource happen in the
            // Dispatcher callback.
            Thread thread = new Thread(() =>
            {
                //根据页码去获取
                var ret = AIRobotStatic.Api.GetBackTestListInfo(nIndex);
                Dispatcher.BeginInvoke(new Action(() =>
                {

                    // A non-zero ErrorNo means failure; the prompt shows the error text followed
                    // by ErrorInfo, and RecordCount keeps its previous value.
                    if (ret.ErrorNo != 0)
                    {
                        QueryPrompt = Strings.strategy_list_refresh_err + ret.ErrorInfo;
                        pagination.IsEnabled = true;
                        isRefreshing = false;
                        return;
                    }

                    QueryPrompt = "";

                    List<HisBackTestInfo> listRet = ret.Result.backtest_list;

                    // A null or empty list leaves RecordCount unchanged and shows the no-data
                    // prompt.
                    if (listRet == null || listRet.Count == 0)
                    {
                        QueryPrompt = Strings.prop_no_data;
                        pagination.IsEnabled = true;
                        isRefreshing = false;
                        return;
                    }
                    //将它按照时间排序
                    listRet = listRet.OrderByDescending(s => s.time).ToList();

                    // The sort above orders only this page's records, newest time first; records
                    // are never moved between pages.
                    int lstCount = listRet.Count;

                    //总页数变化了 才会修改
                    if (pagination.RecordCount != ret.Result.total_bars)
                    {
                        pagination.RecordCount = ret.Result.total_bars;
                    }

                    // Offset of the first row on this page: with PageSize 50 and CurrentPageIndex
                    // 3, 50 * (3 - 1) = 100, so IDs run 101, 102 and onward.
                    int nStartIndex = pagination.PageSize * (pagination.CurrentPageIndex - 1);
                    HisBackTestInfo info = null;
                    HisBackTestViewModel vm = null;

                    for (int i = 0; i < lstCount; i++)
                    {
                        info = listRet[i];
                        vm = new HisBackTestViewModel();
                        vm.IsChecked = false;
                        vm.ID = nStartIndex + i + 1;
                        vm.createTime = info.time;
                        vm.frequency = info.frequency;

                        if (info.frequency == "day")
                        {
                            vm.strfrequency = Strings.day;
                        }
                        else
                        {
                            vm.strfrequency = Strings.minute;
                        }

                        // Formatted with two decimals in the current culture, so a raw value of
                        // 0.1234 displays as 0.12 while the decimal property keeps 0.1234.
                        vm.algorithm_period_return = info.algorithm_period_return.ToString("0.00");

                        vm.algorithm_period_return_decimal = info.algorithm_period_return;

                        vm.max_drawdown = info.max_drawdown.ToString("0.00");

                        vm.max_drawdown_decimal = info.max_drawdown;

                        // Full-width square brackets in the name become ASCII brackets, and a null
                        // name would throw here.
                        vm.name = info.name.Replace("【", "[").Replace("】", "]");
                        vm.rangeTime = info.startTime + " ~ " + info.endTime;

                        vm.startTime = info.startTime;
                        vm.endTime = info.endTime;

                        vm.speed_of_progress = info.speed_of_progress.ToString("0.00");
                        vm.speed_of_progress_decimal = info.speed_of_progress;
                        vm.backtest_id = info.backtest_id;

                        vm.baseCapital = info.baseCapital;

                        // Each record is added to the same collection one at a time, so a bound
                        // grid receives one Add notification per row.
                        DataSource.Add(vm);
                    }
                    // Success path: unlocks the pager and allows the next load.
                    pagination.IsEnabled = true;
                    isRefreshing = false;
                }));
            });
            thread.Start();
        }
        /// <summary>
        /// 获取回测结果详情
        /// </summary>
        private void GetRegectResultInfo(HisBackTestViewModel vm)
        {
            // Fetches factor info for the backtest over the row's start and end times,
            // synchronously on the UI thread, then opens a non-modal details window registered
            // with AIRobotContext. On an API error only an info box is shown and no window opens.
            var strategyId = vm.backtest_id;
            // The types "factor" and "single" give FactorBackTest; "strategy", "combination" and
            // any other value give StrategyBackTest.
            BackTestType type = BackTestType.None;
            var retFactorInfo = AIRobotStatic.Api.GetBackTestFactorInfo(strategyId,vm.startTime,vm.endTime);
            if (retFactorInfo.ErrorNo != 0)
            {
                Bribebex.WPF.Core.MessageBox.Info(Strings.get_factor_err + retFactorInfo.ErrorInfo, Strings.title_info);
                return;
            }
            //根据回测类型 来进行参数区分
            List<ContentNameType> lstContentNameType = new List<ContentNameType>();

            string[] strDate = null;
            string strFactorList = null;
            // The date array and factor id list are passed to the details window exactly as
            // returned, without checks.
            strDate = retFactorInfo.Result.date;
            strFactorList = retFactorInfo.Result.factor_id_list;
            //此处分为几种情况 单因子回测  其他回测
            if (retFactorInfo.Result.backtest_type == "factor" || retFactorInfo.Result.backtest_type == "single")
            {
                type = BackTestType.FactorBackTest;
            }
            else if (retFactorInfo.Result.backtest_type == "strategy" || retFactorInfo.Result.backtest_type == "combination")
            {
                type = BackTestType.StrategyBackTest;
            }
            else
            {
                type = BackTestType.StrategyBackTest;
            }

            // A new HisBackTestInfo is built from the row, with return, drawdown and progress set
            // to zero instead of the row's values. The details window receives this copy, the
            // empty content-name list, the type, the dates and the factor list.
            HisBackTestInfo Info = new HisBackTestInfo();
            //回测结果内容参数等 先初始化完整一点

            Info.algorithm_period_return = 0;
            Info.backtest_id = vm.backtest_id;
            Info.baseCapital = vm.baseCapital;
            Info.endTime = vm.endTime;
            Info.frequency = vm.frequency;
            Info.max_drawdown = 0;
            Info.name = vm.name;
            Info.speed_of_progress = 0;
            Info.startTime = vm.startTime;
            Info.time = vm.createTime;


            PopStrategyBackTestDetail px_window = new PopStrategyBackTestDetail(Info, null, type, lstContentNameType, strDate, Info.name,strFactorList, null) { WindowStartupLocation = WindowStartupLocation.CenterScreen };
            AIRobotContext.AddPopWindow(px_window);
            px_window.Show();
        }
    }
}
