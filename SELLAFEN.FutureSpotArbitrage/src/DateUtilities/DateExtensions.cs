/*
 * Encodes a date as the integer year*10000 + month*100 + day, and builds a long serial by
 * multiplying today's encoding by ten million and adding a sequence number.
 */
using System.Runtime.CompilerServices;
using System;
namespace DateUtilities {
    static class DateExtensions {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ToDateNumber(this System.DateTime date) {
            return date.Year * 10000 + date.Month * 100 + date.Day;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long MakeDailySerial(int sequence) {
            return (long)ToDateNumber(System.DateTime.Now) * 10000000 + sequence;
        }
    }
}
