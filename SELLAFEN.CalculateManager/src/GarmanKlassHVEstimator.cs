/*
 * Computes a rolling Garman-Klass volatility from daily bars. Each bar contributes 0.5·ln(H/L)² -
 * (2ln2-1)·ln(C/O)², and the window average over period bars is square-rooted and annualized by
 * √tradingDays. A running sum is updated by adding each new bar and subtracting the oldest. The
 * result holds high.Count - period + 1 values, and the open, close and low lists must be at least
 * as long as high.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace SELLAFEN.CalculateManager
{
    public class GarmanKlassHVEstimator : IRealizedVol
    {
        /// <summary>
        /// Garman-Klass Historical Volatility Estimator
        /// </summary>
        public List<double> CalcRV(List<double> open, List<double> close, List<double> high, List<double> low, int period, int tradingDays = 365)
        {
            List<double> res = new List<double>();
            if (period <= 0 || period > high.Count)
            {
                return res;
            }

            double h_l = 0.0;

            double c_o = 0.0;

            double rate = 0.0;

            // trans is the weight 2ln2 - 1 (about 0.386) on the squared open-to-close log move.
            double trans = 2.0 * Math.Log(2.0) - 1.0;
            double sqrt = Math.Sqrt(tradingDays);

            int ss = 0;
            for (int i = 0; i < high.Count; i++)
            {
                h_l = Math.Log(high[i] / low[i]);
                c_o = Math.Log(close[i] / open[i]);
                rate += 0.5 * h_l * h_l - trans * c_o * c_o;
                ss++;
                if (ss >= period)
                {
                    // Max(0, …) prevents a negative average, which the subtracted open-to-close
                    // term can produce, from reaching the square root.
                    res.Add(Math.Sqrt(Math.Max(0, rate / period)) * sqrt);

                    // start is the oldest bar in the current window; its contribution is removed
                    // so the sum covers the next window.
                    int start = i - period + 1;
                    h_l = Math.Log(high[start] / low[start]);
                    c_o = Math.Log(close[start] / open[start]);
                    rate -= 0.5 * h_l * h_l - trans * c_o * c_o;

                    ss--;
                }
            }

            return res;
        }

    }
}
