/*
 * Draws a line chart of a test batch's correlation info in a WPF UserControl, using OxyPlot. A
 * batch event from the Context's event aggregator calls ReLoadChart with the event's Id.
 * ReLoadChart resets the plot to an empty styled model and requests factor info for that Id. When
 * CorrelationInfos is present, it installs the line model that OxyPlotHelper builds with
 * SelfRelateLineBrush. Unlike the heat map controls, this control keeps OxyPlot's default input
 * bindings and adds a mouse-enter binding. A version counter drops superseded fetches, and errors
 * surface through the Context's message box.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// SelfRelateChartUC.xaml 的交互逻辑
    /// </summary>
    public partial class SelfRelateChartUC : UserControl
    {
        /// <summary>
        /// 绑定
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(SelfRelateChartUC),
            new PropertyMetadata(null));

        /// <summary>
        /// The brush properties have no change callbacks, so a new brush is used only from the next
        /// ReLoadChart.
        /// </summary>
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(SelfRelateChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartGridLineBrushProperty =
            DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(SelfRelateChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnBrushProperty =
            DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(SelfRelateChartUC),
            new PropertyMetadata(null));

        /// <summary>
        /// Passed to GetRelateLineChartModel as the line brush whenever a chart is built.
        /// </summary>
        public static readonly DependencyProperty SelfRelateLineBrushProperty =
            DependencyProperty.Register("SelfRelateLineBrush", typeof(SolidColorBrush), typeof(SelfRelateChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnLineBrushProperty =
            DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(SelfRelateChartUC),
            new PropertyMetadata(null));

        /// <summary>
        /// Each non-null assignment goes through OnContextChanged to RegisterContext; null is
        /// ignored.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register(
                "Context",
                typeof(FactorAnalysisContext),
                typeof(SelfRelateChartUC),
                new PropertyMetadata(null, OnContextChanged));

        /// <summary>
        /// Makes the Loaded handler run its blank reload only once, even if WPF raises Loaded again
        /// when the control is re-added.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Incremented at the start of every ReLoadChart; a fetch that resumes with a different
        /// number than this drops its data.
        /// </summary>
        private int _reloadVersion = 0;
        
        /// <summary>
        /// 构造
        /// </summary>
        public SelfRelateChartUC()
        {
            InitializeComponent();
            // A new PlotController keeps OxyPlot's default bindings; the next line adds a
            // mouse-enter binding to AlphaHoverTrack on top of them.
            defaultController = new PlotController();
            defaultController.BindMouseEnter(OxyPlotCommand.AlphaHoverTrack);

            this.Loaded += (s, e) =>
            {
                if (_isLoaded) { return; }
                _isLoaded = true;
                // Passing an empty id only draws the blank styled chart, so the service is not
                // called before a batch is chosen.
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
        ///  线颜色
        /// </summary>
        public SolidColorBrush SelfRelateLineBrush
        {
            get { return (SolidColorBrush)GetValue(SelfRelateLineBrushProperty); }
            set { SetValue(SelfRelateLineBrushProperty, value); }
        }

        /// <summary>
        ///  线颜色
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
            var o = d as SelfRelateChartUC;
            // Null is skipped, so clearing Context neither subscribes nor reloads.
            if (e.NewValue == null)
            {
                return;
            }
            o.RegisterContext();
        }

        /// <summary>
        /// Counts registrations; each handler compares its captured number with this one.
        /// </summary>
        private int _contextVersion = 0;

        private void RegisterContext()
        {
            // Each non-null Context assignment adds a subscription that is never removed; only
            // the latest one reloads the chart.
            var version = ++_contextVersion;
            this.Context.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<Entity.FactorAnalysisTestModel>>()
             .Subscribe(c =>
             {
                 if (version != _contextVersion) return;
                 ReLoadChart(c.Id);
             });
        }

        /// <summary>
        /// 加载图处理
        /// </summary>
        public async void ReLoadChart(string batchId)
        {
            // Example: reload 1 for batch A awaits, and reload 2 for B begins; A's result then
            // fails 1 == 2 and is discarded. An empty-id call also bumps the number, which cancels
            // a pending fetch.
            var version = ++_reloadVersion;
            // The reset happens before the id check, so an empty id, an error, an exception or
            // missing data all end with a blank styled chart rather than the previous batch's
            // lines.
            SetDefaultOxyStyle(this.PART_PlotViewSRelate);

            if (string.IsNullOrEmpty(batchId)) { return; }
            try
            {
                var faRelate = await Context.FactorAnalysisService.GetFactorInfo(batchId);
                if (version != _reloadVersion) { return; }
                // A failure reported by the service is shown, and the blank chart is left.
                if (faRelate.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", faRelate.ErrorInfo);
                    return;
                }
                // If Data or CorrelationInfos is null, the blank chart stays and no message is
                // shown.
                if (faRelate != null&&faRelate.Data!=null)
                {
                    if (this.PART_PlotViewSRelate != null && faRelate.Data.CorrelationInfos != null)
                    {

                        this.PART_PlotViewSRelate.Model = OxyPlotHelper.Instance.GetRelateLineChartModel(faRelate.Data.CorrelationInfos, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.SelfRelateLineBrush);

                        // The hover-enabled controller is attached only together with a line
                        // model.
                        this.PART_PlotViewSRelate.Controller = defaultController;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the fetch or from building the model reaches the user as its
                // message text.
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
