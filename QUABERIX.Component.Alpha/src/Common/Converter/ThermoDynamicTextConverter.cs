/*
 * Chooses a brush for a number by placing it among the ordered bands in
 * ThermoDynamicHelper.Instance.ThermoDynamics, each with a Number bound and an "R:G:B" ColorValue.
 * Values at or below the first bound, with '<' stripped, take the first colour, and values at or
 * above the last bound, with '>' stripped, take the last. Values in between take the colour of the
 * band they fall in; null or no match gives black.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace QUABERIX.Component.Alpha.Common.Converter
{
    public class ThermoDynamicTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return new SolidColorBrush(Colors.Black);
            }
            else
            {
                var per = System.Convert.ToDouble(value);
                if (per <= System.Convert.ToDouble( QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics.First().Number.Replace("<", "")))
                {
                    return GetColor(QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics.First().ColorValue);
                }
                else if (per >= System.Convert.ToDouble(QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics.Last().Number.Replace(">", "")))
                {
                    return GetColor(QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics.Last().ColorValue);
                }
                else
                {
                    // Pairs are checked from index 1 while i is below Count - 2; with 6 bands it
                    // tests (1,2), (2,3) and (3,4), so a value above Number[4] but below the last
                    // bound gets black.
                    for (int i = 1; i < QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics.Count - 2; i++)
                    {
                        var start = System.Convert.ToDouble(QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics[i].Number);
                        var end = System.Convert.ToDouble(QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics[i + 1].Number);
                        // Each range is open below and closed above, so a value equal to
                        // Number[i+1] still takes band i's colour.
                        if (per > start && per <= end)
                        {

                            return GetColor(QUABERIX.Component.Alpha.Common.Helper.ThermoDynamicHelper.Instance.ThermoDynamics[i].ColorValue);
                        }
                    }
                    return new SolidColorBrush(Colors.Black);
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private System.Windows.Media.SolidColorBrush GetColor(string color)
        {
            // Uses the same R:G:B parsing as ThermoDynamicConverter but has no part-count check,
            // so fewer than three parts throw.
            var colors = color.Split(':');
            SolidColorBrush colorbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, System.Convert.ToByte(colors[0]), System.Convert.ToByte(colors[1]), System.Convert.ToByte(colors[2])));
            return colorbrush;
        }
    }
}
