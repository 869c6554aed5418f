using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace SELLAFEN
{
    /// <summary>
    /// Trading-time arithmetic and rounding shared by the algorithm and arbitrage modules. The
    /// stock sessions run 9:30 to 11:30 and 13:00 to 15:00; the call auction opens at 9:15.
    /// </summary>
    public static class Utility
    {
        private static readonly TimeSpan AuctionStart = new TimeSpan(9, 15, 0);
        private static readonly TimeSpan[][] Sessions =
        {
            new[] { new TimeSpan(9, 30, 0), new TimeSpan(11, 30, 0) },
            new[] { new TimeSpan(13, 0, 0), new TimeSpan(15, 0, 0) },
        };

        /// <summary>Whether the clock stands in a session: true inside, null in the call auction, false otherwise.</summary>
        public static bool? IsTradeTime()
        {
            return IsTradeTime(DateTime.Now);
        }

        public static bool? IsTradeTime(DateTime now)
        {
            TimeSpan time = now.TimeOfDay;
            if (Sessions.Any(s => time >= s[0] && time < s[1]))
            {
                return true;
            }
            if (time >= AuctionStart && time < Sessions[0][0])
            {
                return null;
            }
            return false;
        }

        /// <summary>Whether the clock stands in one of the market's sections (minutes from midnight; a section may run past midnight): true inside, null in the 15 minutes before the first section, false otherwise; no sections gives false.</summary>
        public static bool? IsTradeTime(List<TradeSection> sections)
        {
            return IsTradeTime(sections, DateTime.Now);
        }

        public static bool? IsTradeTime(List<TradeSection> sections, DateTime now)
        {
            if (sections == null || sections.Count == 0)
            {
                return false;
            }
            int minute = (int)now.TimeOfDay.TotalMinutes;
            foreach (var section in sections)
            {
                int open = section.OpenMinutes % 1440, close = section.CloseMinutes % 1440;
                bool inside = open <= close ? minute >= open && minute < close : minute >= open || minute < close;
                if (inside)
                {
                    return true;
                }
            }
            int first = sections[0].OpenMinutes % 1440;
            if (minute >= first - (int)(Sessions[0][0] - AuctionStart).TotalMinutes && minute < first)
            {
                return null;
            }
            return false;
        }

        /// <summary>Whether an instrument trades now: stocks and funds by the stock sessions, other kinds by the sections of their market in the cached quote (the stock sessions when it has none).</summary>
        public static bool? IsTradeTime(UnderlyingTypeEnum type, string code, string market)
        {
            if (type != UnderlyingTypeEnum.Stock && type != UnderlyingTypeEnum.Fund && type != UnderlyingTypeEnum.ETF)
            {
                var sections = QuaberixContext.QuoteAdapter?.GetSnapshotByCache(code, market)?.MarketInfo?.TradeSections;
                if (sections != null && sections.Count > 0)
                {
                    return IsTradeTime(sections);
                }
            }
            return IsTradeTime(DateTime.Now);
        }

        /// <summary>The phase of the day for valuations: false before the call auction (previous close), null during it (last price), true once the market opened.</summary>
        public static bool? IsInitTime()
        {
            return IsInitTime(DateTime.Now);
        }

        public static bool? IsInitTime(DateTime now)
        {
            TimeSpan time = now.TimeOfDay;
            if (time < AuctionStart)
            {
                return false;
            }
            return time < Sessions[0][0] ? null : true;
        }

        /// <summary>Whether quotes carry no usable last price now: before the call auction or after the close.</summary>
        public static bool NoSnapShotPeriod()
        {
            TimeSpan time = DateTime.Now.TimeOfDay;
            return time < AuctionStart || time >= Sessions[1][1];
        }

        /// <summary>The time reached after the seconds of trading time, the midday break skipped; a start outside the sessions counts from the next session. No or negative seconds move the clock as they are.</summary>
        public static DateTime AddTradeSeconds(this DateTime time, double seconds)
        {
            if (seconds <= 0)
            {
                return time.AddSeconds(seconds);
            }
            DateTime current = time;
            double left = seconds;
            foreach (var session in Sessions)
            {
                DateTime start = time.Date + session[0], end = time.Date + session[1];
                if (current >= end)
                {
                    continue;
                }
                if (current < start)
                {
                    current = start;
                }
                double room = (end - current).TotalSeconds;
                if (left <= room)
                {
                    return current.AddSeconds(left);
                }
                left -= room;
                current = end;
            }
            return current.AddSeconds(left);
        }

        /// <summary>Seconds of trading time from start to end; negative when end comes first.</summary>
        public static int GetSeconds(this DateTime start, DateTime end)
        {
            if (end < start)
            {
                return -GetSeconds(end, start);
            }
            double total = 0;
            for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                foreach (var session in Sessions)
                {
                    DateTime from = Max(start, day + session[0]), to = Min(end, day + session[1]);
                    if (to > from)
                    {
                        total += (to - from).TotalSeconds;
                    }
                }
            }
            return (int)total;
        }

        /// <summary>Seconds of trading time between two clock times written as HHmm.</summary>
        public static int GetSeconds(int startHHmm, int endHHmm)
        {
            return GetSeconds(DateTimeHelper.IntToTime(startHHmm), DateTimeHelper.IntToTime(endHHmm));
        }

        /// <summary>Seconds of one algorithm slice.</summary>
        public static int GetSliceSetp(AlgorithmicStepTpye step)
        {
            switch (step)
            {
                case AlgorithmicStepTpye.Micro:
                    return 1;
                case AlgorithmicStepTpye.S5:
                case AlgorithmicStepTpye.C_5SECOND:
                    return 5;
                case AlgorithmicStepTpye.S10:
                case AlgorithmicStepTpye.S_10SECOND:
                    return 10;
                case AlgorithmicStepTpye.S20:
                case AlgorithmicStepTpye.Second20:
                case AlgorithmicStepTpye.S_20SECOND:
                    return 20;
                case AlgorithmicStepTpye.S30:
                case AlgorithmicStepTpye.S_30SECOND:
                    return 30;
                case AlgorithmicStepTpye.M1:
                case AlgorithmicStepTpye.M_1:
                case AlgorithmicStepTpye.One:
                    return 60;
                case AlgorithmicStepTpye.M2:
                case AlgorithmicStepTpye.M_2:
                    return 120;
                case AlgorithmicStepTpye.M10:
                    return 600;
                case AlgorithmicStepTpye.M20:
                    return 1200;
                case AlgorithmicStepTpye.M30:
                    return 1800;
                case AlgorithmicStepTpye.H1:
                    return 3600;
                case AlgorithmicStepTpye.H2:
                    return 7200;
                case AlgorithmicStepTpye.H5:
                    return 18000;
                default:
                    return 300;
            }
        }

        /// <summary>How many slices of step seconds the trading time from begin to end holds; at least one.</summary>
        public static int GetSliceCount(DateTime begin, DateTime end, int step)
        {
            if (step <= 0)
            {
                return 1;
            }
            return Math.Max(1, (int)Math.Ceiling(GetSeconds(begin, end) / (double)step));
        }

        /// <summary>The fraction of a slice that its time may be shifted by at random.</summary>
        public static double GetRandomTimeSpan(RandomOffsetType type)
        {
            switch (type)
            {
                case RandomOffsetType.Second3:
                    return 0.1;
                case RandomOffsetType.Forwad:
                    return 0.2;
                case RandomOffsetType.Thirty:
                    return 0.3;
                case RandomOffsetType.Medium:
                    return 0.5;
                default:
                    return 0;
            }
        }

        /// <summary>The fraction of a slice that its amount may be shifted by at random.</summary>
        public static double GetRandomAmount(SubQuantityRandomOffsetType type)
        {
            return type == SubQuantityRandomOffsetType.Average ? 0.2 : 0;
        }

        /// <summary>The amount rounded to whole lots: down (Off, Hand, Integer...), up (Ceil, Ceiling, RoundUp) or to the nearest (Round, Normal, Closest); No leaves it as it is.</summary>
        public static int Round(double amount, RoundType type, int lot)
        {
            if (lot <= 0)
            {
                lot = 1;
            }
            double lots = amount / lot;
            switch (type)
            {
                case RoundType.No:
                    return (int)amount;
                case RoundType.Ceil:
                case RoundType.Ceiling:
                case RoundType.RoundUp:
                    return (int)Math.Ceiling(lots - 1e-9) * lot;
                case RoundType.Round:
                case RoundType.Normal:
                case RoundType.Closest:
                case RoundType.CrossRound:
                    return (int)Math.Round(lots, MidpointRounding.AwayFromZero) * lot;
                default:
                    return (int)Math.Floor(lots + 1e-9) * lot;
            }
        }

        /// <summary>The amount that the money buys at the price, rounded to whole lots; 0 without a price.</summary>
        public static int Round(double money, double price, RoundType type, int lot)
        {
            return price > 0 ? Round(money / price, type, lot) : 0;
        }

        /// <summary>The price rounded to the nearest multiple of the unit.</summary>
        public static double RoundPrice(double price, double unit)
        {
            if (unit <= 0)
            {
                return price;
            }
            return Math.Round(Math.Round(price / unit, MidpointRounding.AwayFromZero) * unit, 4);
        }

        /// <summary>The amount split into orders of at most one million shares each, the exchange's limit for one order.</summary>
        public static List<int> SplitEntrustAmount(int amount)
        {
            const int max = 1000000;
            var amounts = new List<int>();
            for (int left = amount; left > 0; left -= max)
            {
                amounts.Add(Math.Min(left, max));
            }
            return amounts;
        }

        /// <summary>The one-minute bars of each of the last days (up to days of them), oldest day first, read through the quote adapter.</summary>
        public static List<List<KLineInfo>> GetKLinesMinuteByDays(string code, string market, int days)
        {
            var result = new List<List<KLineInfo>>();
            var adapter = QuaberixContext.QuoteAdapter;
            if (adapter == null)
            {
                return result;
            }
            int today = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
            var lines = adapter.GetKLineByOffset(code, market, KLinePeriod.Min1, today, 0, days * 240);
            if (lines == null)
            {
                return result;
            }
            result.AddRange(lines.GroupBy(l => l.Date).OrderBy(g => g.Key).Select(g => g.ToList()).Skip(Math.Max(0, lines.Select(l => l.Date).Distinct().Count() - days)));
            return result;
        }

        /// <summary>The day of a yyyyMMdd number.</summary>
        public static DateTime IntToDate(this int date)
        {
            return DateTimeHelper.IntToDate(date);
        }

        public static double ToDouble(this decimal value)
        {
            return (double)value;
        }

        private static DateTime Max(DateTime a, DateTime b)
        {
            return a > b ? a : b;
        }

        private static DateTime Min(DateTime a, DateTime b)
        {
            return a < b ? a : b;
        }
    }
}
