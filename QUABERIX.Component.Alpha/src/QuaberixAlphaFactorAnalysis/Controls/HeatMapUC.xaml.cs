/*
 * Shows an OxyPlot heat map with its category labels drawn outside the plot, in scrollable lists
 * bound to AxisXItemSouces and AxisYItemSouces, plus a ColorAxisUC legend. The Loaded handler
 * finds plotView, the axis grid and the two label ScrollViewers. SetPlotModel then strips the
 * model's margins, hides every OxyPlot axis, copies the category labels and adds the legend. Next
 * it sizes the plot view: when there are many categories, the plot view is made larger than the
 * control so it scrolls. Scroll handlers copy the main viewer's offsets to the label viewers, and
 * size changes recompute the per-label width and height that the labels use.
 */
using QUABERIX.Component.Alpha.Common.Helper;
using static QUABERIX.Component.Alpha.Common.Helper.OxyPlotHelper;
using QUABERIX.Core;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Wpf = OxyPlot.Wpf;


namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Controls
{
    /// <summary>
    /// HeatMapUC.xaml 的交互逻辑
    /// </summary>
    public partial class HeatMapUC : UserControl, INotifyPropertyChanged
    {
        public ObservableCollection<string> AxisYItemSouces { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<string> AxisXItemSouces { get; set; } = new ObservableCollection<string>();
        public Wpf.PlotView plotView;

        /// <summary>
        /// Each layout property here raises PropertyChanged only when its value actually changes.
        /// </summary>
        private double _AxisYItemHeight = 40;
        /// <summary>
        /// y轴子项最小高度
        /// </summary>
        public double AxisYItemHeight
        {
            get { return _AxisYItemHeight; }
            set
            {
                if (_AxisYItemHeight != value)
                {
                    _AxisYItemHeight = value;
                    Notify("AxisYItemHeight");
                }
            }
        }
        private double _AxisXItemWidth = 40;
        /// <summary>
        /// x轴子项最小宽度
        /// </summary>
        public double AxisXItemWidth
        {
            get { return _AxisXItemWidth; }
            set
            {
                if (_AxisXItemWidth != value)
                {
                    _AxisXItemWidth = value;
                    Notify("AxisXItemWidth");
                }
            }
        }

        private double _AxisYHeight = 40;
        /// <summary>
        /// y轴最小高度
        /// </summary>
        public double AxisYHeight
        {
            get { return _AxisYHeight; }
            set
            {
                if (_AxisYHeight != value)
                {
                    _AxisYHeight = value;
                    Notify("AxisYHeight");
                }
            }
        }
        private double _AxisXWidth = 40;
        /// <summary>
        /// x轴最小宽度
        /// </summary>
        public double AxisXWidth
        {
            get { return _AxisXWidth; }
            set
            {
                if (_AxisXWidth != value)
                {
                    _AxisXWidth = value;
                    Notify("AxisXWidth");
                }
            }
        }

        private double _AxisXYLength = 50;
        /// <summary>
        /// x与y轴的边距
        /// </summary>
        public double AxisXYLength
        {
            get { return _AxisXYLength; }
            set
            {
                if (_AxisXYLength != value)
                {
                    _AxisXYLength = value;
                    Notify("AxisXYLength");
                }
            }
        }

        private Brush _FontForeground = null;
        /// <summary>
        /// 字体颜色
        /// </summary>
        public Brush FontForeground
        {
            get { return _FontForeground; }
            set
            {
                if (_FontForeground != value)
                {
                    _FontForeground = value;
                    Notify("FontForeground");
                }
            }
        }


        private Brush _HeatMapUCBackground = null;
        /// <summary>
        /// 页面背景颜色
        /// </summary>
        public Brush HeatMapUCBackground
        {
            get { return _HeatMapUCBackground; }
            set
            {
                if (_HeatMapUCBackground != value)
                {
                    _HeatMapUCBackground = value;
                    Notify("HeatMapUCBackground");
                }
            }
        }


        /// <summary>
        /// _threshold is both the margin taken from the grid height for the legend and the floor
        /// for computed plot sizes; _minHeight is the floor for the legend height.
        /// </summary>
        private double _threshold = 30;
        private double _minHeight = 30;

        private ColorAxisUC colorAxisUC;
        private Grid axisGrd = null;
        public HeatMapUC()
        {
            InitializeComponent();
            this.Loaded += HeatMapUC_Loaded;
            this.SizeChanged += HeatMapUC_SizeChanged;
        }

        private void HeatMapUC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (colorAxisUC != null)
            {
                // With a grid height of 300 the legend gets 270. With a grid height of 50 the
                // result, 20, is under the floor, so it gets 30.
                colorAxisUC.Height = grd.ActualHeight - _threshold < _minHeight ? _minHeight : grd.ActualHeight - _threshold;
            }
        }

        /// <summary>
        /// Found by element name during Loaded and used to keep the label lists in step with the
        /// plot's scrolling.
        /// </summary>
        public ScrollViewer leftScrollViewer;
        public ScrollViewer bottomScrollViewer;
        /// <summary>
        /// Each lookup runs only while its field is still null, so reloading the control does not
        /// search the visual tree again.
        /// </summary>
        private void HeatMapUC_Loaded(object sender, RoutedEventArgs e)
        {
            plotView = PART_PlotViewMap;
            if (axisGrd == null)
            {
                axisGrd = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<Grid>(this, "PART_AxisGrd");
            }
            if (leftScrollViewer == null)
            {
                leftScrollViewer = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ScrollViewer>(this, "AxisYScrollViewer");
            }
            if (bottomScrollViewer == null)
            {
                bottomScrollViewer = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<ScrollViewer>(this, "AxisXScrollViewer");
            }
        }

        /// <summary>
        /// Expects Loaded to have run and plotView to show this model already, because the sizing
        /// step reads plotView.Model and the legend is added to axisGrd.
        /// </summary>
        public void SetPlotModel(PlotModel model)
        {
            if (model == null)
                return;
            model.PlotMargins = new OxyThickness(0, 0, 0, 0);
            model.LegendMargin = 0;
            model.PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0);
            model.Padding = new OxyThickness(0, 0, 0, 0);
            model.TitlePadding = 0;
            // Matches the exact type, so a subclass of AlphaHeatMapSeries is not picked up and the
            // method returns early.
            AlphaHeatMapSeries heatMapSeries = model.Series.FirstOrDefault(p => p.GetType() == typeof(AlphaHeatMapSeries)) as AlphaHeatMapSeries;
            if (heatMapSeries == null)
                return;

            FontForeground = Wpf.ConverterExtensions.ToBrush(heatMapSeries.TextColor);
            HeatMapUCBackground = Wpf.ConverterExtensions.ToBrush(heatMapSeries.PlotModel.Background);

            int xMax = heatMapSeries.Data.GetLength(0);
            int yMax = heatMapSeries.Data.GetLength(1);
            // Spacing between cell centers: with X0 0, X1 9 and 10 columns, each cell is 1 wide.
            double gridWidth = (heatMapSeries.X1 - heatMapSeries.X0) / (xMax - 1);
            double gridHeight = (heatMapSeries.Y1 - heatMapSeries.Y0) / (yMax - 1);

            foreach (var axis in model.Axes.ToList())
            {
                if (axis.IsXyAxis())
                {
                    if (!axis.IsHorizontal())
                    {
                        // Each vertical or horizontal XY axis is expected to be a CategoryAxis,
                        // because its Minimum and ItemsSource are used with no null check.
                        var axisY = axis as CategoryAxis;
                        // Widens the range by half a cell on each side so the edge cells show in
                        // full. With Y0 0, Y1 4 and 5 rows, the range becomes -0.5 to 4.5.
                        axisY.Minimum = heatMapSeries.Y0 - gridHeight / 2;
                        axisY.Maximum = heatMapSeries.Y1 + gridHeight / 2;
                        AxisYItemSouces.Clear();
                        foreach(var item in axisY.ItemsSource)
                        {
                            // Inserting at the front reverses the order, so the first category
                            // ends up at the bottom of the top-to-bottom label list, as on an
                            // upward axis.
                            AxisYItemSouces.Insert(0, item.ToString());
                        }
                    }
                    else
                    {
                        var axisX = axis as CategoryAxis;
                        axisX.Minimum = heatMapSeries.X0 - gridWidth / 2;
                        axisX.Maximum = heatMapSeries.X1 + gridWidth / 2;
                        AxisXItemSouces.Clear();
                        foreach (var item in axisX.ItemsSource)
                        {
                            AxisXItemSouces.Add(item.ToString());
                        }
                    }
                }
                // Every axis is hidden, the color axis included, because this control draws the
                // labels and the legend itself.
                axis.IsAxisVisible = false;
                if (axis.GetType() == typeof(MyLinearColorAxis))
                {
                    AddColorAxis(axis as MyLinearColorAxis);
                }
            }
            SetPlotViewScrollView();
        }

        /// <summary>
        /// Removes any earlier legend first so that at most one is shown. A null axItem only
        /// removes it.
        /// </summary>
        internal   void AddColorAxis(MyLinearColorAxis axItem)
        {
            if(colorAxisUC != null && axisGrd.Children.Contains(colorAxisUC))
            {
                axisGrd.Children.Remove(colorAxisUC);
            }
            if(axItem != null)
            {
                colorAxisUC = new ColorAxisUC(axItem);
                // Uses the same height rule as the size-change handler.
                colorAxisUC.Height = grd.ActualHeight - _threshold < _minHeight ? _minHeight : grd.ActualHeight - _threshold;
                axisGrd.Children.Add(colorAxisUC);
            }
        }
        internal void RemoveColorAxis()
        {
            if (colorAxisUC != null && axisGrd.Children.Contains(colorAxisUC))
            {
                axisGrd.Children.Remove(colorAxisUC);
            }
        }
        private void SetPlotViewScrollView()
        {
            // The axis placed on the left is treated as the row axis. Its items are cast to string
            // when counted, so items of another type throw at that point.
            var yCategoryAxis = plotView.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Left) as CategoryAxis;
            if (yCategoryAxis != null)
            {
                var listY = yCategoryAxis.ItemsSource.Cast<string>();
                // More than 4 rows gives each row 40 units plus 200 and lets the view scroll, so 5
                // rows give a minimum height of 400. Otherwise the plot fits the grid: a height of
                // 500 gives 500 - 20 - 100 = 380, and the result is never below 30.
                if (listY != null && listY.Count() > 4)
                {
                    plotView.MinHeight = listY.Count() * 40 + 200;
                }
                else
                {
                    plotView.MinHeight = grd.ActualHeight - 20 - _AxisXYLength * 2 < _threshold ? _threshold : grd.ActualHeight - 20 - _AxisXYLength * 2;
                }
            }

            var xCategoryAxis = plotView.Model.Axes.FirstOrDefault(p => p.Position == AxisPosition.Bottom) as CategoryAxis;
            if (xCategoryAxis != null)
            {
                var listX = xCategoryAxis.ItemsSource.Cast<string>();
                // More than 6 columns gives 40 units each plus 500, so 10 columns give 900.
                // Otherwise the same fit-to-grid rule is applied to the width.
                if (listX != null && listX.Count() > 6)
                {
                    plotView.MinWidth = listX.Count() * 40 + 500;
                }
                else
                {
                    plotView.MinWidth = grd.ActualWidth - 20 - _AxisXYLength*2 < _threshold ? _threshold : grd.ActualWidth - 20 - _AxisXYLength*2;
                }
            }

            // The requested size is the control's current size, raised to the minimums just
            // computed.
            var width = this.ActualWidth < plotView.MinWidth ? plotView.MinWidth : this.ActualWidth;
            var height = this.ActualHeight < plotView.MinHeight ? plotView.MinHeight : this.ActualHeight;
            Size size= new Size(width,height);
            SetPlotViewMap(size);
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroller = sender as ScrollViewer;
            if (scroller != null && bottomScrollViewer != null && leftScrollViewer != null)
            {
                // Moves the label lists by the main viewer's offsets so labels stay aligned with
                // the cells.
                bottomScrollViewer.ScrollToHorizontalOffset(scroller.ContentHorizontalOffset);
                leftScrollViewer.ScrollToVerticalOffset(scroller.ContentVerticalOffset);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Each time the visible area changes, the plot and label sizes are recomputed.
        /// </summary>
        private void PART_ScrollContentPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var size = e.NewSize;
            SetPlotViewMap(size);
        }

        private void SetPlotViewMap(Size size)
        {
            // ScrollViewer here is the main plot viewer. Its offsets are applied to the label
            // viewers before the resize.
            if (ScrollViewer != null && bottomScrollViewer != null && leftScrollViewer != null)
            {
                bottomScrollViewer.ScrollToHorizontalOffset(ScrollViewer.ContentHorizontalOffset);
                leftScrollViewer.ScrollToVerticalOffset(ScrollViewer.ContentVerticalOffset);
            }
            var width = size.Width < PART_PlotViewMap.MinWidth ? PART_PlotViewMap.MinWidth : size.Width;
            PART_PlotViewMap.Width = width;
            // Divides the width evenly among the column labels: 900 units over 10 labels gives 90
            // each.
            AxisXItemWidth = width / AxisXItemSouces.Count;
            AxisXWidth = width;
            var height = size.Height < PART_PlotViewMap.MinHeight? PART_PlotViewMap.MinHeight: size.Height;
            PART_PlotViewMap.Height = height;
            // Row labels split the plot height the same way, and AxisYHeight matches the plot so
            // both lists scroll together.
            AxisYItemHeight = height / AxisYItemSouces.Count;
            AxisYHeight = height;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }
    }
}
