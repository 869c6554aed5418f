// Stand-in for ModulusFE StockChartX (WPF): holds time-stamped series in chart panels and draws the visible records as lines;
// the many styling properties are kept for callers and the stand-in draws with a few of them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ModulusFE.LineStudies;

namespace ModulusFE
{
    public enum ScaleAlignmentTypeEnum
    {
        Normal,
        Left,
        Right,
        Bottom,
        Average,
        MinAlignment,
    }

    public enum InfoPanelPositionEnum
    {
        None,
        TopLeft,
        TopRight,
        FollowMouse,
        Disable,
    }

    public enum YGridStepType
    {
        Normal,
        Equidistant,
    }

    public enum YAxisDisplayMode
    {
        Normal,
        FullPrice,
        Edge,
        Hide,
    }

    public enum CalendarVersionType
    {
        v6,
        Hk,
    }

    /// <summary>A trading session: records outside every period are not expected.</summary>
    public class TradePeriod
    {
        public TradePeriod(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }

        public DateTime StartTime => Start;

        public DateTime End { get; }
    }

    public class TradePeriods : List<TradePeriod>
    {
    }

    public enum LinePattern
    {
        Dash,
        Dot,
    }

    public class ChartScrollerProperties
    {
        public Brush Background { get; set; }

        public Brush TrendBackground { get; set; }
    }

    public class ChartPanel
    {
        public enum PositionType
        {
            Regular,
            Add,
            OverChart,
            BOTTOM,
        }

        public int Index { get; internal set; }

        public Brush Background { get; set; }

        public Brush YAxesBackground { get; set; }

        public bool ShowHighLowPriceText { get; set; } = true;

        public bool IncludeLineStudiesInSeriesMinMax { get; set; }

        public bool YAxisUseUpDownColors { get; set; } = true;

        public YAxisDisplayMode LeftYAxisDisplayMode { get; set; }

        public YAxisDisplayMode RightYAxisDisplayMode { get; set; }

        public int YAxisScalePrecision { get; set; } = 2;

        public double? YAxisColorsBaseOnValue { get; set; }

        public Series YAxisColorsBaseOnSeries { get; set; }
    }

    public class Series
    {
        internal readonly SortedDictionary<DateTime, double> Values = new SortedDictionary<DateTime, double>();

        internal Series(string name, int panelIndex)
        {
            Name = name;
            PanelIndex = panelIndex;
        }

        public string Name { get; }

        public int PanelIndex { get; }

        public bool Visible { get; set; } = true;

        public bool SmoothLineChart { get; set; }

        public Color StrokeColor { get; set; } = Colors.Black;

        public Color UpColor { get; set; }

        public Color DownColor { get; set; }
    }

    public class InfoPanelItem
    {
        public string Caption { get; set; }

        public string Value { get; set; }
    }

    public class CalendarInfoPanelItem : InfoPanelItem
    {
        public DateTime DateTime { get; set; }
    }

    public class DateTimeUserInfoPanelItem : InfoPanelItem
    {
    }

    public class InfoPanelUpdatedEventArgs : EventArgs
    {
        public InfoPanelUpdatedEventArgs(IList<InfoPanelItem> items)
        {
            Items = items;
        }

        /// <summary>The rows the info panel shows; handlers may change them.</summary>
        public IList<InfoPanelItem> Items { get; }
    }

    public class LineStudyMovingCompleteEventArgs : EventArgs
    {
        public LineStudyMovingCompleteEventArgs(LineStudy lineStudy, double value)
        {
            LineStudy = lineStudy;
            Value = value;
        }

        public LineStudy LineStudy { get; }

        public double Value { get; }
    }

    public class StockChartX : Control
    {
        private readonly List<DateTime> timeStamps = new List<DateTime>();
        private readonly List<Series> series = new List<Series>();
        private readonly List<ChartPanel> panels = new List<ChartPanel>();
        private readonly Dictionary<string, LineStudy> objects = new Dictionary<string, LineStudy>();
        private int frozen;
        private int mouseRecord = -1;

        public event EventHandler<InfoPanelUpdatedEventArgs> InfoPanelUpdated;

        /// <summary>Declared for callers; the stand-in does not let line studies be dragged.</summary>
        public event EventHandler<LineStudyMovingCompleteEventArgs> LineStudyMovingComplete;

        public string Symbol { get; set; }

        public TradePeriods TradePeriods { get; set; } = new TradePeriods();

        public ChartScrollerProperties ChartScrollerProperties { get; } = new ChartScrollerProperties();

        public ScaleAlignmentTypeEnum ScaleAlignment { get; set; }

        public CalendarVersionType CalendarVersion { get; set; }

        public InfoPanelPositionEnum InfoPanelPosition { get; set; } = InfoPanelPositionEnum.TopLeft;

        public YGridStepType YGridStepType { get; set; }

        public int FirstVisibleRecord { get; set; }

        public int MaxVisibleRecords { get; set; } = int.MaxValue;

        public int ScalePrecision { get; set; } = 2;

        public double YAxisWidth { get; set; } = 60;

        public double LeftChartSpace { get; set; }

        public double RightChartSpace { get; set; }

        public double InfoPanelCaptionWidth { get; set; }

        public double InfoPanelValueWidth { get; set; }

        public bool CrossHairs { get; set; }

        public bool CrossHairsText { get; set; }

        public bool ShowInfoPanelAndCrossHairs { get; set; }

        public bool IsChartScrollerVisible { get; set; }

        public bool XGrid { get; set; }

        public bool YGrid { get; set; }

        public bool RealTimeXLabels { get; set; }

        public bool OptimizePainting { get; set; }

        public bool UseVolumeUpDownColors { get; set; }

        public bool UseLineSeriesUpDownColors { get; set; }

        public bool DisableZoomArea { get; set; }

        public bool DisplayTitles { get; set; }

        public bool CandleUpHollow { get; set; }

        public Color UpColor { get; set; } = Colors.Red;

        public Color CandleUpOutlineColor { get; set; }

        public HorizontalAlignment CrossHairsTextHorizontalAlignment { get; set; }

        public string CrossHairsTextTimeFormat { get; set; }

        public string CalenderXAxisDateTimeFormat { get; set; }

        public DoubleCollection CrossHairsPattern { get; set; }

        public Thickness InfoPanelBorderThickness { get; set; }

        public Brush FontForeground { get; set; } = Brushes.Black;

        public Brush XAxisFontForeground { get; set; }

        public Brush GridStroke { get; set; } = Brushes.LightGray;

        public Brush CrossHairsStroke { get; set; } = Brushes.Gray;

        public Brush InfoPanelLabelsBackground { get; set; }

        public Brush InfoPanelValuesBackground { get; set; }

        public Brush InfoPanelLabelsForeground { get; set; }

        public Brush InfoPanelValuesForeground { get; set; }

        public Brush CrossHairsTextForeground { get; set; }

        public Brush VerticalCrossHairsTextForeground { get; set; }

        public Brush HorizontalCrossHairsTextForeground { get; set; }

        public Brush CrossHairsTextBackground { get; set; }

        public Brush VerticalCrossHairsTextBackground { get; set; }

        public Brush HorizontalCrossHairsTextBackground { get; set; }

        public Brush CrossHairsTextBorderBrush { get; set; }

        public Brush VerticalCrossHairsTextBorderBrush { get; set; }

        public Brush HorizontalCrossHairsTextBorderBrush { get; set; }

        public Brush HeatPanelLabelsBackground { get; set; }

        public Brush CalendarBackground { get; set; }

        public Brush IndicatorDialogLabelForeground { get; set; }

        public int RecordCount => timeStamps.Count;

        /// <summary>Records shown from FirstVisibleRecord on, at most MaxVisibleRecords.</summary>
        public int DisplayRecordCount => Math.Max(0, Math.Min(RecordCount - Math.Max(0, FirstVisibleRecord), MaxVisibleRecords));

        public int PanelsCount => panels.Count;

        public IEnumerable<Series> SeriesCollection => series;

        /// <summary>The newest time stamp, or DateTime.MinValue with no records.</summary>
        public DateTime LastTimeStamp => timeStamps.Count > 0 ? timeStamps[timeStamps.Count - 1] : DateTime.MinValue;

        public ChartPanel AddChartPanel()
        {
            var panel = new ChartPanel { Index = panels.Count };
            panels.Add(panel);
            Redraw();
            return panel;
        }

        public ChartPanel GetPanelByIndex(int index) => index >= 0 && index < panels.Count ? panels[index] : null;

        public Series AddSeries(string name, int panelIndex)
        {
            if (GetSeriesByName(name) != null)
                throw new ArgumentException($"A series named {name} already exists.", nameof(name));
            var added = new Series(name, panelIndex);
            series.Add(added);
            return added;
        }

        public Series GetSeriesByName(string name) => series.FirstOrDefault(s => s.Name == name);

        /// <summary>Sets the series' value at the time stamp, adding the record when it is new.</summary>
        public void AppendValue(string seriesName, DateTime timeStamp, double value)
        {
            Series target = GetSeriesByName(seriesName) ?? throw new ArgumentException($"No series named {seriesName}.", nameof(seriesName));
            int index = timeStamps.BinarySearch(timeStamp);
            if (index < 0)
                timeStamps.Insert(~index, timeStamp);
            target.Values[timeStamp] = value;
            Redraw();
        }

        /// <summary>The record at exactly this time stamp, or -1.</summary>
        public int GetTimeStampIndex(DateTime timeStamp)
        {
            int index = timeStamps.BinarySearch(timeStamp);
            return index >= 0 ? index : -1;
        }

        /// <summary>The record whose time stamp is nearest, or -1 with no records.</summary>
        public int GetTimeStampIndexNear(DateTime timeStamp)
        {
            int index = timeStamps.BinarySearch(timeStamp);
            if (index >= 0 || timeStamps.Count == 0)
                return index >= 0 ? index : -1;
            int next = ~index;
            if (next == 0)
                return 0;
            if (next == timeStamps.Count)
                return next - 1;
            return timeStamp - timeStamps[next - 1] <= timeStamps[next] - timeStamp ? next - 1 : next;
        }

        /// <summary>The last record at or before the time stamp, or -1.</summary>
        public int GetTimeStampIndexPrevious(DateTime timeStamp)
        {
            int index = timeStamps.BinarySearch(timeStamp);
            return index >= 0 ? index : ~index - 1;
        }

        public LineStudy CreateSymbolObject(SymbolType symbolType, string key, int panelIndex, Size size, Brush brush = null)
        {
            var symbol = new ImageObject(key, panelIndex, symbolType, size, brush);
            objects[key] = symbol;
            Redraw();
            return symbol;
        }

        /// <summary>A level line across the panel at the value.</summary>
        public LineStudy CreateHorizontalLine(string key, int panelIndex, double value, Brush brush, LinePattern pattern)
        {
            var line = new HorizontalLine(key, panelIndex, brush, pattern);
            line.SetXYValues(0, value, 0, value);
            objects[key] = line;
            Redraw();
            return line;
        }

        public void RemoveObject(string key)
        {
            if (objects.Remove(key))
                Redraw();
        }

        /// <summary>Shows every record: from the first one on, with no limit on the count.</summary>
        public bool DisplayAllRecords
        {
            get { return FirstVisibleRecord == 0 && MaxVisibleRecords == int.MaxValue; }
            set
            {
                if (!value) return;
                FirstVisibleRecord = 0;
                MaxVisibleRecords = int.MaxValue;
                Redraw();
            }
        }

        /// <summary>Removes the values of the named series; its records stay.</summary>
        public void ClearValues(string seriesName)
        {
            GetSeriesByName(seriesName)?.Values.Clear();
            Redraw();
        }

        public void ClearAll()
        {
            timeStamps.Clear();
            series.Clear();
            panels.Clear();
            objects.Clear();
            FirstVisibleRecord = 0;
            Redraw();
        }

        /// <summary>Kept for callers: the stand-in keeps no zoom history and redraws.</summary>
        public void AddStandardZoomLevel() => Redraw();

        public void HideInfoPanelAndCrossHair()
        {
            CrossHairs = false;
            mouseRecord = -1;
            Redraw();
        }

        /// <summary>Stops drawing until Melt, so that many changes are drawn once.</summary>
        public void Freeze() => frozen++;

        public void Melt()
        {
            frozen = Math.Max(0, frozen - 1);
            Redraw();
        }

        public void Update() => Redraw();

        private void Redraw()
        {
            if (frozen == 0)
                InvalidateVisual();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int count = DisplayRecordCount;
            if (count == 0 || InfoPanelPosition == InfoPanelPositionEnum.None || InfoPanelPosition == InfoPanelPositionEnum.Disable)
                return;
            double width = Math.Max(1, ActualWidth - YAxisWidth);
            int record = FirstVisibleRecord + (int)Math.Min(count - 1, Math.Max(0, e.GetPosition(this).X / (width / count)));
            if (record == mouseRecord)
                return;
            mouseRecord = record;
            DateTime time = timeStamps[record];
            var items = new List<InfoPanelItem> { new CalendarInfoPanelItem { Caption = "Date", DateTime = time, Value = time.ToString(CultureInfo.CurrentCulture) } };
            foreach (Series s in series.Where(s => s.Visible && s.Values.ContainsKey(time)))
                items.Add(new InfoPanelItem { Caption = s.Name, Value = s.Values[time].ToString("F" + Math.Max(0, ScalePrecision), CultureInfo.CurrentCulture) });
            InfoPanelUpdated?.Invoke(this, new InfoPanelUpdatedEventArgs(items));
            Redraw();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var all = new Rect(0, 0, ActualWidth, ActualHeight);
            if (Background != null)
                dc.DrawRectangle(Background, null, all);
            int first = Math.Max(0, FirstVisibleRecord);
            int count = DisplayRecordCount;
            int panelCount = Math.Max(1, panels.Count);
            double width = Math.Max(1, ActualWidth - YAxisWidth);
            double height = ActualHeight / panelCount;
            if (count == 0 || height <= 0)
                return;
            double step = width / count;
            for (int p = 0; p < panelCount; p++)
            {
                var area = new Rect(0, p * height, width, height);
                ChartPanel panel = p < panels.Count ? panels[p] : null;
                if (panel?.Background != null)
                    dc.DrawRectangle(panel.Background, null, area);
                List<Series> inPanel = series.Where(s => s.Visible && (s.PanelIndex == p || (p == 0 && s.PanelIndex >= panelCount))).ToList();
                List<ImageObject> symbols = objects.Values.OfType<ImageObject>().Where(o => o.PanelIndex == p).ToList();
                List<HorizontalLine> levels = objects.Values.OfType<HorizontalLine>().Where(o => o.PanelIndex == p).ToList();
                List<double> values = inPanel.SelectMany(s => Enumerable.Range(first, count).Where(i => s.Values.ContainsKey(timeStamps[i])).Select(i => s.Values[timeStamps[i]]))
                    .Concat(symbols.Select(o => o.Y1)).Concat(levels.Select(o => o.Y1)).Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
                if (values.Count == 0)
                    continue;
                double min = values.Min(), max = values.Max();
                if (max == min)
                {
                    max += 1;
                    min -= 1;
                }
                Func<double, double> y = v => area.Bottom - 4 - (v - min) / (max - min) * (area.Height - 8);
                Func<double, double> x = i => (i - first + 0.5) * step;
                dc.DrawText(Format(max.ToString("F" + Math.Max(0, ScalePrecision), CultureInfo.CurrentCulture)), new Point(width + 2, area.Top));
                dc.DrawText(Format(min.ToString("F" + Math.Max(0, ScalePrecision), CultureInfo.CurrentCulture)), new Point(width + 2, area.Bottom - 14));
                if (YGrid && GridStroke != null)
                {
                    for (int g = 1; g < 4; g++)
                        dc.DrawLine(new Pen(GridStroke, 1), new Point(0, area.Top + area.Height * g / 4), new Point(width, area.Top + area.Height * g / 4));
                }
                foreach (Series s in inPanel)
                {
                    var stroke = new Pen(new SolidColorBrush(s.StrokeColor), 1);
                    Point? last = null;
                    for (int i = first; i < first + count; i++)
                    {
                        if (!s.Values.TryGetValue(timeStamps[i], out double v) || double.IsNaN(v))
                            continue;
                        var point = new Point(x(i), y(v));
                        if (last.HasValue)
                            dc.DrawLine(stroke, last.Value, point);
                        last = point;
                    }
                }
                foreach (HorizontalLine level in levels)
                {
                    var pen = new Pen(level.Brush ?? Brushes.Gray, 1) { DashStyle = level.Pattern == LinePattern.Dot ? DashStyles.Dot : DashStyles.Dash };
                    dc.DrawLine(pen, new Point(0, y(level.Y1)), new Point(width, y(level.Y1)));
                }
                foreach (ImageObject symbol in symbols)
                {
                    var at = new Point(x(symbol.X1) + symbol.Offset.X, y(symbol.Y1) + symbol.Offset.Y);
                    bool up = symbol.Symbol == SymbolType.Buy || symbol.Symbol == SymbolType.Up;
                    double half = symbol.Size.Width / 2, dy = up ? symbol.Size.Height : -symbol.Size.Height;
                    var geometry = new PathGeometry(new[] { new PathFigure(at, new[] { new PolyLineSegment(new[] { new Point(at.X - half, at.Y + dy), new Point(at.X + half, at.Y + dy) }, true) }, true) });
                    dc.DrawGeometry(symbol.Brush ?? (up ? Brushes.Red : Brushes.Green), null, geometry);
                }
            }
            if (CrossHairs && mouseRecord >= first && mouseRecord < first + count)
                dc.DrawLine(new Pen(CrossHairsStroke, 1) { DashStyle = new DashStyle(CrossHairsPattern ?? new DoubleCollection(), 0) }, new Point((mouseRecord - first + 0.5) * step, 0), new Point((mouseRecord - first + 0.5) * step, ActualHeight));
        }

        private FormattedText Format(string text) =>
            new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), FontSize > 0 ? FontSize : 12, FontForeground ?? Brushes.Black);
    }
}

namespace ModulusFE.LineStudies
{
    public enum SymbolType
    {
        Buy,
        Sell,
        Up,
        Down,
    }

    public enum LineStatus
    {
        Normal,
        Selected,
    }

    /// <summary>An object drawn over the chart at record X1 and value Y1 (to X2, Y2).</summary>
    public class LineStudy
    {
        internal LineStudy(string key, int panelIndex)
        {
            Key = key;
            PanelIndex = panelIndex;
        }

        public string Key { get; }

        public int PanelIndex { get; }

        public double X1 { get; private set; }

        public double Y1 { get; private set; }

        public double X2 { get; private set; }

        public double Y2 { get; private set; }

        public bool Selectable { get; set; } = true;

        public LineStatus Status { get; private set; }

        public void SetXYValues(double x1, double y1, double x2, double y2)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
        }

        public void Paint(double x, double y, LineStatus status) => Status = status;
    }

    public class ImageObject : LineStudy
    {
        internal ImageObject(string key, int panelIndex, SymbolType symbol, Size size, Brush brush) : base(key, panelIndex)
        {
            Symbol = symbol;
            Size = size;
            Brush = brush;
        }

        public SymbolType Symbol { get; }

        public Size Size { get; }

        public Brush Brush { get; }

        /// <summary>Shift of the drawn symbol from its point, in pixels.</summary>
        public Point Offset { get; set; }
    }

    /// <summary>A level line across its panel at Y1.</summary>
    public class HorizontalLine : LineStudy
    {
        internal HorizontalLine(string key, int panelIndex, Brush brush, LinePattern pattern) : base(key, panelIndex)
        {
            Brush = brush;
            Pattern = pattern;
        }

        public Brush Brush { get; }

        public LinePattern Pattern { get; }
    }
}
