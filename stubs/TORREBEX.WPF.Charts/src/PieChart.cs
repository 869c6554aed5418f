// Stand-in for LiveCharts 0.9's PieChart (carried by the program as TORREBEX.WPF.Charts): draws each series' values as
// slices of one pie with WPF's drawing context, with the labels that the series' LabelPoint gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TORREBEX.WPF.Charts
{
    public class PieChart : Control
    {
        private SeriesCollection _series = new SeriesCollection();

        public SeriesCollection Series
        {
            get { return _series; }
            set
            {
                _series = value ?? new SeriesCollection();
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var slices = new List<KeyValuePair<PieSeries, double>>();
            foreach (var series in _series)
            {
                if (series.Values == null) continue;
                slices.AddRange(series.Values.GetPoints().Select(v => new KeyValuePair<PieSeries, double>(series, Math.Max(0, v))));
            }
            double total = slices.Sum(s => s.Value);
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - slices.Select(s => s.Key.PushOut).DefaultIfEmpty(0).Max();
            if (total <= 0 || radius <= 0) return;

            var centre = new Point(ActualWidth / 2, ActualHeight / 2);
            double start = -90;
            foreach (var slice in slices)
            {
                double sweep = slice.Value / total * 360;
                double middle = (start + sweep / 2) * Math.PI / 180;
                var offset = new Vector(Math.Cos(middle), Math.Sin(middle)) * slice.Key.PushOut;
                var pen = slice.Key.StrokeThickness > 0 ? new Pen(slice.Key.Stroke ?? Brushes.White, slice.Key.StrokeThickness) : null;
                drawingContext.DrawGeometry(slice.Key.Fill ?? Brushes.Gray, pen, Wedge(centre + offset, radius, start, sweep));

                if (slice.Key.DataLabels && slice.Key.LabelPoint != null)
                {
                    var text = slice.Key.LabelPoint(new ChartPoint { Y = slice.Value, Participation = slice.Value / total });
                    if (!string.IsNullOrEmpty(text))
                    {
                        var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                            slice.Key.FontSize, slice.Key.Foreground ?? Foreground ?? Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                        double distance = slice.Key.LabelPosition == PieLabelPosition.InsideSlice ? radius * 0.6 : radius + formatted.Width / 2 + 4;
                        var at = centre + offset + new Vector(Math.Cos(middle), Math.Sin(middle)) * distance;
                        drawingContext.DrawText(formatted, new Point(at.X - formatted.Width / 2, at.Y - formatted.Height / 2));
                    }
                }
                start += sweep;
            }
        }

        private static Geometry Wedge(Point centre, double radius, double startDegrees, double sweepDegrees)
        {
            if (sweepDegrees >= 359.999)
            {
                return new EllipseGeometry(centre, radius, radius);
            }
            Func<double, Point> at = d => new Point(centre.X + radius * Math.Cos(d * Math.PI / 180), centre.Y + radius * Math.Sin(d * Math.PI / 180));
            var figure = new PathFigure { StartPoint = centre, IsClosed = true };
            figure.Segments.Add(new LineSegment(at(startDegrees), true));
            figure.Segments.Add(new ArcSegment(at(startDegrees + sweepDegrees), new Size(radius, radius), 0, sweepDegrees > 180, SweepDirection.Clockwise, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }
    }
}
