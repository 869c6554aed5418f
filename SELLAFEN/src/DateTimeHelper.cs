using System;
using System.Globalization;

namespace SELLAFEN
{
    /// <summary>Dates as yyyyMMdd and times as HHmmss numbers, and time strings on a given day.</summary>
    public static class DateTimeHelper
    {
        public static long DateTimeToLongDate(DateTime time)
        {
            return time.Year * 10000L + time.Month * 100 + time.Day;
        }

        public static long DateTimeToLongTime(DateTime time)
        {
            return time.Hour * 10000L + time.Minute * 100 + time.Second;
        }

        /// <summary>The day of a yyyyMMdd number.</summary>
        public static DateTime IntToDate(int date)
        {
            return new DateTime(date / 10000, date / 100 % 100, date % 100);
        }

        /// <summary>Today at an HHmm number.</summary>
        public static DateTime IntToTime(int time)
        {
            return DateTime.Today.AddHours(time / 100).AddMinutes(time % 100);
        }

        /// <summary>The HHmmss time on the yyyyMMdd day.</summary>
        public static DateTime IntToDateTime(int time, int date)
        {
            return IntToDate(date).AddHours(time / 10000).AddMinutes(time / 100 % 100).AddSeconds(time % 100);
        }

        /// <summary>The time "HH:mm:ss" or "HHmmss" on the day of date.</summary>
        public static DateTime StringTimeToDate(string time, DateTime date)
        {
            string text = (time ?? string.Empty).Trim();
            TimeSpan span = text.Contains(":")
                ? TimeSpan.Parse(text, CultureInfo.InvariantCulture)
                : TimeSpan.ParseExact(text.PadLeft(6, '0'), "hhmmss", CultureInfo.InvariantCulture);
            return date.Date + span;
        }
    }
}
