/*
 * Builds the tracker rows for a plot from a PlotModel and the hovered DataPoint. It first finds
 * the tag index whose parsed date and value match the point, then reads that same index from every
 * series. Each series' Tag is used dynamically as an indexable list holding DateTime strings plus
 * MovingAvg or ICValue fields, and a title containing 移动 selects MovingAvg. The rows are a date
 * row followed by one row per series, and any exception returns whatever rows were added before
 * it.
 */
using QUABERIX.Component.Alpha.Common.Helper;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class ColumnAxisYConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] to be a PlotModel whose series are all LineSeries and values[1] to be
        /// a boxed DataPoint; with only one value, reading values[1] throws and an empty list is
        /// returned.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<TrackerModel> info = new List<TrackerModel>();
            try
            {
                if (values.Length < 1) return null;

                PlotModel model = values[0] as PlotModel;
                DataPoint dp = (DataPoint)values[1];

                // Stays -1 unless some series matches; the outer loop does not stop on a match, so
                // a later matching series overrides an earlier index.
                int i = -1;

                foreach (LineSeries item in model.Series)
                {
                    dynamic tag = item.Tag;
                    if (item.Title.Contains("移动"))
                    {
                        for (int index = 0; index < tag.Count; index++)
                        {
                            // Tag dates are strings, parsed with the shared helper format and
                            // turned into axis doubles so they can be compared exactly with dp.X.
                            double itemx = DateTimeAxis.ToDouble(DateTime.ParseExact(tag[index].DateTime, OxyPlotHelper.Instance.DateTimeFormat, null));
                            if (itemx == dp.X && tag[index].MovingAvg == dp.Y)
                            {
                                i = index;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int index = 0; index < tag.Count; index++)
                        {
                            double itemx = DateTimeAxis.ToDouble(DateTime.ParseExact(tag[index].DateTime, OxyPlotHelper.Instance.DateTimeFormat, null));
                            if (itemx == dp.X && tag[index].ICValue == dp.Y)
                            {
                                i = index;
                                break;
                            }
                        }
                    }
                }

                // 在上面的循环中 鼠标在移动平均或者2条线框内会返回index  添加时间名称和value值
                if (i >= 0)
                {
                    // The date row uses day precision, whatever format the helper uses for
                    // parsing.
                    info.Add(new TrackerModel
                    {
                        Name = "时间",
                        Value = DateTimeAxis.ToDateTime((double)dp.X).ToString("yyyy-MM-dd")
                    });

                    TrackerModel tm;
                    foreach (LineSeries item in model.Series)
                    {
                        dynamic tag = item.Tag;
                        tm = new TrackerModel();
                        tm.Name = item.Title;
                        if (item.Title.Contains("移动"))
                        {
                            // Every series is read at the same index i, so tags are assumed to
                            // line up by position; a shorter tag throws and leaves the list cut
                            // short.
                            if (float.IsNaN(tag[i].MovingAvg))
                            {
                                tm.Value = "--";
                            }
                            else
                            {
                                // F4 rounds to four decimals, so 0.123456 becomes "0.1235"; a NaN
                                // value shows as "--" instead.
                                tm.Value = (tag[i].MovingAvg).ToString("F4");
                            }
                            info.Add(tm);
                        }
                        else
                        {
                            if (float.IsNaN(tag[i].ICValue))
                            {
                                tm.Value = "--";
                            }
                            else
                            {
                                tm.Value = (tag[i].ICValue).ToString("F4");
                            }
                            info.Add(tm);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            return info;
        }

        private void Model_TrackerChanged(object sender, TrackerEventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// Conversion is one-way only; a two-way binding that reaches this method throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
