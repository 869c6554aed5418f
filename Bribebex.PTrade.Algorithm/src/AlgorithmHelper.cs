/*
 * Does clock arithmetic on HHmmss integers that counts only trading seconds, using two fixed
 * sessions: 09:30–11:30 and 13:00–15:00. The two-argument GetSeconds measures session time between
 * two moments. AddSeconds moves a time forward by trading seconds, jumping the midday gap.
 */
using System;
using System.Collections.Generic;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Algorithm
{
    public static class AlgorithmHelper
    {
        private static readonly List<TradeTimePeriod> mTimes = new List<TradeTimePeriod>();

        static AlgorithmHelper()
        {
            mTimes.Add(new TradeTimePeriod() { BeginTime = 093000, EndTime = 113000 });
            mTimes.Add(new TradeTimePeriod() { BeginTime = 130000, EndTime = 150000 });
        }

        /// <summary>
        /// Example: 110000 to 133000 gives 1800 from the morning plus 1800 after 130000, so 3600.
        /// Returns 0 when begin is not before end.
        /// </summary>
        public static int GetSeconds(int begin, int end)
        {
            if (begin >= end)
            {
                return 0;
            }
            var seconds = 0;
            foreach (var t in mTimes)
            {
                if (begin >= t.EndTime)
                {
                    continue;
                }

                if (begin < t.BeginTime)
                {
                    // 如果起始时间小于交易开始时间就修改为交易开始时间
                    begin = t.BeginTime;
                }

                if (end > t.EndTime)
                {
                    seconds += GetSeconds(t.EndTime) - GetSeconds(begin);
                    continue;
                }

                if (end <= begin)
                {
                    break;
                }
                seconds += GetSeconds(end) - GetSeconds(begin);
                break;
            }
            return seconds;
        }

        /// <summary>
        /// Splits the digits into hours, minutes and seconds, e.g. 093015 → 9·3600 + 30·60 + 15 =
        /// 34215.
        /// </summary>
        public static int GetSeconds(int time)
        {
            var s = time % 100;
            time = time / 100;
            var m = time % 100;
            time = time / 100;
            return (time % 100) * 3600 + m * 60 + s;
        }

        /// <summary>
        /// Example: 112900 + 120 uses 60 seconds to 113000, jumps to 130000 and returns 130100. A
        /// time at or after 150000 comes back unchanged, and overshooting the afternoon session
        /// stops at 150000.
        /// </summary>
        public static int AddSeconds(this int time, int seconds)
        {
            foreach (var t in mTimes)
            {
                if (time >= t.EndTime)
                {
                    continue;
                }

                if (time < t.BeginTime)
                {
                    // 如果起始时间小于交易开始时间就修改为交易开始时间
                    time = t.BeginTime;
                }

                var ss = GetSeconds(time, t.EndTime);
                if (seconds > ss)
                {
                    time = t.EndTime;
                    seconds = seconds - ss;
                    continue;
                }

                if (seconds == ss)
                {
                    time = t.EndTime;
                    break;
                }

                // The fixed date only serves the clock arithmetic; the seconds fit before EndTime,
                // so the day never rolls over.
                var date = new DateTime(2000, 1, 1, time / 10000, (time % 10000) / 100, time % 100);
                time = int.Parse(date.AddSeconds(seconds).ToString(@"HHmmss"));
                break;
            }
            return time;
        }
    }
}
