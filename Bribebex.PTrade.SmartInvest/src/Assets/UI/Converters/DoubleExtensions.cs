/*
 * Maps NaN and positive or negative infinity to 0 and returns every finite double unchanged.
 */
using System.Windows;

namespace Assets.UI.Converters
{
    static class DoubleExtensions
    {
        public static double ToFiniteOrZero(this double value)
        {
            if (double.IsNaN(value) ||double.IsInfinity(value))
            {
                return 0;
            }

            return value;
        }

    }
}
