/*
 * Estimates the April day of Qingming for a year from 2001 to 2099 and exposes it as a DateTime.
 * The constructor checks the year range first. It must call Getry before GetQingMingDay, because
 * the day formula subtracts the leap-year count that Getry stores in ry.
 */
using System;

namespace System
{
    /// <summary>
    /// 24节气
    /// </summary>
    public class The24SolarTerms
    {
        /// <summary>
        /// 年份
        /// </summary>
        private int _year;
        /// <summary>
        /// 闰年系数  4*100*4
        /// </summary>
        /// <remarks>
        /// 在公历闰年之外，除了年数能被100整除而不能被400整除的年份以外，其余年数能被4整除的年份都是闰年。
        /// 公元年数被4 整除之年为闰年，但是整百之年必须被400整除才是闰年。
        /// </remarks>
        private int ry;
        /// <summary>
        /// 清明节DateTime值
        /// </summary>
        public DateTime Qingming_Date { get; private set; }
        /// <summary>
        /// 清明节日数
        /// </summary>
        private int dayqm;

        /// <summary>
        /// 年份构造值
        /// </summary>
        /// <param name="year">年份</param>
        public The24SolarTerms(int year)
        {
            if (year > 2099 || year < 2001)
            {
                throw new Exception("年份范围在2001～2099之间！");
            }
            _year = year;
            ry = Getry();
            dayqm = GetQingMingDay();
            Qingming_Date = new DateTime(_year, 4, dayqm);
        }

        /// <summary>
        /// 获取2100年之前的世纪润年数
        /// </summary>
        /// <returns></returns>
        private int Getry()
        {
            //预定值，年份≤2100年
            const int rnum = 500;
            const int rnum1 = 20;
            const int rnum2 = 5;
            int rnum0 = _year / 4;
            int rnum01 = _year / 100;
            int rnum02 = _year / 400;
            // Counts the years divisible by 4 from 2001 up to and including _year. For any
            // accepted year, _year/100 is 20 and _year/400 is 5, so the last two terms are zero.
            // Example: 2024 gives 506 - 500 - 0 + 0 = 6.
            int ryear = rnum0 - rnum - (rnum01 - rnum1) + (rnum02 - rnum2);
            return ryear;
        }
        /// <summary>
        /// 获取清明节节日
        /// </summary>
        /// <returns>清明节日数</returns>
        private int GetQingMingDay()
        {
            // The cast truncates d before ry is subtracted. Example: 2024 gives 24 * 0.2422 + 4.81
            // = 10.6228, which truncates to 10, and minus ry 6 makes Qingming_Date April 4.
            double d = (_year - 2000) * 0.2422 + 4.81;
            int qingmingbase = (int)d;
            return qingmingbase - ry;
        }
    }
}
