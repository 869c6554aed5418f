/*
 * Holds a year, month and day set by the caller, along with a remark and a trading-day flag, and
 * turns them into a DateTime and a yyyyMMdd integer. Year, Month and Date must be assigned before
 * getTime is called. Until then, dateTime and time keep their default values. getTime returns the
 * same instance, so the call can be chained.
 */
using System;

namespace WelvaFen
{
    /// <summary>
    /// 日期
    /// </summary>
    public class DateModel
    {
        /// <summary>
        /// 备注
        /// </summary>
        public String Remark { get; set; }
        /// <summary>
        /// 是否是交易日
        /// </summary>
        public bool isTradeDate { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public int Year { get; set; }
        /// <summary>
        /// 月份
        /// </summary>
        public int Month { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public int Date { get; set; }
        /// <summary>
        /// 时间值
        /// </summary>
        public int time { get; private set; }
        /// <summary>
        /// 时间对象
        /// </summary>
        public DateTime dateTime { get; private set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        public DateModel()
        {
        }
        /// <summary>
        /// 设置时间对象
        /// </summary>
        /// <returns></returns>
        public DateModel getTime()
        {
            // These checks run before the date is built, so out-of-range parts get these messages.
            // The range 1 to 31 still admits days such as 30 February, which the DateTime
            // constructor rejects with its own exception.
            if (Year > 2099 || Year < 2001)
            {
                throw new Exception("年份范围在" + 2001 + "~" + 2099);
            }
            if ((Month > 12) || (Month <= 0))
            {
                throw new Exception("月份范围在" + 1 + "~" + 12);
            }
            if ((Date <= 0) || (Date > 31))
            {
                throw new Exception("日份范围在" + 1 + "~" + 31);
            }
            try
            {
                dateTime = new DateTime(Year, Month, Date);
                // Example: 5 March 2024 formats as "20240305" and becomes the int 20240305, which
                // fits in an int for every accepted year.
                time = Convert.ToInt32(dateTime.ToString("yyyyMMdd"));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            DateTime dt1 = new DateTime(2001, 1, 1, 0, 0, 0);
            DateTime dt2 = new DateTime(2099, 12, 31, 23, 59, 59);
            if (dateTime < dt1 || dateTime > dt2)
            {
                throw new Exception("年份范围在" + 2001 + "~" + 2099);
            }
            return this;
        }
    }
}
