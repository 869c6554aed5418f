/*
 * Plain pair of a timestamp and a double value, with no logic or validation.
 */
using System;
using System.Runtime.CompilerServices;

namespace SELLAFEN.AlphaTrade
{
    public class ATPoint
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATPoint()
        {
        }

        public DateTime Time { get; set; }

        public double Value { get; set; }
    }
}
