/*
 * Orders values with nulls first and all other values by their numeric value as doubles. The
 * Comparer class exposes the shared delegate as a string comparer, so string keys sort the same
 * way.
 */
using System;
using System.Collections.Generic;
using Bribebex.Core;



namespace Bribebex.PTrade.BorrowSecuChannel.Models
{
    public static class BargainComparer
    {
        /// <summary>
        /// Two nulls compare equal and a null sorts before any non-null value. For example, (null,
        /// "5") gives -1 and ("5", null) gives 1.
        /// </summary>
        public static Func<object, object, int> Comparer = (value1, value2) =>
        {
            if (value1 == null)
            {
                if (value2 == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (value2 == null)
                {
                    return 1;
                }
            }

            double dValue1 = ObjectHelper.CastTo<double>(value1, -1);
            double dValue2 = ObjectHelper.CastTo<double>(value2, -1);

            // Once both values are converted, the comparison is numeric, so "10" sorts after "9",
            // unlike ordinal string order.
            return dValue1.CompareTo(dValue2);
        };

    }
    public class Comparer : System.Collections.Generic.IComparer<string>
    {
        /// <summary>
        /// Forwards to the shared delegate, so any sorted string collection using this comparer
        /// follows the null-first numeric order.
        /// </summary>
        public int Compare(string value1, string value2)
        {
            return BargainComparer.Comparer(value1, value2);
        }
    }
}
