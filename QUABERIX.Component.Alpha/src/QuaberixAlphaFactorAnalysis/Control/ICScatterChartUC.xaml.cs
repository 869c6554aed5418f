/*
 * Shows a batch's IC distribution in an OxyPlot view as a combined column-and-line chart that
 * tracks the mouse on hover. Assigning Context subscribes to provider events, whose model Id names
 * the batch to load. ReLoadChart resets the view to a styled empty model, requests IC info, and
 * draws its ICDis data with the column and column-line brushes. Separate version counters keep
 * superseded subscriptions and loads from changing the plot.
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
    public partial class ICScatterChartUC : UserControl
    {
        /// <summary>
        /// These brushes have no change callback. They are read when ReLoadChart builds a model, so
        /// a changed value appears only on the next reload.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(ICScatterChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(ICScatterChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartGridLineBrushProperty =
          DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(ICScatterChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartColumnBrushProperty =
        DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(ICScatterChartUC), new PropertyMetadata(null));

        public static readonly DependencyProperty ChartColumnLineBrushProperty =
        DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(ICScatterChartUC), new PropertyMetadata(null));

        /// <summary>
        /// A new PlotController starts with OxyPlot's default mouse bindings. Binding mouse-enter
        /// to HoverTrack adds a tracker that follows the pointer without a click.
        /// </summary>
        private IPlotController defaultController;

        /// <summary>
        /// Keeps the initial blank-plot reset to the first Loaded. Later Loaded events, raised on
        /// re-entering the visual tree, leave the plot alone.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Incremented on every ReLoadChart. If calls 3 and 4 overlap and call 3's fetch ends last,
        /// it sees 3 != 4 and returns without drawing.
        /// </summary>
        private int _loadVersion = 0;

        public ICScatterChartUC()
        {
            InitializeComponent();
            defaultController = new PlotController();

            defaultController.BindMouseEnter(OxyPlotCommand.HoverTrack);
            Loaded += (s, e) =>
            {
                if (_isLoaded) return;
                _isLoaded = true;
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
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(ICScatterChartUC), new PropertyMetadata(null, OnContextChanged));

        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ICScatterChartUC;
            // Each non-null context assignment subscribes again; only the latest subscription
            // reloads.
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
                // A null or empty Id only resets the plot to the blank styled model.
                ReLoadChart(c.Id);
            });
        }
        public async void ReLoadChart(string batchId)
        {
            var version = ++_loadVersion;
            // Clearing first means an error, a stale result or missing ICDis leaves a blank plot
            // instead of the previous batch's chart.
            SetDefaultOxyStyle(PART_PlotViewDis);
            if (string.IsNullOrEmpty(batchId))
                return;
            // The catch is needed because an async void method cannot pass exceptions to its
            // caller. Any failure here is shown in an error dialog.
            try
            {
                var icInfos = await Context.FactorAnalysisService.GetICInfos(batchId);
                if (version != _loadVersion)
                    return;
                if (icInfos.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icInfos.ErrorInfo);
                    return;
                }

                // When ICDis is null, the blank plot stays and no message appears.
                if (PART_PlotViewDis != null &&
                    icInfos.Data.ICDis != null)
                {
                    PART_PlotViewDis.Model = OxyPlotHelper.Instance.GetColumnAndLineChartModel(icInfos.Data.ICDis, ChartBackground, ChartForeground, ChartColumnBrush, ChartColumnLineBrush);
                    // The controller is set only together with a drawn chart. Until then the view
                    // keeps whatever controller it already had.
                    PART_PlotViewDis.Controller = defaultController;
                }
            }
            catch (Exception ex)
            {
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }

        private void SetDefaultOxyStyle(OxyPlot.Wpf.PlotView plotView)
        {
            var resultModel = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(resultModel, ChartBackground, ChartForeground, ChartGridLineBrush);
            plotView.Model = resultModel;
        }
    }
}
