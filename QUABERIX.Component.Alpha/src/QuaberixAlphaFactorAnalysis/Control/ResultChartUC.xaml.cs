/*
 * Shows the results of one factor-analysis batch as OxyPlot charts and two data grids. ReLoadChart
 * clears every panel, then starts four requests on the context's FactorAnalysisService. Each
 * callback checks the cancellation token, then queues its UI work on the application dispatcher at
 * Background priority, where the token is checked again before models or rows are built. The brush
 * dependency properties feed every chart model built through OxyPlotHelper, and three shared plot
 * controllers decide how each chart reacts to the mouse. A countdown shared across reloads forces
 * a full garbage collection after every fourth signal from those callbacks.
 */
using HsDataGrid = TORREBEX.WPF.Controls.HsDataGrid;
using QUABERIX.Component.Alpha.Common.Helper;
using System.Linq;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using Newtonsoft.Json;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Pdf;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;


namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    public partial class ResultChartUC : UserControl
    {
        /// <summary>
        /// Brushes from here through ICAvgBrush default to null. They are read each time a chart
        /// model or an empty placeholder model is built, so a change only shows after the next
        /// Clear or ReLoadChart.
        /// </summary>
        public SolidColorBrush ChartBackground
        {
            get { return (SolidColorBrush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush ChartForeground
        {
            get { return (SolidColorBrush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush ChartGridLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartGridLineBrushProperty); }
            set { SetValue(ChartGridLineBrushProperty, value); }
        }

        public static readonly DependencyProperty ChartGridLineBrushProperty =
            DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush ChartColumnBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnBrushProperty); }
            set { SetValue(ChartColumnBrushProperty, value); }
        }

        public static readonly DependencyProperty ChartColumnBrushProperty =
            DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush ChartColumnLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnLineBrushProperty); }
            set { SetValue(ChartColumnLineBrushProperty, value); }
        }

        public static readonly DependencyProperty ChartColumnLineBrushProperty =
            DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush HeatMapUpBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapUpBrushProperty); }
            set { SetValue(HeatMapUpBrushProperty, value); }
        }

        public static readonly DependencyProperty HeatMapUpBrushProperty =
            DependencyProperty.Register("HeatMapUpBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush HeatMapDownBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapDownBrushProperty); }
            set { SetValue(HeatMapDownBrushProperty, value); }
        }

        public static readonly DependencyProperty HeatMapDownBrushProperty =
            DependencyProperty.Register("HeatMapDownBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush ICValueBrush
        {
            get { return (SolidColorBrush)GetValue(ICValueBrushProperty); }
            set { SetValue(ICValueBrushProperty, value); }
        }

        public static readonly DependencyProperty ICValueBrushProperty =
            DependencyProperty.Register("ICValueBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));

        public SolidColorBrush ICAvgBrush
        {
            get { return (SolidColorBrush)GetValue(ICAvgBrushProperty); }
            set { SetValue(ICAvgBrushProperty, value); }
        }

        public static readonly DependencyProperty ICAvgBrushProperty =
            DependencyProperty.Register("ICAvgBrush", typeof(SolidColorBrush), typeof(ResultChartUC), new PropertyMetadata(null));


        /// <summary>
        /// These are plain properties, not bound ones. The Loaded handler hands these two instances
        /// to the grids once, so replacing a collection after loading leaves the grids showing the
        /// old one; rows are added and cleared in place instead.
        /// </summary>
        public ObservableCollection<ICCountViewModel> ICCountSource { get; set; }

        public ObservableCollection<ICIndViewModel> ICIndSource { get; set; }

        /// <summary>
        /// ReLoadChart reads FactorAnalysisService from this, so it must be set before a call with
        /// a non-empty batch id. Otherwise the null access is caught and only logged.
        /// </summary>
        public FactorAnalysisContext Context
        {
            get
            {
                return (FactorAnalysisContext)GetValue(ContextProperty);
            }
            set { SetValue(ContextProperty, value); }
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(ResultChartUC), new PropertyMetadata(null));

        /// <summary>
        /// Guards the Loaded handler, because WPF raises Loaded again whenever the control
        /// re-enters the visual tree. Without it the grids would be re-assigned and the charts
        /// cleared again.
        /// </summary>
        private bool _isLoaded = false;
        private IPlotController defaultController;
        private IPlotController alphaController;
        private IPlotController unbindingController;

        /// <summary>
        /// Starts at four, matching the four service requests in ReLoadChart, each of whose
        /// callbacks signals it at most once per call. It is reset to four after each forced
        /// collection.
        /// </summary>
        private CountdownEvent countdownEvent = new CountdownEvent(4);

        public ResultChartUC()
        {
            InitializeComponent();

            // Created here, before Loaded, so Clear can empty them even if ReLoadChart is called
            // before the control has loaded.
            ICCountSource = new ObservableCollection<ICCountViewModel>();
            ICIndSource = new ObservableCollection<ICIndViewModel>();

            // Three controllers are shared by all plot views. Heat maps get the unbound one, the
            // distribution and time-series column charts use the standard hover tracker, and the
            // line charts use the alpha hover command.
            defaultController = new PlotController();
            alphaController = new PlotController();
            unbindingController = new PlotController(); //解除的光标监听  主要放置 调用index 使用的

            // A new PlotController comes with OxyPlot's default mouse bindings (tracker, pan,
            // zoom). Clearing them makes any plot view using this controller ignore the mouse.
            unbindingController.UnbindAll();

            defaultController.BindMouseEnter(OxyPlotCommand.HoverTrack);
            alphaController.BindMouseEnter(OxyPlotCommand.AlphaHoverTrack);

            this.Loaded += ResultChartUC_Loaded;

        }

        private void ResultChartUC_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded) return;
            _isLoaded = true;

            countdataGrid.ItemsSource = ICCountSource;
            indusdataGrid.ItemsSource = ICIndSource;

            if (Context == null)
                Context = new FactorAnalysisContext();

            // An empty batch id makes ReLoadChart only clear, so the first load shows empty themed
            // charts. The fresh token here is never cancelled.
            ReLoadChart(string.Empty, new CancellationTokenSource().Token);
        }

        /// <summary>
        /// Hides the scrollbar once it is at least 650 wide and shows it below that, e.g. 700 hides
        /// it and 600 shows it. Hidden rather than Collapsed keeps its layout space.
        /// </summary>
        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var value = sender as ScrollBar;

            if (value == null) return;

            if (value.ActualWidth >= 650)
            {
                value.Visibility = Visibility.Hidden;
            }
            else
            {
                value.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Clears everything first, then fires four independent requests. Nothing here orders their
        /// callbacks relative to one another. Results of an earlier batch are dropped only if the
        /// caller cancels that earlier token before calling again.
        /// </summary>
        public void ReLoadChart(string batchId, CancellationToken token)
        {
            Clear();
            if (string.IsNullOrEmpty(batchId))
                return;

            // The catch only sees exceptions raised while the requests are being started, or by
            // callbacks run during that call. Actions queued with BeginInvoke run later on the
            // dispatcher, outside it.
            try
            {

                this.Context.FactorAnalysisService.GetICInfos(batchId, icInfos =>
                {
                    // The token is checked once when data arrives and again inside the queued
                    // action, since cancellation can happen in between.
                    if (token.IsCancellationRequested)
                    {

                        return;
                    }

                    if (icInfos != null && icInfos.Data != null)
                    {

                        // Models are built inside the dispatcher action because they read the
                        // brush dependency properties, and a DependencyObject may only be read on
                        // the thread that owns it.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            if (token.IsCancellationRequested) return;
                            #region [绑定折线图的数据]

                            if (PART_PlotViewLine != null && icInfos.Data.ICLine != null)
                            {
                                this.PART_PlotViewLine.Model = OxyPlotHelper.Instance.GetLineChartModel(icInfos.Data.ICLine
                                    , ChartBackground, ChartForeground, ChartGridLineBrush,
                                    ICValueBrush, ICAvgBrush);
                                PART_PlotViewLine.Controller = alphaController;
                            }
                            #endregion

                            #region [绑定月度IC值]

                            if (PART_PlotViewAvg != null && icInfos.Data.ICAvg != null)
                            {
                                PART_PlotViewAvg.Model = OxyPlotHelper.Instance.GetHeatMapModel(icInfos.Data.ICAvg,
                                    ChartBackground, ChartForeground, ChartGridLineBrush,
                                    HeatMapUpBrush, HeatMapDownBrush);
                                PART_PlotViewAvg.Controller = unbindingController;
                                // The height follows the number of left-axis categories, 40 per
                                // row plus 100, e.g. 6 rows give 340. Three or fewer rows fall
                                // back to the icBor element's height. Cast<int> requires the axis
                                // items to be boxed ints.
                                var axis = PART_PlotViewAvg.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Left);

                                if (axis != null)
                                {

                                    var item = axis as OxyPlot.Axes.CategoryAxis;
                                    if (item != null)
                                    {
                                        var source = item.ItemsSource.Cast<int>();
                                        if (source != null && source.Count() > 3)
                                        {
                                            PART_PlotViewAvg.Height = source.Count() * 40+100;
                                        }
                                        else
                                            PART_PlotViewAvg.Height = icBor.Height;
                                    }
                                }
                            }
                            #endregion

                            #region [绑定IC值分布]

                            if (PART_PlotViewDis != null && icInfos.Data.ICDis != null)
                            {
                                this.PART_PlotViewDis.Model = OxyPlotHelper.Instance.GetColumnAndLineChartModel(icInfos.Data.ICDis,
                                    ChartBackground, ChartForeground, ChartColumnBrush, ChartColumnLineBrush);
                                this.PART_PlotViewDis.Controller = defaultController;
                            }
                            #endregion

                            #region [绑定IC时序统计]

                            if (PART_PlotViewTime != null && icInfos.Data.ICTime != null)
                            {
                                this.PART_PlotViewTime.Model = OxyPlotHelper.Instance.GetColumnChartModel(icInfos.Data.ICTime,
                                    ChartBackground, ChartForeground, ChartColumnBrush);
                                this.PART_PlotViewTime.Controller = defaultController;
                            }
                            #endregion


                        }));
                        // Signals the countdown right after queuing the chart work, so a forced
                        // collection can run before that queued work does.
                        GCCollection();
                    }
                });


                #region [IC与换手率 IC指标的时序统计和行业统计]
                this.Context.FactorAnalysisService.GetICCountInfo(batchId, icCounts =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    if (icCounts != null && icCounts.Data != null && icCounts.Data.ICCount != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            if (token.IsCancellationRequested) return;
                            // Sorts newest year first through YearComparer, e.g. "2019", "2021",
                            // "2020" becomes 2021, 2020, 2019.
                            var list = icCounts.Data.ICCount.OrderByDescending(p => p.DateTime, new YearComparer()).ToList();
                            if (list != null)
                            {
                                // Each source item is copied field by field into a new view model
                                // and appended, so the grid grows row by row. Only Clear removes
                                // rows from an earlier batch.
                                foreach (var item in list)
                                {
                                    var countViewModel = new ICCountViewModel();
                                    countViewModel.DateTime = item.DateTime;
                                    countViewModel.ICIR = item.ICIR;
                                    countViewModel.ICMean = item.ICMean;
                                    countViewModel.RankICIR = item.RankICIR;
                                    countViewModel.RankICMean = item.RankICMean;
                                    countViewModel.SignificantRatio = item.SignificantRatio;
                                    countViewModel.ValueMean = item.ValueMean;
                                    countViewModel.ValueMeanAbs = item.ValueMeanAbs;

                                    ICCountSource.Add(countViewModel);

                                }
                            }
                        }));
                    }

                    // Re-checked so that industry rows are not queued after cancellation, even if
                    // the count rows already were.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    // Industry rows keep the order the service returned, unlike the year-sorted
                    // count rows.
                    if (icCounts != null && icCounts.Data != null && icCounts.Data.ICIndustry != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            if (token.IsCancellationRequested) return;
                            foreach (var item in icCounts.Data.ICIndustry)
                            {
                                var viewModel = new ICIndViewModel();

                                viewModel.IndustryCode = item.IndustryCode;
                                viewModel.IndustryName = item.IndustryName;
                                viewModel.ICIR = item.ICIR;
                                viewModel.ICMean = item.ICMean;
                                viewModel.RankICIR = item.RankICIR;
                                viewModel.RankICMean = item.RankICMean;
                                viewModel.SignificantRatio = item.SignificantRatio;
                                viewModel.ValueMean = item.ValueMean;
                                viewModel.ValueMeanAbs = item.ValueMeanAbs;

                                ICIndSource.Add(viewModel);

                            }
                        }));
                        // For this request the countdown is signalled only when industry data is
                        // present, whatever the count data holds.
                        GCCollection();
                    }
                });
                #endregion

                #region [因子相关性]

                this.Context.FactorAnalysisService.GetFactorInfo(batchId, faRelate =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    if (faRelate != null && faRelate.Data != null)
                    {

                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {

                            if (token.IsCancellationRequested) return;
                            //因子相关性  ---线性图
                            if (PART_PlotViewSRelate != null && faRelate.Data.CorrelationInfos != null)
                            {

                                PART_PlotViewSRelate.Model = OxyPlotHelper.Instance.GetRelateLineChartModel(faRelate.Data.CorrelationInfos,
                                    ChartBackground, ChartForeground, ChartGridLineBrush,
                                    ICValueBrush);
                                this.PART_PlotViewSRelate.Controller = alphaController;
                                // Passing false redraws without asking the series to update their
                                // data, since the model was just built with it.
                                PART_PlotViewSRelate.InvalidatePlot(false);
                            }

                            //热力图
                            if (PART_PlotViewRelate != null && faRelate.Data.StatisticInfos != null)
                            {
                                PART_PlotViewRelate.Model = OxyPlotHelper.Instance.GetHeatMapModel(faRelate.Data.StatisticInfos
                                    , ChartBackground, ChartForeground, ChartGridLineBrush,
                                    HeatMapUpBrush, HeatMapDownBrush);
                                PART_PlotViewRelate.Controller = unbindingController;

                                // Uses the same sizing rule as the monthly IC heat map: 40 per
                                // category plus 100 when there are more than three, otherwise the
                                // bor element's height.
                                var heatMap = PART_PlotViewRelate.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Left);

                                if (heatMap != null)
                                {
                                    var item = heatMap as OxyPlot.Axes.CategoryAxis;
                                    if (item != null)
                                    {
                                        var source = item.ItemsSource.Cast<int>();
                                        if (source != null && source.Count() > 3)
                                        {
                                            PART_PlotViewRelate.Height = source.Count() * 40+100;
                                        }
                                        else
                                            PART_PlotViewRelate.Height = bor.Height;
                                    }
                                }




                                PART_PlotViewRelate.InvalidatePlot(false);

                            }

                        }));
                        GCCollection();
                    }

                });
                #endregion

                #region [换手率]

                this.Context.FactorAnalysisService.GetTurnOverInfo(batchId, turnovers =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    // Needs at least one turnover entry. An empty or missing list leaves the
                    // cleared placeholder showing and does not signal the countdown.
                    if (turnovers != null && turnovers.Data != null
                        && turnovers.Data.TurnOverInfos != null && (turnovers.Data.TurnOverInfos.Count > 0))
                    {
                        // The plot view is checked before queuing, so without it neither the chart
                        // work nor the countdown signal happens for this request.
                        if (PART_PlotViewHand != null)
                        {
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                            {
                                if (token.IsCancellationRequested) return;
                                // Unlike the other two heat maps, this one keeps its layout height
                                // instead of growing with its row count.
                                this.PART_PlotViewHand.Model = OxyPlotHelper.Instance.GetHeatMapModel(turnovers.Data.TurnOverInfos
                                    , ChartBackground, ChartForeground, ChartGridLineBrush,
                                    HeatMapUpBrush, HeatMapDownBrush);

                                this.PART_PlotViewHand.Controller = unbindingController;
                            }));
                            GCCollection(); //垃圾回收
                        }
                    }
                });
                #endregion

            }
            catch (Exception ex)
            {
                // Only the message is logged. Requests started before the failure can still
                // deliver their data.
                AlphaStatic.Logger.LogError(ex.Message.ToString(), null);
            }
        }

        /// <summary>
        /// Puts a fresh, themed, empty model on all seven plot views and empties both grid
        /// collections. It touches controls and bound collections, so it must run on the UI thread.
        /// </summary>
        public void Clear()
        {
            SetDefaultOxyStyle(PART_PlotViewLine);
            SetDefaultOxyStyle(PART_PlotViewAvg);
            SetDefaultOxyStyle(PART_PlotViewDis);
            SetDefaultOxyStyle(PART_PlotViewTime);

            ICCountSource.Clear();
            ICIndSource.Clear();

            SetDefaultOxyStyle(PART_PlotViewSRelate);
            SetDefaultOxyStyle(PART_PlotViewRelate);
            SetDefaultOxyStyle(PART_PlotViewHand);
        }

        /// <summary>
        /// The lock makes Signal, the IsSet test and Reset one step, so two callers can't both see
        /// the count reach zero or signal an event that is already set, which CountdownEvent
        /// rejects with an exception. On the fourth signal it collects, waits for finalizers so
        /// that objects released by them can be reclaimed by the second pass, then restores the
        /// count to four.
        /// </summary>
        private void GCCollection()
        {
            lock (countdownEvent)
            {
            countdownEvent.Signal();
            if (countdownEvent.IsSet)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                countdownEvent.Reset();
            }
            }
        }

        /// <summary>
        /// Builds a new PlotModel on each call rather than sharing one, because OxyPlot lets a
        /// model belong to only one plot view at a time. Styling it keeps the cleared panels in the
        /// chart colours instead of OxyPlot's defaults.
        /// </summary>
        private void SetDefaultOxyStyle(PlotView plotView)
        {
            var defalut = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(defalut, ChartBackground, ChartForeground, ChartGridLineBrush);
            plotView.Model = defalut;
        }

    }

    /// <summary>
    /// Orders numeric strings by integer value, e.g. Compare("2020", "2019") returns 1 and equal
    /// years return 0. If either string fails Convert.ToInt32, the result is 1 whichever argument
    /// it was. A null string converts to 0.
    /// </summary>
    public class YearComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            int res = -1;
            try
            {
                if (Convert.ToInt32(x) > Convert.ToInt32(y))
                {
                    res = 1;
                }
                else if (Convert.ToInt32(x) < Convert.ToInt32(y))
                {
                    res = -1;
                }
                else
                {
                    res = 0;
                }
            }
            catch (Exception)
            {
                res = 1;
            }
            return res;
        }
    }
}
