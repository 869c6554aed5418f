/*
 * Computes a rolling Garman-Klass volatility that also counts overnight gaps. Each bar from the
 * second onward adds the squared overnight log move ln(open[i]/close[i-1]) to the Garman-Klass
 * term of the range and open-to-close moves. The window sum is averaged over period bars,
 * square-rooted and annualized by √tradingDays, with the oldest bar subtracted after each output.
 * Because bar 0 has no prior close, the result holds high.Count - period values, which is empty
 * when period equals high.Count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SELLAFEN.CalculateManager;

namespace VolatilityEstimators
{
    internal class GarmanKlassOvernightHVEstimator : IRealizedVol
    {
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

            double trans = 2.0 * Math.Log(2.0) - 1.0;
            double sqrt = Math.Sqrt(tradingDays);

            int ss = 0;
            // Starts at bar 1 so that close[i-1] exists for the overnight term.
            for (int i = 1; i < high.Count; i++)
            {
                h_l = Math.Log(high[i] / low[i]);
                c_o = Math.Log(close[i] / open[i]);
                double overnight = Math.Log(open[i] / close[i - 1]);
                rate += overnight * overnight + 0.5 * h_l * h_l - trans * c_o * c_o;
                ss++;
                if (ss >= period)
                {
                    res.Add(Math.Sqrt(Math.Max(0, rate / period)) * sqrt);

                    int start = i - period + 1;
                    h_l = Math.Log(high[start] / low[start]);
                    c_o = Math.Log(close[start] / open[start]);
                    // start is at least 1 here, so close[start-1] is always a valid prior close
                    // for the bar being removed.
                    double overnight2 = Math.Log(open[start] / close[start - 1]);
                    rate -= overnight2 * overnight2 + 0.5 * h_l * h_l - trans * c_o * c_o;

                    ss--;
                }
            }

            return res;
        }
    }
}
