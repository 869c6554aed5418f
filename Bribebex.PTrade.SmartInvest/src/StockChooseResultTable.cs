/*
 * Shows stock-screening results in a templated WPF control and keeps them current by polling a
 * backend service. A one-shot timer fires on a worker thread, queries the results, and posts the
 * list rebuild to the dispatcher; each pass then re-arms the timer for another minute. Screener
 * notifications, the add, delete and refresh commands, and the delete worker thread all force an
 * early reload through LoopTimer(0). The isRefresh flag is shared by the timer pass and the delete
 * worker, and it makes a timer tick skip its query while another pass or a delete is in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using Bribebex.WPF.Core;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System.Windows.Threading;
using System.Threading;

namespace Bribebex.PTrade.SmartInvest
{
    [TemplatePart(Name = "Part_HsDataGrid", Type = typeof(HsDataGrid))]
    [TemplatePart(Name = "PART_btnDelete", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_btnAdd", Type = typeof(HsButton))]
    [TemplatePart(Name = "Part_StockWizard", Type = typeof(QuaberixQuoteKeyboardWizard))]
    [TemplatePart(Name = "PART_btnRefresh", Type = typeof(HsButton))]
    public class StockChooseResultTable : ComponentBase, IDisposable
    {
        /// <summary>
        /// Keyboard wizard used to pick a stock; DoAdd compares its text with the last selection
        /// and DoRefresh clears it.
        /// </summary>
        QuaberixQuoteKeyboardWizard _stockWizard;

        HsDataGrid _DataGrid;
        /// <summary>
        /// Busy indicator, switched on while screening or deleting runs and off once results or
        /// errors are shown.
        /// </summary>
        HsProgressRing _LoadProgress;

        /// <summary>
        /// Code, name and market identifier of the last wizard selection: set by the wizard
        /// handler, read by DoAdd, cleared by DoRefresh.
        /// </summary>
        string StockCode;
        string StockName;
        string StockCodeSetsCode;
        HsButton PART_btnDelete;
        HsButton PART_btnAdd;
        HsButton PART_btnRefresh;

        /// <summary>
        /// One-shot timer: each period is Infinite, so it fires again only when LoopTimer re-arms
        /// it.
        /// </summary>
        Timer _timer;
        /// <summary>
        /// False while a query pass or a delete is in progress; a timer tick that finds it false
        /// only reschedules itself.
        /// </summary>
        bool isRefresh = true;

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StockResultViewModel> DataSource
        {
            get { return (ObservableCollection<StockResultViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// The metadata default is one collection shared by every instance, which is why the
        /// constructor gives each instance its own.
        /// </summary>
        public static DependencyProperty DataSourceProperty
           = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StockResultViewModel>),
           typeof(StockChooseResultTable), new PropertyMetadata(new ObservableCollection<StockResultViewModel>()));

        [Description("删除"), Browsable(true)]
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand),
            typeof(StockChooseResultTable));

        [Description("全部勾选"), Browsable(true)]
        public ICommand AllCheckCommand
        {
            get { return (ICommand)GetValue(AllCheckCommandProperty); }
            set { SetValue(AllCheckCommandProperty, value); }
        }
        public static readonly DependencyProperty AllCheckCommandProperty =
            DependencyProperty.Register("AllCheckCommand", typeof(ICommand),
            typeof(StockChooseResultTable));

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get { return (ICommand)GetValue(CheckCommandProperty); }
            set { SetValue(CheckCommandProperty, value); }
        }
        public static readonly DependencyProperty CheckCommandProperty =
            DependencyProperty.Register("CheckCommand", typeof(ICommand),
            typeof(StockChooseResultTable));

        [Description("全选勾选框"), Browsable(true)]
        public bool IsAllChecked
        {
            get { return (bool)GetValue(IsAllCheckedProperty); }
            set { SetValue(IsAllCheckedProperty, value); }
        }
        public static readonly DependencyProperty IsAllCheckedProperty =
            DependencyProperty.Register("IsAllChecked", typeof(bool),
            typeof(StockChooseResultTable), new PropertyMetadata(false));


        [Description("筛选提示信息"), Browsable(true)]
        public string StockChoosePrompt
        {
            get { return (string)GetValue(StockChoosePromptProperty); }
            set { SetValue(StockChoosePromptProperty, value); }
        }
        public static readonly DependencyProperty StockChoosePromptProperty =
            DependencyProperty.Register("StockChoosePrompt", typeof(string),
            typeof(StockChooseResultTable), new PropertyMetadata(""));

        [Description("筛选数量"), Browsable(true)]
        public string StockCount
        {
            get { return (string)GetValue(StockCountProperty); }
            set { SetValue(StockCountProperty, value); }
        }
        public static readonly DependencyProperty StockCountProperty =
            DependencyProperty.Register("StockCount", typeof(string),
            typeof(StockChooseResultTable), new PropertyMetadata(""));

        [Description("添加股票"), Browsable(true)]
        public ICommand AddStockCommand
        {
            get { return (ICommand)GetValue(AddStockCommandProperty); }
            set { SetValue(AddStockCommandProperty, value); }
        }
        public static readonly DependencyProperty AddStockCommandProperty =
            DependencyProperty.Register("AddStockCommand", typeof(ICommand),
            typeof(StockChooseResultTable));

        [Description("刷新"), Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand),
            typeof(StockChooseResultTable));

        static StockChooseResultTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StockChooseResultTable),
                new FrameworkPropertyMetadata(typeof(StockChooseResultTable)));
        }

        /// <summary>
        /// Re-arms the one-shot timer: 0 runs a reload at once, and the default waits a minute;
        /// after Dispose the null check makes this do nothing.
        /// </summary>
        public void LoopTimer(int dueTime = 60000)
        {
            _timer?.Change(dueTime, Timeout.Infinite);
        }

        void OnTimerCallBack(object a)
        {
            OnTimerCallBackHandle();
        }

        /// <summary>
        /// Nulling the field after disposing turns later LoopTimer calls into no-ops.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>
        /// Runs on a timer thread: the query happens here and every UI change is posted to the
        /// dispatcher, which clears isRefresh again and re-arms the timer at the end, so polling
        /// goes on after each result.
        /// </summary>
        void OnTimerCallBackHandle()
        {
            // Another pass or a delete is still running, so this tick waits one more minute
            // instead of querying.
            if (!isRefresh)
            {
                LoopTimer();
                return;
            }

            isRefresh = false;
            var ret = AIRobotStatic.Api.FilterStockResultQry();
            // BeginInvoke does not wait, so isRefresh stays false until the posted rebuild has
            // run.
            Dispatcher.BeginInvoke(() =>
            {
                IsAllChecked = false;

                if (ret.ErrorNo == 0)
                {
                    DataSource.Clear();
                    List<FilterStockResultInfo> resultlist = ret.Result.filter_result;

                    //降序
                    resultlist = resultlist.OrderByDescending(s => s.create_time).ToList();

                    int count = resultlist.Count;

                    FilterStockResultInfo result;
                    StockResultViewModel resultVM = null;
                    int defaultCount = 0;
                    for (int i = 0; i < count; i++)
                    {
                        result = resultlist[i];
                        resultVM = new StockResultViewModel();

                        resultVM.Time = result.create_time;
                        // A 14-digit stamp is shown as month-day hour:minute, dropping the year
                        // and seconds; a stamp in any other shape throws here.
                        resultVM.CreateTime = DateTime.ParseExact(result.create_time, "yyyyMMddHHmmss",
                            System.Threading.Thread.CurrentThread.CurrentCulture).ToString("MM-dd HH:mm");
                        resultVM.StockCode = result.stock_code;
                        resultVM.StockName = result.stock_name;

                        //默认的添加
                        if (result.model_id == "Default")
                        {
                            resultVM.ModelID = "股票池";
                            DataSource.Insert(defaultCount++, resultVM);
                        }
                        else
                        {
                            if (AIRobotContext.IsSmartInvestShowModelId)
                            {
                                // The model field may list several ids separated by commas; each
                                // id is mapped to its name and the names are joined with commas.
                                string[] modelidarry = result.model_id.Split(',');
                                string modelidstr = "";
                                foreach (string item in modelidarry)
                                {
                                    modelidstr = string.IsNullOrEmpty(modelidstr) ? AIRobotContext.GetModelName(item)
                                           : modelidstr + "," + AIRobotContext.GetModelName(item);
                                }

                                resultVM.ModelID = modelidstr;
                            }
                            else
                            {
                                resultVM.ModelID = "其他触发";
                            }

                            DataSource.Add(resultVM);
                        }
                    }

                    this.StockChoosePrompt = "";
                    _LoadProgress.IsActive = false;
                    // The count covers every returned row, Default rows included.
                    StockCount = count.ToString();
                }
                else if (ret.ErrorNo == 2)
                {
                    DataSource.Clear();
                    this.StockChoosePrompt = "";
                    _LoadProgress.IsActive = false;
                    StockCount = null;
                }
                else if (ret.ErrorNo == -1024)
                {
                    DataSource.Clear();
                    this.StockChoosePrompt = "连接服务器失败，请检查网络";
                    _LoadProgress.IsActive = false;
                    StockCount = null;
                }
                else
                {
                    DataSource.Clear();
                    this.StockChoosePrompt = "获取筛选结果失败";
                    _LoadProgress.IsActive = false;
                    StockCount = null;
                }
                // Clearing the flag and re-arming here, on the UI thread, ends the pass only after
                // the table has been rebuilt.
                isRefresh = true;
                this.LoopTimer();
            });
        }

        /// <summary>
        /// 选股器返回数据处理
        /// </summary>
        void HandleResult(AIRobotOperation operation, object args)
        {
            // Result 1 means screening finished and triggers an immediate reload; 0 means it is
            // still running and shows the progress ring with the message; any other value stops
            // the ring and shows the message.
            if (operation == AIRobotOperation.StockChoose)
            {
                StockChooseMessage message = args as StockChooseMessage;
                if (message.ResultNo == 1)
                {
                    this.LoopTimer(0);
                }
                else if (message.ResultNo == 0)
                {
                    _LoadProgress.IsActive = true;
                    this.StockChoosePrompt = message.ResultInfo;
                }
                else
                {
                    _LoadProgress.IsActive = false;
                    this.StockChoosePrompt = message.ResultInfo;
                }
            }
        }

        /// <summary>
        /// 选股器返回数据处理
        /// </summary>
        void HandleStrategyGridResult(AIRobotOperation operation, object args)
        {
            // Handles the same screener messages in the same way as HandleResult, but it is
            // registered for the strategy-grid panel.
            if (operation == AIRobotOperation.StockChoose)
            {
                StockChooseMessage message = args as StockChooseMessage;
                if (message.ResultNo == 1)
                {
                    this.LoopTimer(0);
                }
                else if (message.ResultNo == 0)
                {
                    _LoadProgress.IsActive = true;
                    this.StockChoosePrompt = message.ResultInfo;
                }
                else
                {
                    _LoadProgress.IsActive = false;
                    this.StockChoosePrompt = message.ResultInfo;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            PART_btnDelete = GetTemplateChild("PART_btnDelete") as HsButton;
            PART_btnAdd = GetTemplateChild("PART_btnAdd") as HsButton;
            PART_btnRefresh = GetTemplateChild("PART_btnRefresh") as HsButton;

            // The progress ring is looked up here without a null check, and the timer pass and the
            // handlers use it directly.
            _LoadProgress = GetTemplateChild("Part_LoadProgress") as HsProgressRing;

            // Registers for screener notifications from both panels; each template application
            // registers again.
            AIRobotContext.AddObserver(AIRobotPanel.Combin, HandleResult);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, HandleStrategyGridResult);

            _DataGrid = GetTemplateChild("Part_HsDataGrid") as HsDataGrid;
            if (_DataGrid != null)
            {
                _DataGrid.MouseDoubleClick += _DataGrid_MouseDoubleClick;
            }

            _stockWizard = GetTemplateChild("Part_StockWizard") as QuaberixQuoteKeyboardWizard;
            if (_stockWizard != null)
                _stockWizard.QuaberixQuoteKeyboardWizardSelected += new QuaberixQuoteEventHandler(Part_StockWizard_QuaberixQuoteKeyboardWizardSelected);

            // Replacing the timer on each template application keeps a single polling loop; due
            // time 0 runs the first load at once.
            _timer?.Dispose();
            _timer = new Timer(OnTimerCallBack, null, 0, Timeout.Infinite);

            // Publishes this instance's collection so other code in the context sees the same rows
            // this control fills.
            AIRobotContext.StockChooseCollection = DataSource;
            CheckCommand = new RelayCommand<StockResultViewModel>(DoCheck);
            AllCheckCommand = new RelayCommand(DoAllCheck);
            DeleteCommand = new RelayCommand(DoDeleteCheck);
            AddStockCommand = new RelayCommand(DoAdd);
            RefreshCommand = new RelayCommand(DoRefresh);
        }

        /// <summary>
        /// 双击打开k线
        /// </summary>
        void _DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Controls.DataGrid _dataGrid = sender as System.Windows.Controls.DataGrid;

                // Reads the stock code from the text cell in the second column of the current row;
                // any failure, such as no current row or a different cell type, is swallowed and
                // nothing opens.
                var stockCode = ((System.Windows.Controls.TextBlock)_dataGrid.Columns[1].GetCellContent(_dataGrid.CurrentItem)).Text;
                AIRobotContext.OpenStockQuoteKChart(stockCode);
            }
            catch { }
        }

        /// <summary>
        /// 从组件获取股票的代码和名称
        /// </summary>
        void Part_StockWizard_QuaberixQuoteKeyboardWizardSelected(object sender, QuaberixQuoteEventArgs e)
        {
            // Looks up the quote snapshot so the stored code, name and market identifier come from
            // the quote data rather than from the typed text.
            QuoteSnapshot quote = QuaberixContext.QuoteAdapter.GetSnapshot(e.Product.ProdCode, e.Product.MarketCode);

            StockCode = quote.ProdCode;
            StockName = quote.Name;
            StockCodeSetsCode = quote.Mic;
        }

        public StockChooseResultTable()
        {
            // Gives this instance its own collection instead of the default shared by the property
            // metadata.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<StockResultViewModel>());
            isRefresh = true;
        }

        void DoCheck(StockResultViewModel obj)
        {
            // Unchecking any single row clears the select-all box; checking rows never sets it.
            if (!obj.IsChecked && this.IsAllChecked)
            {
                this.IsAllChecked = false;
            }
        }

        void DoAllCheck()
        {
            foreach (var stock in this.DataSource)
            {
                stock.IsChecked = this.IsAllChecked;
            }
        }

        void DoDeleteCheck()
        {
            // Held false from the start so no timer pass rebuilds the list during the confirmation
            // dialogs; every early return sets it back.
            isRefresh = false;

            if (this.DataSource.Count <= 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("请选择要删除的股票", "提示");
                isRefresh = true;
                return;
            }

            bool hasChecked = false;

            //判断是否有选择要删除的股票   
            foreach (var vm in this.DataSource)
            {
                if (vm.IsChecked)
                {
                    // The confirmation is asked once, at the first checked row, and the loop then
                    // stops.
                    if (Bribebex.WPF.Core.MessageBox.Confirm("确定要删除选中的股票结果吗?", "确认") != Bribebex.WPF.Core.MessageBoxResult.Yes)
                    {
                        isRefresh = true;
                        return;
                    }
                    else
                    {
                        hasChecked = true;
                        break;
                    }
                }
            }

            if (!hasChecked)
            {
                Bribebex.WPF.Core.MessageBox.Info("请选择要删除的股票", "提示");
                isRefresh = true;
                return;
            }

            //可用状态处理
            PART_btnDelete.IsEnabled = false;
            PART_btnAdd.IsEnabled = false;
            PART_btnRefresh.IsEnabled = false;
            this.StockChoosePrompt = "删除股票中...";
            _LoadProgress.IsActive = true;

            // The worker thread walks a copy of the collection shown on screen, so a rebuild of the
            // list meanwhile cannot disturb it; timer refreshes are held off by isRefresh until the
            // deletes are done.
            List<StockResultViewModel> TempDataSource = this.DataSource.ToList();
            Thread thread = new Thread(new ThreadStart(() =>
            {
                foreach (var stock in TempDataSource)
                {
                    if (stock.IsChecked)
                    {
                        // Each delete is identified by stock code and raw creation stamp, so one
                        // code added at two times is deleted only for the checked stamp.
                        AIRobotStatic.Api.FilterStockResultDel(stock.StockCode, stock.Time);
                    }
                }

                // Cleared before LoopTimer(0), so the immediate reload that follows is not
                // skipped.
                isRefresh = true;               
               
                Dispatcher.BeginInvoke(() =>
                {
                    PART_btnDelete.IsEnabled = true;
                    PART_btnAdd.IsEnabled = true;
                    PART_btnRefresh.IsEnabled = true;
                    this.StockChoosePrompt = "";
                    _LoadProgress.IsActive = false;
                });

                // Runs on the worker thread right after posting the UI reset and forces a reload
                // to show what remains after the deletes.
                this.LoopTimer(0);
            }));

            thread.Start();            
        }

        void DoAdd()
        {
            // Adding needs a fresh wizard selection whose code matches the current text and is six
            // characters long; editing the text after selecting makes it fail.
            if (_stockWizard.Text != StockCode || _stockWizard.Text.Length != 6)
            {
                Bribebex.WPF.Core.MessageBox.Info("请输入正确的股票代码", "提示");
                return;
            }

            string Code = null;
            // The suffix depends only on the market identifier: the Shanghai identifier gives
            // "123456.SH", and anything else, including no selection, gives "123456.SZ".
            if (StockCodeSetsCode == QuaberixCodeMics.SSE_MIC)
            {
                Code = StockCode + ".SH";
            }
            else
            {
                Code = StockCode + ".SZ";
            }

            // Runs on the UI thread, so the window waits until the service answers.
            AIRobotApiResult ret = AIRobotStatic.Api.FilterStockResultAdd(Code, StockName);

            if (ret.ErrorNo != 0)
            {
                Bribebex.WPF.Core.MessageBox.Error("添加失败，原因：" + ret.ErrorInfo, "系统提示");
                return;
            }
            // Reloads at once so the new row shows without waiting for the next timer tick.
            this.LoopTimer(0);
        }

        void DoRefresh()
        {
            // Reloads at once and clears the wizard text and the stored selection, so an add needs
            // a new selection.
            this.LoopTimer(0);
            _stockWizard.Text = "";
            StockCode = null;
            StockName = null;
            StockCodeSetsCode = null;
        }
    }
}
