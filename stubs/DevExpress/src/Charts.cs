// Stand-in for DevExpress WPF (DevExpress.Xpf.Charts): an XY chart that draws its line and bar series in panes, on WPF's DrawingContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public enum ScaleType { Auto, Qualitative, Numerical, DateTime }
    public enum DateTimeMeasureUnit { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
    public enum DateTimeGridAlignment { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
    public enum VerticalPosition { TopOutside, Top, Center, Bottom, BottomOutside }
    public enum HorizontalPosition { LeftOutside, Left, Center, Right, RightOutside }

    /// <summary>A collection that raises one reset, instead of a change per item, between BeginInit and EndInit.</summary>
    public class ChartDependencyObjectCollection<T> : ObservableCollection<T>, ISupportInitialize
    {
        bool initializing;

        public void BeginInit() => initializing = true;

        public void EndInit()
        {
            initializing = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList()) Items.Add(item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!initializing) base.OnCollectionChanged(e);
        }
    }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, double value) { Argument = argument; Value = value; }
        internal object Argument { get; }
        internal double Value { get; }
    }

    public class SeriesPointCollection : ChartDependencyObjectCollection<SeriesPoint> { }

    /// <summary>Base of the chart's elements: a logical child of its owner, so bindings by ElementName reach the view's names.</summary>
    public abstract class ChartElement : FrameworkContentElement
    {
        readonly List<object> children = new List<object>();

        internal void Adopt(object child)
        {
            if (child == null || children.Contains(child)) return;
            children.Add(child);
            AddLogicalChild(child);
        }

        protected override IEnumerator LogicalChildren => children.GetEnumerator();
    }

    public class Pane : ChartElement { }

    public abstract class Axis2D : ChartElement { }

    public class SecondaryAxisY2D : Axis2D { }

    public class AxisLabel
    {
        public bool Staggered { get; set; }
        public double Angle { get; set; }
    }

    public class ManualDateTimeScaleOptions
    {
        public DateTimeMeasureUnit MeasureUnit { get; set; } = DateTimeMeasureUnit.Day;
        public DateTimeGridAlignment GridAlignment { get; set; } = DateTimeGridAlignment.Day;
    }

    public class AxisX2D : Axis2D
    {
        public AxisLabel Label { get; set; }
        public ManualDateTimeScaleOptions DateTimeScaleOptions { get; set; }
    }

    public class Legend
    {
        public VerticalPosition VerticalPosition { get; set; } = VerticalPosition.Top;
        public HorizontalPosition HorizontalPosition { get; set; } = HorizontalPosition.Right;
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public Brush Background { get; set; }
    }

    public abstract class Series : ChartElement
    {
        protected Series() { Points.CollectionChanged += (s, e) => Diagram?.Chart?.InvalidateVisual(); }
        public string DisplayName { get; set; }
        public ScaleType ArgumentScaleType { get; set; }
        public SeriesPointCollection Points { get; } = new SeriesPointCollection();
        internal Diagram Diagram { get; set; }
    }

    public class LineSeries2D : Series { }

    public class BarSideBySideSeries2D : Series { }

    public class SeriesCollection : ObservableCollection<Series> { }

    [ContentProperty("Series")]
    public abstract class Diagram : ChartElement
    {
        protected Diagram()
        {
            Series.CollectionChanged += (s, e) =>
            {
                foreach (var series in Series) { series.Diagram = this; Adopt(series); }
                Chart?.InvalidateVisual();
            };
        }

        public SeriesCollection Series { get; } = new SeriesCollection();
        internal ChartControl Chart { get; set; }
    }

    public class XYDiagram2D : Diagram
    {
        public static readonly DependencyProperty SeriesPaneProperty = DependencyProperty.RegisterAttached("SeriesPane", typeof(Pane), typeof(XYDiagram2D), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty SeriesAxisYProperty = DependencyProperty.RegisterAttached("SeriesAxisY", typeof(Axis2D), typeof(XYDiagram2D), new PropertyMetadata(null, Redraw));

        Pane defaultPane = new Pane();
        AxisX2D axisX = new AxisX2D();

        public XYDiagram2D()
        {
            Panes.CollectionChanged += (s, e) => { foreach (var pane in Panes) Adopt(pane); };
            SecondaryAxesY.CollectionChanged += (s, e) => { foreach (var axis in SecondaryAxesY) Adopt(axis); };
        }

        public static Pane GetSeriesPane(Series series) => (Pane)series.GetValue(SeriesPaneProperty);
        public static void SetSeriesPane(Series series, Pane value) => series.SetValue(SeriesPaneProperty, value);
        public static Axis2D GetSeriesAxisY(Series series) => (Axis2D)series.GetValue(SeriesAxisYProperty);
        public static void SetSeriesAxisY(Series series, Axis2D value) => series.SetValue(SeriesAxisYProperty, value);

        static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Series)?.Diagram?.Chart?.InvalidateVisual();

        public Pane DefaultPane { get => defaultPane; set { defaultPane = value; Adopt(value); } }
        public ObservableCollection<Pane> Panes { get; } = new ObservableCollection<Pane>();
        public ObservableCollection<SecondaryAxisY2D> SecondaryAxesY { get; } = new ObservableCollection<SecondaryAxisY2D>();
        public AxisX2D AxisX { get => axisX; set { axisX = value; Adopt(value); } }
    }

    /// <summary>Draws its diagram's series: one band per pane, lines as polylines, side-by-side bars, a shared argument axis.</summary>
    [ContentProperty("Diagram")]
    public class ChartControl : Control
    {
        static readonly Brush[] Palette = new[] { "#FF4F81BD", "#FFC0504D", "#FF9BBB59", "#FF8064A2", "#FF4BACC6", "#FFF79646", "#FF2C4D75", "#FF772C2A" }
            .Select(c => (Brush)new BrushConverter().ConvertFromString(c)).ToArray();

        Diagram diagram;

        public Diagram Diagram
        {
            get => diagram;
            set
            {
                if (diagram != null) { RemoveLogicalChild(diagram); diagram.Chart = null; }
                diagram = value;
                if (diagram != null) { diagram.Chart = this; AddLogicalChild(diagram); }
                InvalidateVisual();
            }
        }

        public Legend Legend { get; set; }

        protected override IEnumerator LogicalChildren => (diagram == null ? new object[0] : new object[] { diagram }).GetEnumerator();

        protected override Size MeasureOverride(Size constraint) => new Size(double.IsInfinity(constraint.Width) ? 300 : constraint.Width, double.IsInfinity(constraint.Height) ? 200 : constraint.Height);

        FormattedText Text(string text, Brush brush) => new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, brush ?? Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);

        static double ToNumber(object argument) => argument is DateTime time ? time.ToOADate() : Convert.ToDouble(argument, CultureInfo.InvariantCulture);

        protected override void OnRender(DrawingContext dc)
        {
            if (Background != null) dc.DrawRectangle(Background, null, new Rect(RenderSize));
            var series = (diagram?.Series ?? new SeriesCollection()).ToList();
            if (series.Count == 0 || RenderSize.Width < 60 || RenderSize.Height < 40) return;
            var xy = diagram as XYDiagram2D;
            var foreground = Foreground;
            var area = new Rect(50, 8, Math.Max(1, RenderSize.Width - 100), Math.Max(1, RenderSize.Height - 36));
            if (Legend != null) area = DrawLegend(dc, series, area, foreground);

            // The argument axis: text arguments are placed by their order of first appearance, others by value.
            var arguments = series.SelectMany(s => s.Points).Select(p => p.Argument).Where(a => a != null).ToList();
            var qualitative = arguments.Any(a => a is string) || series.Any(s => s.ArgumentScaleType == ScaleType.Qualitative);
            var categories = qualitative ? arguments.Select(a => a.ToString()).Distinct().ToList() : null;
            Func<object, double> position = qualitative ? (a => categories.IndexOf(a.ToString())) : ToNumber;
            var xs = arguments.Select(position).ToList();
            if (xs.Count == 0) return;
            double xMin = xs.Min(), xMax = xs.Max(), slots = qualitative ? categories.Count : xs.Distinct().Count();
            double step = (area.Width / Math.Max(1, slots));
            Func<double, double> toX = x => xMax == xMin ? area.Left + area.Width / 2 : area.Left + step / 2 + (x - xMin) / (xMax - xMin) * (area.Width - step);

            // One band per pane that holds a series, from the default pane down.
            Func<Series, Pane> paneOf = s => xy == null ? null : XYDiagram2D.GetSeriesPane(s) ?? xy.DefaultPane;
            var used = new[] { xy?.DefaultPane }.Concat(xy?.Panes ?? Enumerable.Empty<Pane>()).Concat(series.Select(paneOf)).Distinct().Where(p => series.Any(s => paneOf(s) == p)).ToList();
            double bandHeight = area.Height / used.Count;
            var axisPen = new Pen(Brushes.Gray, 1);
            for (int b = 0; b < used.Count; b++)
            {
                var band = new Rect(area.Left, area.Top + b * bandHeight, area.Width, bandHeight - 6);
                dc.DrawRectangle(null, axisPen, band);
                var inPane = series.Where(s => paneOf(s) == used[b]).ToList();
                foreach (var group in inPane.GroupBy(s => xy == null ? null : XYDiagram2D.GetSeriesAxisY(s)))
                {
                    var values = group.SelectMany(s => s.Points).Select(p => p.Value).ToList();
                    if (group.OfType<BarSideBySideSeries2D>().Any()) values.Add(0);
                    if (values.Count == 0) continue;
                    double yMin = values.Min(), yMax = values.Max();
                    if (yMax == yMin) { yMax += 1; yMin -= 1; }
                    Func<double, double> toY = v => band.Bottom - (v - yMin) / (yMax - yMin) * band.Height;
                    var labelX = group.Key == null ? band.Left - 4 : band.Right + 4;
                    foreach (var v in new[] { yMin, yMax })
                    {
                        var label = Text(v.ToString("0.##", CultureInfo.CurrentCulture), foreground);
                        dc.DrawText(label, new Point(group.Key == null ? labelX - label.Width : labelX, toY(v) - label.Height / 2));
                    }
                    var bars = group.OfType<BarSideBySideSeries2D>().ToList();
                    foreach (var s in group)
                    {
                        var brush = Palette[series.IndexOf(s) % Palette.Length];
                        if (s is BarSideBySideSeries2D)
                        {
                            double width = step / (bars.Count + 1), offset = (bars.IndexOf((BarSideBySideSeries2D)s) - bars.Count / 2.0) * width;
                            foreach (var p in s.Points.Where(p => p.Argument != null))
                            {
                                double x = toX(position(p.Argument)) + offset, y0 = toY(0), y1 = toY(p.Value);
                                dc.DrawRectangle(brush, null, new Rect(x, Math.Min(y0, y1), Math.Max(1, width), Math.Abs(y1 - y0)));
                            }
                        }
                        else
                        {
                            var points = s.Points.Where(p => p.Argument != null).Select(p => new Point(toX(position(p.Argument)), toY(p.Value))).ToList();
                            if (points.Count == 0) continue;
                            var geometry = new StreamGeometry();
                            using (var context = geometry.Open())
                            {
                                context.BeginFigure(points[0], false, false);
                                context.PolyLineTo(points.Skip(1).ToList(), true, false);
                            }
                            dc.DrawGeometry(null, new Pen(brush, 1.5), geometry);
                        }
                    }
                }
            }
            DrawArguments(dc, arguments, area, foreground, toX, position, qualitative);
        }

        void DrawArguments(DrawingContext dc, List<object> arguments, Rect area, Brush foreground, Func<double, double> toX, Func<object, double> position, bool qualitative)
        {
            var axis = (diagram as XYDiagram2D)?.AxisX;
            var unit = axis?.DateTimeScaleOptions?.MeasureUnit ?? DateTimeMeasureUnit.Day;
            var format = unit <= DateTimeMeasureUnit.Second ? "HH:mm:ss" : unit <= DateTimeMeasureUnit.Hour ? "HH:mm" : "yyyy-MM-dd";
            var distinct = arguments.GroupBy(position).Select(g => g.First()).OrderBy(position).ToList();
            int every = Math.Max(1, distinct.Count / 6);
            for (int i = 0; i < distinct.Count; i += every)
            {
                var a = distinct[i];
                var label = Text(a is DateTime time ? time.ToString(format, CultureInfo.CurrentCulture) : Convert.ToString(a, CultureInfo.CurrentCulture), foreground);
                var y = area.Bottom + 2 + (axis?.Label?.Staggered == true && (i / every) % 2 == 1 ? label.Height : 0);
                var at = new Point(toX(position(a)) - label.Width / 2, y);
                if (axis?.Label != null && axis.Label.Angle != 0) dc.PushTransform(new RotateTransform(axis.Label.Angle, at.X + label.Width / 2, y));
                dc.DrawText(label, at);
                if (axis?.Label != null && axis.Label.Angle != 0) dc.Pop();
            }
        }

        Rect DrawLegend(DrawingContext dc, List<Series> series, Rect area, Brush foreground)
        {
            var labels = series.Select(s => Text(s.DisplayName ?? "", foreground)).ToList();
            bool horizontal = Legend.Orientation == Orientation.Horizontal;
            double width = horizontal ? labels.Sum(l => l.Width + 22) : labels.Max(l => l.Width) + 22, height = horizontal ? 16 : labels.Count * 16;
            bool top = Legend.VerticalPosition <= VerticalPosition.Top;
            double x = Legend.HorizontalPosition >= HorizontalPosition.Right ? area.Right - width : Legend.HorizontalPosition == HorizontalPosition.Center ? area.Left + (area.Width - width) / 2 : area.Left;
            double y = top ? area.Top : area.Bottom - height;
            if (Legend.Background != null) dc.DrawRectangle(Legend.Background, null, new Rect(x, y, width, height));
            for (int i = 0; i < labels.Count; i++)
            {
                dc.DrawRectangle(Palette[i % Palette.Length], null, new Rect(x + 2, y + 4, 10, 10));
                dc.DrawText(labels[i], new Point(x + 16, y));
                if (horizontal) x += labels[i].Width + 22; else y += 16;
            }
            return Legend.VerticalPosition == VerticalPosition.TopOutside ? new Rect(area.Left, area.Top + height + 4, area.Width, Math.Max(1, area.Height - height - 4))
                : Legend.VerticalPosition == VerticalPosition.BottomOutside ? new Rect(area.Left, area.Top, area.Width, Math.Max(1, area.Height - height - 4)) : area;
        }
    }
}
