// Stand-in for the LiveCharts 0.9 series types (PieSeries, SeriesCollection, ChartValues, ChartPoint) that the
// program carries as TORREBEX.WPF.Charts: only the members the parts use; PieChart draws them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;
using TORREBEX.WPF.Charts.Defaults;

namespace TORREBEX.WPF.Charts
{
    /// <summary>Where a slice's label is drawn.</summary>
    public enum PieLabelPosition
    {
        InsideSlice,
        OutsideSlice
    }

    /// <summary>One value of a series as the label formatter sees it.</summary>
    public class ChartPoint
    {
        public double Y { get; set; }

        /// <summary>Share of the value in the chart's total, 0 to 1.</summary>
        public double Participation { get; set; }
    }

    public interface IChartValues
    {
        IEnumerable<double> GetPoints();
    }

    /// <summary>A series' values: numbers or ObservableValue.</summary>
    public class ChartValues<T> : Collection<T>, IChartValues
    {
        public IEnumerable<double> GetPoints()
        {
            foreach (var item in this)
            {
                var observable = item as ObservableValue;
                yield return observable != null ? observable.Value : Convert.ToDouble(item, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>One slice group of a pie: its values, colours and label.</summary>
    public class PieSeries
    {
        public PieSeries()
        {
            FontSize = 12;
        }

        public string Title { get; set; }
        public IChartValues Values { get; set; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public bool DataLabels { get; set; }
        public PieLabelPosition LabelPosition { get; set; }
        /// <summary>How far the slice is pushed out of the centre, in device-independent units.</summary>
        public double PushOut { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
    }

    public class SeriesCollection : Collection<PieSeries>
    {
    }
}
