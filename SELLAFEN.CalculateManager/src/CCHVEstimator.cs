/*
 * Computes a rolling close-to-close historical volatility. It takes the sample standard deviation
 * of daily log returns over each window of period returns and annualizes it by √tradingDays.
 * Running sums of returns and squared returns are updated incrementally: each new return is added
 * and the oldest is removed. The result holds close.Count - period values; it is empty when period
 * is 1 or less or exceeds close.Count.
 */
using System;
using System.Collections.Generic;

namespace SELLAFEN.CalculateManager
{
    public class CCHVEstimator : IRealizedVol
    {
        /// <param name="open">开盘价</param>
        /// <param name="close">收盘价</param>
        /// <param name="high">最高价</param>
        /// <param name="low">最低价</param>
        /// <param name="period">估计期限</param>
        /// <param name="tradingDays">年交易天数</param>
        public List<double> CalcRV(List<double> open, List<double> close, List<double> high, List<double> low,
            int period,
            int tradingDays = 365)
        {
            List<double> res = new List<double>();
            if (period <= 1 || period > close.Count)
            {
                return res;
            }

            double rate = 0.0;

            double sigma = 0.0;

            double rate2 = 0.0;

            // Sample variance over n returns is (Σr² - (Σr)²/n)/(n-1), so tran2 = 1/(n-1) and tran
            // = 1/(n(n-1)).
            double tran2 = 1.0 / (period - 1.0);
            double tran = tran2 / period; ;
            double sqrt = Math.Sqrt(tradingDays);

            int ss = 0;
            for (int i = 1; i < close.Count; i++)
            {
                rate = Math.Log(close[i] / close[i - 1]);
                sigma += rate;
                rate2 += rate * rate;
                ss++;
                if (ss >= period)
                {
                    // Max(0, …) keeps rounding in the running sums from producing a negative
                    // variance under the square root.
                    res.Add(Math.Sqrt(Math.Max(0, tran2 * rate2 - tran * sigma * sigma)) * sqrt);
                    // Drops the oldest return in the window. For example, with period 3 at i = 3,
                    // the window holds returns 1..3 and return 1 (close[1]/close[0]) is removed.
                    rate = Math.Log(close[i - period + 1] / close[i - period]); ;
                    sigma -= rate;
                    rate2 -= rate * rate;

                    ss--;
                }
            }

            return res;
        }
    }
}
