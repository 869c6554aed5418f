/*
 * Compares doubles with a tolerance of 0.00000001, so values closer than that count as equal and
 * are not ordered either way. Each comparison has a plain overload and two that take a nullable
 * operand on one side. In those, a null operand makes the result false rather than throwing.
 */
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    public static class DoubleHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleEquals(this double x, double y)
        {
            // The exact test comes first because two equal infinities subtract to NaN, which fails
            // the tolerance test. NaN is never equal to anything. Example: 1.000000005 and 1.0
            // differ by about 5e-9, which is under the tolerance, so they are equal.
            return x == y || Math.Abs(x - y) < 0.00000001;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleEquals(this double? x, double y)
        {
            // Null counts as unequal to every number.
            if (x == null)
            {
                return false;
            }
            return x.Value.DoubleEquals(y);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleEquals(this double x, double? y)
        {
            if (y == null)
            {
                return false;
            }
            return x.DoubleEquals(y.Value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleGreaterThan(this double x, double y)
        {
            // This is greater only by at least the tolerance, so it never overlaps DoubleEquals'
            // tolerance band. Example: 1.00000002 vs 1.0 is greater, but 1.000000005 vs 1.0 is
            // not.
            return x - y >= 0.00000001;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleGreaterThan(this double? x, double y)
        {
            // With a null x, the lifted subtraction gives null, and comparing null gives false, so
            // null is never greater.
            if (x - y >= 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleGreaterThan(this double x, double? y)
        {
            if (x - y >= 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleGreaterThanEquals(this double x, double y)
        {
            // This is true unless y exceeds x by the tolerance or more. Example: 0.999999995 vs
            // 1.0 gives true.
            return y - x < 0.00000001;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleGreaterThanEquals(this double? x, double y)
        {
            // A null operand gives false here too, so this is not simply the negation of
            // DoubleLessThan.
            if (y - x < 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleGreaterThanEquals(this double x, double? y)
        {
            if (y - x < 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleLessThan(this double x, double y)
        {
            return y - x >= 0.00000001;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleLessThan(this double? x, double y)
        {
            if (y - x >= 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleLessThan(this double x, double? y)
        {
            if (y - x >= 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleLessThanEquals(this double x, double y)
        {
            // This is true when x is less than the tolerance above y.
            return x - y < 0.00000001;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleLessThanEquals(this double? x, double y)
        {
            if (x - y < 0.00000001)
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DoubleLessThanEquals(this double x, double? y)
        {
            if (x - y < 0.00000001)
            {
                return true;
            }
            return false;
        }
    }
}
