/*
 * Computes date boundaries relative to the current clock for period ranges, and maps a period code
 * to a count. The quarter, year and twelve-months-back anchors are static fields fixed at type
 * initialization, while StartMonth and EndMonth read the clock on each call. The HasLastDay
 * branches move each start back by one day.
 */
using System;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    public class DateTimeHelper
    {
        /// <summary>
        /// Static fields are captured once, so a process left running keeps the dates from its
        /// first use of the class.
        /// </summary>
        private static DateTime startMonth = DateTime.Now.AddDays(1 - DateTime.Now.Day);
        private static DateTime endMonth = startMonth.AddMonths(1).AddDays(-1);
        /// <summary>
        /// (Month - 1) % 3 counts the months since the quarter began: 20 May gives 1 May, then 1
        /// April.
        /// </summary>
        private static DateTime startQuarter = DateTime.Now.AddDays(1 - DateTime.Now.Day).AddMonths(0 - (DateTime.Now.Month - 1) % 3);
        private static DateTime startYear = new DateTime(DateTime.Now.Year, 1, 1);
        private static DateTime lasttlveMonth = DateTime.Now.AddMonths(-12);
        private static bool HasLastDay = false;
        /// <summary>
        /// Adding 1 - Day moves the shifted date to the first of its month, keeping the time of
        /// day: on 15 March, addMonth -1 gives 15 February, then 1 February.
        /// </summary>
        public static DateTime StartMonth(int addMonth)
        {
            if (HasLastDay)
            {
                DateTime dTime = DateTime.Now;
                dTime = dTime.AddMonths(addMonth);
                return dTime.AddDays(1 - DateTime.Now.AddMonths(addMonth).Day).AddDays(-1);
            }
            else
            {
                DateTime dTime = DateTime.Now;
                dTime = dTime.AddMonths(addMonth);
                return dTime.AddDays(1 - DateTime.Now.AddMonths(addMonth).Day);
            }


        }
        public static DateTime EndMonth(int addMonth)
        {
            // Start plus one month minus one day gives the month's last day: 1 February becomes 1
            // March, then 28 or 29 February.
            DateTime st = StartMonth(addMonth);
            st = st.AddMonths(1);
            return st.AddDays(-1);

        }
        public static DateTime LasttlveMonth()
        {
            if (HasLastDay)
            {

                return lasttlveMonth.AddDays(-1);
            }
            else
            {
                return lasttlveMonth;
            }
        }


        public static DateTime StartQuarter()
        {
            if (HasLastDay)
            {
                return startQuarter.AddDays(-1);
            }
            else
            {
                return startQuarter;
            }
        }

        public static DateTime StartYear()
        {
            if (HasLastDay)
            {
                return startYear.AddDays(-1);
            }
            else
            {
                return startYear;
            }
        }

        /// <summary>
        /// Period 1 gives 52, period 2 gives 12, and any other value gives 250.
        /// </summary>
        public static int GetMoleculeByPeriod(int period)
        {
            int mole = 250;
            if (period == 1)
            {
                mole = 52;
            }
            else if (period == 2)
            {
                mole = 12;
            }
            return mole;
        }
    }


}
