/*
 * Shows a heat map of a test batch's statistic info in a WPF UserControl, using OxyPlot, and sizes
 * the plot to the number of rows. A batch event from the Context's event aggregator calls
 * ReLoadChart with the event's Id. ReLoadChart resets the plot to an empty styled model, requests
 * factor info for that Id and builds a heat map from its StatisticInfos. It then reads the left
 * category axis and gives the plot 40 units per row once there are more than three rows. A version
 * counter drops superseded fetches, and errors surface through the Context's message box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// RelateChartUC.xaml 的交互逻辑
    /// </summary>
    public partial class RelateChartUC : UserControl
    {

        /// <summary>
        /// 绑定
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(RelateChartUC),
            new PropertyMetadata(null));

        /// <summary>
        /// The brush properties have no change callbacks; their current values are read only when
        /// ReLoadChart builds a model.
        /// </summary>
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(RelateChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartGridLineBrushProperty =
            DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(RelateChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnBrushProperty =
            DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(RelateChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnLineBrushProperty =
            DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(RelateChartUC),
            new PropertyMetadata(null));
        /// <summary>
        /// The change callback subscribes to batch events for each non-null value and ignores null.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register(
                "Context",
                typeof(FactorAnalysisContext),
                typeof(RelateChartUC),
                new PropertyMetadata(null, OnContextChanged));

        /// <summary>
        /// Guards the Loaded handler so that the blank initial reload runs once, even if WPF raises
        /// Loaded again after the control is re-added.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Incremented by every ReLoadChart so that a fetch that finishes late can tell a newer
        /// reload has started and discard its data.
        /// </summary>
        private int _loadVersion = 0;

        /// <summary>
        /// 构造
        /// </summary>
        public RelateChartUC()
        {
            InitializeComponent();
            // Every default binding is removed, so the heat map ignores mouse and keyboard input
            // such as panning, zooming and tracking.
            defaultController = new PlotController();
            defaultController.UnbindAll();

            this.Loaded += (s, e) =>
            {
                if (_isLoaded) { return; }
                _isLoaded = true;
                // An empty id makes ReLoadChart stop after drawing the blank styled chart, without
                // calling the service.
                this.ReLoadChart(string.Empty);
            };
        }

        /// <summary>
        ///  图背景
        /// </summary>
        public SolidColorBrush ChartBackground
        {
            get { return (SolidColorBrush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        /// <summary>
        ///  图字体
        /// </summary>
        public SolidColorBrush ChartForeground
        {
            get { return (SolidColorBrush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        /// <summary>
        /// 背景线
        /// </summary>
        public SolidColorBrush ChartGridLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartGridLineBrushProperty); }
            set { SetValue(ChartGridLineBrushProperty, value); }
        }

        /// <summary>
        ///  柱子颜色
        /// </summary>
        public SolidColorBrush ChartColumnBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnBrushProperty); }
            set { SetValue(ChartColumnBrushProperty, value); }
        }

        /// <summary>
        ///  柱子线的颜色
        /// </summary>
        public SolidColorBrush ChartColumnLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnLineBrushProperty); }
            set { SetValue(ChartColumnLineBrushProperty, value); }
        }

        /// <summary>
        /// 上下文
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        /// <summary>
        /// 上下文对象处理
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = d as RelateChartUC;
            // Assigning null does nothing here, so no subscription is made for it.
            if (e.NewValue == null)
            {
                return;
            }
            o.RegisterContext();
        }

        /// <summary>
        /// Registration counter; each handler captured in RegisterContext compares its own number
        /// with this one.
        /// </summary>
        private int _contextVersion;

        private void RegisterContext()
        {
            // Each non-null Context assignment adds another subscription; only the latest one
            // reloads the chart, earlier ones do nothing.
            var version = ++_contextVersion;
            Context.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<Entity.FactorAnalysisTestModel>>()
             .Subscribe(c =>
             {
                 if (version != _contextVersion) { return; }
                 this.ReLoadChart(c.Id);
             });
        }

        /// <summary>
        /// The two heat map brushes are passed straight to OxyPlotHelper.GetHeatMapModel, and with
        /// no change callback they apply from the next reload.
        /// </summary>
        public SolidColorBrush HeatMapUpBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapUpBrushProperty); }
            set { SetValue(HeatMapUpBrushProperty, value); }
        }
        public SolidColorBrush HeatMapDownBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapDownBrushProperty); }
            set { SetValue(HeatMapDownBrushProperty, value); }
        }
        public static readonly DependencyProperty HeatMapUpBrushProperty =
           DependencyProperty.Register("HeatMapUpBrush", typeof(SolidColorBrush), typeof(RelateChartUC),
           new PropertyMetadata(null));
        public static readonly DependencyProperty HeatMapDownBrushProperty =
         DependencyProperty.Register("HeatMapDownBrush", typeof(SolidColorBrush), typeof(RelateChartUC),
         new PropertyMetadata(null));
        /// <summary>
        /// 加载图处理
        /// </summary>
        public async void ReLoadChart(string batchId)
        {
            // Example: reload 1 for batch A awaits, and reload 2 for batch B starts; when A
            // returns, 1 != 2, so A's data is never drawn over B's.
            var version = ++_loadVersion;
            // The blank model goes in before the empty-id check, so the old heat map vanishes even
            // when nothing new will be loaded.
            SetDefaultOxyStyle(this.PART_PlotViewRelate);

            if (string.IsNullOrEmpty(batchId)) { return; }
            try
            {
                var faRelate = await Context.FactorAnalysisService.GetFactorInfo(batchId);
                if (version != _loadVersion) return;
                // Errors reported by the service are shown, and the blank chart is kept.
                if (faRelate.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", faRelate.ErrorInfo);
                    return;
                }
                // If Data or StatisticInfos is missing, the blank chart stays and no message is
                // shown.
                if (faRelate != null && faRelate.Data != null)
                {
                    if (this.PART_PlotViewRelate != null && faRelate.Data.StatisticInfos != null)
                    {

                        this.PART_PlotViewRelate.Model = OxyPlotHelper.Instance.GetHeatMapModel(faRelate.Data.StatisticInfos,
                            this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush,
                            this.HeatMapUpBrush, this.HeatMapDownBrush);
                        // The controller is only attached alongside a data model; blank models
                        // keep the view's existing controller.
                        this.PART_PlotViewRelate.Controller = defaultController;
                        // The row count comes from the first left-side axis, if it is a
                        // CategoryAxis; when there is none, the height is left as it was.
                        var axisY = this.PART_PlotViewRelate.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Left) as CategoryAxis;
                        if (axisY != null)
                        {
                            // The items must be ints. Any other item type makes Count() throw
                            // InvalidCastException, and a null ItemsSource makes Cast throw;
                            // either way the catch below shows it as a message.
                            var yDate = axisY.ItemsSource.Cast<int>();
                            if (yDate != null && yDate.Count() > 3)
                            {
                                // Example: 10 rows give 10 * 40 + 100 = 500, and 4 rows give 260.
                                // Height changes only on this path and the next, so a blank reload
                                // keeps the last chart's height.
                                this.PART_PlotViewRelate.Height = yDate.Count() * 40 + 100;
                            }
                            else
                            {
                                // Three rows or fewer copy bor's Height; if bor has no explicit
                                // Height, this copies NaN, which WPF treats as automatic sizing.
                                this.PART_PlotViewRelate.Height = this.bor.Height;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the fetch, the model build or the height calculation are
                // reported by message text only.
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }

        /// <summary>
        /// Replaces the view's model with a new, empty PlotModel styled with the current
        /// background, foreground and grid line brushes.
        /// </summary>
        private void SetDefaultOxyStyle(PlotView plotView)
        {
            PlotModel plotModel = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(plotModel, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush);
            plotView.Model = plotModel;
        }

        private IPlotController defaultController;
    }
}
