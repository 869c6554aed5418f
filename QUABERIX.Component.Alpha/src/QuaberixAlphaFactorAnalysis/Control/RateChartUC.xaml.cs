/*
 * Draws grouped return-rate series (one line per group, titled Q1, Q2, …) on a ModulusFE stock
 * chart, with a legend list and check boxes that show or hide each line. ReLoadChart asks the
 * factor analysis service for a batch's group rates, turns each group into an AlphaChartSeries on
 * the dispatcher thread, and hands the list to DisplayTimeSlice. DisplayTimeSlice caches its
 * arguments, clears the chart and legend, rebuilds the chart panel, and appends every point inside
 * the optional date range. A size change replays the cached arguments unless Clear ran after the
 * last successful draw. The hasClearChart flag is shared by Clear, DisplayTimeSlice and the resize
 * handler.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Core;
using ModulusFE;
using OxyPlot;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Axis = OxyPlot.Axes.Axis;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// RateChartUC.xaml 的交互逻辑
    /// </summary>
    public partial class RateChartUC : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 控件的背景色
        /// </summary>
        public SolidColorBrush ChartBackground
        {
            get { return (SolidColorBrush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// <summary>
        /// 图文本内容的前景色
        /// </summary>
        public SolidColorBrush ChartForeground
        {
            get { return (SolidColorBrush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        /// <summary>
        /// 表格线的画刷色
        /// </summary>
        public SolidColorBrush ChartGridLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartGridLineBrushProperty); }
            set { SetValue(ChartGridLineBrushProperty, value); }
        }

        /// <summary>
        /// 上下文
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        private bool hasData = false;
        /// <summary>
        /// 最大值
        /// </summary>
        private double maximum = 0;
        private double minimum = 0;
        /// <summary>
        /// Legend entries bound to _itemsControl in Initialize; Clear empties it and
        /// DisplayTimeSlice adds one entry for each series it draws.
        /// </summary>
        public ObservableCollection<AlphaChartSeries> ItemSource { get; set; } = new ObservableCollection<AlphaChartSeries>();

        /// <summary>
        /// Identifier of the last requested display, set by DisplayTimeSlice before it checks for
        /// data; ReLoadChart compares a new batch id against it to skip reloading the same batch.
        /// </summary>
        private string _symbol = String.Empty;
        /// <summary>
        /// 默认的控制
        /// </summary>
        private IPlotController defaultController;
        /// <summary>
        /// True after Clear and reset to false only at the end of a successful draw, so a resize
        /// after a clear, an error or an empty load does not redraw anything.
        /// </summary>
        private bool hasClearChart = false;

        /// <summary>
        /// _start, _end and _chartSeriesCache hold the last arguments accepted by DisplayTimeSlice,
        /// so RateChartUC_SizeChanged can rebuild the same view.
        /// </summary>
        private DateTime? _start;
        private DateTime? _end;
        private List<AlphaChartSeries> _chartSeriesCache;

        /// <summary>
        /// 颜色表
        /// </summary>
        private ColorTableHelper _colorTable = new ColorTableHelper();

        public RateChartUC()
        {
            InitializeComponent();
            defaultController = new PlotController();
            defaultController.BindMouseEnter(OxyPlotCommand.HoverTrack);
            this.Loaded += RateChartUC_Loaded;
            Initialize();
            // ChartBackground is read here at construction; InitializeChart applies it again on
            // every redraw.
            _chart.Background = ChartBackground;
            this.SizeChanged += RateChartUC_SizeChanged;
        }

        /// <summary>
        /// Each resize rebuilds the whole chart from the cached series, because DisplayTimeSlice
        /// always clears before drawing.
        /// </summary>
        private void RateChartUC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (hasClearChart)
            {
                return;
            }
            DisplayTimeSlice(_symbol, _chartSeriesCache, _start, _end);
        }

        /// <summary>
        /// Crosshairs, their text and the info panel appear only while the mouse is over the chart;
        /// the MouseLeave handler turns them off again.
        /// </summary>
        private void Initialize()
        {
            this._chart.MouseEnter += (a, b) =>
            {
                _chart.InfoPanelPosition = InfoPanelPositionEnum.TopLeft;
                _chart.CrossHairs = true;
                _chart.CrossHairsText = true;
            };
            this._chart.MouseLeave += (a, b) =>
            {
                _chart.InfoPanelPosition = InfoPanelPositionEnum.None;
                _chart.CrossHairs = false;
                _chart.CrossHairsText = false;
            };
            _chart.CrossHairs = false;
            _chart.CrossHairsText = false;
            _itemsControl.ItemsSource = ItemSource;
        }

        /// <summary>
        /// With both bounds null the caller gets every point; an invalid range shows a message and
        /// returns before the cache is touched, so the previous view and cache stay as they were.
        /// </summary>
        private void DisplayTimeSlice(string symbol, List<AlphaChartSeries> chartSeries, DateTime? start, DateTime? end)
        {
            if (start != null && end != null && start >= end)
            {
                Context.MessageBox.Show("时间选择不正确，请重新选择！");
                return;
            }
            _chartSeriesCache = chartSeries;
            _symbol = symbol;
            _start = start;
            _end = end;
            // Freeze stops redraws while series are rebuilt; the finally block melts and updates
            // even when the try block returns early or throws.
            _chart.Freeze();
            try
            {
                // Clears before the empty-data check, so passing no symbol or no series leaves the
                // chart blank and hasClearChart true.
                Clear();
                if (string.IsNullOrEmpty(symbol) || chartSeries == null || chartSeries.Count <= 0)
                {
                    return;
                }
                _chart.Symbol = symbol.ToString();
                InitializeChart();
                int pointCount = 0;
                // Series with a null or empty DataSource get no chart line and no legend entry.
                var s = chartSeries.Where(a => a.DataSource != null && a.DataSource.Count > 0);
                if (s == null)
                {
                    return;
                }
                s.ToList()?.ForEach(new Action<AlphaChartSeries>(c =>
                {
                    // The title is the series name; AppendValue and CheckedUpdate look the series
                    // up by it, so titles must differ.
                    ModulusFE.Series series = _chart.AddSeries(c.Title, 0);
                    series.SmoothLineChart = false;
                    series.Visible = c.Visible;
                    // Stroke, up and down colors are set to the same value so the line keeps one
                    // color whichever way it moves.
                    series.StrokeColor = c.Color;
                    series.UpColor = c.Color;
                    series.DownColor = c.Color;
                    ItemSource.Add(c);
                    if (c.DataSource != null)
                    {
                        c.DataSource.ForEach(a =>
                               {
                                   // The range check compares dates only and includes both ends:
                                   // with start 2020-01-05 14:00 and end 2020-01-10 09:00, points
                                   // dated the 5th through the 10th are kept.
                                   if (start == null || end == null)
                                   {
                                       _chart.AppendValue(c.Title, a.Key, a.Value);
                                   }
                                   else if (a.Key.Date >= start.Value.Date && a.Key.Date <= end.Value.Date)
                                   {
                                       _chart.AppendValue(c.Title, a.Key, a.Value);
                                   }
                               });

                    }
                    if (c.DataSource != null && c.DataSource.Count > pointCount)
                    {
                        pointCount = c.DataSource.Count;
                    }
                }));
                // Scrolls to the first record and marks the chart as drawn so later resizes redraw
                // it.
                _chart.FirstVisibleRecord = 0;
                _chart.AddStandardZoomLevel();
                hasClearChart = false;
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed; hasClearChart stays true, so resizes will not
                // retry the failed draw.
                Context.Log.LogException(exception);
            }
            finally
            {
                _chart.Melt();
                _chart.Update();
            }
        }

        /// <summary>
        /// 初始化 ChartCtrl值
        /// </summary>
        private void InitializeChart()
        {
            // Runs after Clear on every redraw and adds a new chart panel each time; later
            // AddSeries and AppendValue calls draw into this freshly configured chart.
            try
            {
                this._chart.HideInfoPanelAndCrossHair();
                this._chart.IsChartScrollerVisible = false;
                this._chart.ShowInfoPanelAndCrossHairs = true;
                this._chart.CrossHairsText = false;
                this._chart.YAxisWidth = 70;
                ChartHelper.SetStyle(_chart);
                this._chart.Background = ChartBackground;
                this._chart.ScaleAlignment = ScaleAlignmentTypeEnum.Normal;
                this._chart.CandleUpHollow = true;
                this._chart.CandleUpOutlineColor = this._chart.UpColor;
                this._chart.CrossHairsTextHorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                // Crosshair text and calendar axis show dates as yyyy-MM-dd, matching the
                // day-level filtering in DisplayTimeSlice.
                this._chart.CrossHairsTextTimeFormat = "yyyy-MM-dd";
                this._chart.CalenderXAxisDateTimeFormat = "yyyy-MM-dd";
                this._chart.InfoPanelCaptionWidth = 75;
                this._chart.InfoPanelValueWidth = 85;
                this._chart.DisableZoomArea = true;
                // Lets the chart show every appended record instead of capping how many are
                // visible.
                this._chart.MaxVisibleRecords = int.MaxValue;
                this._chart.InfoPanelPosition = InfoPanelPositionEnum.None;
                this._chart.DisplayTitles = false;
                this._chart.UseLineSeriesUpDownColors = false;
                ChartPanel chartPanel = this._chart.AddChartPanel();
                chartPanel.ShowHighLowPriceText = false;
                chartPanel.IncludeLineStudiesInSeriesMinMax = true;
                chartPanel.YAxisUseUpDownColors = false;
                chartPanel.LeftYAxisDisplayMode = YAxisDisplayMode.FullPrice;
                chartPanel.RightYAxisDisplayMode = YAxisDisplayMode.Normal;
                chartPanel.YAxesBackground = ChartHelper.GetResource("QuaberixAlphaStockChart_Background");
                this._chart.CalendarBackground = ChartHelper.GetResource("QuaberixAlphaStockChart_Background");
            }
            catch (Exception e)
            {
                Context.Log.LogException(e);
            }
        }

        /// <summary>
        /// Public, also called by ReLoadChart when the service reports an error; sets hasClearChart
        /// so resizing does not bring back the cleared data.
        /// </summary>
        public void Clear()
        {
            if (ItemSource != null)
                ItemSource.Clear();
            _chart?.ClearAll();
            hasClearChart = true;
        }

        private void Slider_ValueChanged(double startPercent, double endPercent)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() =>
                    {

                    }));
        }

        /// <summary>
        /// Supplies a default context when none was bound, because DisplayTimeSlice and ReLoadChart
        /// use Context for messages, logging and the service.
        /// </summary>
        private void RateChartUC_Loaded(object sender, RoutedEventArgs e)
        {
            if (Context == null)
                Context = new FactorAnalysisContext();
        }
        /// <summary>
        /// 重新加载 
        /// </summary>
        /// <param name="batchId">策略序号</param>
        /// <param name="token">取消令牌</param>
        public void ReLoadChart(string batchId, CancellationToken token)
        {
            // Does nothing for an empty id or for the batch already shown.
            if (_symbol == batchId || string.IsNullOrEmpty(batchId))
            {
                return;
            }
            // The callback can run off the UI thread, so every chart and message action is posted
            // to the dispatcher at background priority.
            Context.FactorAnalysisService.GetGroupRateInfo(batchId, new Action<Result<ChartGroupRateModel>>(icInfos =>
            {
                // The token is checked here and again inside each posted action, since
                // cancellation can happen after the action is queued.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                if (icInfos.HasError)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                       new Action(() =>
                       {
                           if (token.IsCancellationRequested)
                           {
                               return;
                           }
                           // The error message is shown and the chart is cleared, so stale data
                           // from an earlier batch is not left on screen.
                           Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icInfos.ErrorInfo);
                           Clear();
                       }));
                    return;
                }
                // When Data or RatesGroups is null nothing is posted and the current chart stays
                // as it is.
                if (icInfos != null && icInfos.Data != null && icInfos.Data.RatesGroups != null)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                       new Action(() =>
                       {
                           if (token.IsCancellationRequested)
                           {
                               return;
                           }
                           List<AlphaChartSeries> _alphaRateSeries = new List<AlphaChartSeries>();

                           // Keys are sorted ascending so series and legend entries appear in
                           // group order.
                           List<int> keys = new List<int>(icInfos.Data.RatesGroups.Keys);
                           keys.Sort();
                           foreach (int key in keys)
                           {
                               AlphaChartSeries series = new AlphaChartSeries();
                               // Group key 0 becomes "Q1", key 4 becomes "Q5".
                               series.Title = "Q" + (key + 1);
                               series.Color = _colorTable[key];
                               series.Visible = true;
                               series.DataSource = new List<KeyValuePair<DateTime, double>>();
                               foreach (var item in icInfos.Data.RatesGroups[key])
                               {
                                   // Rates are multiplied by 100, so 0.0123 is plotted as 1.23.
                                   series.DataSource.Add(new KeyValuePair<DateTime, double>(item.Key.HsDateConvertoDate(), item.Value * 100));
                               }
                               _alphaRateSeries.Add(series);
                           }
                           // Null bounds make DisplayTimeSlice plot every point of each group.
                           DisplayTimeSlice(batchId, _alphaRateSeries, null, null);
                       }));
                }
            }));
        }

        private void PlotView_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Replaces the view's model with a new PlotModel styled from the control's background,
        /// foreground and grid-line brushes.
        /// </summary>
        private void SetDefaultOxyStyle(PlotView plotView)
        {
            PlotModel plotModel = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(plotModel, ChartBackground, ChartForeground, ChartGridLineBrush);
            plotView.Model = plotModel;
        }

        /// <summary>
        /// Checking and unchecking (see CheckBox_Unchecked) both go through CheckedUpdate, which
        /// reads the box's current state.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckedUpdate(sender as System.Windows.Controls.CheckBox);
        }

        /// <summary>
        /// The check box Tag must hold the series title; a missing title or an unknown series is
        /// ignored.
        /// </summary>
        private void CheckedUpdate(System.Windows.Controls.CheckBox checkBox)
        {
            if (checkBox == null)
                return;
            var title = (string)checkBox.Tag;
            if (string.IsNullOrEmpty(title))
                return;
            if (_chart == null)
                return;
            var s = _chart.GetSeriesByName(title);
            if (s == null)
                return;
            // An indeterminate (null) check state hides the series.
            s.Visible = checkBox.IsChecked.HasValue ? checkBox.IsChecked.Value : false;

            _chart.Update();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckedUpdate(sender as System.Windows.Controls.CheckBox);
        }

        #region global


        // Using a DependencyProperty as the backing store for ChartBackground.  This enables animation, styling, binding, etc...
        /// <summary>
        /// 设置颜色背景色色，线条颜色
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(RateChartUC), new PropertyMetadata(null));

        // Using a DependencyProperty as the backing store for ChartForeground.  This enables animation, styling, binding, etc...
        /// <summary>
        /// 设置图形文本，符号，数字，外框，刻度等颜色画刷设置
        /// </summary>
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(RateChartUC), new PropertyMetadata(null));

        // Using a DependencyProperty as the backing store for ChartGridLineBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ChartGridLineBrushProperty =
            DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(RateChartUC), new PropertyMetadata(null));



        /// <summary>
        /// Defaults to null; RateChartUC_Loaded creates a FactorAnalysisContext if nothing was
        /// bound.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(RateChartUC), new PropertyMetadata(null));



        #endregion

    }
}
