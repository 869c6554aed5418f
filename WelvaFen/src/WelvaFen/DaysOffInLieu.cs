/*
 * Works out which weekday dates are taken off for one holiday, given the holiday's type and its
 * date in that year. The constructor stores both and picks a Chinese display name. It then calls
 * GetOffDay, which runs OffDay on the stored values and caches the result in OffDays. Spring
 * Festival and National Day get a seven-day span. Other holidays get one or two days, chosen by
 * the weekday they fall on. Every date put in the set is a Monday to Friday.
 */
using System;
using System.Collections.Generic;

namespace WelvaFen
{
    /// <summary>
    /// 补休日
    /// </summary>
    public class DaysOffInLieu
    {
        /// <summary>
        /// 节假日类型
        /// </summary>
        private HolidayType holiday;
        /// <summary>
        /// 中文描述
        /// </summary>
        private string Holidayname;
        /// <summary>
        /// 节日日期
        /// </summary>
        private DateTime nowDate;
        /// <summary>
        /// 关闭日期
        /// </summary>
        public HashSet<DateTime> OffDays { get; private set; }
        /// <summary>
        /// 计算方法
        /// </summary>
        /// <param name="holiday">节假日类型</param>
        /// <param name="DateTime">节日日期</param>
        /// <returns>日期列表</returns>
        private HashSet<DateTime> OffDay(HolidayType holiday, DateTime DateTime)
        {
            // Inside this method the parameter named DateTime hides the type, so each
            // DateTime.AddDays call shifts the passed date. The result is a HashSet, so no date is
            // listed twice.
            HashSet<DateTime> days = new HashSet<DateTime>();
            //春节需要特殊处理
            if (holiday == HolidayType.Hd_ChunJie)
            {
                // Spring Festival is counted from the day before the given date, so its span
                // starts on the eve.
                DateTime = DateTime.AddDays(-1);
            }
            // The end and initial markers yield an empty set.
            if (holiday == HolidayType.Hd_End || holiday == HolidayType.Hd_InitValue)
            {
                //结束状态
                //初始状态
            }
            else if (holiday == HolidayType.Hd_ChunJie || holiday == HolidayType.Hd_GuoQing)
            {
                // Walks seven consecutive days from the start date and keeps only the weekdays.
                // Example: National Day on Tuesday 1 October 2024 spans 1 to 7 October. The 5th
                // and 6th fall on the weekend, leaving 1, 2, 3, 4 and 7.
                for (int i = 0; i < 7; i++)
                {

                    DateTime dt = DateTime.AddDays(i);
                    if (dt.DayOfWeek == DayOfWeek.Sunday || dt.DayOfWeek == DayOfWeek.Saturday)
                    {
                        continue;
                    }
                    else
                    {
                        days.Add(dt);
                    }
                }
            }
            else
            {
                // A Tuesday holiday also takes the Monday before it, and a Thursday holiday takes
                // the Friday after it, joining the holiday to the weekend. Example: Qingming on
                // Thursday 4 April 2024 gives 4 and 5 April.
                if (DateTime.DayOfWeek == DayOfWeek.Tuesday)
                {
                    days.Add(DateTime.AddDays(-1));
                    days.Add(DateTime);
                }
                else if (DateTime.DayOfWeek == DayOfWeek.Wednesday)
                {
                    days.Add(DateTime);
                }
                else if (DateTime.DayOfWeek == DayOfWeek.Thursday)
                {
                    days.Add(DateTime);
                    days.Add(DateTime.AddDays(1));
                }
                else if (DateTime.DayOfWeek == DayOfWeek.Friday)
                {
                    days.Add(DateTime);
                }
                else if (DateTime.DayOfWeek == DayOfWeek.Saturday)
                {
                    // A Saturday or Sunday holiday moves to the following Monday: two days ahead
                    // from Saturday, one day ahead from Sunday.
                    days.Add(DateTime.AddDays(2));
                }
                else if (DateTime.DayOfWeek == DayOfWeek.Sunday)
                {
                    days.Add(DateTime.AddDays(1));
                }
                else
                {
                    // Only Monday reaches this branch, so the holiday itself is kept.
                    days.Add(DateTime);
                }
                
            }
            return days;
        }
        /// <summary>
        /// 返回假期时间列表
        /// </summary>
        /// <returns>列表</returns>
        public HashSet<DateTime> GetOffDay()
        {
            DateTime s = nowDate;
            // Each call recomputes the days from the stored holiday and date and replaces OffDays.
            OffDays = OffDay(holiday, s);
            return OffDays;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="holiday">假期</param>
        /// <param name="dateTime">当年日期</param>
        public DaysOffInLieu(HolidayType holiday, DateTime dateTime)
        {
            this.holiday = holiday;
            nowDate = dateTime;
            switch (holiday)
            {
                case HolidayType.Hd_YuanDan:
                    Holidayname = "元旦节";
                    break;
                case HolidayType.Hd_ChunJie:
                    Holidayname = "春节";
                    break;
                case HolidayType.Hd_QingMing:
                    Holidayname = "清明节";
                    break;
                case HolidayType.Hd_LaoDong:
                    Holidayname = "劳动节 ";
                    break;
                case HolidayType.Hd_DuanWu:
                    Holidayname = "端午节";
                    break;
                case HolidayType.Hd_ZhongQiu:
                    Holidayname = "中秋节";
                    break;
                case HolidayType.Hd_GuoQing:
                    Holidayname = "国庆节";
                    break;
                default:
                    Holidayname = "初始状态";
                    break;
            }
            OffDays = GetOffDay();
        }
    }
}
