using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ModulusFE;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 行情图表的基类：模板里的 StockChartX（PART_Chart）就绪后发出 ChartInitComplete，
    /// 按 StockCodeKey（没有另行给出时取视图模型的）从行情适配器取数据画出。
    /// </summary>
    public class QuaberixQuoteChart : ComponentBase
    {
        public enum ChartDataType
        {
            Open,
            High,
            Low,
            Close,
            Volume
        }

        public static readonly DependencyProperty StockCodeKeyProperty = DependencyProperty.Register("StockCodeKey", typeof(QuoteCode), typeof(QuaberixQuoteChart),
            new PropertyMetadata(null, (d, e) => ((QuaberixQuoteChart)d).ReloadChart(true)));

        public static readonly DependencyProperty ShowInfoPanelProperty = DependencyProperty.Register("ShowInfoPanel", typeof(bool), typeof(QuaberixQuoteChart),
            new PropertyMetadata(true, (d, e) => ((QuaberixQuoteChart)d).ApplyInfoPanel()));

        public event EventHandler ChartInitComplete;

        public event EventHandler<InfoPanelUpdatedEventArgs> InfoPanelUpdated;

        /// <summary>图上的线被拖动完成：转发 StockChartX 的同名事件。</summary>
        public event EventHandler<LineStudyMovingCompleteEventArgs> LineStudyMovingComplete;

        public QuaberixQuoteChart()
        {
            ViewModelStockCode.Take(this, StockCodeKeyProperty);
        }

        public StockChartX Chart { get; private set; }

        public QuoteCode StockCodeKey
        {
            get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
            set { SetValue(StockCodeKeyProperty, value); }
        }

        public bool ShowInfoPanel
        {
            get { return (bool)GetValue(ShowInfoPanelProperty); }
            set { SetValue(ShowInfoPanelProperty, value); }
        }

        public string Symbol
        {
            get { return Chart == null ? null : Chart.Symbol; }
            set { if (Chart != null) Chart.Symbol = value; }
        }

        public bool IsDefaultFocused { get; set; }

        public bool ShowCurrentPriceLine { get; set; }

        public bool IsIndicatorsVisible { get; set; }

        public override void OnApplyTemplate()
        {
            if (Chart != null)
            {
                Chart.InfoPanelUpdated -= OnChartInfoPanelUpdated;
                Chart.LineStudyMovingComplete -= OnChartLineStudyMovingComplete;
            }
            Chart = GetTemplateChild("PART_Chart") as StockChartX;
            if (Chart != null)
            {
                Chart.InfoPanelUpdated += OnChartInfoPanelUpdated;
                Chart.LineStudyMovingComplete += OnChartLineStudyMovingComplete;
                ApplyInfoPanel();
                var width = StockChartProperties.GetYAxisWidth(this);
                if (width > 0) Chart.YAxisWidth = width;
            }
            base.OnApplyTemplate();
            ReloadChart(false);
            ChartInitComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 重画：清掉图上的数据，有代码时重新取数。
        /// </summary>
        public virtual void ReloadChart(bool keepSeries)
        {
            if (Chart == null) return;
            Chart.ClearAll();
            var code = StockCodeKey;
            if (code != null && !string.IsNullOrEmpty(code.ProdCode) && QuaberixContext.QuoteAdapter != null)
            {
                Chart.Symbol = code.ProdCode;
                LoadData(code);
            }
            Chart.Update();
        }

        /// <summary>派生图表按代码取数并画出。</summary>
        protected virtual void LoadData(QuoteCode code)
        {
        }

        /// <summary>在指定面板上加一条折线序列，面板不足时补上。</summary>
        public Series AddPercentLineSeries(int panelIndex, string name, Color color)
        {
            if (Chart == null) return null;
            while (Chart.PanelsCount <= panelIndex)
            {
                Chart.AddChartPanel();
            }
            var series = Chart.GetSeriesByName(name) ?? Chart.AddSeries(name, panelIndex);
            series.StrokeColor = color;
            return series;
        }

        /// <summary>给序列追加一组时间与数值。</summary>
        public void AppendValue(string name, IEnumerable<KeyValuePair<DateTime, double>> values)
        {
            if (Chart == null || values == null) return;
            foreach (var value in values.OrderBy(v => v.Key))
            {
                Chart.AppendValue(name, value.Key, value.Value);
            }
            Chart.Update();
        }

        protected void DrawLine(string name, int panelIndex, Color color, IEnumerable<KeyValuePair<DateTime, double>> values)
        {
            AddPercentLineSeries(panelIndex, name, color);
            AppendValue(name, values);
        }

        private void ApplyInfoPanel()
        {
            if (Chart != null)
            {
                Chart.ShowInfoPanelAndCrossHairs = ShowInfoPanel;
            }
        }

        private void OnChartLineStudyMovingComplete(object sender, LineStudyMovingCompleteEventArgs e)
        {
            LineStudyMovingComplete?.Invoke(this, e);
        }

        private void OnChartInfoPanelUpdated(object sender, InfoPanelUpdatedEventArgs e)
        {
            InfoPanelUpdated?.Invoke(this, e);
        }
    }

    /// <summary>
    /// K线图：按代码与周期取K线，画收盘价与成交量。
    /// </summary>
    public partial class QuaberixQuoteKLineChart : QuaberixQuoteChart
    {
        private DateTime _begin = DateTime.MinValue;
        private DateTime _end = DateTime.MaxValue;

        static QuaberixQuoteKLineChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteKLineChart), new FrameworkPropertyMetadata(typeof(QuaberixQuoteKLineChart)));
        }

        public KLinePeriod Period { get; set; } = KLinePeriod.Day;

        public void SetStockCodeKey(QuoteCode code)
        {
            SetStockCodeKey(code, DateTime.MinValue, DateTime.MaxValue);
        }

        public void SetStockCodeKey(QuoteCode code, DateTime begin, DateTime end)
        {
            _begin = begin;
            _end = end;
            if (StockCodeKey == code) ReloadChart(true);
            else StockCodeKey = code;
        }

        protected override void LoadData(QuoteCode code)
        {
            long begin = _begin == DateTime.MinValue ? 0 : long.Parse(_begin.ToString("yyyyMMdd"));
            long end = _end == DateTime.MaxValue ? long.Parse(DateTime.Now.ToString("yyyyMMdd")) : long.Parse(_end.ToString("yyyyMMdd"));
            var mode = StockChartProperties.GetRightRecoveryMode(this);
            var klines = QuaberixContext.QuoteAdapter.GetKLineByRange(code.ProdCode, code.MarketCode, begin, end, Period, mode) ?? new List<KLineInfo>();
            DrawLine(ChartDataType.Close.ToString(), 0, Colors.Red, klines.Select(k => new KeyValuePair<DateTime, double>(k.DateTime, (double)k.ClosePrice)));
            if (StockChartProperties.GetShowVolumePanel(this))
            {
                DrawLine(ChartDataType.Volume.ToString(), 1, Colors.Gray, klines.Select(k => new KeyValuePair<DateTime, double>(k.DateTime, k.Amount)));
            }
        }
    }

    /// <summary>
    /// 分时图：按代码取当日分时，画价格与均价。
    /// </summary>
    public partial class QuaberixQuoteTrendChart : QuaberixQuoteChart
    {
        static QuaberixQuoteTrendChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteTrendChart), new FrameworkPropertyMetadata(typeof(QuaberixQuoteTrendChart)));
        }

        protected override void LoadData(QuoteCode code)
        {
            var trends = QuaberixContext.QuoteAdapter.GetTrend(code.ProdCode, code.MarketCode) ?? new List<TrendInfo>();
            DrawLine("Price", 0, Colors.White, trends.Select(t => new KeyValuePair<DateTime, double>(t.DateTime, (double)t.Price)));
            DrawLine("AvgPrice", 0, Colors.Yellow, trends.Select(t => new KeyValuePair<DateTime, double>(t.DateTime, (double)t.AvgPrice)));
            if (StockChartProperties.GetShowVolumePanel(this))
            {
                DrawLine(ChartDataType.Volume.ToString(), 1, Colors.Gray, trends.Select(t => new KeyValuePair<DateTime, double>(t.DateTime, (double)t.Amount)));
            }
        }
    }

    /// <summary>
    /// 自定义折线图：调用者建面板与序列，再按序列名送入点。
    /// </summary>
    public class QuaberixQuoteCustomChart : QuaberixQuoteChart
    {
        private readonly Dictionary<string, List<SpreadSeries>> _seriesBySymbol = new Dictionary<string, List<SpreadSeries>>();
        private readonly Dictionary<string, int> _panelBySymbol = new Dictionary<string, int>();

        static QuaberixQuoteCustomChart()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteCustomChart), new FrameworkPropertyMetadata(typeof(QuaberixQuoteCustomChart)));
        }

        public int YAxisScalePrecision
        {
            get { return Chart == null ? 2 : Chart.ScalePrecision; }
            set { if (Chart != null) Chart.ScalePrecision = value; }
        }

        public TradePeriods TradePeriods
        {
            get { return Chart == null ? new TradePeriods() : Chart.TradePeriods; }
            set { if (Chart != null) Chart.TradePeriods = value ?? new TradePeriods(); }
        }

        public void SetSymbol(string symbol)
        {
            if (Chart != null) Chart.Symbol = symbol;
        }

        /// <summary>设置代码并在主面板上建好这些序列。</summary>
        public void SetSymbol(List<SpreadSeries> series, string symbol)
        {
            SetSymbol(symbol);
            if (Chart == null) return;
            var panel = Chart.PanelsCount > 0 ? Chart.GetPanelByIndex(0) : Chart.AddChartPanel();
            CreateSeries(panel, series, symbol);
        }

        public ChartPanel CreateChartPanel(string name, ChartPanel.PositionType position)
        {
            return Chart == null ? null : Chart.AddChartPanel();
        }

        public void CreateSeries(ChartPanel panel, List<SpreadSeries> series, string symbol)
        {
            if (Chart == null || panel == null) return;
            _seriesBySymbol[symbol ?? string.Empty] = series ?? new List<SpreadSeries>();
            _panelBySymbol[symbol ?? string.Empty] = panel.Index;
            foreach (var item in series ?? new List<SpreadSeries>())
            {
                AddPercentLineSeries(panel.Index, item.Name, item.LineColor);
            }
        }

        /// <summary>送入一组点：点的 Name 是序列名，没有这条序列时在该代码的面板上补建。</summary>
        public void AddPoint(IEnumerable<SpreadsInfo> points, string symbol)
        {
            if (Chart == null || points == null) return;
            int panelIndex;
            _panelBySymbol.TryGetValue(symbol ?? string.Empty, out panelIndex);
            foreach (var point in points.Where(p => p != null && p.Value.HasValue).OrderBy(p => p.DateTime))
            {
                var name = string.IsNullOrEmpty(point.Name) ? symbol : point.Name;
                if (Chart.GetSeriesByName(name) == null)
                {
                    AddPercentLineSeries(panelIndex, name, Colors.Red);
                }
                Chart.AppendValue(name, point.DateTime, point.Value.Value);
            }
            Chart.Update();
        }

        public void AddPoint(SpreadsInfo point, string symbol)
        {
            AddPoint(new[] { point }, symbol);
        }

        public void AddPointList(IEnumerable<IEnumerable<SpreadsInfo>> pointLists, string symbol)
        {
            foreach (var points in pointLists ?? Enumerable.Empty<IEnumerable<SpreadsInfo>>())
            {
                AddPoint(points, symbol);
            }
        }

        /// <summary>清掉数据，保留面板与序列的设置。</summary>
        public void ClearData()
        {
            if (Chart == null) return;
            Chart.ClearAll();
            foreach (var pair in _seriesBySymbol)
            {
                int panelIndex;
                _panelBySymbol.TryGetValue(pair.Key, out panelIndex);
                foreach (var item in pair.Value)
                {
                    AddPercentLineSeries(panelIndex, item.Name, item.LineColor);
                }
            }
            Chart.Update();
        }

        /// <summary>在主面板上按价位画水平线，同一 Key 的线被替换。</summary>
        public void AddHorizontalLineList(IEnumerable<LineInfo> lines)
        {
            if (Chart == null || lines == null) return;
            foreach (var line in lines.Where(l => l != null))
            {
                Chart.RemoveObject(line.Key);
                var level = Chart.CreateHorizontalLine(line.Key, 0, line.Price, line.Brush, line.LinePattern);
                level.Selectable = line.Selectable;
            }
            Chart.Update();
        }

        /// <summary>清掉数据与序列。</summary>
        public void ClearChart()
        {
            _seriesBySymbol.Clear();
            _panelBySymbol.Clear();
            if (Chart == null) return;
            Chart.ClearAll();
            Chart.Update();
        }
    }

    /// <summary>按笔画价差的折线图。</summary>
    public class QuaberixQuoteSpreadsChartByTick : QuaberixQuoteCustomChart
    {
        static QuaberixQuoteSpreadsChartByTick()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixQuoteSpreadsChartByTick), new FrameworkPropertyMetadata(typeof(QuaberixQuoteSpreadsChartByTick)));
        }
    }
}
