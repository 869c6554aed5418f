/*
 * Builds OxyPlot `PlotModel` objects for factor-analysis views: date-based line charts, column
 * charts with an optional line, heat maps, and a column-plus-line chart that uses two X and two Y
 * axes. It also exports a plot view to PDF. The public builders reshape entity lists into points
 * or into nested dictionaries. They track value and date extremes through `GetMinMaxValue` and
 * style axes through the shared Style helpers. Heat-map builders hand the nested dictionaries to
 * private methods that fill a `double[,]` grid. One shared instance is reached through `Instance`;
 * its constructor reads a settings flag that makes most public builders also pass their model to
 * `OxyExceptionHelper`. Nested axis subclasses change how tick labels are written and how ticks
 * are spaced.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using static OxyPlot.Wpf.ConverterExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// OxyPlot 通用帮助类
    /// </summary>
    public class OxyPlotHelper
    {
        /// <summary>
        /// Backing field for the lazily created shared instance. It is volatile so that a thread
        /// reading it outside the lock sees the reference only after another thread has published
        /// it.
        /// </summary>
        private static volatile OxyPlotHelper instance;
        /// <summary>
        /// Lock object used only to serialise the first creation of the shared instance.
        /// </summary>
        private static readonly object obj = new object();
        /// <summary>
        /// 静态实例
        /// </summary>
        public static OxyPlotHelper Instance
        {
            get
            {
                // The first null check skips the lock once the instance exists, so later reads
                // cost no locking.
                if (instance == null)
                {
                    lock (obj)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from each constructing an instance. The constructor is public, so this
                        // only guarantees one instance behind `Instance` itself.
                        if (instance == null)
                        {
                            instance = new OxyPlotHelper();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 日期的时间格式
        /// </summary>
        public string DateTimeFormat = "yyyyMMdd";
        /// <summary>
        /// 数值显示格式
        /// </summary>
        public string ValueFormat = "0.00";
        /// <summary>
        /// 线条宽度
        /// </summary>
        private double StrokeThickness = 1.3;
        /// <summary>
        /// 热力图Tick颜色
        /// </summary>
        private string HeatMapTickColor = "#FF999999";
        /// <summary>
        /// 区间日收益率
        /// </summary>
        private string DailyRate = "#FF21AEF2";
        /// <summary>
        /// 月收益率
        /// </summary>
        private string MonthRate = "#FF1A74EA";
        /// <summary>
        /// 是否输出异常数据
        /// </summary>
        private bool hasOxyException = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public OxyPlotHelper()
        {
            // The settings file is read once per instance, when it is constructed; later changes
            // to the file have no effect on an existing instance.
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, `Load` does not fetch external DTDs or entities that the settings
            // document may reference.
            xmlDoc.XmlResolver = null;
            try
            {
                // A missing or malformed settings file throws here; the outer catch logs it and
                // `hasOxyException` keeps its default of false.
                xmlDoc.Load(AlphaStatic.SystemSettingPath);
                // The `//` XPath finds the first `FactorAnalysisService` element at any depth in
                // the document, not only under the root.
                XmlNode singleNode = xmlDoc.SelectSingleNode("//FactorAnalysisService");
                // Without the section, the constructor stops here and the diagnostic flag stays
                // false.
                if (singleNode == null) return;
                try
                {
                    // A missing `HasOxyException` child makes `SelectSingleNode` return null and
                    // throws NullReferenceException. Text that is not a boolean throws
                    // FormatException. Both are caught below. `bool.Parse` accepts "True" or
                    // "false" in any letter case.
                    this.hasOxyException = bool.Parse(singleNode.SelectSingleNode("HasOxyException").InnerText);
                }
                catch (Exception)
                {
                    // Any parse failure turns the diagnostic hand-off off rather than stopping
                    // construction.
                    hasOxyException = false;
                }
            }
            catch (Exception ex)
            {
                // The error is logged but not rethrown, so the shared instance is still created
                // and the charts still work, with the diagnostic flag off.
                AlphaStatic.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// 获取Line模型
        /// </summary>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="icValue"></param>
        /// <param name="icAvg"></param>
        /// <returns></returns>
        public PlotModel GetLineChartModel(List<ICLineModel> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush icValue, SolidColorBrush icAvg)
        {
            // The model is styled before the empty check, so an empty source still gives a blank
            // chart with the right colours instead of an unstyled one.
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, gridlineBrush);
            // An empty source returns before any series or axes are added and before the
            // diagnostic hand-off.
            if (source.Count <= 0) return plotModel;
            plotModel.LegendPosition = LegendPosition.TopRight;
            // Date extremes start inverted (earliest = MaxValue, latest = MinValue) so the first
            // parsed date replaces both.
            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            // Value extremes start at the opposite float limits for the same reason; both series
            // update the same pair, so the Y axis fits the union of IC values and moving averages.
            float minValue = float.MaxValue;
            float maxValue = float.MinValue;

            LineSeries series = new LineSeries();
            series.Title = "IC值";
            series.Color = icValue.ToOxyColor();
            series.TextColor = foreground.ToOxyColor();
            series.BrokenLineColor = foreground.ToOxyColor();
            series.MarkerFill = foreground.ToOxyColor();
            series.MarkerStroke = foreground.ToOxyColor();
            // Tag holds every source row, NaN values included, as date string and value pairs.
            // Points holds only plottable values. OxyPlot does not draw the Tag; it stays with the
            // series for any code that reads it back.
            series.Tag = source.Select(s => new
            {
                DateTime = s.DateTime,
                Value = s.ICValue
            }).ToList();
            series.StrokeThickness = StrokeThickness;
            foreach (var v in source)
            {
                // NaN values are left out of Points rather than added as invalid points, so the
                // line joins the neighbouring valid points directly.
                if (float.IsNaN(v.ICValue)) continue;
                // Dates are parsed with `DateTimeFormat` ("yyyyMMdd"); for example, "20230131"
                // becomes 31 Jan 2023. A malformed string throws FormatException, which is not
                // caught here.
                GetMinMaxValue(DateTime.ParseExact(v.DateTime, this.DateTimeFormat, null), ref minDate, ref maxDate);
                GetMinMaxValue(v.ICValue, ref minValue, ref maxValue);
                DataPoint point = new DataPoint(DateTimeAxis.ToDouble(DateTime.ParseExact(v.DateTime, this.DateTimeFormat, null)), v.ICValue);
                series.Points.Add(point);
            }
            plotModel.Series.Add(series);

            // The variable is reused for the moving-average series; the IC series was already
            // added to the model, so replacing the reference does not lose it.
            series = new LineSeries();
            series.Title = "IC移动平均";
            series.Color = icAvg.ToOxyColor();
            series.TextColor = foreground.ToOxyColor();
            series.BrokenLineColor = foreground.ToOxyColor();
            series.MarkerFill = foreground.ToOxyColor();
            series.MarkerStroke = foreground.ToOxyColor();
            series.StrokeThickness = StrokeThickness;
            series.Tag = source.Select(s => new
            {
                DateTime = s.DateTime,
                Value = s.MovingAvg
            }).ToList();
            foreach (var v in source)
            {
                // Moving averages are filtered on their own NaN test, so a row can add an IC point
                // while adding no average point, or the reverse.
                if (float.IsNaN(v.MovingAvg)) continue;
                // This loop feeds the same date and value extremes as the IC loop, so the axes
                // cover both series.
                GetMinMaxValue(DateTime.ParseExact(v.DateTime, this.DateTimeFormat, null), ref minDate, ref maxDate);
                GetMinMaxValue(v.MovingAvg, ref minValue, ref maxValue);
                DataPoint point = new DataPoint(DateTimeAxis.ToDouble(DateTime.ParseExact(v.DateTime, this.DateTimeFormat, null)), v.MovingAvg);
                series.Points.Add(point);
            }
            plotModel.Series.Add(series);

            DateTimeAxis dateTimeAxis = new DateTimeAxis();

            SetAxisXStyle(dateTimeAxis, background, foreground, gridlineBrush);
            dateTimeAxis.StringFormat = "yyyy-MM-dd";
            // The X range runs from the earliest to the latest date among plotted points of either
            // series; dates whose values were all NaN do not widen it.
            dateTimeAxis.Minimum = DateTimeAxis.ToDouble(minDate);
            dateTimeAxis.Maximum = DateTimeAxis.ToDouble(maxDate);

            // `IntervalLength` is the approximate screen distance between major ticks, in
            // device-independent units. With the Months interval type, ticks snap to month
            // boundaries and are spaced by that length.
            dateTimeAxis.IntervalLength = 60;
            dateTimeAxis.IntervalType = DateTimeIntervalType.Months;
            dateTimeAxis.MinorIntervalType = DateTimeIntervalType.Months;
            plotModel.Axes.Add(dateTimeAxis);

            LinearAxis linearAxis = new LinearAxis();
            SetAxisYStyle(linearAxis, background, foreground, gridlineBrush);
            // The Y range is pinned to the exact data extremes across both series.
            linearAxis.Maximum = maxValue;
            linearAxis.Minimum = minValue;
            plotModel.Axes.Add(linearAxis);

            // `OxyThickness` takes left, top, right, bottom, so this reserves 30 on the left for Y
            // labels and 20 on the right and bottom, with no top margin.
            plotModel.PlotMargins = new OxyThickness(30, 0, 20, 20);
            // The diagnostic hand-off happens only when the settings flag was read as true in the
            // constructor.
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取IC曲线折线图Model", plotModel);
            }
            return plotModel;
        }

        /// <summary>
        /// 获取ICAvg热力图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<ICAvgModel> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Builds a year → (month → value) table; each year becomes a heat-map row and each
            // month a column.
            Dictionary<int, Dictionary<int, float>> keyValues = new Dictionary<int, Dictionary<int, float>>();
            foreach (var v in source)
            {
                int temp = v.Year;
                // The first entry for a year creates its row dictionary and seeds it with that
                // entry's month.
                if (!keyValues.TryGetValue(temp, out Dictionary<int, float> keyValue))
                {
                    Dictionary<int, float> keyValuePairs = new Dictionary<int, float>();
                    keyValuePairs.Add(v.Month, v.Value);
                    keyValues.Add(v.Year, keyValuePairs);
                }
                else
                {
                    // If the same year and month occur again, the first value is kept and later
                    // ones are dropped, so duplicates never throw.
                    if (!keyValue.ContainsKey(v.Month))
                    {
                        keyValue.Add(v.Month, v.Value);
                    }
                }
            }
            // Uses the int-keyed row and int-keyed column heat-map builder, whose colour scale
            // starts at ±1 before being refitted to the data.
            PlotModel plot = GetHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取IC均值热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取 IC分布（柱状/折线）图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="columnBrush">柱状图颜色</param>
        /// <param name="lineBrush">折线图颜色</param>
        /// <returns></returns>
        public PlotModel GetColumnAndLineChartModel(List<ICDisModel> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush columnBrush, SolidColorBrush lineBrush)
        {
            // Styles the model inline instead of through `SetPlotModelStyle`, adding a borderless
            // horizontal legend centred below the plot.
            PlotModel plotModel = new PlotModel();
            plotModel.Background = background.ToOxyColor();
            plotModel.TextColor = foreground.ToOxyColor();
            plotModel.LegendTextColor = foreground.ToOxyColor();
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;
            plotModel.LegendBorderThickness = 0;
            plotModel.LegendOrientation = LegendOrientation.Horizontal;
            plotModel.LegendPlacement = LegendPlacement.Outside;
            plotModel.LegendPosition = LegendPosition.BottomCenter;
            // An empty source returns only the styled blank model.
            if (source.Count <= 0) return plotModel;
            CategoryAxis categoryaxisX = new CategoryAxis();
            categoryaxisX.TextColor = foreground.ToOxyColor();
            categoryaxisX.MinorTicklineColor = OxyColors.Transparent;
            categoryaxisX.TicklineColor = OxyColors.Transparent;
            categoryaxisX.IsZoomEnabled = false;
            categoryaxisX.IsPanEnabled = false;
            // Category axes place category i at position i; `GapWidth` 0.1 leaves a narrow gap
            // between adjacent columns.
            categoryaxisX.MinorStep = 1;
            categoryaxisX.GapWidth = 0.1;//间距
            // Sorting by `DistributeX` makes labels, columns and line points share one ascending
            // order; index i in `Dates` is category i.
            var Dates = source.OrderBy(s => s.DistributeX).Select(s => new
            {
                DistributeX = s.DistributeX,
                DistributeY = s.DistributeY,
            }).ToList();
            foreach (var v in Dates)
            {
                // One label per entry, in sorted order, so label i sits under column i.
                categoryaxisX.Labels.Add(v.DistributeX.ToString());
            }
            plotModel.Axes.Add(categoryaxisX);

            LinearAxis linearAxisY = new LinearAxis();
            linearAxisY.TextColor = foreground.ToOxyColor();
            linearAxisY.MinorTicklineColor = OxyColors.Transparent;
            linearAxisY.TicklineColor = OxyColors.Transparent;
            //这一组的为了解决上层折线无法投射到坐标轴上的问题
            var isNaN = Dates.Exists(p => float.IsNaN(p.DistributeY));
            // `Min` and `Max` ignore NaN buckets. If every bucket is NaN the filtered sequence is
            // empty and these calls throw InvalidOperationException.
            var min = Dates.Where(p => !float.IsNaN(p.DistributeY)).Min(p => p.DistributeY);
            var max = Dates.Where(p => !float.IsNaN(p.DistributeY)).Max(p => p.DistributeY);
            linearAxisY.IsZoomEnabled = false;
            linearAxisY.IsPanEnabled = false;
            linearAxisY.MinimumPadding = 0.01;
            linearAxisY.IntervalLength = 20;

            // Adds 10% of the data range at each end. For example, min −0.02 and max 0.08 give
            // padding 0.01, so the axis spans −0.03 to 0.09. A minimum of exactly 0 stays at 0 so
            // columns start on the baseline.
            var padding = (max - min) * 0.1;
            min = min == 0 ? 0 : (float)(min - padding);
            max = (float)(max + padding);
            linearAxisY.AbsoluteMinimum = min;
            linearAxisY.AbsoluteMaximum = max;
            // This replaces the 0.01 set above; it is 0 when the minimum sits at 0, and otherwise
            // the padding amount.
            linearAxisY.MinimumPadding = min == 0 ? 0 : padding;
            plotModel.Axes.Add(linearAxisY);

            ColumnSeries columnSeries = new ColumnSeries();
            columnSeries.StrokeThickness = 0;
            // Only when some bucket is NaN is the column base moved to the padded minimum;
            // otherwise `BaseValue` keeps its default.
            if (isNaN)
            {
                columnSeries.BaseValue = min;
            }
            columnSeries.FillColor = columnBrush.ToOxyColor();

            LineSeries lineSeries = new LineSeries();
            lineSeries.Color = lineBrush.ToOxyColor();
            lineSeries.InterpolationAlgorithm = InterpolationAlgorithms.CanonicalSpline;
            lineSeries.StrokeThickness = StrokeThickness;

            // A single pass fills both series, so column i and line point i refer to the same
            // bucket.
            for (int i = 0; i < Dates.Count; i++)
            {
                if (float.IsNaN(Dates[i].DistributeY))
                {
                    // A NaN bucket gets a column whose value equals `BaseValue`, which has zero
                    // height; its category slot stays in place so later columns keep their
                    // positions. The −1 category index means the item's position in Items is used.
                    columnSeries.Items.Add(new ColumnItem(columnSeries.BaseValue, -1));
                }
                else
                {
                    columnSeries.Items.Add(new ColumnItem(Dates[i].DistributeY, -1));
                    // The line point uses the category index i as X, not `DistributeX`, so it sits
                    // over its column. NaN buckets add no line point, so the spline passes
                    // straight over them.
                    lineSeries.Points.Add(new DataPoint(i, Dates[i].DistributeY));
                }
            }

            // The column series is added before the line, so the line is drawn on top of the
            // columns.
            plotModel.Series.Add(columnSeries);
            plotModel.Series.Add(lineSeries);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取IC分布包含折线的柱状图", plotModel);
            }
            return plotModel;
        }

        /// <summary>
        /// 获取IC占比柱状图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="columnBrush"></param>
        /// <returns></returns>
        public PlotModel GetColumnChartModel(List<ICTimeModel> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush columnBrush)
        {
            // Same inline styling and bottom-centred legend as the distribution chart.
            PlotModel plotModel = new PlotModel();
            plotModel.Background = background.ToOxyColor();
            plotModel.TextColor = foreground.ToOxyColor();
            plotModel.LegendTextColor = foreground.ToOxyColor();
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;
            plotModel.LegendBorderThickness = 0;
            plotModel.LegendOrientation = LegendOrientation.Horizontal;
            plotModel.LegendPlacement = LegendPlacement.Outside;
            plotModel.LegendPosition = LegendPosition.BottomCenter;
            if (source.Count <= 0) return plotModel;
            CategoryAxis categoryaxisX = new CategoryAxis();
            categoryaxisX.TextColor = foreground.ToOxyColor();
            categoryaxisX.MinorTicklineColor = OxyColors.Transparent;
            categoryaxisX.TicklineColor = OxyColors.Transparent;
            categoryaxisX.IsZoomEnabled = false;
            categoryaxisX.IsPanEnabled = false;
            categoryaxisX.MinorStep = 1;
            // `GapWidth` 1 leaves gaps as wide as the columns.
            categoryaxisX.GapWidth = 1;//间距
            // Entries are sorted by `DecayX`; the projected names are reused from the distribution
            // chart but hold decay values.
            var Dates = source.OrderBy(s => s.DecayX).Select(s => new
            {
                DistributeX = s.DecayX,
                DistributeY = s.DecayY,
            }).ToList();
            foreach (var v in Dates)
            {
                categoryaxisX.Labels.Add(v.DistributeX.ToString());
            }
            plotModel.Axes.Add(categoryaxisX);

            LinearAxis linearAxisY = new LinearAxis();
            linearAxisY.TextColor = foreground.ToOxyColor();
            linearAxisY.MinorTicklineColor = OxyColors.Transparent;
            linearAxisY.TicklineColor = OxyColors.Transparent;
            // Y labels use three decimals, for example 0.0123 shows as "0.012".
            linearAxisY.StringFormat = "0.000";
            var isNaN = Dates.Exists(p => float.IsNaN(p.DistributeY));
            var waitForMinMax = Dates.Where(p => !float.IsNaN(p.DistributeY));
            // min and max start as NaN and are computed only when at least one bucket is a number,
            // so an all-NaN source does not reach `Min` or `Max` on an empty sequence.
            float min = float.NaN;
            float max = float.NaN;
            if (waitForMinMax.Count() != 0)
            {
                min = Dates.Where(p => !float.IsNaN(p.DistributeY)).Min(p => p.DistributeY);
                max = Dates.Where(p => !float.IsNaN(p.DistributeY)).Max(p => p.DistributeY);
            }
            // `cord` is the larger magnitude of the two extremes; for example, min −0.03 and max
            // 0.05 give 0.05.
            var cord = Math.Abs(min) > Math.Abs(max) ? Math.Abs(min) : Math.Abs(max);
            linearAxisY.IsZoomEnabled = false;
            linearAxisY.IsPanEnabled = false;
            //这一组的为了解决上层折线无法投射到坐标轴上的问题
            var padding = (max - min) * 0.1;
            // When all values are equal, the padding is 0 and no absolute bounds are set, so the
            // axis does not collapse to a zero-width range.
            if (max != min)
            {
                // A minimum of exactly 0 is left unpadded so the axis floor stays at zero.
                linearAxisY.AbsoluteMinimum = min == 0 ? min : min - padding;
                linearAxisY.AbsoluteMaximum = max + padding;
            }
            linearAxisY.MinimumPadding = padding;
            linearAxisY.IntervalLength = 20;
            plotModel.Axes.Add(linearAxisY);

            ColumnSeries columnSeries = new ColumnSeries();
            columnSeries.StrokeThickness = 0;
            // For same-sign data, the base drops 10% of `cord` below min; for example, min 0.02
            // and max 0.05 give 0.02 − 0.005 = 0.015, so the shortest column still shows some
            // height.
            if (max * min > 0)
            {
                columnSeries.BaseValue = min - cord * 0.1;
            }
            else
            {
                // For mixed signs or a zero extreme, the base drops 10% of the total span below
                // min; for example, min −0.03 and max 0.05 give −0.03 − 0.008 = −0.038. With min =
                // max = 0 this gives a base of 0.
                columnSeries.BaseValue = min - (Math.Abs(max) + Math.Abs(min)) * 0.1;
            }
            columnSeries.FillColor = columnBrush.ToOxyColor();
            // Each sorted entry becomes one column; the −1 category index places it at its own
            // position.
            for (int i = 0; i < Dates.Count; i++)
            {
                if (!float.IsNaN(Dates[i].DistributeY))
                {
                    columnSeries.Items.Add(new ColumnItem(Dates[i].DistributeY, -1));
                }
                else
                {
                    // A NaN entry is drawn at `BaseValue`, a zero-height column, so later columns
                    // keep their category positions.
                    columnSeries.Items.Add(new ColumnItem(columnSeries.BaseValue, -1));
                }
            }
            plotModel.Series.Add(columnSeries);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取IC时间衰退柱状图", plotModel);
            }
            return plotModel;
        }

        /// <summary>
        /// 相关性分析
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="lineBrush"></param>
        /// <returns></returns>
        public PlotModel GetRelateLineChartModel(List<CorrelationInfo> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush lineBrush)
        {
            PlotModel plotModel = new PlotModel();
            // Shared styling first, so an empty source still yields a styled blank model.
            SetPlotModelStyle(plotModel, background, foreground, gridlineBrush);
            if (source.Count <= 0) return plotModel;

            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            float minValue = float.MaxValue;
            float maxValue = float.MinValue;
            LineSeries series = new LineSeries();
            series.StrokeThickness = StrokeThickness;
            series.TextColor = foreground.ToOxyColor();
            series.Color = lineBrush.ToOxyColor();
            series.BrokenLineColor = foreground.ToOxyColor();
            series.MarkerFill = foreground.ToOxyColor();
            series.MarkerStroke = foreground.ToOxyColor();
            var lineColor = series.ActualColor;
            foreach (var v in source)
            {
                // NaN correlations are skipped, so they neither plot nor widen the date or value
                // range.
                if (float.IsNaN(v.CorrelationValue)) continue;
                GetMinMaxValue(DateTime.ParseExact(v.DateTime, this.DateTimeFormat, null), ref minDate, ref maxDate);
                GetMinMaxValue(v.CorrelationValue, ref minValue, ref maxValue);
                // X is the day-based double of the parsed "yyyyMMdd" date, matching the date axis
                // below.
                DataPoint point = new DataPoint(DateTimeAxis.ToDouble(DateTime.ParseExact(v.DateTime, this.DateTimeFormat, null)), v.CorrelationValue);
                series.Points.Add(point);
            }
            plotModel.Series.Add(series);

            DateTimeAxis dateTimeAxis = new DateTimeAxis();

            SetAxisXStyle(dateTimeAxis, background, foreground, gridlineBrush);
            dateTimeAxis.StringFormat = "yyyy-MM-dd";
            // The X range is the first to the last date that had a numeric correlation.
            dateTimeAxis.Minimum = DateTimeAxis.ToDouble(minDate);
            dateTimeAxis.Maximum = DateTimeAxis.ToDouble(maxDate);

            dateTimeAxis.IntervalLength = 60;
            dateTimeAxis.IntervalType = DateTimeIntervalType.Months;
            dateTimeAxis.MinorIntervalType = DateTimeIntervalType.Months;
            plotModel.Axes.Add(dateTimeAxis);

            LinearAxis linearAxis = new LinearAxis();
            SetAxisYStyle(linearAxis, background, foreground, gridlineBrush);
            // The Y maximum is fixed at 1. The minimum is the lower of 0 and the smallest value,
            // so −0.2 gives an axis of −0.2 to 1, and 0.3 gives 0 to 1.
            linearAxis.Maximum = 1;
            linearAxis.Minimum = Math.Min(0, minValue);
            plotModel.Axes.Add(linearAxis);

            plotModel.PlotMargins = new OxyThickness(30, 0, 20, 20);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取自相关性分析折线图Model", plotModel);
            }
            return plotModel;
        }

        /// <summary>
        /// 获取风格因子(相关性)热力图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<StatisticInfo> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Builds an int key (the item's `DateTime` field) → (style factor → correlation)
            // table; each key becomes a heat-map row and each factor a column.
            Dictionary<int, Dictionary<string, float>> keyValues = new Dictionary<int, Dictionary<string, float>>();
            foreach (var v in source)
            {
                int temp = v.DateTime;
                if (!keyValues.TryGetValue(temp, out Dictionary<string, float> keyValue))
                {
                    // Items without a `StyleFactor` are ignored; when such an item is the first
                    // for its key, no row is created for that key yet.
                    if (v.StyleFactor != null)
                    {
                        Dictionary<string, float> keyValuePairs = new Dictionary<string, float>();
                        keyValuePairs.Add(v.StyleFactor, v.CorrelationValue);
                        keyValues.Add(v.DateTime, keyValuePairs);
                    }
                }
                else
                {
                    if (v.StyleFactor != null)
                    {
                        // The first value for a key and factor pair wins; repeats are dropped
                        // rather than throwing.
                        if (!keyValue.ContainsKey(v.StyleFactor))
                        {
                            keyValue.Add(v.StyleFactor, v.CorrelationValue);
                        }
                    }
                }
            }
            // Rows are int keys, so this goes to the angled builder, which writes wrapped X labels
            // at −45°.
            PlotModel plot = GetAngleHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取风格因子(相关性)热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取换手率热力图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<SerializableDictionary<string, List<SerializableDictionary<string, float>>>> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Builds a row label → (column key → percent) table; each source dictionary holds one
            // entry whose key is a numeric string and whose value lists that row's cells.
            Dictionary<string, Dictionary<string, float>> keyValues = new Dictionary<string, Dictionary<string, float>>();
            foreach (SerializableDictionary<string, List<SerializableDictionary<string, float>>> dict in source)
            {
                // Only the first entry of each source dictionary is read; any further entries are
                // ignored.
                var keyValue = dict.FirstOrDefault();
                // The numeric key is shifted by one into a row label, so "0" becomes "Q1" and "4"
                // becomes "Q5". A null key converts to 0 and also gives "Q1".
                var number = $"Q{Convert.ToInt32(keyValue.Key)+1}";
                // If two source dictionaries map to the same label, the first one's cells are kept
                // and the later one is skipped.
                if (!keyValues.TryGetValue(number, out Dictionary<string, float> keyValue1))
                {
                    Dictionary<string, float> keyValuePairs = new Dictionary<string, float>();
                    foreach (SerializableDictionary<string, float> dict1 in keyValue.Value)
                    {
                        // Each cell dictionary contributes its first pair; the value is multiplied
                        // by 100 to give a percent, so 0.0345 becomes 3.45. `Dictionary.Add`
                        // throws ArgumentException if two cells in one row share a key.
                        keyValuePairs.Add(dict1.FirstOrDefault().Key,dict1.FirstOrDefault().Value*100);
                    }
                    keyValues.Add(number, keyValuePairs);
                }
            }
            // The "%" argument becomes a suffix on the colour-scale labels through
            // `MyLinearColorAxis`, not a .NET format pattern.
            PlotModel plot = GetAlphaHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues, "%");
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取换手率热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取分组收益率折线图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <returns></returns>
        public PlotModel GetLineChartModel(Dictionary<string, Dictionary<string, float>> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush)
        {
            PlotModel plotModel = new PlotModel();

            // Styling comes before the empty check so an empty source still renders with the theme
            // colours.
            SetPlotModelStyle(plotModel, background, foreground, gridlineBrush);

            if (source.Count <= 0) return plotModel;
            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;

            float minValue = float.MaxValue;
            float maxValue = float.MinValue;
            // Group keys are sorted as strings, and series titles follow that sorted position
            // rather than the key text; the third key in sorted order is titled "Q3".
            List<string> qSource = new List<string>(source.Keys);
            qSource.Sort();
            for (int i = 0; i < qSource.Count; i++)
            {
                // Looks the key back up in the source; a missing entry yields a default pair with
                // a null Key, which the next line skips.
                var x = source.Where(p => p.Key == qSource[i]).FirstOrDefault();
                // A skipped key still advances i, so later series keep the title that matches
                // their sorted position.
                if (x.Key == null || x.Value == null) continue;
                LineSeries series = new LineSeries();
                series.Title = $"Q{i + 1}";
                series.TextColor = foreground.ToOxyColor();
                series.BrokenLineColor = foreground.ToOxyColor();
                series.MarkerFill = foreground.ToOxyColor();
                series.MarkerStroke = foreground.ToOxyColor();
                // Group lines use a fixed thickness of 1 instead of the shared `StrokeThickness`,
                // keeping several overlapping series thin.
                series.MarkerStrokeThickness = 1;
                series.StrokeThickness = 1;
                // Points are ordered by the parsed date so each line runs left to right even when
                // the inner dictionary's order differs. A malformed or null key throws during this
                // sort.
                var pointsAll = x.Value.OrderBy(s => DateTime.ParseExact(s.Key, DateTimeFormat, null)).Select(s => new {
                    Key = s.Key,
                    Value = s.Value,
                }).ToList();
                foreach (var v in pointsAll)
                {
                    if (float.IsNaN(v.Value) || v.Key == null) continue;
                    GetMinMaxValue(DateTime.ParseExact(v.Key, this.DateTimeFormat, null), ref minDate, ref maxDate);
                    // Values are converted to percent (×100) before updating the shared extremes,
                    // so the Y axis range is in percent; for example, 0.012 plots at 1.2.
                    GetMinMaxValue(v.Value * 100, ref minValue, ref maxValue);
                    DataPoint point = new DataPoint(DateTimeAxis.ToDouble(DateTime.ParseExact(v.Key, this.DateTimeFormat, null)), v.Value * 100);
                    series.Points.Add(point);
                }
                plotModel.Series.Add(series);
            }

            DateTimeAxis dateTimeAxis = new DateTimeAxis();

            SetAxisXStyle(dateTimeAxis, background, foreground, gridlineBrush);
            dateTimeAxis.StringFormat = "yyyy-MM-dd";
            // One date range is shared by every group line, from the earliest to the latest
            // non-NaN point across all groups.
            dateTimeAxis.Minimum = DateTimeAxis.ToDouble(minDate);
            dateTimeAxis.Maximum = DateTimeAxis.ToDouble(maxDate);

            dateTimeAxis.IntervalLength = 60;
            dateTimeAxis.IntervalType = DateTimeIntervalType.Months;
            dateTimeAxis.MinorIntervalType = DateTimeIntervalType.Months;
            plotModel.Axes.Add(dateTimeAxis);

            LinearAxis linearAxis = new LinearAxis();
            SetAxisYStyle(linearAxis, background, foreground, gridlineBrush);
            linearAxis.Maximum = maxValue;
            linearAxis.Minimum = minValue;
            // Y labels use `ValueFormat` ("0.00"), so 1.2 is shown as "1.20".
            linearAxis.StringFormat = ValueFormat;

            plotModel.Axes.Add(linearAxis);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取分组收益率折线图Model", plotModel);
            }
            return plotModel;
        }

        /// <summary>
        /// 获取纯因子收益分析风格因子暴露热力图
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<StyleExposureItem> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Builds a style factor → (year → exposure) table; factors become heat-map rows and
            // years become columns.
            Dictionary<string, Dictionary<string, float>> keyValues = new Dictionary<string, Dictionary<string, float>>();
            foreach (var v in source)
            {
                // Items with no factor are dropped before any lookup, and items with no year are
                // dropped within each branch.
                if (v.StyleFactor == null) continue;
                string temp = v.StyleFactor;
                if (!keyValues.TryGetValue(temp, out Dictionary<string, float> keyValue))
                {
                    if (v.Year != null)
                    {
                        Dictionary<string, float> keyValuePairs = new Dictionary<string, float>();
                        keyValuePairs.Add(v.Year, v.ExposureValue);
                        keyValues.Add(v.StyleFactor, keyValuePairs);
                    }
                }
                else
                {
                    if (v.Year != null)
                    {
                        // Only the first exposure for each factor and year is kept; later
                        // duplicates are ignored.
                        if (!keyValue.ContainsKey(v.Year))
                        {
                            keyValue.Add(v.Year, v.ExposureValue);
                        }
                    }
                }
            }
            // Without the optional bounds, the colour scale is fitted purely to the data range.
            PlotModel plot = this.GetAngleHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取纯因子风格因子暴露热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取纯因子收益分析行业因子暴露热力图Model
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<IndusExposureItem> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Same factor → (year → exposure) grouping as the style exposure map, applied to
            // industry items; the factor name is still read from `StyleFactor`.
            Dictionary<string, Dictionary<string, float>> keyValues = new Dictionary<string, Dictionary<string, float>>();
            foreach (var v in source)
            {
                if (v.StyleFactor == null) continue;
                string temp = v.StyleFactor;
                if (!keyValues.TryGetValue(temp, out Dictionary<string, float> keyValue))
                {
                    if (v.Year != null)
                    {
                        Dictionary<string, float> keyValuePairs = new Dictionary<string, float>();
                        keyValuePairs.Add(v.Year, v.ExposureValue);
                        keyValues.Add(v.StyleFactor, keyValuePairs);
                    }
                }
                else
                {
                    if (v.Year != null)
                    {
                        if (!keyValue.ContainsKey(v.Year))
                        {
                            keyValue.Add(v.Year, v.ExposureValue);
                        }
                    }
                }
            }
            // The bounds 0 and 1 are used only when the data give no usable range: either no
            // numeric cell, or every cell having one value. Then the colour scale spans 0 to 1
            // instead of collapsing.
            PlotModel plot = this.GetAngleHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues, max: 1, min: 0);
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取纯因子行业因子暴露热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取纯因子风格因子收益率热力图Model
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<StyleRateItem> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Groups style factor → (year → return) with returns converted to rounded percentages.
            Dictionary<string, Dictionary<string, float>> keyValues = new Dictionary<string, Dictionary<string, float>>();
            foreach (var v in source)
            {
                if (v.StyleFactor == null) continue;
                string temp = v.StyleFactor;
                if (!keyValues.TryGetValue(temp, out Dictionary<string, float> keyValue))
                {
                    if (v.Year != null)
                    {
                        Dictionary<string, float> keyValuePairs = new Dictionary<string, float>();
                        // The rate is turned into a percent rounded to two decimals with midpoints
                        // away from zero; for example, 0.034567 becomes 3.46.
                        keyValuePairs.Add(v.Year, (float)Math.Round(v.RateValue * 100, 2, MidpointRounding.AwayFromZero));
                        keyValues.Add(v.StyleFactor, keyValuePairs);
                    }
                }
                else
                {
                    if (v.Year != null)
                    {
                        if (!keyValue.ContainsKey(v.Year))
                        {
                            keyValue.Add(v.Year, (float)Math.Round(v.RateValue * 100, 2, MidpointRounding.AwayFromZero));
                        }
                    }
                }
            }
            // The "%" suffix is appended to the colour-scale tick labels by `MyLinearColorAxis`.
            PlotModel plot = this.GetAngleHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues, "%");
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取纯因子风格因子收益率热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取纯因子行业因子收益率热力图Model
        /// </summary>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(List<IndusRateItem> source, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Same as the style return map, but rows are keyed by `IndusFactor` instead of
            // `StyleFactor`.
            Dictionary<string, Dictionary<string, float>> keyValues = new Dictionary<string, Dictionary<string, float>>();
            foreach (var v in source)
            {
                if (v.IndusFactor == null) continue;
                string temp = v.IndusFactor;
                if (!keyValues.TryGetValue(temp, out Dictionary<string, float> keyValue))
                {
                    if (v.Year != null)
                    {
                        Dictionary<string, float> keyValuePairs = new Dictionary<string, float>();
                        // Same percent conversion: for example, −0.01234 becomes −1.23.
                        keyValuePairs.Add(v.Year, (float)Math.Round(v.RateValue * 100, 2, MidpointRounding.AwayFromZero));
                        keyValues.Add(v.IndusFactor, keyValuePairs);
                    }
                }
                else
                {
                    if (v.Year != null)
                    {
                        if (!keyValue.ContainsKey(v.Year))
                        {
                            keyValue.Add(v.Year, (float)Math.Round(v.RateValue * 100, 2, MidpointRounding.AwayFromZero));
                        }
                    }
                }
            }
            // Percent values and a "%" suffix on the colour scale, with the scale fitted to the
            // data range.
            PlotModel plot = this.GetAngleHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues, "%");
            if (hasOxyException)
            {
                OxyExceptionHelper.Instance.AddPlotModel("获取纯因子行业因子收益率热力图Model", plot);
            }
            return plot;
        }

        /// <summary>
        /// 获取热力图
        /// </summary>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <param name="keyValuePairs"></param>
        /// <returns></returns>
        private PlotModel GetHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<int, List<float>> keyValuePairs)
        {
            // Heat-map builders pass null for the gridline brush; `SetPlotModelStyle` sets only
            // background, text and legend colours and the border.
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // The column count comes from the first row; every row must hold at least that many
            // values or the fill loop below goes out of range.
            int xCount = keyValuePairs.Values.First().Count;
            int yCount = keyValuePairs.Keys.Count;

            // The current number format and culture are cloned so the NaN symbol change applies
            // only to this plot's culture, not to the thread's culture used elsewhere.
            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --，这里需要举一反三，因为全部的Nan都会默认转换为--
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            // Category axes place item i at position i, which is where the heat-map cells below
            // are centred.
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };

            //x轴显示数据
            var xSource = new List<string>();
            // X labels are just 1-based column numbers ("1".."xCount"), not keys from the data.
            for (int i = 0; i < xCount; i++)
            {
                xSource.Add((i + 1).ToString());
            }
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<string>();
            // Y labels follow the dictionary's key enumeration order, unsorted.
            foreach (int item in keyValuePairs.Keys)
            {
                ySource.Add(item.ToString());
            }
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            // ±8.5 are starting bounds only; the loop below replaces them with the data extremes.
            LinearColorAxis linearColorAxis = new LinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 8.5,
                Minimum = -8.5,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor()
            };
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min = float.MaxValue;
            float max = float.MinValue;
            // The grid is indexed [column, row], as the heat-map series expects.
            double[,] data = new double[xCount, yCount];
            // Row keys are sorted descending, then written from the bottom row upward. For keys
            // {2019, 2020, 2021}, y = 0 takes 2021 into row 2 and y = 2 takes 2019 into row 0, so
            // row index grows with the key.
            List<int> keys = new List<int>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]][x];
                    // NaN cells go into the grid but never move the extremes, since comparisons
                    // with NaN are false.
                    GetMinMaxValue(keyValuePairs[keys[y]][x], ref min, ref max);
                }
            }

            linearColorAxis.Maximum = max;
            linearColorAxis.Minimum = min;
            #endregion

            // `X0`..`X1` and `Y0`..`Y1` span 0..count−1, so with 12 columns the cell centres sit
            // at 0..11, on the category positions of both axes.
            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30,//这个设置很主要
            };

            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// 设置成员收益分析_换手率热力Model
        /// </summary>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <param name="keyValuePairs"></param>
        /// <returns></returns>
        private PlotModel GetHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<int, Dictionary<string, float>> keyValuePairs)
        {
            // Variant for int rows and string columns: the X labels are the first row's keys,
            // sorted.
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // Every row is assumed to have at least as many entries as the first row.
            int xCount = keyValuePairs.Values.First().Count;
            int yCount = keyValuePairs.Keys.Count;

            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --，这里需要举一反三，因为全部的Nan都会默认转换为--
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };

            //x轴显示数据
            var xSource = new List<string>(keyValuePairs.Values.FirstOrDefault().Keys);
            xSource.Sort();
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<int>(keyValuePairs.Keys);
            // Row labels are the int keys in ascending order, matching the bottom-up order in
            // which rows are written into the grid.
            ySource.Sort();
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            LinearColorAxis linearColorAxis = new LinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 8.5,
                Minimum = -8.5,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor()
            };
            // The colour-scale labels take the muted tick colour instead of the foreground colour.
            linearColorAxis.TextColor = linearColorAxis.TicklineColor;
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min = float.MaxValue;
            float max = float.MinValue;
            double[,] data = new double[xCount, yCount];
            List<int> keys = new List<int>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    // Cell x takes the row's x-th value in the dictionary's enumeration order.
                    // `Values.ToList()` copies the row on every read, so each cell costs one copy
                    // for the value and another for the min/max update.
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]].Values.ToList()[x];
                    GetMinMaxValue(keyValuePairs[keys[y]].Values.ToList()[x], ref min, ref max);
                }
            }

            // The colour scale is refitted to the data extremes, replacing the ±8.5 starting
            // bounds.
            linearColorAxis.Maximum = max;
            linearColorAxis.Minimum = min;
            #endregion

            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30,//这个设置很主要
            };
            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// 获取带角度的热力图;
        /// </summary>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <param name="keyValuePairs"></param>
        /// <returns></returns>
        private PlotModel GetAngleHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<int, Dictionary<string, float>> keyValuePairs)
        {
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // Used for int-keyed rows with string columns, such as the style factor correlation
            // map; `FirstOrDefault` is safe here because an empty dictionary returned earlier.
            int xCount = keyValuePairs.Values.FirstOrDefault().Count;
            int yCount = keyValuePairs.Keys.Count;

            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --，这里需要举一反三，因为全部的Nan都会默认转换为--
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            // `Angle` −45 tilts the X labels so long factor names overlap less.
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
                Angle = -45
            };

            //x轴显示数据
            var xSource = new List<string>(keyValuePairs.Values.FirstOrDefault().Keys);
            xSource.Sort();
            // Wraps each column label. Names longer than 8 characters get a line break before
            // every 6th character, so "ResidualVolatility" becomes "Residu", "alVola", "tility".
            // Shorter names break every 4 characters, and copying stops once the built string
            // reaches 10 characters, with `Environment.NewLine` counting toward that length.
            axisX.LabelFormatter += ((index) =>
            {
                // The formatter receives the category position as a double; truncating it gives
                // the index into `xSource`.
                int intIndex = (int)index;
                var x = string.Empty;
                // Positions outside the label list produce an empty label instead of an index
                // error.
                if (xSource.Count > intIndex)
                {
                    var b = xSource[intIndex];
                    char[] o = b.ToArray();
                    if (o.Length > 8)
                    {
                        for (int i = 0; i < o.Length; i++)
                        {
                            if (i % 6 == 0 && i != 0)
                            {
                                x += Environment.NewLine;
                            }
                            x += o[i].ToString();
                        }
                    }
                    else
                    {
                        // Example for the short branch: "Momentum" (8 characters) becomes "Mome"
                        // and "ntum" on two lines.
                        for (var i = 0; i < o.Length; i++)
                        {
                            if (x.Length >= 10)
                            {
                                break;
                            }
                            if (i % 4 == 0 && i != 0)
                            {
                                x += Environment.NewLine;
                            }
                            x += o[i].ToString();
                        }
                    }
                }
                return x;
            });
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<int>(keyValuePairs.Keys);
            // Rows are labelled with ascending int keys, matching the bottom-up order in which
            // rows are written into the grid.
            ySource.Sort();
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            LinearColorAxis linearColorAxis = new LinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 8.5,
                Minimum = -8.5,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor()
            };
            linearColorAxis.TextColor = linearColorAxis.TicklineColor;
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min = float.MaxValue;
            float max = float.MinValue;
            double[,] data = new double[xCount, yCount];
            // Rows are sorted descending and written from the bottom upward, so grid row 0 holds
            // the smallest key, matching the ascending Y labels.
            List<int> keys = new List<int>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]].Values.ToList()[x];
                    GetMinMaxValue(keyValuePairs[keys[y]].Values.ToList()[x], ref min, ref max);
                }
            }

            // The colour scale is refitted to the data extremes, replacing the ±8.5 starting
            // bounds.
            linearColorAxis.Maximum = max;
            linearColorAxis.Minimum = min;
            #endregion

            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30,//这个设置很主要
            };

            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// String-keyed variant used by the exposure and return maps. It takes an optional
        /// tick-label suffix and optional fallback colour bounds; the defaults `float.MaxValue` and
        /// `float.MinValue` mean that no fallback was given.
        /// </summary>
        private PlotModel GetAngleHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<string, Dictionary<string, float>> keyValuePairs, string stringFormat = "", float max = float.MaxValue, float min = float.MinValue)
        {
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // The column count and labels come from the first row; every other row must have at
            // least that many values.
            int xCount = keyValuePairs.Values.FirstOrDefault().Count;
            int yCount = keyValuePairs.Keys.Count;

            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --，这里需要举一反三，因为全部的Nan都会默认转换为--
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };

            //x轴显示数据
            var xSource = new List<string>(keyValuePairs.Values.FirstOrDefault().Keys);
            xSource.Sort();
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<string>(keyValuePairs.Keys);
            // Row labels are sorted with the current culture's string comparison and wrapped every
            // 4 characters by `SetHeatMapAxisFormat`, so "Liquidity" is shown over three lines as
            // "Liqu", "idit", "y".
            ySource.Sort();
            SetHeatMapAxisFormat(axisY, ySource);
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            // `MyLinearColorAxis` shows tick values with `StringFormat` appended as a suffix when
            // one is given.
            MyLinearColorAxis linearColorAxis = new MyLinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 8.5,
                Minimum = -8.5,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor()
            };
            linearColorAxis.TextColor = linearColorAxis.TicklineColor;
            // An empty format leaves the axis's default number formatting in place.
            if (!string.IsNullOrEmpty(stringFormat)) linearColorAxis.StringFormat = stringFormat;
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min1 = float.MaxValue;
            float max1 = float.MinValue;
            double[,] data = new double[xCount, yCount];
            // Descending sort plus bottom-up writing puts the alphabetically first row key at grid
            // row 0, matching the ascending Y labels.
            List<string> keys = new List<string>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]].Values.ToList()[x];
                    GetMinMaxValue(keyValuePairs[keys[y]].Values.ToList()[x], ref min1, ref max1);
                }
            }

            // Fallback bounds apply only when the caller passed both; otherwise the data extremes
            // are used.
            if (max != float.MaxValue && min != float.MinValue)
            {
                // If no cell was numeric, the extremes still hold their starting sentinels and are
                // replaced by the caller's bounds.
                if (min1 == float.MaxValue) min1 = min;
                if (max1 == float.MinValue) max1 = max;
                // A collapsed data range, with every numeric cell equal, uses the caller's bounds
                // instead. For example, the industry exposure map with all cells equal to 1 gets a
                // colour scale from 0 to 1.
                if (min1 == max1)
                {
                    linearColorAxis.Maximum = max;
                    linearColorAxis.Minimum = min;
                }
                else
                {
                    linearColorAxis.Maximum = max1;
                    linearColorAxis.Minimum = min1;
                }
            }
            else
            {
                // With no fallback given, the scale is fitted directly to the data extremes.
                linearColorAxis.Maximum = max1;
                linearColorAxis.Minimum = min1;
            }
            #endregion

            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30//这个设置很主要
            };

            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// 获取IC均值热力图
        /// </summary>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <param name="keyValuePairs"></param>
        /// <returns></returns>
        private PlotModel GetHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<int, Dictionary<int, float>> keyValuePairs)
        {
            // Builder for the IC average map: year rows and month columns, both int-keyed.
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // The month count comes from the first year; later years must have at least as many
            // entries.
            int xCount = keyValuePairs.Values.First().Count;
            int yCount = keyValuePairs.Keys.Count;

            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };

            //x轴显示数据
            var xSource = new List<int>(keyValuePairs.Values.FirstOrDefault().Keys);
            // Month labels are the first year's month numbers in ascending order.
            xSource.Sort();
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<int>(keyValuePairs.Keys);
            // Years run upward from the smallest at the bottom, matching the bottom-up order in
            // which rows are written into the grid.
            ySource.Sort();
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            // ±1 is only a starting range; it is replaced by the data extremes below.
            LinearColorAxis linearColorAxis = new LinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 1,
                Minimum = -1,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor()
            };
            linearColorAxis.TextColor = linearColorAxis.TicklineColor;
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min = float.MaxValue;
            float max = float.MinValue;
            double[,] data = new double[xCount, yCount];
            List<int> keys = new List<int>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    // Month cell x is the year's x-th value in the dictionary's enumeration order.
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]].Values.ToList()[x];
                    GetMinMaxValue(keyValuePairs[keys[y]].Values.ToList()[x], ref min, ref max);
                }
            }

            // The colour scale is fitted to the smallest and largest IC averages.
            linearColorAxis.Maximum = max;
            linearColorAxis.Minimum = min;
            #endregion

            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30,
            };

            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// 获取带角度的Alpha热力图;
        /// </summary>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <param name="keyValuePairs"></param>
        /// <returns></returns>
        private PlotModel GetAlphaHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<int, Dictionary<int, float>> keyValuePairs)
        {
            // Int-row, int-column builder used by the `SimpleChartModel` heat map; it also sets an
            // explicit font on the series.
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // The column count is taken from the first row; the other rows must be at least that
            // long.
            int xCount = keyValuePairs.Values.First().Count;
            int yCount = keyValuePairs.Keys.Count;

            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --，这里需要举一反三，因为全部的Nan都会默认转换为--
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };

            //x轴显示数据
            var xSource = new List<int>(keyValuePairs.Values.FirstOrDefault().Keys);
            xSource.Sort();
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<int>(keyValuePairs.Keys);
            ySource.Sort();
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            LinearColorAxis linearColorAxis = new LinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 8.5,
                Minimum = -8.5,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor()
            };
            linearColorAxis.TextColor = linearColorAxis.TicklineColor;
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min = float.MaxValue;
            float max = float.MinValue;
            double[,] data = new double[xCount, yCount];
            // Descending keys written bottom-up, so the smallest row key ends up in grid row 0
            // beside the lowest Y label.
            List<int> keys = new List<int>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]].Values.ToList()[x];
                    GetMinMaxValue(keyValuePairs[keys[y]].Values.ToList()[x], ref min, ref max);
                }
            }

            // The colour scale always takes the data extremes, even when they are equal or still
            // hold their starting sentinels.
            linearColorAxis.Maximum = max;
            linearColorAxis.Minimum = min;
            #endregion

            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30,//这个设置很主要
                Font = "微软雅黑" //解决不显示英文问题
            };

            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// String-row, string-column builder used by the turnover map; the optional format string
        /// becomes a suffix on the colour-scale labels.
        /// </summary>
        private PlotModel GetAlphaHeatMapPlotModel(SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush upBrush, SolidColorBrush downBrush, Dictionary<string, Dictionary<string, float>> keyValuePairs, string LinearColorAxisFormat = "")
        {
            PlotModel plotModel = new PlotModel();
            SetPlotModelStyle(plotModel, background, foreground, null);
            if (keyValuePairs.Count <= 0) return plotModel;

            // The column count comes from the first row; the other rows must be at least as long.
            int xCount = keyValuePairs.Values.First().Count;
            int yCount = keyValuePairs.Keys.Count;

            NumberFormatInfo numberFormat = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormat.NaNSymbol = "--"; //-Nan显示为 --，这里需要举一反三，因为全部的Nan都会默认转换为--
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            cultureInfo.NumberFormat = numberFormat;

            plotModel.Culture = cultureInfo;     //OxyChart里实现NaN转换值
            plotModel.Background = background.ToOxyColor();
            CategoryAxis axisX = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                Key = "AxisX",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };

            //x轴显示数据
            var xSource = new List<string>(keyValuePairs.Values.FirstOrDefault().Keys);
            xSource.Sort();
            axisX.ItemsSource = xSource;
            plotModel.Axes.Add(axisX);

            CategoryAxis axisY = new CategoryAxis()
            {
                Position = AxisPosition.Left,
                Key = "AxisY",
                TextColor = foreground.ToOxyColor(),
                IsZoomEnabled = false,
                IsPanEnabled = false
            };

            //Y轴显示数据
            var ySource = new List<string>(keyValuePairs.Keys);
            // Row labels such as "Q1".."Q5" are sorted as strings; "Q10" would sort before "Q2".
            ySource.Sort();
            axisY.ItemsSource = ySource;
            plotModel.Axes.Add(axisY);

            MyLinearColorAxis linearColorAxis = new MyLinearColorAxis()
            {
                HighColor = upBrush.ToOxyColor(),
                LowColor = downBrush.ToOxyColor(),
                Position = AxisPosition.Right,
                Maximum = 8.5,
                Minimum = -8.5,
                IntervalLength = 20,
                TextColor = foreground.ToOxyColor(),
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(HeatMapTickColor)).ToOxyColor(),
                StringFormat = LinearColorAxisFormat
            };
            linearColorAxis.TextColor = linearColorAxis.TicklineColor;
            plotModel.Axes.Add(linearColorAxis);

            #region
            //设置上下限
            float min = float.MaxValue;
            float max = float.MinValue;
            double[,] data = new double[xCount, yCount];
            // Rows are sorted descending and written from the bottom upward, so the first label in
            // sorted order lands in grid row 0.
            List<string> keys = new List<string>(keyValuePairs.Keys);
            keys.Sort();
            keys.Reverse();

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    data[x, yCount - y - 1] = keyValuePairs[keys[y]].Values.ToList()[x];
                    GetMinMaxValue(keyValuePairs[keys[y]].Values.ToList()[x], ref min, ref max);
                }
            }
            // When every cell has one value, the colour scale keeps its ±8.5 starting range
            // instead of collapsing to zero width; for example, all cells at 2.5 still show a
            // scale from −8.5 to 8.5.
            if (max != min)
            {
                linearColorAxis.Maximum = max;
                linearColorAxis.Minimum = min;
            }
            #endregion

            AlphaHeatMapSeries series = new AlphaHeatMapSeries
            {
                X0 = 0,
                X1 = xCount - 1,
                Y0 = 0,
                Y1 = yCount - 1,
                XAxisKey = "AxisX",
                YAxisKey = "AxisY",
                RenderMethod = HeatMapRenderMethod.Rectangles,
                LabelFontSize = 0.4, //设置系数为0时，不显示文本内容
                LabelFormatString = ValueFormat,
                Data = data,
                Interpolate = false,
                TextColor = foreground.ToOxyColor(),
                FontSize = 30,//这个设置很主要
                Font = "微软雅黑" //解决不显示英文问题
            };

            plotModel.Series.Add(series);
            return plotModel;
        }

        /// <summary>
        /// 获取一个自定义格式的混合图表
        /// </summary>
        /// <param name="rateLineModels"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetColumnAndLineChartModel(List<SimpleChartModel> rateLineModels, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Builds a chart with monthly columns on the left axis and net-value lines on the
            // right. The X axes count points rather than time, and map each position back to a
            // date for labels.
            PlotModel plotModel = new PlotModel();
            plotModel.Background = background.ToOxyColor();
            plotModel.TextColor = foreground.ToOxyColor();
            plotModel.LegendTextColor = foreground.ToOxyColor();
            plotModel.PlotAreaBorderColor = OxyColors.Transparent;
            plotModel.LegendPosition = LegendPosition.TopRight;

            // The visible bottom X axis, keyed "AxisX", labels integer positions with dates once
            // its `DataPoints` are filled.
            MyLinearAxis dateTimeAxisKey1 = new MyLinearAxis();
            this.SetAxisXStyle(dateTimeAxisKey1, background, foreground, gridlineBrush);
            dateTimeAxisKey1.StringFormat = "yyyy-MM";
            dateTimeAxisKey1.IntervalLength = 60;
            dateTimeAxisKey1.Key = "AxisX";
            dateTimeAxisKey1.Position = AxisPosition.Bottom;
            plotModel.Axes.Add(dateTimeAxisKey1);

            // The hidden top X axis, keyed "AxisX2"; it receives the column dates but no series in
            // this method is attached to it.
            MyLinearAxis dateTimeAxisKey2 = new MyLinearAxis();
            SetAxisXStyle(dateTimeAxisKey2, background, foreground, gridlineBrush);
            dateTimeAxisKey2.StringFormat = "yyyy-MM";
            dateTimeAxisKey2.IntervalLength = 60;
            dateTimeAxisKey2.Key = "AxisX2";
            dateTimeAxisKey2.IsAxisVisible = false;
            // `SetAxisXStyle` forces `Position` to Bottom, so this override has to come after that
            // call.
            dateTimeAxisKey2.Position = AxisPosition.Top;
            plotModel.Axes.Add(dateTimeAxisKey2);

            // Separate extremes for columns and lines let each Y axis be scaled independently
            // below.
            float colMin = float.MaxValue;
            float colMax = float.MinValue;
            float lineMin = float.MaxValue;
            float lineMax = float.MinValue;

            MyYAxis linearAxisKey1 = new MyYAxis();
            this.SetAxisYStyle(linearAxisKey1, background, foreground, gridlineBrush);
            linearAxisKey1.TextColor = foreground.ToOxyColor();
            linearAxisKey1.MinorTicklineColor = OxyColors.Transparent;
            linearAxisKey1.TicklineColor = OxyColors.Transparent;
            linearAxisKey1.Position = AxisPosition.Left;
            // The left axis shows fractions as percents, for example 0.0123 as "1.23%".
            linearAxisKey1.StringFormat = "0.00%";
            linearAxisKey1.IsZoomEnabled = false;
            linearAxisKey1.IsPanEnabled = false;
            linearAxisKey1.Key = "AxisY";
            linearAxisKey1.MinimumPadding = 0;
            linearAxisKey1.IntervalLength = 20;
            plotModel.Axes.Add(linearAxisKey1);

            MyYAxis linearAxisKey2 = new MyYAxis();
            this.SetAxisYStyle(linearAxisKey2, background, foreground, gridlineBrush);
            linearAxisKey2.TextColor = foreground.ToOxyColor();
            linearAxisKey2.MinorTicklineColor = OxyColors.Transparent;
            linearAxisKey2.TicklineColor = OxyColors.Transparent;
            linearAxisKey2.Key = "AxisY2";
            linearAxisKey2.Position = AxisPosition.Right;
            // The right axis draws no gridlines, so only the left axis's dotted gridlines appear.
            linearAxisKey2.MajorGridlineThickness = 0;
            linearAxisKey2.IsZoomEnabled = false;
            linearAxisKey2.IsPanEnabled = false;
            linearAxisKey2.StringFormat = "0.00";
            linearAxisKey2.MinimumPadding = 0;
            linearAxisKey2.IntervalLength = 20;
            plotModel.Axes.Add(linearAxisKey2);

            // Wider left and right margins (60) leave room for labels on both Y axes.
            plotModel.PlotMargins = new OxyThickness(60, 0, 60, 20);
            foreach (var item in rateLineModels)
            {
                if (item.ChartType == OxyChartType.Line)
                {
                    LineSeries lineSeries = new LineSeries();
                    // A `Param` whose string form is "LongShort" picks the first title and colour;
                    // every other line item gets the second title and colour, both plotted on the
                    // right axis.
                    if (item.Param != null && item.Param.ToString() == "LongShort")
                    {
                        lineSeries.Title = "排序法多空净值(右轴)";
                        lineSeries.YAxisKey = "AxisY2";
                        lineSeries.XAxisKey = "AxisX";
                        lineSeries.Color = (new SolidColorBrush((Color)ColorConverter.ConvertFromString(DailyRate))).ToOxyColor();
                    }
                    else
                    {
                        lineSeries.Title = "纯因子组合净值(右轴)";
                        lineSeries.YAxisKey = "AxisY2";
                        lineSeries.XAxisKey = "AxisX";
                        lineSeries.Color = (new SolidColorBrush((Color)ColorConverter.ConvertFromString(MonthRate))).ToOxyColor();
                    }
                    // No interpolation, so net values are joined by straight segments.
                    lineSeries.InterpolationAlgorithm = null;
                    lineSeries.StrokeThickness = StrokeThickness;

                    var lindex = 0;
                    // Maps each point's sequential position to its parsed date; the bottom axis
                    // uses it to label ticks, and a column item later uses it to align columns
                    // with these positions.
                    SortedDictionary<int, DateTime> firstDataPoints = new SortedDictionary<int, DateTime>();
                    foreach (var data in item.DataSource)
                    {
                        try
                        {
                            var key = data.Key.ToString();
                            var value = (float)data.Value;
                            // `continue` here also skips the index increment, so an empty key
                            // leaves no gap in positions.
                            if (string.IsNullOrEmpty(key)) continue;
                            GetMinMaxValue(value, ref lineMin, ref lineMax);
                            // The point is added before its date is parsed, so a key that fails to
                            // parse still plots but gets no label. The exception is swallowed, and
                            // the index still advances past that entry.
                            lineSeries.Points.Add(new DataPoint(lindex, Convert.ToDouble(value)));
                            firstDataPoints.Add(lindex, DateTime.ParseExact(key, DateTimeFormat, null));
                        }
                        catch (Exception)
                        {

                        }
                        lindex++;
                    }
                    // Each line item replaces the bottom axis's date map and range; with several
                    // line items, the last one decides the labels. With 24 points the axis spans 0
                    // to 24.
                    dateTimeAxisKey1.DataPoints = firstDataPoints;
                    dateTimeAxisKey1.Minimum = 0;
                    dateTimeAxisKey1.Maximum = firstDataPoints.Count;
                    // Only the hidden top axis gets a small negative start.
                    dateTimeAxisKey2.Minimum = -0.1;
                    lineSeries.Tag = firstDataPoints;
                    plotModel.Series.Add(lineSeries);
                }
                else if (item.ChartType == OxyChartType.Column)
                {
                    AlphaLinearBarSeries columnSeries = new AlphaLinearBarSeries();
                    columnSeries.StrokeThickness = 0;
                    columnSeries.Title = "月收益(左轴)";
                    columnSeries.YAxisKey = "AxisY";
                    columnSeries.XAxisKey = "AxisX";

                    // Positive months use `upBrush` and negative months use `downBrush`, through
                    // the separate negative fill and stroke colours.
                    columnSeries.FillColor = upBrush.ToOxyColor();
                    columnSeries.StrokeColor = upBrush.ToOxyColor();

                    columnSeries.NegativeFillColor = downBrush.ToOxyColor();
                    columnSeries.NegativeStrokeColor = downBrush.ToOxyColor();

                    // If a line item came earlier in the list, the columns reuse its date
                    // positions. Column alignment with the lines therefore depends on the line
                    // item appearing before the column item.
                    SortedDictionary<int, DateTime> dataPoints = dateTimeAxisKey1.DataPoints;
                    if (dataPoints != null && dataPoints.Count > 0)
                    {
                        foreach (var data in dataPoints)
                        {
                            // For each line position, this takes the last column entry whose
                            // "yyyyMMdd" key falls on the same calendar day; a month with no
                            // matching entry is skipped.
                            dynamic value = item.DataSource.LastOrDefault(c => DateTime.ParseExact($"{c.Key}", this.DateTimeFormat, null).Date == data.Value.Date);
                            if (value.Value == null) continue;
                            var key = data.Key.ToString();
                            var value1 = (float)value.Value;
                            GetMinMaxValue(value1, ref colMin, ref colMax);
                            if (string.IsNullOrEmpty(key)) continue;
                            // The column is placed at the line's integer position, so columns and
                            // line points for the same date share one X.
                            columnSeries.Points.Add(new DataPoint(data.Key, value1));
                        }
                        dateTimeAxisKey2.DataPoints = dataPoints;
                        columnSeries.Tag = dataPoints;
                    }
                    else
                    {
                        // Without an earlier line item, columns get their own sequential
                        // positions, built the same way as the line branch.
                        var sindex = 0;
                        SortedDictionary<int, DateTime> secondDataPoints = new SortedDictionary<int, DateTime>();
                        foreach (var data in item.DataSource)
                        {
                            try
                            {
                                var key = data.Key.ToString();
                                var value = (float)data.Value;
                                // The value updates the column extremes before the empty-key
                                // check, so an entry with an empty key still widens the axis
                                // range, although `continue` skips both the point and the index
                                // increment.
                                GetMinMaxValue(value, ref colMin, ref colMax);
                                if (string.IsNullOrEmpty(key)) continue;
                                secondDataPoints.Add(sindex, DateTime.ParseExact(key, DateTimeFormat, null));
                                columnSeries.Points.Add(new DataPoint(sindex, Convert.ToDouble(value)));
                            }
                            catch (Exception)
                            {

                            }
                            sindex++;
                        }
                        dateTimeAxisKey2.DataPoints = secondDataPoints;
                        columnSeries.Tag = secondDataPoints;
                    }
                    plotModel.Series.Add(columnSeries);
                }
            }
            // With no column values, the left axis falls back to a range of ±1.
            colMax = colMax == float.MinValue ? 1 : colMax;
            colMin = colMin == float.MaxValue ? 0 : colMin;
            // The left axis is symmetric about zero: min −0.04 and max 0.03 give ±0.04, so
            // positive and negative months use the same scale.
            var P = Math.Max(Math.Abs(colMax), Math.Abs(colMin));
            linearAxisKey1.Maximum = P;
            linearAxisKey1.Minimum = -P;

            // The right axis is centred on a net value of 1: lineMin 0.9 and lineMax 1.25 give P =
            // 0.25, so the axis spans 0.75 to 1.25.
            P = Math.Max(Math.Abs(lineMax - 1f), Math.Abs(1 - lineMin));
            linearAxisKey2.Maximum = 1 + P;
            linearAxisKey2.Minimum = 1 - P;
            return plotModel;
        }

        /// <summary>
        /// 获取自定义格式的热力图
        /// </summary>
        /// <param name="rateLineModels"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        /// <param name="upBrush"></param>
        /// <param name="downBrush"></param>
        /// <returns></returns>
        public PlotModel GetHeatMapModel(SimpleChartModel rateLineModels, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush, SolidColorBrush upBrush, SolidColorBrush downBrush)
        {
            // Each `DataSource` entry whose value is a `Dictionary<int, float>` becomes a row
            // keyed by its key converted to int. Other values are skipped, and a repeated row key
            // makes `Add` throw ArgumentException.
            Dictionary<int, Dictionary<int, float>> keyValues = new Dictionary<int, Dictionary<int, float>>();
            foreach (var data in rateLineModels.DataSource)
            {
                var row = data.Value as Dictionary<int, float>;
                if (row == null) continue;
                keyValues.Add(Convert.ToInt32(data.Key), row);
            }
            // This builder does not use the diagnostic hand-off.
            PlotModel plot = GetAlphaHeatMapPlotModel(background, foreground, upBrush, downBrush, keyValues);
            return plot;
        }

        /// <summary>
        /// 简略的求出Min和Max
        /// </summary>
        /// <param name="value"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public void GetMinMaxValue(float value, ref float minValue, ref float maxValue)
        {
            // Updates a running minimum and maximum; callers seed them with `float.MaxValue` and
            // `float.MinValue`. Starting there, 3 gives (3, 3), then −1 gives (−1, 3). A NaN value
            // changes neither, because both comparisons are false.
            minValue = minValue > value ? value : minValue;
            maxValue = maxValue < value ? value : maxValue;
        }

        /// <summary>
        /// 简略的求出Min和Max
        /// </summary>
        /// <param name="value"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public void GetMinMaxValue(DateTime value, ref DateTime minValue, ref DateTime maxValue)
        {
            // Date counterpart of the float overload; callers seed with `DateTime.MaxValue` and
            // `DateTime.MinValue` so the first date replaces both.
            minValue = minValue > value ? value : minValue;
            maxValue = maxValue < value ? value : maxValue;
        }

        #region Style
        /// <summary>
        /// 设置Model 
        /// </summary>
        /// <param name="model"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        internal void SetPlotModelStyle(PlotModel model, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush)
        {
            // Only the background, text and legend colours and the plot border are set; the
            // gridline brush parameter is not read, which is why heat-map callers can pass null.
            model.Background = background.ToOxyColor();
            model.TextColor = foreground.ToOxyColor();
            model.LegendTextColor = foreground.ToOxyColor();
            model.PlotAreaBorderColor = OxyColors.Transparent;
        }

        /// <summary>
        /// 设置X轴样式
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        private void SetAxisXStyle(Axis axis, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush)
        {
            // The X axis is locked against zoom and pan and drawn at the bottom; callers that need
            // another position must set it after this call.
            axis.IsZoomEnabled = false;
            axis.IsPanEnabled = false;
            axis.MinorGridlineColor = OxyColors.Transparent;
            axis.MinorGridlineStyle = LineStyle.Dot;
            axis.TextColor = foreground.ToOxyColor();
            axis.TicklineColor = gridlineBrush.ToOxyColor();
            axis.MinorTicklineColor = OxyColors.Transparent;

            axis.Position = AxisPosition.Bottom;
            // The 0.1 paddings add 10% of the range at each end of the axis.
            axis.MinimumPadding = 0.1;
            axis.MaximumPadding = 0.1;
        }

        /// <summary>
        /// 设置Y轴样式
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="background"></param>
        /// <param name="foreground"></param>
        /// <param name="gridlineBrush"></param>
        private void SetAxisYStyle(Axis axis, SolidColorBrush background, SolidColorBrush foreground, SolidColorBrush gridlineBrush)
        {
            // Dotted major gridlines use the gridline brush, while minor gridlines and tick marks
            // are made transparent.
            axis.MinimumPadding = 0.1;
            axis.MaximumPadding = 0.1;
            axis.TextColor = foreground.ToOxyColor();
            axis.IsZoomEnabled = false;
            axis.IsPanEnabled = false;
            axis.MajorGridlineStyle = LineStyle.Dot;
            axis.TicklineColor = OxyColors.Transparent;
            axis.MajorGridlineColor = gridlineBrush.ToOxyColor();
            axis.IntervalLength = 20;
            axis.MinorGridlineColor = OxyColors.Transparent;
            axis.MinorGridlineStyle = LineStyle.Dot;
        }
        #endregion

        /// <summary>
        /// pdf导出
        /// </summary>
        /// <param name="plot"></param>
        public void SavePdf_PdfSharp(OxyPlot.Wpf.PlotView plot)
        {
            // The font is set on the shown model itself, so it stays on that model after the
            // export.
            plot.Model.DefaultFont = "微软雅黑"; //解决不显示英文问题
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = ".pdf files|*.pdf";
            sfd.DefaultExt = ".pdf";
            // `ShowDialog` returns true only when the user confirms a file; a cancel gives false
            // and nothing is written.
            var fileName = sfd.ShowDialog().Value ? sfd.FileName : null;
            if (fileName != null)
            {
                //使用OxyPlot导出pdf
                OxyPlot.Pdf.PdfExporter.Export(plot.Model, fileName, plot.ActualWidth, plot.ActualHeight);
                OpenContainingFolder(fileName);
            }
        }

        private void OpenContainingFolder(string fileName)
        {
            // Explorer's "/select," switch opens the folder that holds the file with the file
            // highlighted.
            ProcessStartInfo psi = new ProcessStartInfo("Explorer.exe", "/select," + fileName);
            Process.Start(psi);
        }

        /// <summary>
        /// 设置热力图轴样式
        /// </summary>
        /// <param name="categoryAxis"></param>
        /// <param name="xSource"></param>
        /// <param name="trimCount"></param>
        private void SetHeatMapAxisFormat(CategoryAxis categoryAxis, List<string> xSource, int trimCount = 4)
        {
            // A null axis or an empty label list leaves the axis's default labels unchanged.
            if (categoryAxis == null || xSource == null || xSource.Count <= 0)
                return;
            // The formatter looks up the label by truncated category position and wraps it every
            // `trimCount` characters. With the default of 4, "Liquidity" becomes "Liqu", "idit",
            // "y".
            categoryAxis.LabelFormatter += (index) =>
            {
                var x = string.Empty;
                var intIndex = (int)index;
                if (xSource.Count > intIndex)
                {
                    var b = xSource[intIndex];
                    char[] o = b.ToArray();
                    // Labels of `trimCount` characters or fewer go to the second branch, where
                    // they are copied on one line (up to 10 characters).
                    if (o.Length > trimCount)
                    {
                        for (int i = 0; i < o.Length; i++)
                        {
                            if (i % trimCount == 0 && i != 0)
                            {
                                x += Environment.NewLine;
                            }
                            x += o[i].ToString();
                        }
                    }
                    else
                    {
                        for (var i = 0; i < o.Length; i++)
                        {
                            if (x.Length >= 10)
                            {
                                break;
                            }
                            if (i % 4 == 0 && i != 0)
                            {
                                x += Environment.NewLine;
                            }
                            x += o[i].ToString();
                        }
                    }
                }
                return x;
            };
        }

        /// <summary>
        /// 继承LinearColorAxis，按StringFormat后缀显示刻度值
        /// </summary>
        public class MyLinearColorAxis : LinearColorAxis
        {
            /// <summary>
            /// When `StringFormat` is set, it is appended as a suffix to the value returned by
            /// `CommonEx.DoubleToDouble`, rather than used as a format pattern; with "%" a tick
            /// shows as that value followed by "%".
            /// </summary>
            protected override string FormatValueOverride(double x)
            {
                if (string.IsNullOrEmpty(StringFormat))
                    return base.FormatValueOverride(x);
                else
                    return CommonEx.DoubleToDouble(x) + StringFormat;
            }
        }

        /// <summary>
        /// 继承LinearAxis，按序号显示对应日期
        /// </summary>
        public class MyLinearAxis : LinearAxis
        {
            /// <summary>
            /// 真实值
            /// </summary>
            private SortedDictionary<int, DateTime> _dataPoints;
            /// <summary>
            /// 真实值
            /// </summary>
            public SortedDictionary<int, DateTime> DataPoints
            {
                get { return _dataPoints; }
                set { _dataPoints = value; }
            }

            /// <summary>
            /// Returns the date for an integer position as a string in `StringFormat`; positions
            /// without a date fall back to the numeric value. The fractional part of x is dropped
            /// by truncation, so 3.7 looks up position 3.
            /// </summary>
            public override object GetValue(double x)
            {
                if (DataPoints == null)
                    return base.GetValue(x);
                var l = (int)x;
                if (DataPoints.ContainsKey(l))
                    return DataPoints[l].ToString(StringFormat);
                return base.GetValue(x);
            }

            /// <summary>
            /// Tick labels show the date for positions present in `DataPoints` and an empty string
            /// for any other position; with no map at all, normal number formatting is used.
            /// </summary>
            protected override string FormatValueOverride(double x)
            {
                if (DataPoints == null)
                    return base.FormatValueOverride(x);
                var l = (int)x;
                if (DataPoints.ContainsKey(l))
                    return DataPoints[l].ToString(StringFormat);
                return "";
            }
        }

        /// <summary>
        /// 继承LinearAxis，固定刻度数量
        /// </summary>
        public class MyYAxis : LinearAxis
        {
            /// <summary>
            /// Ignores the suggested step and always divides the visible range into 6 equal steps,
            /// giving 7 ticks including both ends. For example, −0.04 to 0.04 gives a step of about
            /// 0.0133.
            /// </summary>
            protected override IList<double> CreateTickValues(double from, double to, double step, int maxTicks = 1000)
            {
                double TickCount = 6;
                step = System.Math.Abs((from - to) / TickCount);
                // An equal from and to gives a zero step, which throws ArgumentException.
                if (step <= 0)
                {
                    throw new ArgumentException("Step cannot be zero or negative.", "step");
                }

                if (to <= from && step > 0)
                {
                    step *= -1;
                }

                double start = from;
                // n is only used as the list's starting capacity; the loop below decides how many
                // ticks are produced.
                int n = System.Math.Max((int)((to - from) / step), 1);
                // eps is a small positive tolerance (0.1% of the step) so rounding error near the
                // end does not drop or overshoot the last tick.
                double eps = step * 1e-3 * System.Math.Sign(step);
                var values = new List<double>(n);
                for (int i = 0; i < maxTicks; i++)
                {
                    double value = start + (step * i);
                    // A tick that would pass the end is clamped to `to`, which guarantees the
                    // final tick lands on the range end and ends the loop.
                    if (value > to + eps)
                    {
                        value = to;
                    }

                    // Snap values close to zero to zero.
                    double rounded = System.Math.Round(value / step, 14) * step;

                    values.Add(rounded);

                    // The loop stops once the end value has been emitted, and in any case after
                    // `maxTicks` values.
                    if (value == to)
                    {
                        break;
                    }
                }
                return values;
            }
        }
    }
}
