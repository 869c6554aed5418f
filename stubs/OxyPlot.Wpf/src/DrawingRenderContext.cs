// Stand-in for OxyPlot.Wpf's rendering: an OxyPlot render context that draws on a WPF DrawingContext, and the colour conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    internal class DrawingRenderContext : RenderContextBase
    {
        private readonly DrawingContext dc;
        private bool clipped;

        public DrawingRenderContext(DrawingContext dc)
        {
            this.dc = dc;
            RendersToScreen = true;
        }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
                return;
            dc.DrawGeometry(null, Pen(stroke, thickness, dashArray, lineJoin), Geometry(points, false));
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count < 2)
                return;
            Pen pen = stroke.IsVisible() && thickness > 0 ? Pen(stroke, thickness, dashArray, lineJoin) : null;
            Brush brush = fill.IsVisible() ? fill.ToBrush() : null;
            if (pen != null || brush != null)
                dc.DrawGeometry(brush, pen, Geometry(points, true));
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate,
            HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
                return;
            FormattedText formatted = Format(text, fontFamily, fontSize, fontWeight, fill.ToBrush());
            if (maxSize.HasValue)
            {
                formatted.MaxTextWidth = Math.Max(1, maxSize.Value.Width);
                formatted.MaxTextHeight = Math.Max(1, maxSize.Value.Height);
            }
            double dx = halign == HorizontalAlignment.Center ? -formatted.Width / 2 : halign == HorizontalAlignment.Right ? -formatted.Width : 0;
            double dy = valign == VerticalAlignment.Middle ? -formatted.Height / 2 : valign == VerticalAlignment.Bottom ? -formatted.Height : 0;
            dc.PushTransform(new TranslateTransform(p.X, p.Y));
            dc.PushTransform(new RotateTransform(rotate));
            dc.DrawText(formatted, new Point(dx, dy));
            dc.Pop();
            dc.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
                return OxySize.Empty;
            FormattedText formatted = Format(text, fontFamily, fontSize, fontWeight, Brushes.Black);
            return new OxySize(formatted.Width, formatted.Height);
        }

        public override bool SetClip(OxyRect clippingRectangle)
        {
            ResetClip();
            dc.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
            clipped = true;
            return true;
        }

        public override void ResetClip()
        {
            if (!clipped)
                return;
            dc.Pop();
            clipped = false;
        }

        private static FormattedText Format(string text, string fontFamily, double fontSize, double fontWeight, Brush brush)
        {
            var typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal,
                FontWeight.FromOpenTypeWeight((int)Math.Max(1, Math.Min(999, fontWeight))), FontStretches.Normal);
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize > 0 ? fontSize : 12, brush);
        }

        private static Pen Pen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var pen = new Pen(stroke.ToBrush(), thickness)
            {
                LineJoin = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter,
            };
            if (dashArray != null && dashArray.Length > 0)
                pen.DashStyle = new DashStyle(dashArray, 0);
            pen.Freeze();
            return pen;
        }

        private static StreamGeometry Geometry(IList<ScreenPoint> points, bool closed)
        {
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                context.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                for (int i = 1; i < points.Count; i++)
                    context.LineTo(new Point(points[i].X, points[i].Y), true, false);
            }
            geometry.Freeze();
            return geometry;
        }
    }

    public static class ConverterExtensions
    {
        public static Color ToColor(this OxyColor c) => Color.FromArgb(c.A, c.R, c.G, c.B);

        public static Brush ToBrush(this OxyColor c)
        {
            if (c.IsUndefined())
                return null;
            var brush = new SolidColorBrush(c.ToColor());
            brush.Freeze();
            return brush;
        }

        public static OxyColor ToOxyColor(this Color color) => OxyColor.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>The colour of a solid brush; other brushes (and null) give OxyColors.Undefined.</summary>
        public static OxyColor ToOxyColor(this Brush brush) => brush is SolidColorBrush solid ? solid.Color.ToOxyColor() : OxyColors.Undefined;
    }
}

namespace OxyPlot.Pdf
{
    /// <summary>Stand-in for OxyPlot.Pdf's exporter: hands on to OxyPlot.Core's PDF exporter.</summary>
    public static class PdfExporter
    {
        public static void Export(IPlotModel model, string path, double width, double height)
        {
            using (var stream = System.IO.File.Create(path))
                OxyPlot.PdfExporter.Export(model, stream, width, height);
        }
    }
}
