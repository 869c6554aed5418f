using OxyPlot;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using OxyPlot.Wpf;
using HorizontalAlignment = OxyPlot.HorizontalAlignment;
using VerticalAlignment = OxyPlot.VerticalAlignment;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Controls
{
    /// <summary>
    /// OxyPlot render context that adds WPF shapes and text blocks to a Canvas.
    /// </summary>
    public class AlphaCanvasRenderContext : RenderContextBase
    {
        public readonly Canvas canvas;

        public AlphaCanvasRenderContext(Canvas canvas)
        {
            this.canvas = canvas;
            RendersToScreen = true;
        }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
                return;
            var line = new Polyline { Stroke = stroke.ToBrush(), StrokeThickness = thickness, Points = ToPoints(points) };
            if (dashArray != null)
                line.StrokeDashArray = new DoubleCollection(dashArray);
            canvas.Children.Add(line);
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count < 2)
                return;
            var polygon = new Polygon { Fill = fill.IsVisible() ? fill.ToBrush() : null, Points = ToPoints(points) };
            if (stroke.IsVisible() && thickness > 0)
            {
                polygon.Stroke = stroke.ToBrush();
                polygon.StrokeThickness = thickness;
            }
            canvas.Children.Add(polygon);
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate,
            HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
                return;
            var textBlock = new TextBlock { Text = text, Foreground = fill.ToBrush() };
            if (fontFamily != null)
                textBlock.FontFamily = new FontFamily(fontFamily);
            if (fontSize > 0)
                textBlock.FontSize = fontSize;
            textBlock.FontWeight = FontWeight.FromOpenTypeWeight((int)Math.Max(1, Math.Min(999, fontWeight)));
            var size = MeasureText(text, fontFamily, fontSize, fontWeight);
            double dx = halign == HorizontalAlignment.Center ? -size.Width / 2 : halign == HorizontalAlignment.Right ? -size.Width : 0;
            double dy = valign == VerticalAlignment.Middle ? -size.Height / 2 : valign == VerticalAlignment.Bottom ? -size.Height : 0;
            var transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform(dx, dy));
            transform.Children.Add(new RotateTransform(rotate));
            transform.Children.Add(new TranslateTransform(p.X, p.Y));
            textBlock.RenderTransform = transform;
            canvas.Children.Add(textBlock);
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
                return OxySize.Empty;
            var typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal,
                FontWeight.FromOpenTypeWeight((int)Math.Max(1, Math.Min(999, fontWeight))), FontStretches.Normal);
            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize > 0 ? fontSize : 12, Brushes.Black);
            return new OxySize(formatted.Width, formatted.Height);
        }

        private static PointCollection ToPoints(IList<ScreenPoint> points)
        {
            return new PointCollection(points.Select(p => new Point(p.X, p.Y)));
        }
    }
}
