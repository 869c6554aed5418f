/*
 * Keeps a list of futures spread monitor items, each with two legs made of single contracts or
 * portfolios, and draws charts for the selected one. Selecting an item clones it into
 * selectedItem_New and runs SetSelectedItemChanged on a background task. That task, under
 * lock(this), loads minute and daily K-lines, builds the spread series (C, F, AVG, up and down
 * bands, LLT) into priceDataSource_Minute and priceDataSource_Day, and then rebuilds the histogram
 * and volatility statistics. A 3-second timer appends one real-time point per tick unless
 * isLoadingChart is set. Chart controls are read from the FutureSpreadAnalysis container, and UI
 * updates go through the WPF dispatcher. Init must run after Container is assigned, and
 * UnSubscribe before closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Component.Quote;
using Newtonsoft.Json;
using Timers = System.Timers;
using OxyPlot;
using ChartModel = OxyPlot.PlotModel;
using SELLAFEN.FutureSpreadAnalysis.Themes;
using SpreadsInfo = QUABERIX.Component.Quote.SpreadsInfo;
using TORREBEX.WPF.Core;

using TORREBEX.Log;
using QUABERIX.Adapter.Quote;
using OxyPlot.Series;
using OxyPlot.Axes;
using System.Windows.Media;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// 期现分析列表视图。
    /// </summary>
    public class FutureSpreadMonitor : Region
    {


        #region Private member variables

        /// <summary>
        /// 最新的交易日
        /// </summary>
        private DateTime _tradingDate;

        /// <summary>
        /// 结果集图表
        /// </summary>
        QuaberixQuoteCustomChart _monitorChart;

        /// <summary>
        /// K线图表
        /// </summary>
        QuaberixQuoteCustomChart _klineChart;

        /// <summary>
        /// 走势图图表区域。
        /// </summary>
        StackPanel _detailTrendChartPanel;

        /// <summary>
        /// 滚动容器
        /// </summary>
        ScrollViewer _scrolls_Panel;

        /// <summary>
        /// 趋图表
        /// </summary>
        QuaberixQuoteCustomChart _volatilityChart;

        /// <summary>
        /// 图表高度
        /// </summary>
        double chartHeight = 0.0d;

        /// <summary>
        /// 图表区域最高价格
        /// </summary>
        double highestPrice = 0.0d;

        /// <summary>
        /// 图表区域最低价格
        /// </summary>
        double lowestPrice = 0.0d;

        /// <summary>
        /// 定时器
        /// </summary>
        private Timers.Timer timer;

        /// <summary>
        /// 所有数据列表(所有日期的KLine列表数据)
        /// </summary>
        private Dictionary<string, Dictionary<DateTime, KLineInfo>> allDateKlineInfoList = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();

        /// <summary>
        /// 所有天数据列表
        /// </summary>
        private Dictionary<string, Dictionary<DateTime, KLineInfo>> allDayKlineInfoList = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();

        /// <summary>
        /// 全交易日
        /// </summary>
        private List<int> allTradingDateList = new List<int>();

        /// <summary>
        /// 合并交易时段
        /// </summary>
        private List<TradeSection> mergedTradeTimeList = new List<TradeSection>();

        /// <summary>
        /// 价格数据源
        /// </summary>
        private Dictionary<DateTime, double> priceDataSource = new Dictionary<DateTime, double>();

        /// <summary>
        /// 价格数据源
        /// </summary>
        private SortedDictionary<DateTime, double> priceDataSource_Day = new SortedDictionary<DateTime, double>();

        /// <summary>
        /// 选中项
        /// </summary>
        private FutureSpreadMonitorItem selectedItem_Old = null;

        /// <summary>
        /// 选中项
        /// </summary>
        private FutureSpreadMonitorItem selectedItem_New = null;

        /// <summary>
        /// 是否正在加载图表中
        /// </summary>
        private bool isLoadingChart = false;

        /// <summary>
        /// 价格数据源
        /// </summary>
        private SortedDictionary<DateTime, double> priceDataSource_Minute = new SortedDictionary<DateTime, double>();

        /// <summary>
        /// 一分钟图表点
        /// </summary>
        private List<List<SpreadsInfo>> minutePoints = new List<List<SpreadsInfo>>();

        /// <summary>
        /// 五分钟图表点
        /// </summary>
        private List<List<SpreadsInfo>> minute5Points = new List<List<SpreadsInfo>>();

        #endregion Private member variables

        #region Properties

        /// <summary>
        /// 监控项列表
        /// </summary>
        public ObservableCollection<FutureSpreadMonitorItem> MonitorItems
        {
            // Items are inserted at the front by SingleMonitor and GroupMonitor and removed by
            // DeleteItem and AddMonitorItem. Each item's quote subscription is opened in Init and
            // closed by DeleteItem, AddMonitorItem or UnSubscribe.
            get { return GetValue(() => MonitorItems); }
            set { SetValue(() => MonitorItems, value); }
        }

        /// <summary>
        /// 选中项
        /// </summary>
        [JsonIgnore]
        public FutureSpreadMonitorItem SelectedItem
        {
            get => GetValue(() => SelectedItem);
            set
            {
                // The value is stored first so that SelectedItem returns the new item in the lines
                // below and inside the background load.
                SetValue(() => SelectedItem, value);
                // A null selection only stores the value. The timer keeps running, and ticks
                // return early for a null selection. DeleteItem clears the charts itself before it
                // gets here.
                if (SelectedItem != null)
                {
                    // Stopping the timer keeps RealieyTrendChartData from appending points while
                    // the series are rebuilt. SetSelectedItemChanged restarts it only on its
                    // successful path, so an expired or sessionless item leaves it stopped.
                    if (timer != null) timer.Stop();
                    // The loader reads legs and data from this clone, but it resets the LLT state
                    // on SelectedItem itself, so both must be set before the task starts.
                    selectedItem_New = (FutureSpreadMonitorItem)SelectedItem.Clone();
                    // The load runs off the UI thread. It is serialised with timer ticks,
                    // parameter changes and other loads through lock(this) inside
                    // SetSelectedItemChanged.
                    Task.Factory.StartNew(() => { SetSelectedItemChanged(); });
                }
            }
        }

        /// <summary>
        /// 组合类型
        /// </summary>
        public FutureSpreadGroupType GroupType
        {
            get => GetValue(() => GroupType);
            set
            {
                SetValue(() => GroupType, value);
                // Every mode change resets both leg coefficients to 1 through VisibleHelper. Code
                // that loads an item for editing must therefore set GroupType before the
                // coefficients, which is the order SetEditingItem uses.
                VisibleHelper();
            }
        }

        /// <summary>
        /// 组合管理器
        /// </summary>
        public FutureSpreadPortfolioManager PortfolioManager { get => GetValue(() => PortfolioManager); set => SetValue(() => PortfolioManager, value); }

        /// <summary>
        /// 行情类别编码
        /// </summary>
        public List<string> MarketTypeCodes
        {
            get => GetValue(() => MarketTypeCodes);
            set => SetValue(() => MarketTypeCodes, value);
        }

        /// <summary>
        /// 选中的品种-主合约
        /// </summary>
        [JsonIgnore]
        public QuoteSnapshot SelectedFirstSnapshot { get => GetValue(() => SelectedFirstSnapshot); set => SetValue(() => SelectedFirstSnapshot, value); }

        /// <summary>
        /// 选中的品种-副合约
        /// </summary>
        [JsonIgnore]
        public QuoteSnapshot SelectedSecondSnapshot { get => GetValue(() => SelectedSecondSnapshot); set => SetValue(() => SelectedSecondSnapshot, value); }

        /// <summary>
        /// 选中的品种-主合约
        /// </summary>
        [JsonIgnore]
        public string FirstStockCode { get => GetValue(() => FirstStockCode); set => SetValue(() => FirstStockCode, value); }

        /// <summary>
        /// 选中的品种-副合约
        /// </summary>
        [JsonIgnore]
        public string SecondStockCode { get => GetValue(() => SecondStockCode); set => SetValue(() => SecondStockCode, value); }

        /// <summary>
        /// 主腿合约系数
        /// </summary>
        [JsonIgnore]
        public decimal FirstFutureNumber { get => GetValue(() => FirstFutureNumber); set => SetValue(() => FirstFutureNumber, value); }

        /// <summary>
        /// 副腿合约系数
        /// </summary>
        [JsonIgnore]
        public decimal SecondFutureNumber { get => GetValue(() => SecondFutureNumber); set => SetValue(() => SecondFutureNumber, value); }

        /// <summary>
        /// 组合模式
        /// </summary>
        public Visibility GroupVisible { get => GetValue(() => GroupVisible); set => SetValue(() => GroupVisible, value); }

        /// <summary>
        /// 品种模式
        /// </summary>
        public Visibility SingleVisible { get => GetValue(() => SingleVisible); set => SetValue(() => SingleVisible, value); }

        /// <summary>
        /// 状态显示
        /// </summary>
        public string StatusContent { get => GetValue(() => StatusContent); set => SetValue(() => StatusContent, value); }

        /// <summary>
        /// 组合管理器列表
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<FutureSpreadPortfolio> Portfolios { get => GetValue(() => Portfolios); set => SetValue(() => Portfolios, value); }

        /// <summary>
        /// 第主腿组合
        /// </summary>
        [JsonIgnore]
        public FutureSpreadPortfolio FirstPortfolio { get => GetValue(() => FirstPortfolio); set => SetValue(() => FirstPortfolio, value); }

        /// <summary>
        /// 第副腿组合
        /// </summary>
        [JsonIgnore]
        public FutureSpreadPortfolio SecondPortfolio { get => GetValue(() => SecondPortfolio); set => SetValue(() => SecondPortfolio, value); }

        /// <summary>
        /// 选中项的值
        /// </summary>
        public FutureSpreadChartData ChartData { get => GetValue(() => ChartData); set => SetValue(() => ChartData, value); }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            get => GetValue(() => StartTime);
            set
            {
                // Only the date part is compared, so changing just the time of day is ignored, and
                // a value on the current date returns without storing anything.
                if (value.Date == StartTime.Date)
                    return;

                // The range check is skipped while EndTime is still DateTime.MinValue. When it
                // fails, a warning is shown through the container's message box and the old
                // StartTime is kept.
                if ((EndTime != DateTime.MinValue) && (EndTime < value))
                {
                    var control = (QCControl)Container;
                    control?.MessageBox.Show("开始时间\n应满足：\n小于等于结束时间;\n大于等于07年1月1日", "合约价差分析系统", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    SetValue(() => StartTime, value);

                    // The value is copied into GlobalParamsQT because SetSelectedItemChanged reads
                    // the daily K-line range from GlobalParamsQT.StartTime and EndTime, not from
                    // this property.
                    GlobalParamsQT.StartTime = StartTime;

                    if (SelectedItem != null)
                    {
                        // This reloads the currently cloned selectedItem_New with the new range on
                        // a background task. Nothing is reloaded when no item is selected.
                        Task.Factory.StartNew(() => { SetSelectedItemChanged(); });
                    }
                }
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime
        {
            get => GetValue(() => EndTime);
            set
            {
                // As with StartTime, only the date part matters, and a same-date value is dropped
                // before validation.
                if (value.Date == EndTime.Date)
                    return;

                // The check only runs once StartTime holds a real value. A rejected end date
                // leaves EndTime unchanged after the warning.
                if ((StartTime != DateTime.MinValue) && (value < StartTime))
                {
                    var control = (QCControl)Container;
                    control?.MessageBox.Show("开始时间\n应满足：\n小于等于结束时间;\n大于等于07年1月1日", "合约价差分析系统", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    SetValue(() => EndTime, value);

                    // RealieyTrendChartData compares GlobalParamsQT.EndTime with today, so an end
                    // date before today also stops real-time points from being appended.
                    GlobalParamsQT.EndTime = EndTime;

                    if (SelectedItem != null)
                    {
                        // The reload runs off the UI thread, the same way as for StartTime.
                        Task.Factory.StartNew(() => { SetSelectedItemChanged(); });
                    }
                }
            }
        }

        /// <summary>
        /// 修改中
        /// </summary>
        [JsonIgnore]
        public bool IsModify { get => GetValue(() => IsModify); set => SetValue(() => IsModify, value); }

        /// <summary>
        /// 数据类型
        /// </summary>
        public bool DataType { get => GetValue(() => DataType); set { SetValue(() => DataType, value); Task.Factory.StartNew(() => { ModifyDataTypeChartData(); }); } }

        /// <summary>
        /// 频率统计
        /// </summary>
        [JsonIgnore]
        public ChartModel HistogramChartModel { get => GetValue(() => HistogramChartModel); set => SetValue(() => HistogramChartModel, value); }

        /// <summary>
        /// 直方图统计明细
        /// </summary>
        [JsonIgnore]
        public FutureSpreadStatisticsDetail HistogramStatisticsModel { get => GetValue(() => HistogramStatisticsModel); set => SetValue(() => HistogramStatisticsModel, value); }

        /// <summary>
        /// 直方图统计明细
        /// </summary>
        [JsonIgnore]
        public FutureSpreadStatisticsDetail VolatilityStatisticsModel { get => GetValue(() => VolatilityStatisticsModel); set => SetValue(() => VolatilityStatisticsModel, value); }

        #endregion Properties

        #region Commands

        /// <summary>
        /// 新增命令
        /// </summary>
        public ICommand AddCommand => new RelayCommand(() =>
        {
            // AddMonitorItem queries the quote adapter for contract properties and marshals
            // collection changes back with Dispatcher.Invoke, so it is started on a background
            // task.
            Task.Factory.StartNew(() => { AddMonitorItem(); });
        });

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand => new RelayCommand<FutureSpreadMonitorItem>(DeleteItem, item => item != null);

        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand ModifyCommand => new RelayCommand<FutureSpreadMonitorItem>(ModifyItem, item => item != null);

        /// <summary>
        /// 切换两腿运算符
        /// </summary>
        public ICommand ClickCommand => new RelayCommand(() =>
        {
            // Toggles the two-leg operator between subtraction and division. New items store "-"
            // as TwoLegOperator "1" and anything else as "2", and SetEditingItem maps "1" back to
            // "-".
            StatusContent = StatusContent == "-" ? "/" : "-";
        });

        /// <summary>
        /// 组合配置
        /// </summary>
        public ICommand ConfigCommand => new RelayCommand(() =>
        {
            try
            {
                dynamic options = new ExpandoObject();
                options.ResizeMode = ResizeMode.NoResize;
                options.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                options.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

                var container = (FutureSpreadAnalysis)Container;
                var portfolio = new FutureSpreadPortfolioManager();
                // The dialog edits a clone, so cancelling leaves PortfolioManager untouched. The
                // clone gets the host container so it can show its own dialogs against it.
                portfolio = (FutureSpreadPortfolioManager)PortfolioManager.Clone();
                portfolio.SetContainer(container);

                var result = WindowHelper.ShowWindowWithResources(container.WindowType, portfolio, FutureSpreadThemeKeys.FutureSpreadPortfolioManagerTemplateKey, options, container.Owner);
                // Only an explicit true result counts as confirmation. The edited clone is cloned
                // again into PortfolioManager, and Portfolios is pointed at the new manager's
                // collection.
                if (result == true)
                {
                    PortfolioManager = (FutureSpreadPortfolioManager)portfolio.Clone();
                    Portfolios = PortfolioManager.Portfolios;
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        });

        /// <summary>
        /// 参数设置
        /// </summary>
        public ICommand ParamCommand => new RelayCommand(() =>
        {
            try
            {
                dynamic options = new ExpandoObject();
                options.ResizeMode = ResizeMode.NoResize;
                options.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                options.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

                var container = (FutureSpreadAnalysis)Container;
                // The three trade parameters are copied into a settings object so that the dialog
                // edits a copy. GlobalParamsQT is written only after confirmation.
                var global = new FutureSpreadGlobalSetting();
                global.Average = GlobalParamsQT.TradeParam.Average;
                global.Volatility = GlobalParamsQT.TradeParam.Volatility;
                global.VolatilityBandwidth = GlobalParamsQT.TradeParam.VolatilityBandwidth;
                global.SetContainer(container);

                var result = WindowHelper.ShowWindowWithResources(container.WindowType, global, FutureSpreadThemeKeys.FutureSpreadGlobalSettingTemplateKey, options);
                // When the dialog is not confirmed, nothing is written back and no chart is
                // recomputed.
                if (false == (bool)result) return;

                GlobalParamsQT.TradeParam.Average = global.Average;
                GlobalParamsQT.TradeParam.Volatility = global.Volatility;
                GlobalParamsQT.TradeParam.VolatilityBandwidth = global.VolatilityBandwidth;
                // ChangeValuesByParams redraws the AVG, band and LLT lines with the new windows,
                // and RefreshStatistics rebuilds the histogram and volatility data. Both run on a
                // background task.
                Task.Factory.StartNew(() => { ModifyGlobalChartData(); });
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        });

        /// <summary>
        /// 当滚动容器尺寸变更时
        /// </summary>
        public ICommand SizeChangedCommand => new RelayCommand<double>(SizeChanged);

        #endregion

        #region Command Implementation  

        /// <summary>
        /// Resets the entry fields for the current mode: empty legs, coefficients of 1 and the
        /// operator "-". It is queued with BeginInvoke because it is called from background tasks
        /// (SetSelectedItemChanged and AddMonitorItem), so the properties change on the UI thread.
        /// </summary>
        private void ResetInputs()
        {

            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                if (GroupType == FutureSpreadGroupType.SingleMode)
                {
                    SelectedFirstSnapshot = null;
                    SelectedSecondSnapshot = null;
                    FirstStockCode = string.Empty;
                    SecondStockCode = string.Empty;
                    FirstFutureNumber = 1;
                    SecondFutureNumber = 1;
                    StatusContent = "-";
                }
                else
                {
                    FirstPortfolio = null;
                    SecondPortfolio = null;
                    FirstFutureNumber = 1;
                    SecondFutureNumber = 1;
                    StatusContent = "-";
                }
            });
        }

        /// <summary>
        /// 删除品种资管
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private void DeleteItem(FutureSpreadMonitorItem item)
        {
            try
            {
                if (item == null) return;
                // Unsubscribing before removal stops quotes for the deleted item. The charts are
                // cleared before another item is selected, so no lines from the deleted item stay
                // on screen.
                item.UnSubscribe();

                MonitorItems?.Remove(item);
                ResetCharts();

                if (MonitorItems?.Count > 0)
                {
                    // Selecting the first remaining item triggers a full reload through the
                    // SelectedItem setter. With none left, null is stored and the charts stay
                    // empty.
                    SelectedItem = MonitorItems?.FirstOrDefault();
                }
                else
                {
                    SelectedItem = null;
                }

            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 修改品种资管
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private void ModifyItem(FutureSpreadMonitorItem item)
        {
            try
            {
                if (item == null) return;
                // Marks edit mode. AddMonitorItem later removes the item whose StrategyId matches
                // selectedItem_Old and builds a new one from the inputs. Selecting any item clears
                // both flags again in SetSelectedItemChanged, which cancels the edit.
                selectedItem_Old = item;
                IsModify = true;
                SetEditingItem(item);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Handler for SizeChangedCommand. It stores the height and sizes each trend chart in the
        /// detail panel to half of it, so a 600-unit container gives 300-unit charts. Children that
        /// are not trend charts are left alone.
        /// </summary>
        private void SizeChanged(double height)
        {
            chartHeight = height;
            _detailTrendChartPanel = ((FutureSpreadAnalysis)Container).DetailTrendChartPanel;
            if (_detailTrendChartPanel == null) return;

            foreach (var ctr in _detailTrendChartPanel.Children)
            {
                if (ctr is QuaberixQuoteTrendChart quaberixQuoteTrendChart)
                {
                    quaberixQuoteTrendChart.Height = chartHeight / 2;
                }
            }
        }

        #endregion

        #region Constructor

        public FutureSpreadMonitor()
        {
            // Setting GroupType runs VisibleHelper, which also sets the visibility flags and both
            // coefficients. The explicit assignments below repeat the same values.
            MonitorItems = new ObservableCollection<FutureSpreadMonitorItem>() { };
            GroupType = FutureSpreadGroupType.SingleMode;
            PortfolioManager = new FutureSpreadPortfolioManager();
            ChartData = new FutureSpreadChartData();
            MarketTypeCodes = new List<string>() { "F", "GD", "QH", "Y", "H" };
            SingleVisible = Visibility.Visible;
            GroupVisible = Visibility.Collapsed;
            // Setting DataType starts ModifyDataTypeChartData on a task. RefreshStatistics returns
            // at once here because both price series are still empty.
            DataType = true;
            HistogramStatisticsModel = new FutureSpreadStatisticsDetail();
            VolatilityStatisticsModel = new FutureSpreadStatisticsDetail();
            StatusContent = "-";
            // Both dates start at today. StartTime is assigned while EndTime is unset, so its
            // range check is skipped, and EndTime then equals StartTime, so its check passes.
            // Neither setter reloads because no item is selected yet.
            StartTime = DateTime.Now;
            EndTime = DateTime.Now;
            IsModify = false;
        }

        #endregion

        #region Init

        public void Init()
        {
            // Without the scroll panel, Init returns before creating subscriptions or the timer,
            // so no real-time updates run in that case.
            _scrolls_Panel = ((FutureSpreadAnalysis)Container).Scrolls_Panel;
            if (_scrolls_Panel == null) return;

            PortfolioManager.SetContainer((QCControl)Container);
            // Portfolios points at the manager's own collection. ConfigCommand repoints it after
            // every confirmed edit.
            Portfolios = PortfolioManager.Portfolios;

            // The initial chart height comes from ActualHeight. Later changes arrive through
            // Scrolls_Panel_SizeChanged.
            chartHeight = _scrolls_Panel.ActualHeight;
            _scrolls_Panel.SizeChanged += Scrolls_Panel_SizeChanged;


            if (MonitorItems != null && MonitorItems.Count > 0)
            {
                // Selecting the first restored item starts its background load. Quote
                // subscriptions for every item are opened afterwards.
                SelectedItem = MonitorItems.FirstOrDefault();
                foreach (var item in MonitorItems)
                {
                    item.Subscribe();
                }
            }

            // Every 3000 ms, RealieyTrendChartData appends one real-time point. Elapsed is raised
            // on a thread-pool thread, so the handler takes lock(this) and sends chart updates to
            // the dispatcher.
            timer = new Timers.Timer(3000);
            timer.Elapsed += RealieyTrendChartData;
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        #endregion

        #region UnSubscribe

        /// <summary>
        /// 关闭前批量取消订阅
        /// </summary>
        public void UnSubscribe()
        {
            // Stops quote updates for every item. An empty or null list is a no-op.
            if (MonitorItems == null || MonitorItems.Count == 0) return;
            foreach (var monitorItem in MonitorItems)
            {
                monitorItem.UnSubscribe();
            }
        }

        #endregion

        #region Private method

        /// <summary>
        /// 滚动容器尺寸变更时调整走势图高度
        /// </summary>
        private void Scrolls_Panel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_scrolls_Panel == null) return;
            // Same resizing as SizeChanged, but the height comes from the panel itself. It works
            // only on the detail panel already cached in _detailTrendChartPanel and returns if
            // none has been fetched yet.
            chartHeight = _scrolls_Panel.ActualHeight;

            if (_detailTrendChartPanel == null) return;

            foreach (var ctr in _detailTrendChartPanel.Children)
            {
                if (ctr is QuaberixQuoteTrendChart quaberixQuoteTrendChart)
                {
                    quaberixQuoteTrendChart.Height = chartHeight / 2;
                }
            }
        }

        /// <summary>
        /// 依选中项改变执行
        /// </summary>
        public void SetSelectedItemChanged()
        {
            // lock(this) serialises this load with ChangeValuesByParams, RefreshStatistics and
            // timer ticks, which all read and rewrite the same price dictionaries and
            // GlobalParamsQT lists.
            lock (this)
            {
                var container = (FutureSpreadAnalysis)Container;
                try
                {
                    // Returns without clearing anything when no clone exists, or when today's
                    // date, converted by DateTimeHelper.DateTimeToLongDate, is at or past any
                    // leg's ExpireDate. An expired strategy keeps whatever charts were shown and
                    // the timer stays stopped.
                    if (selectedItem_New == null || selectedItem_New.StrategyDetailList?.Where(x => DateTimeHelper.DateTimeToLongDate(DateTime.Now) >= x.ExpireDate)?.Count() > 0) return;

                    priceDataSource_Minute.Clear();
                    ResetCharts();

                    if (Container == null) return;

                    // While isLoadingChart is true, timer ticks return early. Every exit after
                    // this point sets it back to false, and the finally block clears the busy
                    // text.
                    isLoadingChart = true;
                    container?.SetBusyText();

                    // Selecting an item cancels any pending edit, so a later Add creates a new
                    // item instead of replacing one.
                    selectedItem_Old = null;
                    IsModify = false;
                    // LLT is recursive: CalculateLLT takes the two previous outputs. Both are
                    // zeroed so the filter starts fresh from the first minute of the new series.
                    SelectedItem.lltPre = 0.0d;
                    SelectedItem.lltPreButOne = 0.0d;
                    ResetInputs();
                    minutePoints.Clear();

                    if (SelectedItem.StrategyDetailList == null)
                    {
                        isLoadingChart = false;
                        container?.ClearBusyText();
                        return;
                    }

                    // All cached K-lines, trading dates and price series are emptied so that
                    // nothing from the previous item mixes into the new one.
                    allDateKlineInfoList.Clear();
                    allDayKlineInfoList.Clear();
                    mergedTradeTimeList.Clear();
                    allTradingDateList.Clear();
                    priceDataSource.Clear();
                    priceDataSource_Day.Clear();

                    // The merged trading sessions of all legs are needed both for the minute
                    // K-lines and for the session check in timer ticks. Without any session, the
                    // method stops here and leaves the timer stopped.
                    mergedTradeTimeList = CommonFunction.GetMixedTradeTime(selectedItem_New?.StrategyDetailList);
                    if (mergedTradeTimeList == null || mergedTradeTimeList.Count == 0)
                    {
                        isLoadingChart = false;
                        return;
                    }

                    // Trading dates are yyyyMMdd integers. Sorting them lets
                    // GetClosePriceByDtAndTradingDayTime find the next trading day at the
                    // following index.
                    allTradingDateList = CommonFunction.GetAllDateList(selectedItem_New);
                    allTradingDateList.Sort();
                    // Minute K-lines, keyed by stock code and then by minute, for the trading
                    // dates and sessions above. They feed SetMinuteChartData.
                    allDateKlineInfoList = CommonFunction.GetAllDatesKLineInfo(selectedItem_New, allTradingDateList, mergedTradeTimeList);
                    // Daily K-lines for the range in GlobalParamsQT. They are used to look up each
                    // minute's reference close for the F series.
                    allDayKlineInfoList = CommonFunction.GetAllDayKLineInfo(selectedItem_New, GlobalParamsQT.StartTime, GlobalParamsQT.EndTime);

                    // SetChartByDT only queues its work on the dispatcher and fetches its own
                    // three-year daily range. priceDataSource_Day is filled from that callback,
                    // not on this thread.
                    SetChartByDT();

                    // LoadMinuteChart fills priceDataSource_Minute on this thread, and the maximum
                    // and minimum below depend on it.
                    LoadMinuteChart();

                    // Max and Min throw on an empty series. The exception is caught and logged
                    // below, and the timer is not restarted in that case.
                    selectedItem_New.HighestValue = Convert.ToDecimal(priceDataSource_Minute.Values.Max());
                    selectedItem_New.LowestValue = Convert.ToDecimal(priceDataSource_Minute.Values.Min());
                    double high = Convert.ToDouble(selectedItem_New.HighestValue);
                    double low = Convert.ToDouble(selectedItem_New.LowestValue);
                    // highestPrice and lowestPrice only ever widen. They start at 0 and are not
                    // reset anywhere in this class, so the range always includes 0 and the
                    // extremes of every item loaded before.
                    if (high > highestPrice)
                    {
                        highestPrice = high;
                    }
                    if (low < lowestPrice)
                    {
                        lowestPrice = low;
                    }
                    isLoadingChart = false;
                    // Real-time appending resumes only on this successful path.
                    if (timer != null) timer.Start();
                }
                catch (Exception ex)
                {
                    isLoadingChart = false;
                    SELLAFENUserContext.Logger.LogException(ex);
                }
                finally
                {
                    // Runs on every path inside the try, including the early returns above.
                    container?.ClearBusyText();
                }
            }
        }

        /// <summary>
        /// 根据参数改变改变下方图表值
        /// </summary>
        public void ChangeValuesByParams()
        {
            lock (this)
            {
                // There is nothing to redraw until a load has filled the minute series.
                if (priceDataSource_Minute == null || priceDataSource_Minute.Count == 0) return;

                _monitorChart = ((FutureSpreadAnalysis)Container).TimeSharingWireChart;
                if (_monitorChart == null) return;

                // Invoke, not BeginInvoke, so the old AVG, LLT and band series are gone before the
                // new points are queued below. The C and F series are kept.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _monitorChart.Chart.ClearValues("AVG");
                    _monitorChart.Chart.ClearValues("LLT");
                    _monitorChart.Chart.ClearValues("UpTrack");
                    _monitorChart.Chart.ClearValues("DownTrack");
                });

                // LLT is recomputed from the first minute, so the filter state is zeroed before
                // the loop.
                SelectedItem.lltPre = 0.0d;
                SelectedItem.lltPreButOne = 0.0d;
                // bandWindow is the larger of the two windows, because bands need both an average
                // and a full volatility window. With Average 20 and Volatility 30, AVG starts at
                // the 20th point and the bands at the 30th.
                var bandWindow = GlobalParamsQT.TradeParam.Average < GlobalParamsQT.TradeParam.Volatility ? GlobalParamsQT.TradeParam.Volatility : GlobalParamsQT.TradeParam.Average;
                var lsSpreadsPoint = new List<SpreadsInfo>() { };
                var dateKeys = priceDataSource_Minute.Keys.ToList();
                var dateValues = priceDataSource_Minute.Values.ToList();
                foreach (var i in priceDataSource_Minute)
                {
                    // The dictionary is sorted, so this position equals the loop count, and index
                    // + 1 is the number of points up to and including this minute.
                    var index = dateKeys.IndexOf(i.Key);
                    if (index + 1 >= GlobalParamsQT.TradeParam.Average)
                    {
                        // The average is given every point from the first up to this one, not just
                        // the last Average points.
                        var avgValue = CommonFunction.GetAvgPrice(dateValues.GetRange(0, index + 1));
                        lsSpreadsPoint.Add(new SpreadsInfo { DateTime = i.Key, Value = avgValue, Name = "AVG" });
                        if (index + 1 >= bandWindow)
                        {
                            // Volatility uses only the trailing Volatility points. At index 29
                            // with Volatility 30, that is GetRange(0, 30). The bands sit
                            // VolatilityBandwidth times that value above and below the average.
                            var cal = CommonFunction.CalculateHistoryVolatility(dateValues.GetRange(index + 1 - (int)GlobalParamsQT.TradeParam.Volatility, (int)GlobalParamsQT.TradeParam.Volatility));
                            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = i.Key, Value = avgValue + GlobalParamsQT.TradeParam.VolatilityBandwidth * cal, Name = "UpTrack" });
                            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = i.Key, Value = avgValue - GlobalParamsQT.TradeParam.VolatilityBandwidth * cal, Name = "DownTrack" });
                        }
                    }
                    // LLT gets the series up to this minute plus the two previous outputs. The
                    // outputs are then shifted so the next minute sees this value as lltPre.
                    var currentValue = CommonFunction.CalculateLLT(dateValues.GetRange(0, index + 1), i.Key, SelectedItem.lltPreButOne, SelectedItem.lltPre);
                    SelectedItem.lltPreButOne = SelectedItem.lltPre;
                    SelectedItem.lltPre = currentValue;
                    lsSpreadsPoint.Add(new SpreadsInfo { DateTime = i.Key, Value = currentValue, Name = "LLT" });
                }
                // BeginInvoke queues the drawing, so the lock is released without waiting for the
                // chart.
                Application.Current.Dispatcher.BeginInvoke(() => _monitorChart.AddPoint(lsSpreadsPoint, nameof(QuaberixQuoteChart.ChartDataType.Close)));
            }
        }

        /// <summary>
        /// 设置组合模式
        /// </summary>
        private void VisibleHelper()
        {
            // Exactly one of the two input panels is visible for each mode, and both coefficients
            // go back to 1 on every change.
            SingleVisible = GroupType == FutureSpreadGroupType.SingleMode ? Visibility.Visible : Visibility.Collapsed;
            GroupVisible = GroupType == FutureSpreadGroupType.GroupMode ? Visibility.Visible : Visibility.Collapsed;
            FirstFutureNumber = 1;
            SecondFutureNumber = 1;
        }

        #region Chart Init

        /// <summary>
        /// 设置选中项
        /// </summary>
        private void SetEditingItem(FutureSpreadMonitorItem item)
        {
            try
            {
                if (item == null) return;

                // GroupType is set first because its setter resets both coefficients to 1, which
                // the next two lines then overwrite.
                GroupType = item.StrategyType;
                // Missing Params or coefficients fall back to 1. Text that Convert.ToDecimal
                // cannot parse throws, and the exception is caught and logged below.
                FirstFutureNumber = Convert.ToDecimal(item.Params?.FirstLegCoefficient ?? "1");
                SecondFutureNumber = Convert.ToDecimal(item.Params?.SecondLegCoefficient ?? "1");
                // New items store "1" for subtraction, so any other value, or missing Params,
                // shows "/".
                StatusContent = item.Params?.TwoLegOperator == "1" ? "-" : "/";

                if (item.StrategyType == FutureSpreadGroupType.SingleMode)
                {
                    // In single mode, SingleMonitor builds exactly two details: the first is leg 1
                    // and the last is leg 2.
                    FirstStockCode = item.StrategyDetailList.First()?.StockCode;
                    SecondStockCode = item.StrategyDetailList.Last()?.StockCode;
                }
                else
                {
                    // Portfolios are matched by Id against the current manager list, so the inputs
                    // refer to the live objects. If a portfolio has been removed since then, the
                    // input becomes null.
                    FirstPortfolio = Portfolios.Where(x => x.Id.Equals(item.FirstPortfolio.Id))?.FirstOrDefault();
                    SecondPortfolio = Portfolios.Where(x => x.Id.Equals(item.SecondPortfolio.Id))?.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        private void LoadDetailTrendCharts()
        {
            _detailTrendChartPanel = ((FutureSpreadAnalysis)Container).DetailTrendChartPanel;
            if (_detailTrendChartPanel == null) return;

            Application.Current.Dispatcher.BeginInvoke(() =>
            {

                int count = _detailTrendChartPanel.Children.Count;
                if (count == 0)
                {
                    foreach (var item in selectedItem_New.StrategyDetailList)
                    {
                        var quaberixQuoteTrendChart = new QuaberixQuoteTrendChart();

                        quaberixQuoteTrendChart.IsDefaultFocused = false;
                        quaberixQuoteTrendChart.ShowCurrentPriceLine = false;
                        quaberixQuoteTrendChart.ShowInfoPanel = false;
                        quaberixQuoteTrendChart.IsIndicatorsVisible = false;
                        quaberixQuoteTrendChart.Height = chartHeight / 2;

                        StockChartProperties.SetShowIndicator(quaberixQuoteTrendChart, false);
                        StockChartProperties.SetShowTitle(quaberixQuoteTrendChart, true);
                        StockChartProperties.SetShowVolumePanel(quaberixQuoteTrendChart, false);
                        StockChartProperties.SetYAxisWidth(quaberixQuoteTrendChart, 70);
                        quaberixQuoteTrendChart.Loaded += (s, arg) => quaberixQuoteTrendChart.StockCodeKey = new QuoteCode(item.StockCode.ToUpper(), item.MarketNo.Split('.')?.FirstOrDefault());

                        _detailTrendChartPanel.Children.Add(quaberixQuoteTrendChart);
                    }
                }
                else
                {
                    UpdateDetailTrendCharts();
                }
            });
        }

        private void UpdateDetailTrendCharts()
        {
            var newDetails = selectedItem_New.StrategyDetailList;
            if (newDetails.Count < _detailTrendChartPanel.Children.Count)
            {
                var newCount = newDetails.Count;
                for (int i = 0; i < newCount; i++)
                {
                    if (_detailTrendChartPanel.Children[i] is QuaberixQuoteTrendChart quaberixQuoteTrendChart)
                    {
                        quaberixQuoteTrendChart.StockCodeKey = new QuoteCode(selectedItem_New.StrategyDetailList[i].StockCode.ToUpper(), selectedItem_New.StrategyDetailList[i].MarketNo.Split('.')?.FirstOrDefault());
                    }

                    _detailTrendChartPanel.Children[i].Visibility = Visibility.Visible;
                }

                for (int i = newCount; i < _detailTrendChartPanel.Children.Count; i++)
                {
                    _detailTrendChartPanel.Children[i].Visibility = Visibility.Collapsed;
                }
            }
            else if (newDetails.Count == _detailTrendChartPanel.Children.Count)
            {
                for (int i = 0; i < newDetails.Count; i++)
                {
                    if (_detailTrendChartPanel.Children[i] is QuaberixQuoteTrendChart quaberixQuoteTrendChart)
                    {
                        quaberixQuoteTrendChart.StockCodeKey = new QuoteCode(selectedItem_New.StrategyDetailList[i].StockCode.ToUpper(), selectedItem_New.StrategyDetailList[i].MarketNo.Split('.')?.FirstOrDefault());
                    }
                    _detailTrendChartPanel.Children[i].Visibility = Visibility.Visible;
                }
            }
            else if (newDetails.Count > _detailTrendChartPanel.Children.Count)
            {
                var currentCount = _detailTrendChartPanel.Children.Count;

                for (int i = 0; i < currentCount; i++)
                {
                    if (_detailTrendChartPanel.Children[i] is QuaberixQuoteTrendChart quaberixQuoteTrendChart)
                    {
                        quaberixQuoteTrendChart.StockCodeKey = new QuoteCode(selectedItem_New.StrategyDetailList[i].StockCode.ToUpper(), selectedItem_New.StrategyDetailList[i].MarketNo.Split('.')?.FirstOrDefault());
                    }
                    _detailTrendChartPanel.Children[i].Visibility = Visibility.Visible;
                }

                for (var i = 0; i < selectedItem_New.StrategyDetailList.Count; i++)
                {
                    var quaberixQuoteTrendChart = new QuaberixQuoteTrendChart();

                    quaberixQuoteTrendChart.IsDefaultFocused = false;
                    quaberixQuoteTrendChart.ShowCurrentPriceLine = false;
                    quaberixQuoteTrendChart.ShowInfoPanel = false;
                    quaberixQuoteTrendChart.IsIndicatorsVisible = false;
                    quaberixQuoteTrendChart.Height = chartHeight / 2;

                    StockChartProperties.SetShowIndicator(quaberixQuoteTrendChart, false);
                    StockChartProperties.SetShowTitle(quaberixQuoteTrendChart, true);
                    StockChartProperties.SetYAxisWidth(quaberixQuoteTrendChart, 70);

                    quaberixQuoteTrendChart.Loaded += (s, arg) => quaberixQuoteTrendChart.StockCodeKey = new QuoteCode(selectedItem_New.StrategyDetailList[i].StockCode.ToUpper(), selectedItem_New.StrategyDetailList[i].MarketNo.Split('.')?.FirstOrDefault());

                    _detailTrendChartPanel.Children.Add(quaberixQuoteTrendChart);
                }
            }
        }

        /// <summary>
        /// 获取日K线图数据
        /// </summary>
        private void SetChartByDT()
        {
            // Everything, including fetching the daily K-lines, runs inside this dispatcher
            // callback on the UI thread, after the current background work has queued it.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _klineChart = ((FutureSpreadAnalysis)Container).DateSharingWireChart;
                if (_klineChart == null) return;

                _klineChart.ClearData();
                // The chart is cleared even when there are no legs to show.
                if (selectedItem_New == null || selectedItem_New.StrategyDetailList.Count <= 0) return;

                var kLineInfo_Day = new Dictionary<string, Dictionary<DateTime, KLineInfo>>();
                if (selectedItem_New != null && selectedItem_New.StrategyDetailList != null && selectedItem_New.StrategyDetailList.Count > 0)
                {
                    // Uses a fixed window from three years ago to now, independent of StartTime
                    // and EndTime.
                    kLineInfo_Day = CommonFunction.GetAllDayKLineInfo(selectedItem_New, DateTime.Now.AddYears(-3), DateTime.Now);
                }

                if (kLineInfo_Day != null) SetDayKLineData(kLineInfo_Day);
            });
        }

        /// <summary>
        /// 设定K线图数据
        /// </summary>
        private void SetDayKLineData(Dictionary<string, Dictionary<DateTime, KLineInfo>> kLineInfoByDay)
        {
            var lsSpreadsPoint = new List<SpreadsInfo>() { };
            List<DateTime> lstDateTime_Day = new List<DateTime>();
            if (kLineInfoByDay != null && kLineInfoByDay.Count > 0)
            {
                // Dates come from the first leg only. A date missing for another leg is dropped
                // through the availability flag from GetClosePriceByDt.
                var Detail = selectedItem_New.StrategyDetailList?.FirstOrDefault();
                var stockCode = Detail.StockCode;
                if (kLineInfoByDay.ContainsKey(stockCode))
                    lstDateTime_Day = kLineInfoByDay[stockCode].Keys.ToList();
            }

            foreach (var item in lstDateTime_Day)
            {
                var isCanGetClosePrice = true;

                var closePriceByDt = GetClosePriceByDt(kLineInfoByDay, item, out isCanGetClosePrice);
                if (isCanGetClosePrice)
                {
                    lsSpreadsPoint.Add(new SpreadsInfo { DateTime = item, Value = closePriceByDt, Name = "K" });
                    // A date already present is not overwritten, so the first close computed for a
                    // day is the one kept.
                    if (!priceDataSource_Day.ContainsKey(item))
                    {
                        priceDataSource_Day.Add(item, closePriceByDt);
                    }
                }
            }

            // GlobalParamsQT.DayKlineInfoList is replaced only while DayKlineChartLoaded is false.
            // This class never changes that flag.
            if (!GlobalParamsQT.DayKlineChartLoaded)
            {
                GlobalParamsQT.DayKlineInfoList = lsSpreadsPoint;
            }

            _klineChart.AddPoint(lsSpreadsPoint, nameof(QuaberixQuoteChart.ChartDataType.Close));
        }

        /// <summary>
        /// 用品种的价格计算品种的收盘价
        /// </summary>
        /// <param name="kLineInfo_Day">天为单位K线集合</param>
        /// <param name="dt">ETB交易日期，格式为yyyyMMdd</param>
        /// <param name="isCanGetClosePrice">获取的kLineInfo_Day是否有值，如果获取到第一个合约的就返回去</param>
        /// <returns></returns>
        private double GetClosePriceByDt(Dictionary<string, Dictionary<DateTime, KLineInfo>> kLineInfo_Day, DateTime dt, out bool isCanGetClosePrice)
        {
            // Each leg's daily close is written into its PreClosePrice, and
            // CalculateMultiClosePrice then combines the legs of selectedItem_New into ClosePrice.
            // The flag turns false when a leg has no daily data, no bar for the date, or a zero
            // close. A value is still returned, and the caller drops it.
            isCanGetClosePrice = true;
            foreach (var item in selectedItem_New.StrategyDetailList)
            {
                Dictionary<DateTime, KLineInfo> dicKLInfo = new Dictionary<DateTime, KLineInfo>();
                KLineInfo mdInfo = new KLineInfo();
                // On a miss, TryGetValue sets dicKLInfo to null, replacing the empty dictionary
                // created above.
                kLineInfo_Day.TryGetValue(item.StockCode, out dicKLInfo);
                if (dicKLInfo != null)
                {
                    // The lookup uses dt.Date, so daily bars must be keyed at midnight.
                    dicKLInfo.TryGetValue(dt.Date, out mdInfo);
                }
                else
                {
                    isCanGetClosePrice = false;
                };
                if (mdInfo != null)
                {
                    item.PreClosePrice = mdInfo.ClosePrice;
                    if (item.PreClosePrice == 0)
                    {
                        isCanGetClosePrice = false;
                    }
                }
                else
                {
                    isCanGetClosePrice = false;
                }
            }

            // The combined close is written onto selectedItem_New, and the next line reads it from
            // there.
            CommonFunction.CalculateMultiClosePrice(selectedItem_New);


            return Convert.ToDouble(selectedItem_New.ClosePrice);
        }

        /// <summary>
        /// 根据内盘，外盘计算收盘价
        /// </summary>
        /// <param name="allDateKlineInfoList">分钟线数据源</param>
        /// <param name="dt">ETB交易日期</param>
        /// <param name="isCanGetClosePrice">能否计算收盘价</param>
        /// <returns></returns>
        private double GetClosePriceByDtAndTradingDayTime(Dictionary<string, Dictionary<DateTime, KLineInfo>> allDateKlineInfoList, DateTime dt, out bool isCanGetClosePrice)
        {
            DateTime closePriceDt;
            // Encodes the time as hhmm, so 21:05 becomes 2105 and 14:59 becomes 1459.
            var timeMin = dt.Hour * 100 + dt.Minute;
            // Minutes from 21:00 onward take their reference close from the next entry in
            // allTradingDateList. If the date is at index 3, index 4 is used. A date not in the
            // list maps to index 0, and the last date maps to itself because of the clamp below.
            if (timeMin >= 2100)
            {
                if (allTradingDateList != null && allTradingDateList.Count > 0)
                {
                    var tradDt = int.Parse(dt.Date.ToString("yyyyMMdd"));
                    var indexDt = allTradingDateList.IndexOf(tradDt) == -1 ? 0 : allTradingDateList.IndexOf(tradDt) + 1;
                    var nextDay = allTradingDateList[indexDt >= allTradingDateList.Count ? allTradingDateList.Count - 1 : indexDt];
                    // Parsing the yyyyMMdd integer gives a midnight DateTime, which matches how
                    // daily bars are keyed.
                    closePriceDt = DateTime.ParseExact(nextDay.ToString(), "yyyyMMdd", null);
                }
                else
                {
                    closePriceDt = dt.Date;
                }
            }
            else
            {
                closePriceDt = dt.Date;
            }

            // Callers pass the daily K-lines (allDayKlineInfoList), despite the parameter's name.
            // The lookup key closePriceDt is midnight in every branch above.
            isCanGetClosePrice = true;
            foreach (var item in selectedItem_New.StrategyDetailList)
            {
                Dictionary<DateTime, KLineInfo> dicKLInfo = new Dictionary<DateTime, KLineInfo>();
                KLineInfo mdInfo = new KLineInfo();
                allDateKlineInfoList.TryGetValue(item.StockCode, out dicKLInfo);
                if (dicKLInfo != null)
                {
                    dicKLInfo.TryGetValue(closePriceDt, out mdInfo);
                }
                else
                {
                    isCanGetClosePrice = false;
                };

                if (mdInfo != null)
                {
                    // Uses the bar's previous close, or its settlement price when that is 0. If
                    // both are 0, the point is marked unavailable.
                    item.PreClosePrice = mdInfo.PreClosePrice == 0 ? mdInfo.SettlePrice : mdInfo.PreClosePrice;
                    if (item.PreClosePrice == 0)
                    {
                        isCanGetClosePrice = false;
                    }
                }
                else
                {
                    isCanGetClosePrice = false;
                }
            }

            CommonFunction.CalculateMultiClosePrice(selectedItem_New);


            return Convert.ToDouble(selectedItem_New.ClosePrice);
        }

        /// <summary>
        /// 获取主合约K线图数据
        /// </summary>
        private void LoadMinuteChart()
        {
            _monitorChart = ((FutureSpreadAnalysis)Container).TimeSharingWireChart;
            _volatilityChart = ((FutureSpreadAnalysis)Container).DateVolatilityChart;
            // Both the minute chart and the volatility chart must exist. Otherwise nothing is
            // loaded and priceDataSource_Minute stays empty.
            if (_monitorChart == null || _volatilityChart == null) return;

            // Invoke waits, so the chart is cleared before SetMinuteChartData queues its new
            // points.
            Application.Current.Dispatcher.Invoke(() => _monitorChart.ClearData());
            SetMinuteChartData(allDateKlineInfoList);
        }

        #endregion Chart Init

        #region Chart Data process  

        private void SetMinuteChartData(Dictionary<string, Dictionary<DateTime, KLineInfo>> kLineInfo)
        {
            var currentTime = DateTime.Now;
            // nextMinute is roughly the start of the next whole minute: at 10:15:40 it is about
            // 10:16:00. Bars after it still enter priceDataSource_Minute and the F series, but get
            // no C, AVG, band or LLT points.
            var nextMinute = currentTime.AddMinutes(1).AddSeconds(-DateTime.Now.Second);

            var lsSpreadsPoint = new List<SpreadsInfo>() { };
            List<DateTime> lstDateTime = new List<DateTime>();
            if (kLineInfo != null && kLineInfo.Count > 0)
            {
                var Detail = selectedItem_New?.StrategyDetailList.FirstOrDefault();
                var stockCode = Detail.StockCode;
                // Minute timestamps come from the first leg, and CalculateValueByTime reads the
                // other legs for each minute. The first leg's code must be a key in kLineInfo, or
                // the indexer throws.
                lstDateTime = kLineInfo[stockCode].Keys.ToList();
            }

            var detailItem = new List<FutureSpreadItemDetail>();
            var lstDateTime_Now = new List<DateTime>();
            foreach (var item in selectedItem_New?.StrategyDetailList)
            {
                detailItem.Add(new FutureSpreadItemDetail
                {
                    StockCode = item.StockCode,
                    MarketNo = item.MarketNo,
                    Multiple = item.Multiple,
                    Number = item.Number,
                    Leg = item.Leg
                });

                // The per-leg bar counts and the minutes a later leg has beyond the first leg only
                // go to trace output. The drawn series do not depend on them.
                Trace.WriteLine($"{item.StockCode}___{kLineInfo[item.StockCode].Count}");
                if (lstDateTime_Now.Count == 0)
                    lstDateTime_Now.AddRange(kLineInfo[item.StockCode].Keys.ToList());
                else
                {
                    var dateList = kLineInfo[item.StockCode].Keys.ToList();
                    var date_Fina = dateList.Except<DateTime>(lstDateTime_Now);

                    Trace.WriteLine(string.Format("{0}________{1}___{2}", item.StockCode, date_Fina.Count(), string.Join(",", date_Fina)));
                }
            }
            bool isCanGetClosePrice = true;
            var ss = new FutureSpreadChartData();
            var endDate = DateTime.Now;
            var bandWindow = GlobalParamsQT.TradeParam.Average < GlobalParamsQT.TradeParam.Volatility ? GlobalParamsQT.TradeParam.Volatility : GlobalParamsQT.TradeParam.Average;
            foreach (var g in lstDateTime)
            {
                isCanGetClosePrice = true;
                // Computes the combined spread for minute g across all legs into ss.LatestPrice.
                // The flag is false when a leg lacks data for that minute, and such a minute gets
                // no points at all.
                CommonFunction.CalculateValueByTime(kLineInfo, g, selectedItem_New, out isCanGetClosePrice, out ss);

                if (isCanGetClosePrice)
                {
                    // The first value stored for a minute is kept.
                    if (!priceDataSource_Minute.ContainsKey(g))
                    {
                        priceDataSource_Minute.Add(g, ss.LatestPrice);
                    }
                }
                bool closePriceIsCanGet = true;
                double closePrice = 0;

                if (isCanGetClosePrice)
                {
                    // The F reference series comes from the daily K-lines, with night minutes
                    // mapped to the next trading day.
                    closePrice = GetClosePriceByDtAndTradingDayTime(allDayKlineInfoList, g, out closePriceIsCanGet);
                    if (closePriceIsCanGet) lsSpreadsPoint.Add(new SpreadsInfo { DateTime = g, Value = closePrice, Name = "F" });
                }

                if (isCanGetClosePrice && g <= nextMinute)
                {
                    lsSpreadsPoint.Add(new SpreadsInfo { DateTime = g, Value = ss.LatestPrice, Name = "C" });

                    // AVG appears once at least Average minutes have been stored. Unlike
                    // ChangeValuesByParams, it is computed from the whole dictionary as filled so
                    // far.
                    if (priceDataSource_Minute.Count >= GlobalParamsQT.TradeParam.Average)
                    {
                        var avgValue = CommonFunction.GetAvgPrice(priceDataSource_Minute);
                        lsSpreadsPoint.Add(new SpreadsInfo { DateTime = g, Value = avgValue, Name = "AVG" });
                        if (priceDataSource_Minute.Count >= bandWindow)
                        {
                            // Bands start only once the count also reaches bandWindow, the larger
                            // of Average and Volatility.
                            var cal = CommonFunction.CalculateHistoryVolatility(priceDataSource_Minute, (int)GlobalParamsQT.TradeParam.Volatility);
                            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = g, Value = avgValue + GlobalParamsQT.TradeParam.VolatilityBandwidth * cal, Name = "UpTrack" });
                            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = g, Value = avgValue - GlobalParamsQT.TradeParam.VolatilityBandwidth * cal, Name = "DownTrack" });
                        }
                    }
                    // LLT gets every stored value plus the two previous outputs, and the outputs
                    // are then shifted for the next minute.
                    var currentValue = CommonFunction.CalculateLLT(priceDataSource_Minute.Values.ToList(), g, SelectedItem.lltPreButOne, SelectedItem.lltPre);
                    SelectedItem.lltPreButOne = SelectedItem.lltPre;
                    SelectedItem.lltPre = currentValue;
                    lsSpreadsPoint.Add(new SpreadsInfo { DateTime = g, Value = currentValue, Name = "LLT" });

                    // Widens the shared price range with each drawn value.
                    if (highestPrice < ss.LatestPrice)
                    {
                        highestPrice = ss.LatestPrice;
                    }
                    if (lowestPrice > ss.LatestPrice)
                    {
                        lowestPrice = ss.LatestPrice;
                    }
                }
            }

            // The points are queued to the UI thread. The statistics below run on this thread and
            // marshal their own UI updates.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _monitorChart.AddPoint(lsSpreadsPoint, nameof(QuaberixQuoteChart.ChartDataType.Close));
                _monitorChart.ShowInfoPanel = true;
            });
            // Order matters: the old volatility data is cleared first, then the histogram is
            // rebuilt, then the volatility points are computed, and finally their statistics,
            // which read those points. The histogram steps return early while priceDataSource_Day
            // is still empty.
            ClearVolatilityData();
            CalculateHistogramStatistics();
            CreateHistogramChart();
            CalculateVolatilityPoints();
            CalculateVolatilityStatistics();
        }

        private void RefreshStatistics()
        {
            try
            {
                // Both series must hold data. The same five steps as at the end of
                // SetMinuteChartData then run under lock(this).
                if (priceDataSource_Minute == null || priceDataSource_Minute.Count == 0 || priceDataSource_Day == null || priceDataSource_Day.Count == 0) return;

                lock (this)
                {
                    ClearVolatilityData();
                    CalculateHistogramStatistics();
                    CreateHistogramChart();
                    CalculateVolatilityPoints();
                    CalculateVolatilityStatistics();
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        private void CalculateVolatilityPoints()
        {
            // DataType true selects the minute series and false the daily series, for both keys
            // and values.
            var dateKeys = DataType ? priceDataSource_Minute.Keys.ToList() : priceDataSource_Day.Keys.ToList();
            var dateValues = DataType ? priceDataSource_Minute.Values.ToList() : priceDataSource_Day.Values.ToList();
            var curSource = DataType ? priceDataSource_Minute : priceDataSource_Day;
            foreach (var i in curSource)
            {
                var index = dateKeys.IndexOf(i.Key);
                // Fixed 5-, 10- and 15-point windows plus the configured Volatility window, each
                // ending at this key. With 12 points, the 5-point series starts at the 5th point,
                // the 10-point series at the 10th, and the 15-point series stays empty.
                if (index + 1 >= 5)
                {
                    var cal = CommonFunction.CalculateHistoryVolatility(dateValues.GetRange(index + 1 - 5, 5));
                    // Results go into shared lists on GlobalParamsQT. Callers empty them first
                    // through ClearVolatilityData, so repeated runs do not stack.
                    GlobalParamsQT.volatilityMinute5Points.Add(new SpreadsInfo { DateTime = i.Key, Value = cal, Name = "VolatilityMinute5" });
                }
                if (index + 1 >= 10)
                {
                    var cal = CommonFunction.CalculateHistoryVolatility(dateValues.GetRange(index + 1 - 10, 10));
                    GlobalParamsQT.volatilityMinute10Points.Add(new SpreadsInfo { DateTime = i.Key, Value = cal, Name = "VolatilityMinute10" });
                }
                if (index + 1 >= 15)
                {
                    var cal = CommonFunction.CalculateHistoryVolatility(dateValues.GetRange(index + 1 - 15, 15));
                    GlobalParamsQT.volatilityMinute15Points.Add(new SpreadsInfo { DateTime = i.Key, Value = cal, Name = "VolatilityMinute15" });
                }
                if (index + 1 >= (int)GlobalParamsQT.TradeParam.Volatility)
                {
                    var cal = CommonFunction.CalculateHistoryVolatility(dateValues.GetRange(index + 1 - (int)GlobalParamsQT.TradeParam.Volatility, (int)GlobalParamsQT.TradeParam.Volatility));
                    GlobalParamsQT.volatilityMinutePoints.Add(new SpreadsInfo { DateTime = i.Key, Value = cal, Name = "VolatilityMinute" });
                }
            }

            // All four series are added to the volatility chart on the UI thread with the same
            // type key, and the info panel is turned on after them.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _volatilityChart?.AddPoint(GlobalParamsQT.volatilityMinutePoints, "mm");
                _volatilityChart?.AddPoint(GlobalParamsQT.volatilityMinute5Points, "mm");
                _volatilityChart?.AddPoint(GlobalParamsQT.volatilityMinute10Points, "mm");
                _volatilityChart?.AddPoint(GlobalParamsQT.volatilityMinute15Points, "mm");
                if (_volatilityChart != null) _volatilityChart.ShowInfoPanel = true;
            });
        }

        private void CalculateVolatilityStatistics()
        {
            if (GlobalParamsQT.volatilityMinutePoints == null || GlobalParamsQT.volatilityMinutePoints.Count == 0) return;

            // Drops null and NaN values. double.Equals treats NaN as equal to NaN, unlike ==, so
            // NaN entries fail the negated check. Null values yield null, which is not true.
            var volatilityValues = GlobalParamsQT.volatilityMinutePoints.Where(x => !x.Value?.Equals(double.NaN) == true)?.Select(x => x.Value.GetValueOrDefault())?.ToList();
            if (volatilityValues == null || volatilityValues.Count == 0) return;

            // Sorted so the quartiles below can be picked by position.
            volatilityValues.Sort();
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (VolatilityStatisticsModel == null) VolatilityStatisticsModel = new FutureSpreadStatisticsDetail();

                VolatilityStatisticsModel.TotalVariance = CommonFunction.StVariance(volatilityValues);
                // The standard deviation is the square root of StVariance's result, unless that
                // result is NaN.
                VolatilityStatisticsModel.TotalStandardDeviation = VolatilityStatisticsModel.TotalVariance?.Equals(double.NaN) == false ? Math.Sqrt((double)VolatilityStatisticsModel.TotalVariance) : double.NaN;
                VolatilityStatisticsModel.TotalAvg = volatilityValues.Sum() / volatilityValues.Count;
                VolatilityStatisticsModel.TotalMax = volatilityValues.Max();
                VolatilityStatisticsModel.TotalMin = volatilityValues.Min();
                // Quartiles use rounded positions with banker's rounding. For 10 values, 7.5
                // rounds to index 8 and 2.5 rounds to index 2. The three-quarters index is
                // clamped, so 2 values give 1.5, which rounds to 2 and is clamped to 1.
                var fourthsIndex = Convert.ToInt32(Math.Round(volatilityValues.Count() * 0.75));
                VolatilityStatisticsModel.ThreeFourthsValue = volatilityValues[fourthsIndex >= volatilityValues.Count() ? volatilityValues.Count() - 1 : fourthsIndex];
                VolatilityStatisticsModel.OneFourthsValue = volatilityValues[Convert.ToInt32(Math.Round(volatilityValues.Count() * 0.25))];
            });
        }

        private void CalculateHistogramStatistics()
        {
            // Returns unless both series hold data, even though only the one chosen by DataType is
            // used.
            if (!(priceDataSource_Minute != null && priceDataSource_Minute.Count != 0 && priceDataSource_Day != null) || priceDataSource_Day.Count == 0) return;

            var priceValues = DataType ? priceDataSource_Minute.Values.ToList() : priceDataSource_Day.Values.ToList();
            priceValues.Sort();
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (HistogramStatisticsModel == null) HistogramStatisticsModel = new FutureSpreadStatisticsDetail();

                HistogramStatisticsModel.TotalVariance = CommonFunction.StVariance(priceValues);
                HistogramStatisticsModel.TotalStandardDeviation = HistogramStatisticsModel.TotalVariance?.Equals(double.NaN) == false ? Math.Sqrt((double)HistogramStatisticsModel.TotalVariance) : double.NaN;
                // Plain mean of the chosen series. Quartiles are picked the same way as in
                // CalculateVolatilityStatistics.
                HistogramStatisticsModel.TotalAvg = priceValues.Sum() / priceValues.Count;
                HistogramStatisticsModel.TotalMax = priceValues.Max();
                HistogramStatisticsModel.TotalMin = priceValues.Min();
                var fourthsIndex = Convert.ToInt32(Math.Round(priceValues.Count() * 0.75));
                HistogramStatisticsModel.ThreeFourthsValue = priceValues[fourthsIndex >= priceValues.Count() ? priceValues.Count() - 1 : fourthsIndex];
                HistogramStatisticsModel.OneFourthsValue = priceValues[Convert.ToInt32(Math.Round(priceValues.Count() * 0.25))];
            });
        }

        private void CreateHistogramChart()
        {
            if (!(priceDataSource_Minute != null && priceDataSource_Minute.Count != 0 && priceDataSource_Day != null) || priceDataSource_Day.Count == 0) return;

            var model = new PlotModel();

            #region 设置图标样式

            model.LegendBorderThickness = 0;
            model.LegendPosition = LegendPosition.BottomCenter;
            model.IsLegendVisible = false;
            model.PlotAreaBackground = OxyColor.Parse("#1E1E1E");
            model.PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0);
            model.TextColor = OxyColor.Parse(Colors.White.ToString());
            model.Background = OxyColor.Parse("#1E1E1E");
            model.TitleColor = OxyColor.Parse(Colors.White.ToString());
            model.SubtitleColor = OxyColor.Parse(Colors.White.ToString());

            #endregion 设置图标样式

            Dictionary<double, int> points = new Dictionary<double, int>();
            var priceValues = DataType ? priceDataSource_Minute.Values.ToList() : priceDataSource_Day.Values.ToList();
            priceValues.Sort();


            // totalKeyValueCount holds the minimum price, which becomes the first bin's lower
            // edge.
            double totalKeyValueCount = priceValues.Min();
            double max = priceValues.Max();

            double gap = max - totalKeyValueCount;
            // The bin width is a tenth of the price range, rounded to 2 decimals. A minimum of
            // 1.00 and a maximum of 3.50 give a width of 0.25.
            double keyCount = Math.Round(gap / Convert.ToDouble(10), 2);
            double lastValue = Math.Round(totalKeyValueCount, 2);

            if (!points.ContainsKey(lastValue))
                points.Add(lastValue, 0);

            int addTotalCount = 0;

            // Values are walked in ascending order. A value less than one width above the current
            // edge is counted in that bin. Otherwise a new bin key one width higher is opened.
            foreach (var item in priceValues)
            {
                //落在当前区间内的数据计入当前区间
                if (item - lastValue < keyCount)
                {
                    points[lastValue] += 1;
                }
                else//进入下一区间
                {
                    addTotalCount += 1;
                    lastValue += keyCount;
                    if (!points.ContainsKey(lastValue))
                        points.Add(lastValue, 0);
                }
            }

            List<HistogramBin> bins = new List<HistogramBin>();
            List<DataPoint> lineData = new List<DataPoint>();
            // Each key becomes a category bin labelled with its edge. The line joins the non-empty
            // bins at their category index.
            foreach (var item in points)
            {
                if (item.Value != 0)
                    lineData.Add(new DataPoint(bins.Count, item.Value));
                bins.Add(new HistogramBin { Label = item.Key.ToString(), Value = item.Value });
            }
            #region 设置折线条样式
            //线图数据

            var relationLine = new LineSeries() { StrokeThickness = 1, Color = OxyColors.White };

            relationLine.Points.AddRange(lineData);
            #endregion 设置折线条样式
            #region 设置直方图样式

            var columnSeries1 = new ColumnSeries()
            {
                ItemsSource = bins,
                ValueField = "Value",
                StrokeColor = OxyColors.Green,
                StrokeThickness = 1
            };


            //直方X轴
            var categoryAxis = new CategoryAxis { Position = AxisPosition.Bottom, GapWidth = 0 };

            // The category axis labels come from the bin edges, and the minor step is set to the
            // bin width.
            categoryAxis.MinorStep = keyCount;

            categoryAxis.ActualLabels.AddRange(bins.Select(x => x.Label));
            categoryAxis.IsAxisVisible = true;

            #endregion 设置直方图样式
            // Axes and series are attached on the UI thread, and HistogramChartModel is then
            // replaced once with the complete model.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                model.Axes.Add(categoryAxis);

                // The count axis cannot go below 0.
                model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0 });

                model.Series.Add(columnSeries1);
                model.Series.Add(relationLine);

                this.HistogramChartModel = model;
            });
        }

        /// <summary>
        /// 定时刷新实时走势数据
        /// </summary>
        private void RealieyTrendChartData(object sender, Timers.ElapsedEventArgs e)
        {
            lock (this)
            {
                // Skips ticks while SetSelectedItemChanged is rebuilding the series.
                if (isLoadingChart) return;
                if (SelectedItem == null || SelectedItem.StrategyDetailList == null || SelectedItem.StrategyDetailList.Count == 0) return;
                // No real-time points are added once the chosen end date is before today.
                if (GlobalParamsQT.EndTime.Date < DateTime.Now.Date) return;

                try
                {
                    // Expired strategies and times outside the legs' merged trading sessions get
                    // no real-time points.
                    if (SelectedItem?.StrategyDetailList?.Where(x => DateTimeHelper.DateTimeToLongDate(DateTime.Now) >= x.ExpireDate)?.Count() > 0) return;
                    if (!CommonFunction.IsInMixtedTradeTime(DateTime.Now, mergedTradeTimeList)) return;

                    var nightOpenTime = DateTime.Now.Date.AddHours(21);
                    if (DateTime.Now == nightOpenTime.AddMinutes(-1))
                    {
                        _monitorChart.ClearData();
                    }

                    // The minute K-line cache is emptied on each tick. Real-time points use only
                    // priceDataSource_Minute and the daily K-lines.
                    if (allDateKlineInfoList != null && allDateKlineInfoList.Count > 0) allDateKlineInfoList.Clear();
                    AppendRealtimePoint();
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogException(ex);
                }
            }
        }

        private void AppendRealtimePoint()
        {
            if (SelectedItem == null || SelectedItem.StrategyDetailList == null || SelectedItem.StrategyDetailList.Count == 0) return;

            var time = DateTime.Now;
            var buyPrice = 0.0d;
            var sellPrice = 0.0d;
            var latestPrice = 0.0d;
            var closePrice = 0.0d;
            var lsSpreadsPoint = new List<SpreadsInfo>() { };
            // The combined latest, buy and sell prices are read from SelectedItem at tick time.
            latestPrice = Convert.ToDouble(SelectedItem?.LatestPrice);
            // Real-time values are stamped at the start of the next minute: 10:15:40 becomes
            // 10:16:00, so every tick within a minute updates the same key.
            var nextMinuteDt = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0, DateTimeKind.Local).AddMinutes(1);
            var currentValue = CommonFunction.CalculateLLT(priceDataSource_Minute.Values.ToList(), nextMinuteDt, SelectedItem.lltPreButOne, SelectedItem.lltPre);
            // The LLT state advances only on the first tick of a minute. Later ticks in that
            // minute overwrite the price but keep lltPre and lltPreButOne, so each recomputation
            // for that minute uses the same previous outputs.
            if (!priceDataSource_Minute.ContainsKey(nextMinuteDt))
            {
                priceDataSource_Minute.Add(nextMinuteDt, latestPrice);
                SelectedItem.lltPreButOne = SelectedItem.lltPre;
                SelectedItem.lltPre = currentValue;
            }
            else
            {
                priceDataSource_Minute[nextMinuteDt] = latestPrice;
            }
            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = currentValue, Name = "LLT" });

            buyPrice = Convert.ToDouble(SelectedItem?.BuyPrice);
            sellPrice = Convert.ToDouble(SelectedItem?.SellPrice);
            bool isCanGetClosePrice = true;
            // The F reference point for the minute uses the same daily lookup as the historical
            // load, with night minutes mapped to the next trading day.
            closePrice = GetClosePriceByDtAndTradingDayTime(allDayKlineInfoList, nextMinuteDt, out isCanGetClosePrice);
            if (isCanGetClosePrice) lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = closePrice, Name = "F" });
            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = latestPrice, Name = "C" });
            // BP and SP carry the buy and sell prices and are added only by real-time ticks, not
            // by the historical load.
            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = buyPrice, Name = "BP" });
            lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = sellPrice, Name = "SP" });


            var bandWindow = GlobalParamsQT.TradeParam.Average < GlobalParamsQT.TradeParam.Volatility ? GlobalParamsQT.TradeParam.Volatility : GlobalParamsQT.TradeParam.Average;
            // AVG and the bands use the same thresholds as SetMinuteChartData, now counting the
            // minute just stored.
            if (priceDataSource_Minute.Count >= GlobalParamsQT.TradeParam.Average)
            {
                var avgValue = CommonFunction.GetAvgPrice(priceDataSource_Minute);
                lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = avgValue, Name = "AVG" });
                if (priceDataSource_Minute.Count >= bandWindow)
                {
                    var cal = CommonFunction.CalculateHistoryVolatility(priceDataSource_Minute, (int)GlobalParamsQT.TradeParam.Volatility);
                    lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = avgValue + GlobalParamsQT.TradeParam.VolatilityBandwidth * cal, Name = "UpTrack" });
                    lsSpreadsPoint.Add(new SpreadsInfo { DateTime = nextMinuteDt, Value = avgValue - GlobalParamsQT.TradeParam.VolatilityBandwidth * cal, Name = "DownTrack" });
                }
            }
            // The null check covers ticks that run before any load has fetched the minute chart.
            Application.Current.Dispatcher.BeginInvoke(() => _monitorChart?.AddPoint(lsSpreadsPoint, nameof(QuaberixQuoteChart.ChartDataType.Close)));
        }

        #endregion Chart Data process

        #region Run in synch thread

        /// <summary>
        /// 重新加载选中项。
        /// </summary>
        private void ReloadSelectedItem()
        {
            if (SelectedItem == null) return;
            Task.Factory.StartNew(() => { SetSelectedItemChanged(); });
        }

        /// <summary>
        /// Reset the chart.
        /// </summary>
        private void ResetCharts()
        {
            // Both charts are re-read from the container. The K-line caches are emptied
            // immediately, while clearing the charts is queued to the UI thread.
            _monitorChart = ((FutureSpreadAnalysis)Container).TimeSharingWireChart;
            _klineChart = ((FutureSpreadAnalysis)Container).DateSharingWireChart;
            allDateKlineInfoList.Clear();
            allDayKlineInfoList.Clear();
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _monitorChart?.ClearData();
                _klineChart?.ClearData();
                _volatilityChart?.ClearData();
            });
            ClearVolatilityData();
        }

        private void ClearVolatilityData()
        {
            // Clearing the chart is queued, but the shared GlobalParamsQT lists are emptied
            // immediately on the calling thread.
            _volatilityChart = ((FutureSpreadAnalysis)Container).DateVolatilityChart;

            //先清空图表
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _volatilityChart?.ClearData();
            });

            //再清空数据
            GlobalParamsQT.volatilityMinutePoints.Clear();
            GlobalParamsQT.volatilityMinute5Points.Clear();
            GlobalParamsQT.volatilityMinute10Points.Clear();
            GlobalParamsQT.volatilityMinute15Points.Clear();
            // HistogramStatisticsModel is replaced with a fresh object. VolatilityStatisticsModel
            // is kept and refilled only when volatility points exist.
            HistogramStatisticsModel = new FutureSpreadStatisticsDetail();
        }

        #endregion Run in synch thread

        #endregion Private method

        #region Other method
        /// <summary>
        /// 新增或修改监控项
        /// </summary>
        private void AddMonitorItem()
        {
            FutureSpreadAnalysis container = (FutureSpreadAnalysis)Container;
            try
            {
                container?.SetBusyText();
                // In edit mode, the old item is found by StrategyId, unsubscribed and removed on
                // the UI thread before the new one is built. The new id is computed after the
                // removal.
                if (IsModify && selectedItem_Old != null)
                {
                    MonitorItems.Where(item => item.StrategyId == selectedItem_Old.StrategyId).FirstOrDefault()
                        .UnSubscribe();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MonitorItems.Remove(MonitorItems.Where(item => item.StrategyId == selectedItem_Old.StrategyId).FirstOrDefault());
                    });
                    IsModify = false;
                }

                if (GroupType == FutureSpreadGroupType.SingleMode)
                {
                    SingleMonitor();
                }
                else
                {
                    GroupMonitor();
                }

                // On success, the busy text is cleared by the load that selecting the new item
                // starts. The early returns in SingleMonitor and GroupMonitor clear it themselves.
                ResetInputs();
            }
            catch (Exception ex)
            {
                // A failure leaves edit mode and clears the busy text, since no load will run to
                // clear it.
                IsModify = false;
                SELLAFENUserContext.Logger.LogException(ex);
                container?.ClearBusyText();
            }
        }

        /// <summary>
        /// 模拟单品种数据
        /// </summary>
        private void SingleMonitor()
        {
            FutureSpreadAnalysis container = (FutureSpreadAnalysis)Container;
            // Both contracts must be chosen, or the add ends without creating an item.
            if (SelectedFirstSnapshot == null || SelectedSecondSnapshot == null)
            {
                container?.ClearBusyText();
                return;
            }

            List<QuoteCode> quoteCodes = new List<QuoteCode>() {
                new QuoteCode(SelectedFirstSnapshot.ProdCode, SelectedFirstSnapshot.MarketCode),
                new QuoteCode(SelectedSecondSnapshot.ProdCode, SelectedSecondSnapshot.MarketCode),
            };
            var codeProperty = QuaberixContext.QuoteAdapter.GetCodeProperty(quoteCodes);
            // Properties for both legs come from the quote adapter. Any entry with ExpireDate 0 or
            // SharesPerHand 0 aborts the add.
            if (codeProperty != null && codeProperty.Where(x => x.ExpireDate == 0 || x.SharesPerHand == 0).Count() > 0)
            {
                container?.ClearBusyText();
                return;
            }

            // Leg 1 takes its multiplier and expiry from the first returned entry, and leg 2 from
            // the last. Both details share the item's id: one more than the highest StrategyId, or
            // 1 for an empty list, so ids 1, 2 and 5 give 6.
            FutureSpreadItemDetail itemDetail_First = new FutureSpreadItemDetail
            {
                StrategyId = MonitorItems.Count == 0 ? 1 : MonitorItems.Select(x => x.StrategyId).Max() + 1,
                StockCode = SelectedFirstSnapshot.ProdCode,
                StockName = SelectedFirstSnapshot.Name,
                MarketNo = SelectedFirstSnapshot.MarketCode,
                Leg = "1",
                Number = 1,
                TypeDefId = "OTCMM",
                Multiple = codeProperty.FirstOrDefault().SharesPerHand,
                ExpireDate = codeProperty.FirstOrDefault().ExpireDate
            };

            FutureSpreadItemDetail itemDetail = new FutureSpreadItemDetail
            {
                StrategyId = MonitorItems.Count == 0 ? 1 : MonitorItems.Select(x => x.StrategyId).Max() + 1,
                StockCode = SelectedSecondSnapshot.ProdCode,
                StockName = SelectedSecondSnapshot.Name,
                MarketNo = SelectedSecondSnapshot.MarketCode,
                Leg = "2",
                Number = 1,
                TypeDefId = "OTCMM",
                Multiple = codeProperty.LastOrDefault().SharesPerHand,
                ExpireDate = codeProperty.LastOrDefault().ExpireDate,
            };
            List<FutureSpreadItemDetail> item = new List<FutureSpreadItemDetail>()
            {
                itemDetail_First,
                itemDetail
            };
            Params @params = new Params();
            @params.StrategyType = "1";
            // The formula text is built from the coefficients and the operator. The thresholds are
            // fixed at "0", and the current global Average, Volatility and VolatilityBandwidth are
            // stored with the item.
            @params.Formula = CommonFunction.SpreadFormula(FirstFutureNumber, StatusContent, SecondFutureNumber);
            @params.BuyThresholdValue = "0";
            @params.SellThresholdValue = "0";
            @params.FirstLegCoefficient = FirstFutureNumber.ToString();
            @params.SecondLegCoefficient = SecondFutureNumber.ToString();
            // Subtraction is stored as "1" and division as "2", matching what SetEditingItem reads
            // back.
            @params.TwoLegOperator = StatusContent == "-" ? "1" : "2";
            @params.Average = GlobalParamsQT.TradeParam.Average.ToString();
            @params.Volatility = GlobalParamsQT.TradeParam.Volatility.ToString();
            @params.VolatilityBandwidth = GlobalParamsQT.TradeParam.VolatilityBandwidth.ToString();

            var monitorItem = new FutureSpreadMonitorItem();
            // The name joins both codes with the operator, for example a "-" between the two stock
            // codes.
            monitorItem.StrategyName = itemDetail_First.StockCode + StatusContent + itemDetail.StockCode;
            monitorItem.InitMonitorProps(
                MonitorItems.Count == 0 ? 1 : MonitorItems.Select(x => x.StrategyId).Max() + 1,
                StatusContent,
                GroupType,
                @params,
                item);

            // On the UI thread, the item is inserted at the front and selected, which starts its
            // background load, and then its calculated values are initialised.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MonitorItems.Insert(0, monitorItem);
                SelectedItem = monitorItem;
                monitorItem.InitCalValues();
            });
        }

        /// <summary>
        /// 组合模式数据
        /// </summary>
        private void GroupMonitor()
        {
            var container = (FutureSpreadAnalysis)Container;
            if (FirstPortfolio == null || SecondPortfolio == null)
            {
                container?.ClearBusyText();
                return;
            }

            // Quote codes for every detail of both portfolios, requested in one call.
            List<QuoteCode> quoteCodes = new List<QuoteCode>() { };

            foreach (var item in FirstPortfolio.Details)
            {
                quoteCodes.Add(new QuoteCode(item.StockCode, item.MarketCode));
            }
            foreach (var item in SecondPortfolio.Details)
            {
                quoteCodes.Add(new QuoteCode(item.StockCode, item.MarketCode));
            }

            var codeProperty = QuaberixContext.QuoteAdapter.GetCodeProperty(quoteCodes);
            if (codeProperty != null && codeProperty.Where(x => x.ExpireDate == 0 || x.SharesPerHand == 0).Count() > 0)
            {
                container?.ClearBusyText();
                return;
            }

            var details = new List<FutureSpreadItemDetail>() { };

            foreach (var detail in FirstPortfolio.Details)
            {
                // Each detail's multiplier and expiry are found by matching ProdCode to its
                // StockCode. Amount becomes the detail's Number, and every first-portfolio detail
                // is leg "1".
                var itemDetail_First = new FutureSpreadItemDetail
                {
                    StrategyId = MonitorItems.Count == 0 ? 1 : MonitorItems.Select(x => x.StrategyId).Max() + 1,
                    StockName = detail.StockName,
                    StockCode = detail.StockCode,
                    MarketNo = detail.MarketCode,
                    Leg = "1",
                    Number = detail.Amount,
                    TypeDefId = "OTCMM",
                    Multiple = codeProperty != null ? codeProperty.FirstOrDefault(x => x.ProdCode == detail.StockCode).SharesPerHand : 0,
                    ExpireDate = codeProperty != null ? codeProperty.FirstOrDefault(x => x.ProdCode == detail.StockCode).ExpireDate : 0,
                };
                details.Add(itemDetail_First);
            }
            foreach (var secondDetail in SecondPortfolio.Details)
            {
                // Second-portfolio details become leg "2" and are looked up the same way.
                var itemDetail = new FutureSpreadItemDetail
                {
                    StrategyId = MonitorItems.Count == 0 ? 1 : MonitorItems.Select(x => x.StrategyId).Max() + 1,
                    StockCode = secondDetail.StockCode,
                    StockName = secondDetail.StockName,
                    MarketNo = secondDetail.MarketCode,
                    Leg = "2",
                    Number = secondDetail.Amount,
                    TypeDefId = "OTCMM",
                    Multiple = codeProperty != null ? codeProperty.FirstOrDefault(x => x.ProdCode == secondDetail.StockCode).SharesPerHand : 0,
                    ExpireDate = codeProperty != null ? codeProperty.FirstOrDefault(x => x.ProdCode == secondDetail.StockCode).ExpireDate : 0
                };
                details.Add(itemDetail);
            }
            Params @params = new Params();
            @params.StrategyType = "1";
            @params.Formula = CommonFunction.SpreadFormula(FirstFutureNumber, StatusContent, SecondFutureNumber);
            @params.BuyThresholdValue = "0";
            @params.SellThresholdValue = "0";
            @params.FirstLegCoefficient = FirstFutureNumber.ToString();
            @params.SecondLegCoefficient = SecondFutureNumber.ToString();
            @params.TwoLegOperator = StatusContent == "-" ? "1" : "2";
            @params.Average = GlobalParamsQT.TradeParam.Average.ToString();
            @params.Volatility = GlobalParamsQT.TradeParam.Volatility.ToString();
            @params.VolatilityBandwidth = GlobalParamsQT.TradeParam.VolatilityBandwidth.ToString();

            var monitorItem = new FutureSpreadMonitorItem();
            monitorItem.StrategyName = FirstPortfolio.Name + StatusContent + SecondPortfolio.Name;
            // The portfolios are attached to the item so that SetEditingItem can find them again
            // by Id.
            monitorItem.FirstPortfolio = FirstPortfolio;
            monitorItem.SecondPortfolio = SecondPortfolio;
            monitorItem.InitMonitorProps(
                MonitorItems.Count == 0 ? 1 : MonitorItems.Select(x => x.StrategyId).Max() + 1,
                StatusContent,
                GroupType,
                @params,
                details);

            Application.Current.Dispatcher.Invoke(() =>
            {
                MonitorItems.Insert(0, monitorItem);
                SelectedItem = monitorItem;
                monitorItem.InitCalValues();
            });
        }

        private void ModifyGlobalChartData()
        {
            // Redraws the parameter-dependent lines first and then the statistics. Each step takes
            // lock(this) on its own.
            ChangeValuesByParams();
            RefreshStatistics();
        }

        private void ModifyDataTypeChartData()
        {
            // DataType only changes which series feeds the histogram and volatility statistics, so
            // only they are rebuilt.
            RefreshStatistics();
        }

        #endregion
    }
}
