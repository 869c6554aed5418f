/*
 * Holds one named, colored time series for a chart: a title, a visibility flag and the series'
 * ordered date/value points.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common
{
    public class AlphaChartSeries
    {
        public string Title { get; set; } = string.Empty;
        public bool Visible { get; set; } = true;
        public Color Color { get; set; } = Colors.Red;
        public List<KeyValuePair<DateTime, Double>> DataSource { get; set; } = new List<KeyValuePair<DateTime, double>>();
    }
}
