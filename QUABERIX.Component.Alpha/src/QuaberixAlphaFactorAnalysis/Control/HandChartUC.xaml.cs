/*
 * Shows a heat map of a test batch's turnover info in a WPF UserControl, using OxyPlot. A batch
 * event from the Context's event aggregator calls ReLoadChart with the event's Id. ReLoadChart
 * first resets the plot to an empty styled model. It then asks the factor analysis service for
 * turnover info for that Id. If rows come back, it swaps in a heat map model that OxyPlotHelper
 * builds from the brush properties. A version counter throws away fetches that finish after a
 * newer reload has started, and errors are shown through the Context's message box.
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
    /// HandChartUC.xaml 的交互逻辑
    /// </summary>
    public partial class HandChartUC : UserControl
    {
        /// <summary>
        /// 绑定
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        /// <summary>
        /// None of the brush properties has a change callback, so setting one takes effect only at
        /// the next ReLoadChart, which reads the brushes when it builds the model.
        /// </summary>
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartGridLineBrushProperty =
            DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnBrushProperty =
            DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnLineBrushProperty =
            DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty HeatMapUpBrushProperty =
            DependencyProperty.Register("HeatMapUpBrush", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        public static readonly DependencyProperty HeatMapDownBrushProperty =
            DependencyProperty.Register("HeatMapDownBrush", typeof(SolidColorBrush), typeof(HandChartUC),
            new PropertyMetadata(null));

        /// <summary>
        /// Only the change callback reacts to this property, and it ignores null, so nothing is
        /// subscribed until a non-null context is assigned.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register(
                "Context",
                typeof(FactorAnalysisContext),
                typeof(HandChartUC),
                new PropertyMetadata(null, OnContextChanged));

        /// <summary>
        /// Set on the first Loaded event so that later Loaded events, which WPF raises again when
        /// the control is re-added to the visual tree, do not reset the chart.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Incremented at the start of every ReLoadChart; a call whose captured number no longer
        /// matches after its await drops its result.
        /// </summary>
        private int _loadVersion = 0;
        /// <summary>
        /// 构造
        /// </summary>
        public HandChartUC()
        {
            InitializeComponent();

            // Every default input binding is removed, so the heat map gets no panning, zooming or
            // tracker from mouse or keyboard; this controller is attached only once a real model
            // is shown.
            unbindingController = new PlotController();
            unbindingController.UnbindAll();
        
            this.Loaded += (s, e) =>
            {
                if (_isLoaded) { return; }
                _isLoaded = true;
                // With an empty id, ReLoadChart only installs the blank styled model and returns,
                // so the first display already uses the configured background before any data
                // exists.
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
        /// 热图上色
        /// </summary>
        public SolidColorBrush HeatMapUpBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapUpBrushProperty); }
            set { SetValue(HeatMapUpBrushProperty, value); }
        }
        /// <summary>
        ///  热图下色
        /// </summary>
        public SolidColorBrush HeatMapDownBrush
        {
            get { return (SolidColorBrush)GetValue(HeatMapDownBrushProperty); }
            set { SetValue(HeatMapDownBrushProperty, value); }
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
            var o = d as HandChartUC;
            // A null context is skipped, so clearing Context neither subscribes nor reloads.
            if (e.NewValue == null)
            {
                return;
            }
            o.RegisterContext();
        }

        /// <summary>
        /// Counts registrations; each subscription handler compares its own captured value with
        /// this one.
        /// </summary>
        private int _contextVersion = 0;

        private void RegisterContext()
        {
            // Every non-null Context assignment adds a subscription and none is removed; only
            // the latest one reloads the chart.
            var version = ++_contextVersion;
            Context.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<Entity.FactorAnalysisTestModel>>()
             .Subscribe(c =>
             {
                 if (version != _contextVersion) return;
                 this.ReLoadChart(c.Id);
             });
        }
        /// <summary>
        /// 加载图处理
        /// </summary>
        public async void ReLoadChart(string batchId)
        {
            // Example: a reload for batch A takes number 1 and awaits, then a reload for B takes
            // 2. When A's data returns, 1 != 2 and it is dropped, so A never overwrites B's chart.
            // An empty-id call also increments, which discards any pending fetch.
            var version = ++_loadVersion;
            // The reset happens before the id check and the fetch, so an empty id, an error, an
            // exception or an empty result all leave a blank styled chart rather than the previous
            // batch's heat map.
            SetDefaultOxyStyle(this.PART_PlotViewHand);

            if (string.IsNullOrEmpty(batchId)) { return; }
            try
            {
                var turnovers = await Context.FactorAnalysisService.GetTurnOverInfo(batchId);
                if (version != _loadVersion) return;
                // A failure reported by the service is shown to the user, and the blank chart
                // stays.
                if (turnovers.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", turnovers.ErrorInfo);
                    return;
                }
                // A null or empty turnover list keeps the blank chart and shows no message.
                if (turnovers.Data.TurnOverInfos != null && turnovers.Data.TurnOverInfos.Count > 0)
                {
                    if (this.PART_PlotViewHand != null)
                    {
                        this.PART_PlotViewHand.Model = OxyPlotHelper.Instance.GetHeatMapModel(turnovers.Data.TurnOverInfos, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush, this.HeatMapUpBrush, this.HeatMapDownBrush);
                        // The unbound controller is set only together with a data model; the blank
                        // model keeps whatever controller the view already had.
                        this.PART_PlotViewHand.Controller = unbindingController;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the fetch or from building the model is reported by its
                // message text only.
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }

        /// <summary>
        /// Replaces the view's model with a fresh, empty PlotModel styled with the current
        /// background, foreground and grid line brushes.
        /// </summary>
        private void SetDefaultOxyStyle(PlotView plotView)
        {
            PlotModel plotModel = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(plotModel, this.ChartBackground, this.ChartForeground, this.ChartGridLineBrush);
            plotView.Model = plotModel;
        }

        private IPlotController unbindingController;
    }
}
