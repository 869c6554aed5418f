/*
 * Builds and analyses price series for portfolios of instruments. GetMonitorKLine fetches day or
 * one-minute bars for each portfolio detail through the quote adapter and lines them up on one
 * shared timeline. ReCalcGroupPrice and ReCalcTrackingGroupPrice then weight those aligned closes
 * by each detail's amount to give one value series per portfolio. The correlation, cointegration,
 * tracking-difference, error-increment and statistics methods, and the table, chart and colour
 * helpers, all work on those series. Every aligned series must have the same length, because the
 * later steps index them by position or by the first series' times.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

using QUABERIX.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Collections;
using TimeSeriesAnalysis;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// Holds no instance state, so one instance can serve every caller; only the static lock below
    /// is shared.
    /// </summary>
    public class CorrelationHelper
    {
        /// <summary>
        /// Because this lock is static, GetMonitorKLine calls are serialised across all instances,
        /// not just within one instance.
        /// </summary>
        private static readonly object Locker = new object();

        #region GetData
        /// <summary>
        /// 获取相关性的K线数据
        /// </summary>
        /// <param name="details"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="klineTye">true-日K;false-分时K</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, KLineContainer> GetMonitorKLine(List<CorrelationPortfolioDetail> details, DateTime startTime, DateTime endTime, bool klineTye)
        {
            // Keyed by StockCode + MarketCode concatenated, with no separator; ReCalcGroupPrice
            // and ReCalcTrackingGroupPrice look series up by the same key.
            var monitorTempKLine = new Dictionary<string, KLineContainer>();
            // With no details, an empty dictionary is returned before any quote request is made.
            if (details == null || details.Count == 0) return monitorTempKLine;
            lock (Locker)
            {
                #region GetData
                // Replaced by the fetch helpers with the longest bar list they find; that list
                // becomes the shared timeline every series is aligned to.
                var baseKlines = new List<KLineInfo>();
                // The boolean result is true on both success and failure, so only the checks on
                // the next line show whether data arrived.
                var result = klineTye ? GetGroupDaysData(ref baseKlines, ref monitorTempKLine, details, startTime, endTime) : GetGroupMinutesData(ref baseKlines, ref monitorTempKLine, details, startTime, endTime);
                // An empty timeline or an emptied dictionary (the fetch helpers clear it on error)
                // means there is nothing to align.
                if (baseKlines.Count == 0 || monitorTempKLine.Count == 0) return monitorTempKLine;
                #endregion

                #region 取各个组合的K线数据
                // Position in the timeline; it also indexes the previous aligned value for
                // forward-filling.
                var resultIndex = 0;
                // Produces exactly one aligned value per timeline bar for every series, so all
                // KLinesValue lists end with baseKlines.Count entries.
                foreach (var baseDate in baseKlines)
                {
                    //监控品种的历史数据管理

                    foreach (var indices in monitorTempKLine)
                    {
                        // The first timeline slot is not matched by time: it takes the series'
                        // first bar close, or 0 when the series has no bars.
                        if (resultIndex == 0)
                        {
                            //监控品种的历史数据管理
                            //第一条记录取首根K线的收盘价格
                            KLineContainer.ValueEntity valueEntity = new KLineContainer.ValueEntity() { DateTime = baseDate.DateTime, Value = indices.Value.KLines.Count == 0 ? 0 : indices.Value.KLines.First().ClosePrice };
                            monitorTempKLine[indices.Key].KLinesValue.Add(valueEntity);
                        }
                        else
                        {
                            // Looks for the bar with the exact same DateTime as the timeline bar
                            // by scanning the whole list each time. Example: timeline t0,t1,t2 and
                            // a series with closes 10 at t0 and 12 at t2 gives 10, 10, 12, because
                            // t1 is forward-filled.
                            var date = monitorTempKLine[indices.Key].KLines.Where(k => k.DateTime == baseDate.DateTime).FirstOrDefault();
                            //监控品种的历史数据管理
                            KLineContainer.ValueEntity valueEntity = new KLineContainer.ValueEntity()
                            {
                                DateTime = baseDate.DateTime,
                                Value = date == null ? monitorTempKLine[indices.Key].KLinesValue[resultIndex - 1].Value : date.ClosePrice//如无数据,取前一个价格
                            };
                            // A series with no bars at all stays at 0 throughout, since every
                            // later slot copies the previous value.
                            monitorTempKLine[indices.Key].KLinesValue.Add(valueEntity);
                        }
                    }
                    // Incremented only after every series has its entry for this bar, so
                    // resultIndex - 1 always points at a filled slot.
                    resultIndex++;
                }
                #endregion
                // Returned from inside the lock, which is released on exit.
                return monitorTempKLine;
            }
        }
        #endregion

        #region CorrelationAnalysis

        /// <summary>
        /// 根据组合配置重新计算组合价格
        /// </summary>
        /// <param name="monitors"></param>
        /// <param name="monitorHistoryKLines"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, decimal[]> ReCalcGroupPrice(ObservableCollection<CorrelationPortfolio> monitors, Dictionary<string, KLineContainer> monitorHistoryKLines)
        {
            // One array per portfolio, keyed by portfolio name; a duplicate name makes Add throw.
            var monitorGroupHistoryValues = new Dictionary<string, decimal[]>();
            // Takes the length from the first series; this relies on GetMonitorKLine giving every
            // series the same count. An empty input dictionary makes First throw.
            var minDatas = monitorHistoryKLines.First().Value.KLinesValue.Count;
            //处理组合的历史数据
            foreach (var monitor in monitors)
            {
                // Slot i lines up with slot i of every aligned series, and so with the same
                // timeline bar.
                decimal[] monitorHistoryValue = new decimal[minDatas];
                //line枚举
                for (int i = 0; i < minDatas; i++)
                {
                    // tempPrice is reassigned for each detail; only groupPrice accumulates.
                    decimal groupPrice = 0, tempPrice = 0;
                    //组合明细枚举
                    foreach (var detail in monitor.Details)
                    {
                        // Value at bar i is the sum over details of aligned close × Amount.
                        // Example: closes 10 and 20 with amounts 2 and -1 give 10·2 + 20·(-1) = 0.
                        // A detail whose key was never fetched throws KeyNotFoundException.
                        tempPrice = monitorHistoryKLines[detail.StockCode + detail.MarketCode].KLinesValue[i].Value * Convert.ToDecimal(detail.Amount.Value);
                        groupPrice += tempPrice;
                    }
                    // A portfolio with no details gets 0 at every slot.
                    monitorHistoryValue[i] = groupPrice;
                }
                // The arrays feed the correlation and cointegration methods and the correlation
                // DataTable helpers.
                monitorGroupHistoryValues.Add(monitor.Name, monitorHistoryValue);
            }
            return monitorGroupHistoryValues;
        }


        /// <summary>
        /// 根据配置实时更新组合跟踪价格
        /// </summary>
        /// <param name="monitors"></param>
        /// <param name="monitorHistoryKLines"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, Dictionary<DateTime, decimal>> ReCalcTrackingGroupPrice(ObservableCollection<CorrelationPortfolio> monitors, Dictionary<string, KLineContainer> monitorHistoryKLines)
        {
            // Same weighted sum as ReCalcGroupPrice, but each value is keyed by the timeline bar's
            // DateTime, which is the form the tracking methods need.
            var monitorGroupHistoryValues = new Dictionary<string, Dictionary<DateTime, decimal>>();
            // Also assumes all aligned series have the first series' length.
            var minDatas = monitorHistoryKLines.First().Value.KLinesValue.Count;
            //处理组合的历史数据
            foreach (var monitor in monitors)
            {
                // A time-keyed dictionary, so repeated timeline times would make Add throw.
                Dictionary<DateTime, decimal> monitorHistoryValue = new Dictionary<DateTime, decimal>();
                //line枚举
                for (int i = 0; i < minDatas; i++)
                {
                    decimal groupPrice = 0, tempPrice = 0;
                    //组合明细枚举
                    foreach (var detail in monitor.Details)
                    {
                        // The null-conditional makes a null container add 0 instead of failing; a
                        // missing key still throws from the indexer.
                        tempPrice = monitorHistoryKLines[detail.StockCode + detail.MarketCode]?.KLinesValue[i].Value * Convert.ToDecimal(detail.Amount.Value) ?? 0;
                        groupPrice += tempPrice;
                    }
                    // Times come from the first series' aligned entries, which all series share
                    // because GetMonitorKLine builds every list from the same timeline.
                    monitorHistoryValue.Add(monitorHistoryKLines.First().Value.KLinesValue[i].DateTime, groupPrice);
                }
                monitorGroupHistoryValues.Add(monitor.Name, monitorHistoryValue);
            }
            return monitorGroupHistoryValues;
        }


        /// <summary>
        /// 计算相关系数
        /// </summary>
        /// <param name="monitorGroupHistoryValues"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, decimal?[]> CalcGroupCorrelationCoefficient(Dictionary<string, decimal[]> monitorGroupHistoryValues)
        {
            // Each row i holds correlations only for columns j ≥ i; entries left of the diagonal
            // stay null.
            var monitorGroupCorrelationDic = new Dictionary<string, decimal?[]>();

            // Null or empty input yields an empty result rather than an exception.
            if (monitorGroupHistoryValues == null || monitorGroupHistoryValues.Count == 0) return monitorGroupCorrelationDic;
            // This key order fixes both the row and the column positions. CreateDataTableStructure
            // enumerates the same dictionary's keys, so its columns follow the same order.
            var monitors = monitorGroupHistoryValues.Keys.ToList();
            for (int i = 0; i < monitors.Count; i++)
            {
                // Nullable, so the unfilled lower-triangle cells can be told apart from a real 0
                // correlation.
                var iArr = new decimal?[monitors.Count];
                //大表
                for (int j = i; j < monitors.Count; j++)
                {
                    // The diagonal j == i is included, so each row starts with a series correlated
                    // with itself. Results are rounded to 4 decimal places.
                    iArr[j] = decimal.Round(SeriesStatistics.ComputeCorrelation(monitorGroupHistoryValues[monitors[i]].ToList(), monitorGroupHistoryValues[monitors[j]].ToList()), 4);
                }
                // Row arrays are handed straight to FillDataTable, which reads every index from 0
                // to Count-1.
                monitorGroupCorrelationDic.Add(monitors[i], iArr);
            }

            return monitorGroupCorrelationDic;
        }

        /// <summary>
        /// 计算是否协整
        /// </summary>
        /// <param name="monitorGroupHistoryValues"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Tuple<Dictionary<string, string[]>, Dictionary<string, List<List<decimal>>>> CalcGroupIsCointegrated(Dictionary<string, decimal[]> monitorGroupHistoryValues, int lagOrder)
        {
            // Per portfolio, a row of statistics held as strings, with the same upper-triangle
            // layout as the correlation matrix.
            var monitorGroupIsCointegratedDic = new Dictionary<string, string[]>();
            // Per portfolio, the third item of each pairwise result, in column order.
            var monitorGroupIsCointegratedMacSizeDic = new Dictionary<string, List<List<decimal>>>();

            // Both dictionaries come back empty, never null, when there is no input.
            if (monitorGroupHistoryValues == null || monitorGroupHistoryValues.Count == 0) return Tuple.Create(monitorGroupIsCointegratedDic, monitorGroupIsCointegratedMacSizeDic);
            var monitors = monitorGroupHistoryValues.Keys.ToList();
            for (int i = 0; i < monitors.Count; i++)
            {
                // The diagonal and lower cells stay null, and FillDataTable renders them as empty
                // strings.
                var iArr = new string[monitors.Count];
                // For row i this ends up holding Count - i - 1 lists, where entry k belongs to
                // column i + 1 + k. With 3 portfolios, row 0 has lists for columns 1 and 2, and
                // row 2 has none.
                var macSizeLists = new List<List<decimal>>();
                //大表
                for (int j = i; j < monitors.Count; j++)
                {
                    // Keys are unique, so this is true only when j == i; it skips comparing a
                    // series with itself.
                    if (monitors[i].Equals(monitors[j]))
                    {
                        continue;
                    }

                    // lagOrder is passed through unchanged to the statistics routine for each
                    // pair.
                    var t = SeriesStatistics.ComputeCovarianceStatistics(monitorGroupHistoryValues[monitors[i]].ToList(), monitorGroupHistoryValues[monitors[j]].ToList(), lagOrder);
                    // Only the second item is shown, rounded to 4 decimals and stored as text, so
                    // FillDataTable's N4 format has no effect on it.
                    iArr[j] = $"{decimal.Round(t.Item2, 4)}";
                    // The third item is kept whole and stored separately from the display string.
                    macSizeLists.Add(t.Item3);
                }
                // Rows are added for every portfolio, including the last one, which has no
                // off-diagonal pairs.
                monitorGroupIsCointegratedDic.Add(monitors[i], iArr);
                monitorGroupIsCointegratedMacSizeDic.Add(monitors[i], macSizeLists);
            }
            return Tuple.Create(monitorGroupIsCointegratedDic, monitorGroupIsCointegratedMacSizeDic);
        }

        /// <summary>
        /// 计算跟踪误差
        /// </summary>
        /// <param name="monitorGroupHistoryValues"></param>
        /// <param name="baseValues"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, Dictionary<DateTime, decimal>> CalcGroupTrackingDifference(Dictionary<string, Dictionary<DateTime, decimal>> monitorGroupHistoryValues, IList<KLineInfo> baseValues)
        {
            // Output maps portfolio name to time to log-return difference against the base series,
            // one entry per base bar.
            var monitorGroupTrackingDifferenceDic = new Dictionary<string, Dictionary<DateTime, decimal>>();

            // Every base bar's DateTime must be a key in every portfolio's dictionary, or the
            // indexer below throws. Duplicate base times would make the inner Add throw.
            foreach (var baseV in baseValues)
            {
                // Base bars and portfolio values are matched only by exact DateTime equality.
                var key = baseV.DateTime;
                foreach (var value in monitorGroupHistoryValues)
                {
                    // Uses the current portfolio value, the first enumerated portfolio value, the
                    // current base close and the first base close, so each difference is measured
                    // from the start of both series.
                    var trackingDifference = SeriesStatistics.ComputeLogReturnPercent(value.Value[key]
                                                                                , value.Value.FirstOrDefault().Value
                                                                                , baseV.ClosePrice
                                                                                , baseValues.FirstOrDefault().ClosePrice);
                    // Each portfolio's dictionary is created on the first base bar and extended on
                    // every later one.
                    if (monitorGroupTrackingDifferenceDic.ContainsKey(value.Key))
                    {
                        monitorGroupTrackingDifferenceDic[value.Key].Add(key, trackingDifference);
                    }
                    else
                    {
                        // Created only once per portfolio, on the first base bar.
                        var dic = new Dictionary<DateTime, decimal>();
                        dic.Add(key, trackingDifference);
                        monitorGroupTrackingDifferenceDic.Add(value.Key, dic);
                    }
                }
            }
            return monitorGroupTrackingDifferenceDic;
        }


        /// <summary>
        /// 生成实时跟进图表点集
        /// </summary>
        /// <param name="trackingDic"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<SpreadsInfo> CreateTrackingPoints(Dictionary<string, Dictionary<DateTime, decimal>> trackingDic)
        {
            // Flattens the nested dictionary into points, ordered by time first and then by
            // portfolio.
            List<SpreadsInfo> values = new List<SpreadsInfo>();
            // A null or empty input gives an empty list.
            if (trackingDic == null || trackingDic.Count == 0) return values;
            // Times are taken only from the first portfolio, so times that appear only in other
            // portfolios are never plotted.
            var keys = trackingDic.FirstOrDefault().Value.Keys.ToList();
            foreach (var key in keys)
            {
                // Every time slot yields one point per portfolio, unless that portfolio is missing
                // the time.
                foreach (var item in trackingDic)
                {
                    // A missing time raises KeyNotFoundException; it is logged and only that one
                    // point is skipped.
                    try
                    {
                        // The decimal is converted to double for charting, so very small
                        // differences may lose precision.
                        values.Add(new SpreadsInfo { DateTime = key, Name = item.Key, Value = Convert.ToDouble(item.Value[key]) });
                    }
                    catch (Exception ex)
                    {
                        // The loop carries on after logging, so one bad entry does not drop the
                        // whole chart.
                        SELLAFENUserContext.Logger.LogException(ex);
                    }
                }
            }
            return values;
        }


        /// <summary>
        /// 计算跟踪误差波动
        /// </summary>
        /// <param name="trackingDifferenceDic"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, Dictionary<DateTime, decimal>> CalcGroupTrackingErrorIncrement(Dictionary<string, Dictionary<DateTime, decimal>> trackingDifferenceDic)
        {
            // Output maps portfolio name to time to the square root of the estimator's values.
            var trackingDic = new Dictionary<string, Dictionary<DateTime, decimal>>();
            // A null or empty input returns an empty dictionary.
            if (trackingDifferenceDic == null || trackingDifferenceDic.Count == 0) return trackingDic;

            // The times come from the first portfolio only; every portfolio's estimator output is
            // paired with this same sorted list.
            var dateTimes = trackingDifferenceDic.FirstOrDefault().Value.Keys.ToList();
            // Sorting matters because the estimator's outputs are read by position, and position i
            // is paired with the i-th earliest time.
            dateTimes.Sort();

            // Each portfolio is handled inside its own try block, so one failure does not stop the
            // others.
            foreach (var item in trackingDifferenceDic)
            {
                try
                {
                    // A fresh estimator per portfolio keeps values from different portfolios
                    // apart.
                    TTVREstimatorValue<decimal> tvr = new TTVREstimatorValue<decimal>();
                    // Values are fed in the order the dictionary enumerates them, which is the
                    // order the tracking methods inserted them.
                    var list = item.Value.Values.ToList();
                    list.ForEach(x => tvr.Add(x));
                    // Must hold at least dateTimes.Count entries; a shorter list throws, and the
                    // entries already added for this portfolio are kept.
                    var tvrList = tvr.GetValueList();
                    // For each i, the output is sqrt(tvrList[i]). Example: an estimate of 0.0004
                    // becomes 0.02.
                    for (int i = 0; i < dateTimes.Count; i++)
                    {
                        if (trackingDic.ContainsKey(item.Key))
                        {
                            // A negative estimate gives NaN, and converting NaN to decimal throws;
                            // the exception is caught below.
                            trackingDic[item.Key].Add(dateTimes[i], Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(tvrList[i]))));
                        }
                        else
                        {
                            Dictionary<DateTime, decimal> dic = new Dictionary<DateTime, decimal>();
                            dic.Add(dateTimes[i], Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(tvrList[i]))));
                            trackingDic.Add(item.Key, dic);
                        }
                    }
                    // Reached only when every time slot succeeds.
                    tvr.ClearValueList();
                }
                catch (Exception ex)
                {
                    // After logging, the next portfolio is still processed.
                    SELLAFENUserContext.Logger.LogException(ex);
                };
            }
            return trackingDic;
        }


        /// <summary>
        /// 计算跟踪误差统计指标
        /// </summary>
        /// <param name="trackingDic"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObservableCollection<CorrelationStatisticsModel> CalcTrackingStatisticsValues(Dictionary<string, Dictionary<DateTime, decimal>> trackingDic)
        {
            // Builds one summary row per portfolio from its time series. Each series must be
            // non-empty, because Max and Min throw on an empty list.
            var statisticsList = new ObservableCollection<CorrelationStatisticsModel>();
            foreach (var item in trackingDic)
            {
                CorrelationStatisticsModel model = new CorrelationStatisticsModel();
                var values = item.Value.Values.ToList();
                model.MonitorName = item.Key;
                // The standard deviation is computed first, then squared on the next line to store
                // a variance.
                model.TotalVariance = SeriesStatistics.ComputeStandardDeviation(values);
                // Squaring turns the deviation into the stored variance, and the following line
                // takes the root again for the deviation field.
                model.TotalVariance = model.TotalVariance * model.TotalVariance;
                // A non-positive variance gives 0, so a negative value never reaches Math.Sqrt.
                model.TotalStandardDeviation = model.TotalVariance <= 0 ? 0 : Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(model.TotalVariance.Value)));
                // Plain arithmetic mean computed in decimal.
                model.TotalAvg = values.Count == 0 ? decimal.Zero : values.Sum() / values.Count;
                // Taken before sorting, so the order does not matter here.
                model.TotalMax = values.Max();
                model.TotalMin = values.Min();
                values.Sort();
                // Upper quartile at index round(n × 0.75), clamped to n - 1. Math.Round rounds
                // halves to even, so n = 10 gives round(7.5) = 8 and n = 1 gives 1, which is
                // clamped to 0.
                model.ThreeFourthsValue = values[Convert.ToInt32(Math.Round(values.Count * 0.75)) >= values.Count ? values.Count - 1 : Convert.ToInt32(Math.Round(values.Count * 0.75))];
                // Lower quartile at index round(n × 0.25). For example, n = 10 gives round(2.5) =
                // 2 and n = 4 gives 1.
                model.OneFourthsValue = values[Convert.ToInt32(Math.Round(values.Count * 0.25)) >= values.Count ? values.Count - 1 : Convert.ToInt32(Math.Round(values.Count * 0.25))];
                statisticsList.Add(model);
            }
            return statisticsList;
        }

        #endregion

        #region 页面数据格式转换
        /// <summary>
        /// 创建datatable表头
        /// </summary>
        /// <param name="monitorGroupHistoryValues"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable CreateDataTableStructure(Dictionary<string, decimal[]> monitorGroupHistoryValues)
        {
            // Null or empty input returns a table with no columns.
            DataTable correlationDT = new DataTable();
            if (monitorGroupHistoryValues == null || monitorGroupHistoryValues.Count == 0) return correlationDT;
            // The first column holds the row label, and FillDataTable writes each portfolio name
            // into it.
            correlationDT.Columns.Add("组合名称", typeof(string));
            var monitors = monitorGroupHistoryValues.Keys.ToList();
            foreach (var name in monitors)
            {
                // Column names are trimmed, but FillDataTable writes untrimmed names into the
                // label column. Two names that are equal after trimming make Add throw.
                correlationDT.Columns.Add(name.Trim(), typeof(string));
            }
            return correlationDT;
        }

        /// <summary>
        /// 向datatable中存入相关性数据
        /// </summary>
        /// <param name="correlationDT"></param>
        /// <param name="monitors"></param>
        /// <param name="correlationDic"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FillDataTable<T>(ref DataTable correlationDT, List<string> monitors, Dictionary<string, T[]> correlationDic)
        {
            // Each row is filled positionally, so monitors must list names in the same order as
            // the table columns, with one array per name in correlationDic.
            for (int i = 0; i < monitors.Count; i++)
            {
                // One extra slot holds the row label in front of the values.
                string[] temp = new string[monitors.Count + 1];
                temp[0] = monitors[i];
                // Each array must have at least monitors.Count entries, or the index below throws.
                var values = correlationDic[monitors[i]];
                for (int j = 0; j < monitors.Count; j++)
                {
                    // For decimal? the N4 format gives four decimals with group separators, and
                    // null gives an empty string. String values ignore the format.
                    temp[j + 1] = $"{values[j]:N4}";
                }
                // The row array maps to the columns by position.
                correlationDT.Rows.Add(temp);
            }
        }
        #endregion

        #region 其他

        /// <summary>
        /// Channels are drawn from 0 to 254. When r + g exceeds 400, blue is replaced by r + g -
        /// 400, which tones blue down when red and green are already bright.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Windows.Media.Color GetRandomColor()
        {
            // The seed comes from a new Guid, so calls in quick succession get independent
            // colours.
            var randomR = new Random(Guid.NewGuid().GetHashCode());
            // Random.Next(255) never returns 255, so each channel stays within 0 to 254.
            int r = randomR.Next(255);//随机构造Color色值，加了很多判断，让显示的颜色更饱和
            int g = randomR.Next(255);
            int b = randomR.Next(255);
            // Example: r = 250 and g = 200 give b = 50, whatever was drawn for blue.
            b = r + g > 400 ? r + g - 400 : b;
            // Clamps blue to the byte range before Convert.ToByte.
            b = b > 255 ? 255 : b;
            return System.Windows.Media.Color.FromRgb(Convert.ToByte(r), Convert.ToByte(g), Convert.ToByte(b));//颜色变换
        }


        /// <summary>
        /// 生成miu的柱状图
        /// </summary>
        /// <param name="miuValues"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OxyPlot.PlotModel CreatePlotModel(List<decimal> miuValues)
        {
            // Null or empty input gives a blank model, because Min and Max below would throw on an
            // empty list.
            if (miuValues == null || miuValues.Count == 0) return new PlotModel();
            PlotModel pm = new PlotModel();
            pm.LegendBorderThickness = 0;
            pm.LegendPosition = LegendPosition.BottomCenter;
            pm.IsLegendVisible = false;
            // The fully transparent colours let the host background show through the plot.
            pm.PlotAreaBackground = OxyColor.Parse("#00000000");
            pm.PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0);
            pm.TextColor = OxyColor.Parse(Colors.White.ToString());
            pm.Background = OxyColor.Parse("#00000000");
            pm.TitleColor = OxyColor.Parse(Colors.White.ToString());
            pm.SubtitleColor = OxyColor.Parse(Colors.White.ToString());

            // Maps each bin's lower edge to its count. Keys are added in rising order, and the
            // columns and labels are drawn in that order.
            var hisValuesDic = new Dictionary<decimal, int>();
            // Values are rounded to 2 decimals first, so bin edges and values compare at the same
            // precision.
            var values = miuValues.Select(x => Decimal.Round(x, 2)).ToList();
            values.Sort();
            var min = values.Min();
            var max = values.Max();
            var hRange = max - min;
            // The width is roughly a fifteenth of the range, rounded to 2 decimals. Example: a
            // range of 1.50 gives 0.10, so the edges run from min in steps of 0.10, about 16 bins.
            var blockValue = Decimal.Round(hRange / 15, 2);
            // totalValue is the lower edge of the current bin, and it only ever moves up because
            // the values are sorted.
            var totalValue = min;
            if (!hisValuesDic.ContainsKey(totalValue)) hisValuesDic.Add(totalValue, 0);
            var index = 0;
            foreach (var miuValue in values)
            {
                // A value belongs to the current bin while it lies less than one width above the
                // edge.
                if ((miuValue - totalValue) < blockValue)
                {
                    hisValuesDic[totalValue]++;
                }
                else
                {
                    // Moves the edge up one width at a time, adding empty bins along the way.
                    // Example: with edges 1.00, 1.10 and so on and width 0.10, the value 2.50
                    // advances the edge to 2.50. When the width rounds to 0, the guard stops after
                    // one pass and every value is counted in the min bin.
                    do
                    {
                        index++;
                        totalValue += blockValue;
                        if (!hisValuesDic.ContainsKey(totalValue)) hisValuesDic.Add(totalValue, 0);
                    } while (blockValue > 0 && (miuValue - totalValue) >= blockValue);
                    hisValuesDic[totalValue]++;
                }
            }

            // One category bin per edge, including empty ones, so the axis stays evenly spaced.
            var bins = new List<HistogramBin>();
            var dataPoints = new List<DataPoint>();
            foreach (var item in hisValuesDic)
            {
                // The line links only the non-empty bins; its x value is the bin's category index.
                if (item.Value != 0) dataPoints.Add(new DataPoint(bins.Count, item.Value));
                // The label is the bin's lower edge.
                bins.Add(new HistogramBin { Label = $"{item.Key}", Value = item.Value });
            }

            // A thin white line drawn over the columns traces the outline of the histogram.
            var ls = new LineSeries()
            {
                StrokeThickness = 1,
                Color = OxyColors.White,
            };
            ls.Points.AddRange(dataPoints);
            // Reads each bin's Value property through ValueField.
            var histogram = new ColumnSeries
            {
                ItemsSource = bins,
                ValueField = "Value",
                StrokeColor = OxyColors.Green,
                StrokeThickness = 1
            };
            // Setting GapWidth to 0 makes the columns touch each other, as in a histogram.
            var categoryAxis = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                GapWidth = 0
            };
            // The bin width is converted to double for the axis step.
            categoryAxis.MinorStep = Convert.ToDouble(blockValue);
            // The labels are added in the same order as the bins, so each column gets its
            // lower-edge label.
            categoryAxis.ActualLabels.AddRange(bins.Select(b => b.Label));
            categoryAxis.IsAxisVisible = true;
            pm.Axes.Add(categoryAxis);

            // Counts are never negative, so the vertical axis cannot be panned below zero.
            pm.Axes.Add(new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0 });

            pm.Series.Add(histogram);
            pm.Series.Add(ls);
            return pm;
        }
        #endregion


        #region CloneObjectHelper

        /// <summary>
        /// 克隆集合对象(深拷贝)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Portfolios"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ObservableCollection<T> Clone<T>(ObservableCollection<T> Portfolios) where T : ICloneable
        {
            // Fills a new collection with each item's Clone() result in the same order; how deep
            // each copy goes depends on that item's Clone implementation.
            ObservableCollection<T> newList = new ObservableCollection<T>();
            foreach (var item in Portfolios)
            {
                // The cast requires Clone to return a T, or it throws InvalidCastException.
                var temp = (T)item.Clone();
                newList.Add(temp);
            }
            return newList;
        }
        #endregion

        #region GetKData

        /// <summary>
        /// 群组正日期分析数据
        /// </summary>
        /// <param name="baseKlines"></param>
        /// <param name="monitorTempKLine"></param>
        /// <param name="details"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetGroupDaysData(ref List<KLineInfo> baseKlines, ref Dictionary<string, KLineContainer> monitorTempKLine, List<CorrelationPortfolioDetail> details, DateTime startTime, DateTime endTime)
        {
            // Replaces baseKlines and fills monitorTempKLine through the ref parameters rather
            // than the return value.
            try
            {
                // The range bounds are the dates written as eight-digit year-month-day integers.
                // This first list is the default timeline, which a longer detail series may
                // replace.
                baseKlines = QuaberixContext.QuoteAdapter.GetKLineByRange("510050", "SH", Int64.Parse(startTime.ToString("yyyyMMdd")), Int64.Parse(endTime.ToString("yyyyMMdd")), KLinePeriod.DayLine, RightRecoveryMode.Before, null).ToList();
                foreach (var detail in details)
                {
                    // Details that share a code and market share one container; the later fetch
                    // simply overwrites KLines with the same data.
                    if (!monitorTempKLine.ContainsKey(detail.StockCode + detail.MarketCode))
                        monitorTempKLine.Add(detail.StockCode + detail.MarketCode, new KLineContainer(baseKlines.Count));
                    // The code is sent in upper case, and only the text before the first '.' of
                    // the market code is sent. The dictionary key still uses the raw values.
                    var varData = QuaberixContext.QuoteAdapter.GetKLineByRange(detail.StockCode.ToUpper(), detail.MarketCode.Split('.').FirstOrDefault(), Int64.Parse(startTime.ToString("yyyyMMdd")), Int64.Parse(endTime.ToString("yyyyMMdd")), KLinePeriod.DayLine, RightRecoveryMode.Before, null).ToList();
                    monitorTempKLine[detail.StockCode + detail.MarketCode].KLines = varData;
                    // Keeps whichever series has the most bars as the timeline. If two lists are
                    // the same length, the earlier one is kept.
                    if (varData.Count > baseKlines.Count) baseKlines = varData;//缓存每时间节点基准数据
                }
                return true;
            }
            catch (Exception ex)
            {
                // Series fetched before the failure are discarded, and GetMonitorKLine then sees
                // an empty dictionary.
                SELLAFENUserContext.Logger.LogException(ex);
                monitorTempKLine.Clear();
                // Failures are logged, the series dictionary is emptied and true is still returned.
                // Callers therefore detect failure only through empty outputs.
                return true;
            }
        }


        /// <summary>
        /// 群组分钟线分析数据
        /// </summary>
        /// <param name="baseKlines"></param>
        /// <param name="monitorTempKLine"></param>
        /// <param name="details"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetGroupMinutesData(ref List<KLineInfo> baseKlines, ref Dictionary<string, KLineContainer> monitorTempKLine, List<CorrelationPortfolioDetail> details, DateTime startTime, DateTime endTime)
        {
            // Works the same way as GetGroupDaysData, except that the days are chosen from daily
            // bars and each series is made of one-minute bars for those days.
            try
            {
                //查找最近的20个交易日
                var dates = QuaberixContext.QuoteAdapter.GetKLineByRange("510050", "SH", Int64.Parse(startTime.ToString("yyyyMMdd")), Int64.Parse(endTime.ToString("yyyyMMdd")), KLinePeriod.DayLine, RightRecoveryMode.Before, null).ToList();
                // Keeps the last 20 daily bars, or all of them if there are fewer; GetRange(Count
                // - 20, 20) takes the tail.
                var lastDates = dates.Count > 20 ? dates.GetRange(dates.Count - 20, 20) : dates;

                //处理监控品种的历史数据
                List<int> alldates = new List<int>();
                // Only each daily bar's integer Date is kept to drive the minute fetches.
                foreach (var item in lastDates)
                {
                    alldates.Add(item.Date);
                }
                // The timeline starts as the same reference code's minute bars and may be replaced
                // by a longer detail series below.
                baseKlines = GetKLinesMinuteByDays("510050", "SH", alldates);

                foreach (var detail in details)
                {
                    if (!monitorTempKLine.ContainsKey(detail.StockCode + detail.MarketCode))
                        monitorTempKLine.Add(detail.StockCode + detail.MarketCode, new KLineContainer(baseKlines.Count));
                    // Same code and market normalisation as in the daily path.
                    var varData = GetKLinesMinuteByDays(detail.StockCode.ToUpper(), detail.MarketCode.Split('.').FirstOrDefault(), alldates);
                    monitorTempKLine[detail.StockCode + detail.MarketCode].KLines = varData;
                    // A series with more minute bars than the current timeline becomes the new
                    // timeline.
                    if (varData.Count > baseKlines.Count) baseKlines = varData;//缓存每时间节点基准数据
                }
                return true;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
                monitorTempKLine.Clear();
                return true;
            }
        }


        /// <summary>
        /// 根据交易日获取分时数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<KLineInfo> GetKLinesMinuteByDays(string code, string market, List<int> dates)
        {
            // Fetches one-minute bars for each given day and merges them into one list.
            try
            {
                var minueKlines = new List<KLineInfo>();
                // Caps how many quote requests run at once.
                var param = new ParallelOptions { MaxDegreeOfParallelism = 3 };
                // Up to 3 days are fetched concurrently. Because of this, the bars arrive in
                // completion order, so they are sorted by time on return, and the shared list is
                // locked for each append.
                Parallel.ForEach(dates, param, date =>
                {
                    try
                    {
                        // Start and end are the same day, so each call returns that single day's
                        // bars.
                        var lineInfos = QuaberixContext.QuoteAdapter.GetKLineByRange(code, market, date, date, KLinePeriod.MinuteLine1, RightRecoveryMode.Before, null);
                        // List<T> is not thread-safe, so each append is made under the lock.
                        lock (minueKlines)
                        {
                            minueKlines.AddRange(lineInfos);
                        }
                    }
                    catch (Exception ex)
                    {
                        SELLAFENUserContext.Logger.LogException(ex);
                    }
                });
                // OrderBy is a stable sort, so bars with equal times keep the order in which they
                // were appended.
                return minueKlines.OrderBy(k => k.DateTime).ToList();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
                // A failure outside the per-day handlers returns null instead of an empty list.
                return null;
            }
        }

        #endregion

        #region 相关性录入

        /// <summary>
        /// Builds a dynamic property bag with three window settings already filled in: a fixed
        /// size, centred on the screen, and the given title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ExpandoObject CreateExpandoObject(string title)
        {
            // Declared dynamic so that members can be added by name at run time; callers can add
            // more before using it.
            dynamic expando = new ExpandoObject();
            expando.ResizeMode = ResizeMode.NoResize;
            expando.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            expando.Title = title;
            return expando;
        }
        #endregion
    }
}
