using System;
using System.Globalization;

namespace WelvaFen
{
    /// <summary>
    /// 农历日期
    /// </summary>
    public class LunarCalendar
    {
        /// <summary>
        /// 对应的公历日期
        /// </summary>
        public DateTime time { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="year">农历年</param>
        /// <param name="month">农历月（1~12）</param>
        /// <param name="day">农历日</param>
        /// <param name="isLeapMonth">是否取该月的闰月；当年没有这个闰月时取本月</param>
        public LunarCalendar(int year, int month, int day, bool isLeapMonth)
        {
            ChineseLunisolarCalendar cl = new ChineseLunisolarCalendar();
            // GetLeapMonth gives the position of the leap month in the year (0 when there is
            // none): a leap month after the fourth month stands at position 5, so every month
            // from the fifth on moves one position back.
            int leapMonth = cl.GetLeapMonth(year);
            int index = month;
            if (isLeapMonth && leapMonth == month + 1)
            {
                index = month + 1;
            }
            else if (leapMonth > 0 && leapMonth <= month)
            {
                index = month + 1;
            }
            time = cl.ToDateTime(year, index, day, 0, 0, 0, 0);
        }
    }
}
