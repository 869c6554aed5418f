/*
 * Draws a vertical color-scale legend. The legend is an AlphaLinearColorAxis rendered onto a fresh
 * WPF Canvas inside the grid grd. Nothing is drawn when the control is built: the first
 * SizeChanged creates and configures the axis and its render context, and every later SizeChanged
 * clears the grid and renders the same axis again into a new canvas. The colors, range and
 * optional number format come from the constructor arguments or from a MyLinearColorAxis.
 */
using static QUABERIX.Component.Alpha.Common.Helper.OxyPlotHelper;
using OxyPlot;
using OxyPlot.Axes;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Controls
{
    /// <summary>
    /// ColorAxisUC.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAxisUC : UserControl
    {
        /// <summary>
        /// Created on the first size change and kept for every later redraw.
        /// </summary>
        public AlphaLinearColorAxis linearColorAxis1;
        /// <summary>
        /// Swapped for a new instance on each redraw, so every render starts on an empty Canvas.
        /// </summary>
        private AlphaCanvasRenderContext context;
        private OxyRect rect;
        private OxyColor foreground;
        private OxyColor upBrush;
        private OxyColor downBrush;
        private OxyColor tickBrush;
        private MyLinearColorAxis axItem;

        /// <summary>
        /// Smallest width and height, in device-independent units, that is ever passed to
        /// RenderAxis.
        /// </summary>
        private double _threshold = 10;
        private double _maximum;
        private double _minimum;

        /// <summary>
        /// Takes the range as given and leaves axItem null, so the axis keeps its default
        /// StringFormat.
        /// </summary>
        public ColorAxisUC(OxyColor foreground, OxyColor upBrush, OxyColor downBrush, OxyColor tickBrush, double maximum, double minimum)
        {
            InitializeComponent();
            this.foreground = foreground;
            this.upBrush = upBrush;
            this.downBrush = downBrush;
            this.tickBrush = tickBrush;
            this._maximum = maximum;
            this._minimum = minimum;
            this.SizeChanged += AlphaColorAxisUC_SizeChanged;
        }
        /// <summary>
        /// Copies colors, range and format from an existing color axis so the legend matches it.
        /// </summary>
        public ColorAxisUC(MyLinearColorAxis axItem)
        {
            InitializeComponent();
            this.foreground = axItem.TextColor;
            this.upBrush = axItem.HighColor;
            this.downBrush = axItem.LowColor;
            this.tickBrush = axItem.TicklineColor;
            this._maximum = axItem.Maximum;
            this._minimum = axItem.Minimum;
            // Keeps the range from collapsing to zero. For example, Maximum 5 and Minimum 5 become
            // 6 and 4.
            if (this._maximum == this._minimum)
            {
                _maximum += 1;
                _minimum -= 1;
            }
            this.axItem = axItem;
            this.SizeChanged += AlphaColorAxisUC_SizeChanged;
        }

        private void AlphaColorAxisUC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (linearColorAxis1 != null && context != null)
            {
                // Removes the previous canvas so only the newest render stays in the grid.
                grd.Children.Clear();
                context = new AlphaCanvasRenderContext(new Canvas());

                // Width and height are clamped to at least _threshold (10). For example, width 45
                // with right 40 and left 10 gives -5, which becomes 10, so an empty or negative
                // rect never reaches RenderAxis. The width subtracts axisLeft and axisRight.
                rect = new OxyRect(linearColorAxis1.axisLeft,
                    linearColorAxis1.axisTop,
                        e.NewSize.Width - linearColorAxis1.axisRight - linearColorAxis1.axisLeft < _threshold ? _threshold : e.NewSize.Width - linearColorAxis1.axisRight - linearColorAxis1.axisLeft,
                        e.NewSize.Height - linearColorAxis1.axisBottom - linearColorAxis1.axisTop < _threshold ? _threshold : e.NewSize.Height - linearColorAxis1.axisBottom - linearColorAxis1.axisTop
                       );
                linearColorAxis1.RenderAxis(rect, context);
                grd.Children.Add(context.canvas);
            }
            else
            {
                // First size change: context is still null, so the axis is configured here once.
                linearColorAxis1 = new AlphaLinearColorAxis(new Thickness(10, 20, 40, 20));
                linearColorAxis1.HighColor = this.upBrush;
                linearColorAxis1.LowColor = this.downBrush;
                linearColorAxis1.Position = AxisPosition.Right;
                linearColorAxis1.Maximum = this._maximum;
                linearColorAxis1.Minimum = this._minimum;
                linearColorAxis1.IntervalLength = 20;
                // TicklineColor and TextColor are set to foreground here and set again below, so
                // both end up as tickBrush.
                linearColorAxis1.TicklineColor = this.foreground;
                linearColorAxis1.TextColor = this.foreground;
                linearColorAxis1.MinorTicklineColor = OxyColors.Transparent;
                linearColorAxis1.TicklineColor = this.tickBrush;
                linearColorAxis1.TextColor = linearColorAxis1.TicklineColor;
                linearColorAxis1.Font = "微软雅黑";
                linearColorAxis1.FontSize = 12;
                // A custom number format is applied only when the control was built from a
                // MyLinearColorAxis that has a non-empty StringFormat.
                if (axItem != null && !string.IsNullOrEmpty(axItem.StringFormat))
                    linearColorAxis1.StringFormat = axItem.StringFormat;
                linearColorAxis1.MinorTicklineColor = OxyColors.Transparent;

                context = new AlphaCanvasRenderContext(new Canvas());

                // The same clamped rectangle as the redraw branch: each side falls back to
                // _threshold whenever the space left after the axis margins is smaller than that.
                rect = new OxyRect(linearColorAxis1.axisLeft,
                    linearColorAxis1.axisTop,
                        e.NewSize.Width - linearColorAxis1.axisRight - linearColorAxis1.axisLeft < _threshold ? _threshold :  e.NewSize.Width - linearColorAxis1.axisRight - linearColorAxis1.axisLeft,
                        e.NewSize.Height - linearColorAxis1.axisBottom - linearColorAxis1.axisTop < _threshold ? _threshold :  e.NewSize.Height - linearColorAxis1.axisBottom - linearColorAxis1.axisTop
                       );
                linearColorAxis1.RenderAxis(rect, context);
                grd.Children.Add(context.canvas);
            }
        }
    }
}
