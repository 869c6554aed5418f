/*
 * Estimates a rolling Yang-Zhang historical volatility by combining three parts over each window
 * of period bars. These are the sample variance of overnight returns ln(O_n / C_(n-1)), k times
 * the sample variance of open-to-close returns ln(C/O), and (1 - k) times the mean Rogers-Satchell
 * term. The square root of the sum is scaled by sqrt(tradingDays). Running sums and sums of
 * squares are added for each new bar and subtracted for the bar leaving the window, so each step
 * costs a fixed amount of work.
 */
using System;
using System.Collections.Generic;

namespace SELLAFEN.CalculateManager {
    public class YangZhangHVEstimator : IRealizedVol {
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
            // period must be at least 2, because the sample variance divides by period - 1.
            if (period <= 1 || period > open.Count) return list;

            // Weight of the open-to-close variance. For period 2 it is 0.34 / (1.34 + 3 / 1) =
            // 0.34 / 4.34 ≈ 0.078, and it tends to 0.34 / 2.34 as period grows.
            double k = 0.34 / (1.34 + (period + 1.0) / (period - 1));

            double tempLog = 0, tempLog1, tempLog2, rogers = 0;
            double logrogersSum = 0;
            double logoverCSum = 0, logoverCSum2 = 0;
            double logCoverOSum = 0, logCoverOSum2 = 0;

            // Weight turning the Rogers-Satchell sum into a mean and scaling it by the remaining 1
            // - k.
            double ivStep0 = (1 - k) / period;
            double ivStep2 = 1.0 / (period - 1);
            // 1/(n(n-1)). Together with ivStep2 this gives sample variance as sum(x^2)/(n-1) - (sum
            // x)^2/(n(n-1)).
            double ivStep3 = ivStep2 / period;

            double tradingDaySquread = Math.Sqrt(tradingDays);

            int count = 0;
            int last = 0;

            // The loop starts at bar 1 because the overnight return needs the previous close, so
            // bar 0 only provides a close. With 5 bars and period 2 this gives 5 - 2 = 3 results.
            for (int n = 1; n < open.Count; n++) {
                tempLog = Math.Log(high[n] / close[n]) * Math.Log(high[n] / open[n])
                    + Math.Log(low[n] / close[n]) * Math.Log(low[n] / open[n]);
                logrogersSum += tempLog;

                tempLog1 = Math.Log(open[n] / close[n - 1]);
                logoverCSum += tempLog1;
                logoverCSum2 += tempLog1 * tempLog1;

                rogers = Math.Log(close[n] / open[n]);
                logCoverOSum += rogers;
                logCoverOSum2 += rogers * rogers;

                count++;


                if (count >= period) {
                    // Max(0, ...) keeps rounding in the running sums from producing a negative
                    // variance and so a NaN root.
                    list.Add(tradingDaySquread *
                        Math.Sqrt(Math.Max(0,
                        ivStep2 * logoverCSum2
                        - ivStep3 * logoverCSum * logoverCSum
                        + k * (ivStep2 * logCoverOSum2
                        - ivStep3 * logCoverOSum * logCoverOSum)
                        + ivStep0 * logrogersSum
                        )));

                    // last is at least 1, so close[last - 1] used for its overnight return is
                    // always in range.
                    last = n - period + 1;

                    tempLog = Math.Log(high[last] / close[last]) * Math.Log(high[last] / open[last])
                        + Math.Log(low[last] / close[last]) * Math.Log(low[last] / open[last]);
                    logrogersSum -= tempLog;

                    tempLog2 = Math.Log(open[last] / close[last - 1]);
                    logoverCSum -= tempLog2;
                    logoverCSum2 -= tempLog2 * tempLog2;

                    rogers = Math.Log(close[last] / open[last]);
                    logCoverOSum -= rogers;
                    logCoverOSum2 -= rogers * rogers;

                    count--;
                }
            }

            return list;
        }
    }
}
