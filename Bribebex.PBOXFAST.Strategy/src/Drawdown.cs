/*
 * Measures how far the snapshot's last price sits below the highest high since BeginTime,
 * returning the gap as a double. Times are yyyyMMddHHmm numbers. A range within one day reads
 * one-minute bars. A range spanning days takes one-minute bars up to 15:01 on the start day plus
 * daily bars from 20:00 that day to now.
 */
using System;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    public class Drawdown : Index
    {
        public long BeginTime { get; set; }

        public override object ProvideValue()
        {
            long time = 0;
            long.TryParse(Snapshot.DataTime.ToString("yyyyMMddHHmm"), out time);
            // There is nothing to scan when BeginTime is not earlier than now, so 0 is returned.
            if (this.BeginTime >= time)
                return 0;

            decimal price = 0;
            // Dividing by 10000 drops HHmm and leaves the date, e.g. 202403151030 / 10000 =
            // 20240315.
            int beginDate = (int)(this.BeginTime / 10000);
            int endDate = (int)(time / 10000);
            if (beginDate == endDate)
            {
                var klines = QuaberixContext.QuoteAdapter.GetKLineByRange(Snapshot.ProdCode, Snapshot.MarketCode, this.BeginTime, time, KLinePeriod.OneMin, RightRecoveryMode.Forward);
                price = klines.Count > 0 ? 
                    klines.Max(l => l.HighPrice)
                    : 0;
            }
            else
            {
                var klines1 = QuaberixContext.QuoteAdapter.GetKLineByRange(Snapshot.ProdCode, Snapshot.MarketCode, this.BeginTime, beginDate * 10000L + 1501, KLinePeriod.OneMin, RightRecoveryMode.Forward);
                var klines2 = QuaberixContext.QuoteAdapter.GetKLineByRange(Snapshot.ProdCode, Snapshot.MarketCode, beginDate * 10000L + 2000, time, KLinePeriod.OneDay, RightRecoveryMode.Forward);
                var p1 = klines1.Count > 0 ? klines1.Max(l => l.HighPrice) : 0;
                var p2 = klines2.Count > 0 ? klines2.Max(l => l.HighPrice) : 0;
                price = Math.Max(p1, p2);
            }
            return (double)(price - Snapshot.LastPrice);
        }
    }
}
