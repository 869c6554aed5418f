/*
 * Builds the tracker rows for a hit chart point from a multi-binding of plot, data point and
 * series. The hit series' Tag, an int-to-date map, turns the point's X into the date for the time
 * row. Each series in the plot that has a value at that date then adds a row, matched by month for
 * bar series and by exact date otherwise. Exceptions are swallowed, and the rows built so far are
 * returned.
 */
using QUABERIX.Component.Alpha.Common.Helper;
using OxyPlot;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class ColumnMyAxisYConverter : IMultiValueConverter
    {
        /// <summary>
        /// 点击事件转换
        /// </summary>
        /// <param name="values">点击传递事件值</param>
        /// <param name="targetType">属性类型</param>
        /// <param name="parameter">转换参数</param>
        /// <param name="culture">当前程序所使用的区域</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Created before the try so that rows already added survive an exception.
            List<TrackerModel> result = new List<TrackerModel>();
            try
            {
                if (values.Length < 1)
                    return null;
                PlotModel plot= values[0] as PlotModel;
                DataPoint dataPoint = (DataPoint)values[1];
                DateTime date = DateTime.Now;
                Series series = (Series)values[2];
                // X is truncated to key the Tag map, so X = 12.7 looks up key 12.
                int time = (int)dataPoint.X;
                if (series != null)
                {
                    var l = series.Tag as SortedDictionary<int, DateTime>;
                    if (l != null && l.ContainsKey(time))
                    {
                        date = l[time];
                        // This is an exact type match: bar series show only the month, all others
                        // the full day.
                        if (series.GetType() == typeof(AlphaLinearBarSeries))
                            result.Add(new TrackerModel() { Name = "时间", Value = date.ToString("yyyy-MM") });
                        else
                            result.Add(new TrackerModel() { Name = "时间", Value = date.ToString("yyyy-MM-dd") });

                    }
                }


                var SymbolTitleIndex = -1;
                foreach (DataPointSeries item in plot.Series)
                {
                    var dateTimesource = item.Tag as SortedDictionary<int, DateTime>;
                    // The label is the title up to its first '('; a title without one makes
                    // Substring throw, and the loop ends in the catch.
                    SymbolTitleIndex = item.Title.IndexOf('(');
                    if (item.GetType() == typeof(AlphaLinearBarSeries))
                    {
                        // Takes the last Tag entry in the date's year and month; with keys 3 and 7
                        // both in that month, the point whose X equals 7 is used.
                        var monthEntries = dateTimesource.Where(f => f.Value.Year == date.Year && f.Value.Month == date.Month).ToList();
                        var pointIndex = monthEntries.Count > 0 ? item.Points.FindIndex(a => a.X == monthEntries.Last().Key) : -1;
                        if (pointIndex >= 0)
                            result.Add(new TrackerModel() { Name = item.Title.Substring(0, SymbolTitleIndex), Value = (item.Points[pointIndex].Y * 100).ToString("0.00") });

                    }
                    else if (dateTimesource.ContainsValue(date))
                    {
                        // The matched key indexes Points directly, so keys must equal point
                        // positions.
                        result.Add(new TrackerModel() { Name = item.Title.Substring(0, SymbolTitleIndex), Value = item.Points[dateTimesource.First(a => a.Value == date).Key].Y.ToString("0.0000") });
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
