/*
 * Shows a batch's IC over time as a column chart in an OxyPlot view with hover tracking. A Context
 * assignment subscribes to provider events, and each event's model Id becomes the batch passed to
 * ReLoadChart. That method blanks the view with a styled empty model, awaits the IC info, and
 * draws its ICTime data in the column brush. Version counters let only the newest subscription and
 * the newest load reach the view.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using OxyPlot;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    public partial class ICTimeDecChartUC : UserControl
    {
        /// <summary>
        /// The brushes have no change callback. Their values are read when a model is built, so a
        /// change shows up only after the next reload.
        /// </summary>
        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground", typeof(SolidColorBrush), typeof(ICTimeDecChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground", typeof(SolidColorBrush), typeof(ICTimeDecChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartGridLineBrushProperty =
          DependencyProperty.Register("ChartGridLineBrush", typeof(SolidColorBrush), typeof(ICTimeDecChartUC), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartColumnBrushProperty =
        DependencyProperty.Register("ChartColumnBrush", typeof(SolidColorBrush), typeof(ICTimeDecChartUC), new PropertyMetadata(null));

        /// <summary>
        /// Unused by this control's drawing: ICTime is drawn with the column brush alone.
        /// </summary>
        public static readonly DependencyProperty ChartColumnLineBrushProperty =
        DependencyProperty.Register("ChartColumnLineBrush", typeof(SolidColorBrush), typeof(ICTimeDecChartUC), new PropertyMetadata(null));

        /// <summary>
        /// Starts from OxyPlot's default bindings, and mouse-enter hover tracking is added on top,
        /// so the tracker follows the pointer over the columns.
        /// </summary>
        private IPlotController defaultController;

        /// <summary>
        /// Stops later Loaded events, raised when the control is re-attached to the visual tree,
        /// from resetting the plot again.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Each ReLoadChart captures the next value. After the await, a call whose value no longer
        /// equals the field has been replaced, so it skips the error dialog and drawing. Example:
        /// captured 5 while the field is now 6 means it returns.
        /// </summary>
        private int _loadVersion = 0;

        public ICTimeDecChartUC()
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
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(ICTimeDecChartUC), new PropertyMetadata(null, OnContextChanged));

        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ICTimeDecChartUC;
            // Each non-null context adds a subscription; earlier ones stay but no longer reload.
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
                // A null or empty Id ends after the reset, leaving a blank plot.
                ReLoadChart(c.Id);
            });
        }
        public async void ReLoadChart(string batchId)
        {
            var version = ++_loadVersion;
            // The old chart is removed before fetching, so a stale, failed or empty result never
            // leaves the previous batch on screen.
            SetDefaultOxyStyle(PART_PlotViewTime);
            if (string.IsNullOrEmpty(batchId))
                return;
            // An exception from an async void method cannot reach the caller and would be raised
            // on the synchronization context. It is reported in an error dialog instead.
            try
            {
                var icInfos = await Context.FactorAnalysisService.GetICInfos(batchId);
                if (version != _loadVersion) return;
                if (icInfos.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icInfos.ErrorInfo);
                    return;
                }

                // A null ICTime keeps the blank plot without any message.
                if (PART_PlotViewTime != null &&
                    icInfos.Data.ICTime != null)
                {
                    PART_PlotViewTime.Model = OxyPlotHelper.Instance.GetColumnChartModel(icInfos.Data.ICTime, ChartBackground, ChartForeground, ChartColumnBrush);
                    PART_PlotViewTime.Controller = defaultController;
                }
            }
            catch (Exception ex)
            {
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }

        /// <summary>
        /// Creates a new, styled, empty PlotModel for the given view, which replaces whatever model
        /// it showed.
        /// </summary>
        private void SetDefaultOxyStyle(OxyPlot.Wpf.PlotView plotView)
        {
            var resultModel = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(resultModel, ChartBackground, ChartForeground, ChartGridLineBrush);
            plotView.Model = resultModel;
        }
    }
}
