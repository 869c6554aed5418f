/*
 * Shows a factor-test batch's average IC as a heat map in an OxyPlot view. Setting Context
 * subscribes to provider events, and each event's model Id is passed to ReLoadChart as the batch
 * id. ReLoadChart first swaps in a styled empty model, then fetches IC info and draws its ICAvg
 * data with the theme and heat-map brushes. It also attaches a controller that ignores input. Two
 * counters make later context assignments and later loads win over earlier ones.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using OxyPlot;
using OxyPlot.Annotations;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    public partial class ICAverageChartUC : UserControl
    {
        /// <summary>
        /// None of the brush properties has a change callback. They are read only when a model is
        /// built, so a new brush shows only after the next ReLoadChart.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartGridLineBrushProperty =
          DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartColumnBrushProperty =
        DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnLineBrushProperty =
        DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));

        /// <summary>
        /// Passed to GetHeatMapModel after the grid brush, up brush first and down brush second.
        /// </summary>
        public static readonly DependencyProperty HeatMapUpBrushProperty =
            DependencyProperty.Register("HeatMapUpBrush", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));

        public static readonly DependencyProperty HeatMapDownBrushProperty =
        DependencyProperty.Register("HeatMapDownBrush", typeof(SolidColorBrush), typeof(ICAverageChartUC), new PropertyMetadata(null));
        /// <summary>
        /// Has every binding removed and is attached with each drawn heat map, so mouse and
        /// keyboard input cannot pan, zoom or show a tracker.
        /// </summary>
        private IPlotController unbindingController;

        /// <summary>
        /// Loaded is raised again whenever the control re-enters the visual tree. This flag limits
        /// the initial reset to the first time.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Each ReLoadChart takes the next value and compares it again after its await. For
        /// example, a load for batch A gets 1 and then one for B gets 2. If A's fetch returns last,
        /// it sees 1 != 2 and draws nothing.
        /// </summary>
        private int _loadVersion = 0;

        public ICAverageChartUC()
        {
            InitializeComponent();
            unbindingController = new PlotController();
            unbindingController.UnbindAll();

            Loaded += (s, e) =>
            {
                if (_isLoaded) return;
                _isLoaded = true;

                // An empty id only installs the styled empty model, giving a blank plot until a
                // batch event arrives.
                ReLoadChart(string.Empty);
            };
        }
        public SolidColorBrush ChartBackground
        {
            get { return (SolidColorBrush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }
        public SolidColorBrush ChartForeground
        {
            get { return (SolidColorBrush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }
        public SolidColorBrush ChartGridLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartGridLineBrushProperty); }
            set { SetValue(ChartGridLineBrushProperty, value); }
        }
        public SolidColorBrush ChartColumnBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnBrushProperty); }
            set { SetValue(ChartColumnBrushProperty, value); }
        }
        public SolidColorBrush ChartColumnLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnLineBrushProperty); }
            set { SetValue(ChartColumnLineBrushProperty, value); }
        }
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

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(ICAverageChartUC), new PropertyMetadata(null, OnContextChanged));

        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ICAverageChartUC;
            // A null context is ignored. Every non-null one adds a subscription that is never
            // removed; only the latest one reloads.
            if (e.NewValue == null) return;
            control.RegisterContext();
        }

        private int _contextVersion = 0;

        private void RegisterContext()
        {
            var version = ++_contextVersion;
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Subscribe(c =>
            {
                if (version != _contextVersion) return;
                // The event model's Id is the batch id. A null or empty Id just resets the plot.
                ReLoadChart(c.Id);
            });
        }
        public async void ReLoadChart(string batchId)
        {
            var version = ++_loadVersion;
            // The previous chart is replaced before fetching. A failed, stale or empty load
            // therefore leaves the blank plot rather than the old batch.
            SetDefaultOxyStyle(PART_PlotViewAvg);
            if (string.IsNullOrEmpty(batchId))
                return;
            // ReLoadChart is async void, so an exception leaving it cannot reach the caller and
            // would be raised on the synchronization context. It is shown in an error dialog here
            // instead.
            try
            {
                var icInfos = await Context.FactorAnalysisService.GetICInfos(batchId);
                if (version != _loadVersion) return;
                if (icInfos.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icInfos.ErrorInfo);
                    return;
                }

                // When ICAvg is missing, the blank plot stays and no message is shown.
                if (PART_PlotViewAvg != null && icInfos.Data.ICAvg != null)
                {
                    PART_PlotViewAvg.Model = OxyPlotHelper.Instance.GetHeatMapModel(icInfos.Data.ICAvg, ChartBackground, ChartForeground, ChartGridLineBrush, HeatMapUpBrush, HeatMapDownBrush);
                    PART_PlotViewAvg.Controller = unbindingController;
                }
            }
            catch (Exception ex)
            {
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }

        /// <summary>
        /// Builds a new PlotModel on every call, styles it with the background, foreground and grid
        /// brushes, and sets it as the view's model.
        /// </summary>
        private void SetDefaultOxyStyle(OxyPlot.Wpf.PlotView plotView)
        {
            var resultModel = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(resultModel, ChartBackground, ChartForeground, ChartGridLineBrush);
            plotView.Model = resultModel;
        }
    }
}
