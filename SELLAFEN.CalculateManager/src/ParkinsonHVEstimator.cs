/*
 * Estimates a rolling Parkinson historical volatility from high/low ranges. For each window of
 * period bars it returns sqrt(sum of ln(H/L)^2 / (4 × period × ln 2)), scaled by
 * sqrt(tradingDays).
 */
using System;
using System.Collections.Generic;

namespace SELLAFEN.CalculateManager {
    public class ParkinsonHVEstimator : IRealizedVol {
        /// <summary>计算按不同period计算波动率走势</summary>
        /// <param name="open">开盘数据</param>
        /// <param name="close">收盘数据</param>
        /// <param name="high">最高值</param>
        /// <param name="low">最低值</param>
        /// <param name="period">period</param>
        /// <param name="tradingDays">tradingDays</param>
        /// <returns>实际波动率结果列表</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<double> CalcRV(List<double> open, List<double> close, List<double> high, List<double> low, int period, int tradingDays = 365) {
            List<double> list = new List<double>();
            // An empty list is returned for a period outside 1..high.Count. Otherwise there are
            // high.Count - period + 1 results, for example 2 results for 3 bars with period 2.
            if (period <= 0 || period > high.Count) return list;

            double tempLog;
            double sumLog = 0;

            // The constant puts the 4 ln 2 normaliser and the division by the window length into a
            // single factor.
            double Const = 1.0 / (4 * period * Math.Log(2));
            double tradingDaySquread = Math.Sqrt(tradingDays);
            int count = 0;

            for (int n = 0; n < high.Count; n++) {
                tempLog = Math.Log(high[n] / low[n]);
                sumLog += tempLog * tempLog;
                count++;

                if (count >= period) {
                    // Max(0, ...) keeps floating-point drift in the running sum from making the
                    // square root NaN.
                    list.Add(Math.Sqrt(Math.Max(0, Const * sumLog)) * tradingDaySquread);
                    // The oldest bar of the current window, n - period + 1, is removed from the
                    // running sum so the next bar can be added; low must be as long as high.
                    tempLog = Math.Log(high[n - period + 1] / low[n - period + 1]);
                    sumLog -= tempLog * tempLog;
                    count--;
                }
            }
            return list;
        }
    }
}
