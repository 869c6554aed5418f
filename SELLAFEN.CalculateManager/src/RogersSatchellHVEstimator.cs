/*
 * Estimates a rolling Rogers-Satchell historical volatility. Each bar adds ln(H/C)·ln(H/O) +
 * ln(L/C)·ln(L/O) to a running sum. Each full window of period bars yields sqrt(sum / period) ×
 * sqrt(tradingDays).
 */
using System;
using System.Collections.Generic;

namespace SELLAFEN.CalculateManager {
    public class RogersSatchellHVEstimator : IRealizedVol {
        /// <summary>
        /// 计算按不同period计算波动率走势
        /// </summary>
        /// <param name="open">开盘数据</param>
        /// <param name="close">收盘数据</param>
        /// <param name="high">最高值</param>
        /// <param name="low">最低值</param>
        /// <param name="period">period</param>
        /// <param name="tradingDays">tradingDays</param>
        /// <returns> 实际波动率结果列表</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<double> CalcRV(List<double> open, List<double> close, List<double> high, List<double> low, int period, int tradingDays = 365) {
            List<double> list = new List<double>();
            // Bars are counted from open, so high, low and close each need at least open.Count
            // entries. An empty list comes back when period is outside 1..open.Count.
            if (period <= 0 || period > open.Count) return list;

            double sumLog = 0;

            double tradingDaySquread = Math.Sqrt(tradingDays);
            int count = 0;
            int last = 0;

            for (int n = 0; n < open.Count; n++) {
                sumLog +=
                    Math.Log(high[n] / close[n]) * Math.Log(high[n] / open[n]) +
                    Math.Log(low[n] / close[n]) * Math.Log(low[n] / open[n]);
                count++;

                if (count >= period) {
                    // Max(0, ...) guards the square root against a slightly negative sum caused by
                    // rounding in the add-then-subtract updates.
                    list.Add(Math.Sqrt(Math.Max(0, sumLog / period)) * tradingDaySquread);
                    // last is the oldest bar in the window just reported, and its term is removed
                    // so the sum covers only the newest period - 1 bars before the next one is
                    // added.
                    last = n - period + 1;
                    sumLog -= Math.Log(high[last] / close[last]) * Math.Log(high[last] / open[last]) +
                      Math.Log(low[last] / close[last]) * Math.Log(low[last] / open[last]);
                    count--;
                }
            }

            return list;
        }
    }
}
