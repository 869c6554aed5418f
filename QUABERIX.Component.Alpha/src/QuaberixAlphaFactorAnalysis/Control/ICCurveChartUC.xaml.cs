/*
 * An OxyPlot line chart of IC values for one analysis batch. On first load it shows an empty plot
 * styled with the brush properties. After a Context is set, each ProviderEvent publication reloads
 * the chart for the published model's Id. ReLoadChart resets the plot to that empty style and
 * fetches the IC data asynchronously. It drops responses that a newer reload has superseded, then
 * builds the line model through OxyPlotHelper and attaches the shared hover-tracking controller.
 * Brushes must be set before a reload to affect the plot.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using OxyPlot;
using OxyPlot.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// IC曲线图
    /// </summary>
    public partial class ICCurveChartUC : UserControl
    {
        /// <summary>
        /// Created once in the constructor and reused for every line model, with mouse enter bound
        /// to hover tracking.
        /// </summary>
        private IPlotController alphaController = null;

        public ICCurveChartUC()
        {
            InitializeComponent();

            alphaController = new PlotController();
            alphaController.BindMouseEnter(OxyPlotCommand.AlphaHoverTrack);

            // Loaded can fire again when the control re-enters the visual tree; the flag limits
            // the initial draw to the first time, and an empty id only applies the default style.
            this.Loaded += (s, e) =>
            {
                if (_isLoaded) return;
                _isLoaded = true;

                ReLoadChart(string.Empty);
            };
        }

        #region Property

        #region ChartBackground
        public SolidColorBrush ChartBackground
        {
            get { return (SolidColorBrush)GetValue(ChartBackgroundProperty); }
            set { SetValue(ChartBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ChartBackgroundProperty =
            DependencyProperty.Register("ChartBackground",
                         typeof(SolidColorBrush),
                         typeof(ICCurveChartUC),
                         new PropertyMetadata(null));
        #endregion

        #region ChartForeground
        public SolidColorBrush ChartForeground
        {
            get { return (SolidColorBrush)GetValue(ChartForegroundProperty); }
            set { SetValue(ChartForegroundProperty, value); }
        }

        public static readonly DependencyProperty ChartForegroundProperty =
            DependencyProperty.Register("ChartForeground",
                         typeof(SolidColorBrush),
                         typeof(ICCurveChartUC),
                         new PropertyMetadata(null));
        #endregion

        #region ChartGridLineBrush
        public SolidColorBrush ChartGridLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartGridLineBrushProperty); }
            set { SetValue(ChartGridLineBrushProperty, value); }
        }

        public static readonly DependencyProperty ChartGridLineBrushProperty =
            DependencyProperty.Register("ChartGridLineBrush",
                         typeof(SolidColorBrush),
                         typeof(ICCurveChartUC),
                         new PropertyMetadata(null));
        #endregion

        #region ChartColumnBrush
        /// <summary>
        /// 柱状图柱子填充背景色
        /// </summary>
        public SolidColorBrush ChartColumnBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnBrushProperty); }
            set { SetValue(ChartColumnBrushProperty, value); }
        }

        public static readonly DependencyProperty ChartColumnBrushProperty =
            DependencyProperty.Register("ChartColumnBrush",
                         typeof(SolidColorBrush),
                         typeof(ICCurveChartUC),
                         new PropertyMetadata(null));
        #endregion
        #region ChartColumnLineBrush
        /// <summary>
        /// 柱状图柱子边框色
        /// </summary>
        public SolidColorBrush ChartColumnLineBrush
        {
            get { return (SolidColorBrush)GetValue(ChartColumnLineBrushProperty); }
            set { SetValue(ChartColumnLineBrushProperty, value); }
        }
        public static readonly DependencyProperty ChartColumnLineBrushProperty =
            DependencyProperty.Register("ChartColumnLineBrush",
                         typeof(SolidColorBrush),
                         typeof(ICCurveChartUC),
                         new PropertyMetadata(null));
        #endregion

        #region Context
        /// <summary>
        /// 配置文件与默认样式存储
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context",
                         typeof(FactorAnalysisContext),
                         typeof(ICCurveChartUC),
                         new PropertyMetadata(null,
                             new PropertyChangedCallback(OnContextChanged)));

        /// <summary>
        /// Each non-null Context assignment adds another subscription to the provider event, and
        /// none is ever removed, but only the latest one reloads the chart.
        /// </summary>
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ICCurveChartUC hs)) return;

            if (e.NewValue == null) return;

            hs.RegisterContext();
        }
        /// <summary>
        /// Incremented by each RegisterContext; a subscription runs only while the number it
        /// captured is still the latest.
        /// </summary>
        private int _contextVersion = 0;
        private void RegisterContext()
        {
            // For example, after a second Context the counter is 2, so the first subscription's
            // check of 1 against 2 returns without reloading.
            var version = ++_contextVersion;
            Context.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<FactorAnalysisTestModel>>()
                .Subscribe((c) =>
                {
                    if (version != _contextVersion) return;
                    ReLoadChart(c.Id);
                });
        }
        #endregion
        #endregion
        #region Load

        private bool _isLoaded = false;
        private int _loadVersion = 0;

        /// <summary>重新加载图表</summary>
        public async void ReLoadChart(string batchId)
        {
            // Overlapping reloads: call A takes 1 and call B takes 2; when A's await finishes, 1
            // differs from 2 and A stops, so only the newest batch is drawn.
            var version = ++_loadVersion;
            // The plot is blanked before the id check, so an empty id leaves an empty styled chart
            // and a failed fetch shows no old data.
            SetDefaultOxyStyle(PART_PlotViewLine);
            if (string.IsNullOrEmpty(batchId)) return;
            try
            {
                var icInfos = await Context.FactorAnalysisService.GetICInfos(batchId);
                if (version != _loadVersion) return;

                // On a service error the message is shown and the chart stays in its blank default
                // style.
                if (icInfos.HasError)
                {
                    Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", icInfos.ErrorInfo);
                    return;
                }
                // A missing ICLine leaves the blank chart; the controller is attached only
                // together with a real line model.
                if (PART_PlotViewLine != null && icInfos.Data.ICLine != null)
                {
                    PART_PlotViewLine.Model = OxyPlotHelper.Instance.GetLineChartModel(icInfos.Data.ICLine, ChartBackground, ChartForeground, ChartGridLineBrush, null, null);
                    PART_PlotViewLine.Controller = alphaController;
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown while fetching or building are reported by message; the
                // version check is not applied to them.
                Context.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
            }
        }

        #endregion

        #region Private Function

        /// <summary>设置初始空图风格</summary>
        private void SetDefaultOxyStyle(PlotView plotView)
        {
            // A fresh model is built each time rather than clearing the current one, so the old
            // series disappears with the replaced model.
            var model = new PlotModel();
            OxyPlotHelper.Instance.SetPlotModelStyle(model, ChartBackground, ChartForeground, ChartGridLineBrush);
            plotView.Model = model;
        }
        #endregion
    }
}
