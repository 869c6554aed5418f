/*
 * Orders DateTime values ascending but never returns 0. Compare(t, t) gives 1, so equal times are
 * never reported as equal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace SELLAFEN.FutureSpreadAnalysis.Internal;

/// <summary>
/// 时间升序比较器，相等时间不视为相同.
/// </summary>
internal class DateTimeAscendingComparer : IComparer<DateTime>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Compare(DateTime x, DateTime y)
    {
        return x < y ? -1 : 1;
    }
}
